/*
 * Shows the persistent part of the Q redundant memory as one read-only row. The row spans from the
 * redundant Supervisory Modbus server coils allocation to the redundant input registers
 * allocation, both looked up under MemoryQRedundant in section Q. Their setters subscribe to each
 * allocation, so a change on either refreshes the size, base address and range columns.
 */
using Architect.Enums;
using Architect.FrameworkExtensions;
using Architect.IECLanguageManager;
using Architect.MemoryAllocation;
using Architect.Properties;
using System.ComponentModel;

namespace Architect.TableSources.GenAlloc
{
    public class PersistencyItem : Item, INotifyPropertyChanged
    {
        private IECMemoryAllocation firstAllocation;
        private IECMemoryAllocation lastAllocation;

        public PersistencyItem(IECMemory memory)
        {
            ParentGroupName = TabularView.GenAlloc_IQMVarAllocation;
            ChildGroupName = TabularView.IECMemoryAllocationGroupType_QPersistencySupervisoryModbusServerArea;
            IECMemoryAllocation redundant = memory.GetAllocation(IECMemorySectionType.Q, IECMemoryAllocationType.MemoryQRedundant);
            this.FirstAllocation = redundant.GetAllocation(IECMemoryAllocationType.SupervisoryModbusServerCoilsRedundant);
            this.LastAllocation = redundant.GetAllocation(IECMemoryAllocationType.SupervisoryModbusServerInputRegistersRedundant);
        }

        public override string Description
        {
            get
            {
                return TabularView.IECMemoryAllocationType_MemoryQPersistent;
            }
        }

        public override int? Size
        {
            get
            {
                // Inclusive count from the first allocation's start to the last one's end, so
                // start 100 and end 163 give 64.
                return this.LastAllocation.EndAddress - this.FirstAllocation.StartAddress + 1;
            }

            set
            {
                // The size is calculated from other allocations
            }
        }

        public override string IECAddreesRange
        {
            get
            {
                // Formatted with BYTE as the data type instead of either allocation's own type.
                return IECAddress.FormatRange(
                        new IECAddress(FirstAllocation.MemorySection.SectionType, FirstAllocation.StartAddress),
                        new IECAddress(LastAllocation.MemorySection.SectionType, LastAllocation.EndAddress),
                        IECDataType.BYTE);
            }
        }

        private IECMemoryAllocation FirstAllocation
        {
            get
            {
                return this.firstAllocation;
            }

            set
            {
                this.firstAllocation = value;
                this.firstAllocation.PropertyChanged += this.Allocation_PropertyChanged;
            }
        }

        private IECMemoryAllocation LastAllocation
        {
            get
            {
                return this.lastAllocation;
            }

            set
            {
                this.lastAllocation = value;
                this.lastAllocation.PropertyChanged += this.Allocation_PropertyChanged;
            }
        }

        /// <summary>
        /// Does not check which allocation or property changed; every change refreshes all three
        /// columns.
        /// </summary>
        private void Allocation_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            this.OnPropertyChanged("Size");
            this.OnPropertyChanged("MinimumAllocationAddress");
            this.OnPropertyChanged("IECAddreesRange");
        }
    }
}
