/*
 * Describes one variable for an IEC declaration block and renders it as a line of the form "
 * Name AT address : ARRAY[a..b] OF TYPE; comment", dropping the address and array parts when they
 * are unset. Addresses come from AllocateAddresses, which reads and advances per-allocation-type
 * counters owned by the caller, so the order in which variables are allocated fixes their
 * addresses. Name and the declaration properties are recomputed on each read from the stored tags,
 * address, bounds and comment.
 */
using Architect.BaseObjects;
using Architect.Enums;
using Architect.FrameworkExtensions;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Runtime.Serialization;

namespace Architect.IECLanguageManager
{
	/// <summary>
	/// Only members marked DataMember take part in data-contract serialization; neither tag builder
	/// is among them, nor is any computed text.
	/// </summary>
	[DataContract]
	public class IECVariable
	{
		#region Constructors
		public IECVariable() { }

		/// <summary>
		/// Starts the address at byte 0, bit 0 of the given section as a placeholder that
		/// AllocateAddresses replaces. The property is still unset at this point, so a new empty
		/// expanded tag builder is always created.
		/// </summary>
		public IECVariable(TagBuilder channelTagBuilder, IECMemorySectionType memorySection, IECDataType dataType, IECMemoryAllocationType allocationType, string comment)
		{
			this.TagBuilder = channelTagBuilder;
			this.Address = new IECAddress
			{
				MemorySection = memorySection,
				AddressByte = 0,
				AddressBit = 0
			};
			this.IECDataType = dataType;
			this.MemoryAllocationType = allocationType;
			this.Comment = comment;

			if (this.ExpandedTagBuilder == null)
				this.ExpandedTagBuilder = new TagBuilder();
		}

		/// <summary>
		/// Replaces the expanded builder made by the chained constructor, so a null argument leaves
		/// it null and Name then falls back to the channel tag.
		/// </summary>
		public IECVariable(TagBuilder channelTagBuilder, TagBuilder expandedTagBuilder, IECMemorySectionType memorySection, IECDataType dataType, IECMemoryAllocationType allocationType, string comment) :
			this(channelTagBuilder, memorySection, dataType, allocationType, comment)
		{
			this.ExpandedTagBuilder = expandedTagBuilder;
		}

		/// <summary>
		/// Address stays null here, so AllocateAddresses returns at once and the declaration gets
		/// no AT clause.
		/// </summary>
		public IECVariable(string name, IECDataType dataType, int? arrayBegin = null, int? arrayEnd = null, string comment = null)
		{
			this.TagBuilder = new TagBuilder { Root = name };
			this.IECDataType = dataType;
			this.ArrayStartIndex = arrayBegin;
			this.ArrayEndIndex = arrayEnd;
			// The callers hand in plain resource texts, so they get their delimiters here.
			this.Comment = string.IsNullOrEmpty(comment) ? comment : string.Format(CultureInfo.InvariantCulture, " (* {0} *)", comment);
		}
		#endregion Constructors

		public TagBuilder TagBuilder { get; set; }

		public TagBuilder ExpandedTagBuilder { get; set; }

		/// <summary>
		/// For allocation types other than None and the three excluded ones, the expanded tag uses
		/// the channel tag as prefix and the allocation type's short description as suffix. Each
		/// read overwrites the expanded builder's Prefix and Suffix.
		/// </summary>
		public string Name
		{
			get
			{
				if (this.MemoryAllocationType != IECMemoryAllocationType.None &&
					this.MemoryAllocationType != IECMemoryAllocationType.ProfibusNetworksDigitalAndAnalogInputs &&
					this.MemoryAllocationType != IECMemoryAllocationType.ProfibusNetworksDigitalAndAnalogOutputs &&
					this.MemoryAllocationType != IECMemoryAllocationType.AnalogInputsAlarmsPresetsPRESET &&
					this.ExpandedTagBuilder != null)
				{
					this.ExpandedTagBuilder.Prefix = this.TagBuilder.FormattedTag;
					this.ExpandedTagBuilder.Suffix = this.MemoryAllocationType.ShortDescription();
					return this.ExpandedTagBuilder.FormattedTag;
				}

				return this.TagBuilder.FormattedTag;
			}
		}

		#region Properties

		[DataMember]
		public IECDataType IECDataType { get; set; }

		[DataMember]
		public IECAddress? Address { get; set; }

		[DataMember]
		public int? ModbusAddress { get; set; }

		[DataMember]
		public IECMemoryAllocationType MemoryAllocationType { get; set; }
		
		/// <summary>
		/// Empty unless an address is present and the data type has a non-empty description.
		/// </summary>
		public string FormattedAddress
		{
			get
			{
				if (Address.HasValue && !string.IsNullOrEmpty(this.IECDataType.Description()))
				{
					return Address.Value.ToString(this.IECDataType);
				}

				return string.Empty;
			}
		}

		public string AddressDeclaration
		{
			get
			{
				if (!string.IsNullOrEmpty(FormattedAddress))
				{
					return string.Format(CultureInfo.InvariantCulture, " AT {0}", FormattedAddress);
				}

				return string.Empty;
			}
		}

		[DataMember]
		public int? ArrayStartIndex { get; set; }

		[DataMember]
		public int? ArrayEndIndex { get; set; }

		/// <summary>
		/// Needs both bounds; with 1 and 10 it yields " ARRAY[1..10] OF", and with either missing
		/// it yields an empty string.
		/// </summary>
		public string ArrayDeclaration
		{
			get
			{
				if (ArrayStartIndex.HasValue && ArrayEndIndex.HasValue)
				{
					return string.Format(CultureInfo.InvariantCulture, " ARRAY[{0}..{1}] OF", ArrayStartIndex, ArrayEndIndex);
				}

				return string.Empty;
			}
		}

		[DataMember]
		public string Comment { get; set; }

		#endregion Properties

		/// <summary>
		/// With name X, no address or array, type shown as BOOL and comment " (* c *)", the result
		/// is "    X : BOOL; (* c *)". The comment is appended exactly as stored.
		/// </summary>
		public string VariableDeclaration => string.Format(
			CultureInfo.CurrentCulture,
			@"    {0}{1} :{2} {3};{4}",
			this.Name,
			this.AddressDeclaration,
			this.ArrayDeclaration,
			this.IECDataType.DisplayName(),
			this.Comment);

		/// <summary>
		/// Both dictionaries are counters shared across calls and keyed by allocation type. The IEC
		/// dictionary must hold this variable's key, or the indexer throws KeyNotFoundException.
		/// Data types absent from the switch take the current address without advancing the
		/// counter.
		/// </summary>
		public void AllocateAddresses(
			Dictionary<IECMemoryAllocationType, IECAddress> currentIECAddresses,
			Dictionary<IECMemoryAllocationType, int> currentModbusAddresses = null)
		{
			if (!this.Address.HasValue) return;

			// Align byte to 8-bit boundary, flush the accumulated bits during bit/state allocation.
			if (this.IECDataType == IECDataType.BYTE ||
				this.IECDataType == IECDataType.WORD ||
				this.IECDataType == IECDataType.INT ||
				this.IECDataType == IECDataType.UINT ||
				this.IECDataType == IECDataType.LINT)
			{
				// DINT, DWORD and REAL are not in this list, so they start wherever the counter
				// currently stands.
				currentIECAddresses[this.MemoryAllocationType] =
					IECVariableHelper.GetNextAvailableByte(currentIECAddresses[this.MemoryAllocationType]);
			}

			// The variable takes the counter's current value, replacing the constructor's
			// placeholder address.
			this.Address = currentIECAddresses[this.MemoryAllocationType];

			// Slide the full byte address
			switch (this.IECDataType)
			{
				case IECDataType.BIT:
				case IECDataType.BOOL:
					currentIECAddresses[this.MemoryAllocationType] += IECVariableHelper.BitBool;
					break;

				case IECDataType.DBP:
					currentIECAddresses[this.MemoryAllocationType] += IECVariableHelper.BitBool;
					currentIECAddresses[this.MemoryAllocationType] += IECVariableHelper.BitBool;
					break;

				case IECDataType.BYTE:
					currentIECAddresses[this.MemoryAllocationType] += IECVariableHelper.Byte;
					break;

				case IECDataType.WORD:
				case IECDataType.INT:
				case IECDataType.UINT:
					currentIECAddresses[this.MemoryAllocationType] += IECVariableHelper.Word;
					break;

				// LINT advances the counter by eight bytes: two Word steps here, two with DINT.
				case IECDataType.LINT:
					currentIECAddresses[this.MemoryAllocationType] += IECVariableHelper.Word;
					currentIECAddresses[this.MemoryAllocationType] += IECVariableHelper.Word;
					goto case IECDataType.DINT;

				// DINT, DWORD and REAL advance the counter by two Word steps, four bytes.
				case IECDataType.DINT:
				case IECDataType.DWORD:
				case IECDataType.REAL:
					currentIECAddresses[this.MemoryAllocationType] += IECVariableHelper.Word;
					currentIECAddresses[this.MemoryAllocationType] += IECVariableHelper.Word;
					break;
			}

			// Reserve a Modbus address for this variable
			if (currentModbusAddresses != null
				&& currentModbusAddresses.TryGetValue(
					this.MemoryAllocationType,
					out var modbusAddress))
			{
				// Post-increment gives the variable the current value and moves the counter on by
				// one regardless of data type; with 40 stored, this variable gets 40 and the next
				// one gets 41.
				this.ModbusAddress = modbusAddress++;
				currentModbusAddresses[this.MemoryAllocationType] = modbusAddress;
			}
		}
	}
}
