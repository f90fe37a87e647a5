using Architect.Enums;
using Architect.FrameworkExtensions;
using System;
using System.Globalization;
using System.Linq;
using System.Runtime.Serialization;

namespace Architect.IECLanguageManager
{
	/// <summary>
	/// Value type: copies are independent, and operator + changes only its own copy of the left
	/// operand.
	/// </summary>
	[DataContract]
	public struct IECAddress : IEquatable<IECAddress>
	{
		#region Constants

		/// <summary>
		/// Valid bit positions within one byte, 0 to 7.
		/// </summary>
		public const int MinimumBit = 0;

		public const int MaximumBit = 7;

		#endregion Constants

		public IECAddress(IECMemorySectionType memorySection, int addressByte)
			: this()
		{
			MemorySection = memorySection;
			AddressByte = addressByte;
			AddressBit = 0;
		}

		public IECAddress(IECMemorySectionType memorySection, int addressByte, int addressBit)
			: this()
		{
			MemorySection = memorySection;
			AddressByte = addressByte;
			AddressBit = addressBit;
		}

		#region Properties

		[DataMember]
		public IECMemorySectionType MemorySection { get; set; }

		[DataMember]
		public int AddressByte { get; set; }

		[DataMember]
		public int AddressBit { get; set; }

		#endregion Properties

		#region Operators

		public static bool operator ==(IECAddress left, IECAddress right)
		{
			return left.Equals(right);
		}

		public static bool operator !=(IECAddress left, IECAddress right)
		{
			return !left.Equals(right);
		}

		/// <summary>
		/// The result keeps the left memory section and ignores the right one. Bits carry into
		/// bytes, so the right bit may exceed 7. Example: {byte 3, bit 7} + {byte 0, bit 1} gives
		/// {byte 4, bit 0}, and {byte 1, bit 0} + {byte 0, bit 16} gives {byte 3, bit 0}.
		/// </summary>
		public static IECAddress operator +(IECAddress left, IECAddress right)
		{
			var totalBit = left.AddressBit + right.AddressBit;

			var remainderBit = totalBit % 8;
			var additionalByte = totalBit / 8; // Should round only to integer

			left.AddressBit = remainderBit;
			// Add the byte regardless of the bit if BitAddress is 0 and add the additionalByte from the bits
			left.AddressByte = left.AddressByte + right.AddressByte + additionalByte;

			return left;
		}

		#endregion Operators

		#region Methods

		public static IECAddress Add(IECAddress left, IECAddress right)
		{
			return left + right;
		}

		public static string Format(IECAddress address, IECDataType iecDataType)
		{
			// The byte is zero-padded to at least five digits (12 gives "00012"). Larger values
			// are printed in full, not truncated.
			var formattedAddress = string.Format(
				CultureInfo.InvariantCulture,
				@"{0}{1}{2:00000}",
				address.MemorySection.Description(),
				iecDataType.Description(),
				address.AddressByte);

			// Only the bit-sized types get a ".bit" suffix. All other types are addressed by byte
			// alone.
			if (iecDataType == IECDataType.BOOL || iecDataType == IECDataType.BIT || iecDataType == IECDataType.DBP)
			{
				return string.Format(CultureInfo.InvariantCulture, @"{0}.{1}", formattedAddress, address.AddressBit);
			}

			return formattedAddress;
		}

		public static string FormatRange(IECAddress startAddress, IECAddress endAddress, IECDataType iecDataType)
		{
			return string.Format(
				CultureInfo.InvariantCulture,
				@"{0} ... {1}",
				Format(startAddress, iecDataType),
				Format(endAddress, iecDataType));
		}

		public override bool Equals(object obj)
		{
			if (obj is IECAddress)
			{
				var address = (IECAddress)obj;

				return Equals(address);
			}

			return false;
		}

		/// <summary>
		/// Two addresses are equal only when section, byte and bit all match.
		/// </summary>
		public bool Equals(IECAddress other)
		{
			return this.MemorySection == other.MemorySection
				   && this.AddressByte == other.AddressByte
				   && this.AddressBit == other.AddressBit;
		}

		public string ToString(IECDataType iecDataType)
		{
			return Format(this, iecDataType);
		}

		public override int GetHashCode()
		{
			return base.GetHashCode();
		}

		#endregion Methods
	}
}
