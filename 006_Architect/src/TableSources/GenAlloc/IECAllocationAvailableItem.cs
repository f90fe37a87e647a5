/*
 * Represents the still-free part of an IEC memory allocation as a row in the allocation grid. Its
 * size, address range and description are all read from the wrapped IECMemoryAllocation. A change
 * to that allocation's AvailableBytes is relayed as change notifications for the row's dependent
 * columns.
 */
using System.ComponentModel;
using System.Globalization;
using Architect.Enums;
using Architect.FrameworkExtensions;
using Architect.IECLanguageManager;
using Architect.MemoryAllocation;
using Architect.Properties;

namespace Architect.TableSources.GenAlloc
{
	public class IECAllocationAvailableItem : Item, INotifyPropertyChanged
	{
		public IECAllocationAvailableItem(IECMemoryAllocation allocation)
		{
			AllocationObject = allocation;
			ChildGroupName = TabularView.IECMemoryAllocationGroupType_IQMOperandsAvailableAllocations;
		}

		public override string Description => string.Format(CultureInfo.CurrentCulture, TabularView.Shared_AvailableX, AllocationObject.AllocationType.Description());

		public override int? Size
		{
			get
			{
				return AllocationObject.AvailableBytes;
			}
			// Assignments are ignored; the size always follows AvailableBytes.
			set
			{
			}
		}

		public override string IECAddreesRange
		{
			get
			{
				if (Size <= 0)
				{
					return TabularView.Shared_NoneAvailable;
				}

				// The free bytes sit at the top of the allocation: with EndAddress 99 and Size 10
				// the range runs from byte 90 bit 0 to byte 99 bit 7.
				return IECAddress.FormatRange(new IECAddress(AllocationObject.MemorySection.SectionType, AllocationObject.EndAddress - Size.Value + 1, 0), 
                                              new IECAddress(AllocationObject.MemorySection.SectionType, AllocationObject.EndAddress, 7), 
                                              AllocationObject.DataType);
			}
		}

		private IECMemoryAllocation AllocationObject
		{
			get
			{
				return allocationObject;
			}

			// Subscribing here keeps the displayed size and range in step with the allocation.
			set
			{
				allocationObject = value;
				allocationObject.PropertyChanged += OnAllocationObject_PropertyChanged;
			}
		}

		private IECMemoryAllocation allocationObject;

		private void OnAllocationObject_PropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			if (e.PropertyName == nameof(AllocationObject.AvailableBytes))
			{
				OnPropertyChanged(nameof(Size));
				OnPropertyChanged(nameof(IECAddreesRange));
				OnPropertyChanged(nameof(MinimumAllocationAddress));
			}
		}
	}
}
