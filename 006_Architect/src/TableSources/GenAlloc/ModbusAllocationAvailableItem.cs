/*
 * Shows the unused tail of one Modbus allocation's mapped area as a read-only row under the Modbus
 * TCP available allocations group. Its size and address range are computed on each read from the
 * allocation's ModbusMappingsAllocation, and those columns refresh whenever the allocation raises
 * AvailableBytes.
 */
using Architect.FrameworkExtensions;
using Architect.MemoryAllocation;
using Architect.Properties;
using System.ComponentModel;
using System.Globalization;
using System.Linq;

namespace Architect.TableSources.GenAlloc
{
    public class ModbusAllocationAvailableItem : Item, INotifyPropertyChanged
    {
        private IECMemoryAllocationModbus allocationObject;

        /// <summary>
        /// allocation must not be null, because the AllocationObject setter subscribes to its
        /// PropertyChanged directly.
        /// </summary>
        public ModbusAllocationAvailableItem(IECMemoryAllocationModbus allocation)
        {
            AllocationObject = allocation;
            ChildGroupName = TabularView.IECMemoryAllocationGroupType_SupervisoryModbusTCPAvailableAllocations;
        }
        public IECMemoryAllocationModbus AllocationObject
        {
            get
            {
                return this.allocationObject;
            }
            set
            {
                this.allocationObject = value;
                // Add handlers to react on property changed
                this.allocationObject.PropertyChanged += this.OnAllocationObject_PropertyChanged;
            }
        }

        public override string Description
        {
            get
            {
                return string.Format(CultureInfo.CurrentCulture, TabularView.Shared_AvailableX,
            this.AllocationObject.AllocationType.Description());
            }
        }

        public override int? Size
        {
            set
            {
                // Read only, calculated
            }

            // With no mappings, the whole Quantity is free. Otherwise the free count is the area's
            // end address minus the end address of the last mapping in the list; an area ending at
            // 199 whose last mapping ends at 149 gives 50.
            get
            {
                if (AllocationObject.ModbusMappingsAllocation.MappingsAllocations.Count == 0)
                {
                    return AllocationObject.ModbusMappingsAllocation.Quantity;
                }

                return AllocationObject.ModbusMappingsAllocation.EndAddress - AllocationObject.ModbusMappingsAllocation.MappingsAllocations.Last().EndAddress;
            }
        }

        public override string ModbusAddressRange
        {
            get
            {
                // A null Size compares false, so only zero or a negative size shows the none
                // available text.
                if (Size <= 0)
                {
                    return TabularView.Shared_NoneAvailable;
                }

                // The range is the last Size addresses of the area. With end 199 and size 50, it
                // runs from 150 through 199.
                return ModbusMappingsAllocation.FormatAddressRange(
                AllocationObject.ModbusMappingsAllocation.EndAddress - Size.Value + 1,
                AllocationObject.ModbusMappingsAllocation.EndAddress,
                AllocationObject.ModbusMappingsAllocation.ModbusDataType);
            }
        }
        private void OnAllocationObject_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Only AvailableBytes changes refresh this row; other allocation properties are
            // ignored.
            if (e.PropertyName == "AvailableBytes")
            {
                this.OnPropertyChanged("Size");

                // To update Modbus Addresses, BaseAddresses and End Address when end address value is changed in other items (for example Personality when the number of Episodes of a controller is changed)
                this.OnPropertyChanged("ModbusAddressRange");
                this.OnPropertyChanged("ModbusStartAddress");
            }
        }
    }
}
