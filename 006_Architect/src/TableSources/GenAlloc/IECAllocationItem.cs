/*
 * Wraps one IECMemoryAllocation as a row of the general allocation grid. It turns the allocation's
 * size, base address and start and end addresses into editable and display columns, and for Modbus
 * allocations it also shows the mapped Modbus base address and range. Setting AllocationObject
 * subscribes the row to the allocation's PropertyChanged, and the handlers map each allocation
 * property name to the row columns that depend on it. For size and start address changes,
 * CallControllerSetChanges decides by allocation type whether Controller.SetChanges is called. The
 * constructor sets Controller, which Description and CallControllerSetChanges read.
 */
using Architect.ArchitectureLevels;
using Architect.Enums;
using Architect.FrameworkExtensions;
using Architect.IECLanguageManager;
using Architect.MemoryAllocation;
using Architect.Properties;
using System;
using System.ComponentModel;
using System.Globalization;

namespace Architect.TableSources.GenAlloc
{
    public class IECAllocationItem : Item, INotifyPropertyChanged
    {
        /// <summary>
        /// Backing field. It stays null until a non-null allocation is assigned, and most getters
        /// below dereference it, so AllocationObject must be set before the row is read.
        /// </summary>
        private IECMemoryAllocation allocationObject;

        public IECAllocationItem(Controller controller)
        {
            Controller = controller;
        }

        [FrameworkExtensions.DataAnnotations.DataGridColumn(IsVisible = false)]
        public IECMemoryAllocation AllocationObject
        {
            get
            {
                return this.allocationObject;
            }
            set
            {
                // A null assignment is ignored, which leaves the previous allocation and its
                // subscriptions in place.
                if (value == null)
                {
                    return;
                }

                this.allocationObject = value;

                // Add handlers to react on property changed
                if (value != null)
                {
                    // A Modbus allocation gets both handlers on the same PropertyChanged event, so
                    // each of its changes reaches OnAllocationObject_PropertyChanged and
                    // OnAllocationObjectModbus_PropertyChanged.
                    value.PropertyChanged += this.OnAllocationObject_PropertyChanged;
                }

                // In the modbus allocations also react on modbus allocation data
                if (value is IECMemoryAllocationModbus)
                {
                    ((IECMemoryAllocationModbus)value).PropertyChanged += this.OnAllocationObjectModbus_PropertyChanged;
                }
            }
        }

        public override string Description
        {
            get
            {
                // For the five channel alarm types, the type description is used as a format
                // string, and the controller's AnalogInputsChannelAlarmType description is
                // inserted into it. Every other type shows its description as is.
                switch (this.AllocationObject.AllocationType)
                {
                    case IECMemoryAllocationType.AnalogInputsChannelAlarmsEPT:
                    case IECMemoryAllocationType.AnalogInputsChannelAlarmsEPB:
                    case IECMemoryAllocationType.AnalogInputsChannelAlarmsBYP:
                    case IECMemoryAllocationType.AnalogInputsChannelAlarmsEBS:
                    case IECMemoryAllocationType.AnalogInputsChannelAlarmsREC:
                        return string.Format(CultureInfo.CurrentCulture, this.AllocationObject.AllocationType.Description(), this.Controller.Memory.AnalogInputsChannelAlarmType.Description());
                    default:
                        return this.AllocationObject.AllocationType.Description();
                }
            }
        }

        public override int? Size
        {
            get
            {
                return this.AllocationObject.Size;
            }
            set
            {
                // Null and negative quantities are ignored. Zero is accepted and makes
                // IECAddreesRange show the not allocated text.
                if (value != null && value >= 0)
                {
                    this.AllocationObject.Size = (int)value;
                }
            }
        }

        public override float? MinimumAllocationAddress
        {
            get
            {
                int? minimumAddress = this.AllocationObject.MinimumAddress;
                return minimumAddress != null ? (float?)minimumAddress : null;
            }
            set
            {
                if (value != null)
                {
                    // The float cell value is cast to int, which truncates toward zero, so 12.9
                    // stores 12. A null clears the minimum address.
                    this.AllocationObject.MinimumAddress = (int)value;
                }
                else
                {
                    this.AllocationObject.MinimumAddress = null;
                }
            }
        }

        public override string IECAddreesRange
        {
            get
            {
                // A null Size compares false here, so only a size of zero or less shows the not
                // allocated text.
                if (this.Size <= 0)
                {
                    return TabularView.Shared_NotAllocated;
                }

                // When start equals end, a single address typed by DataType is shown instead of a
                // range.
                if (this.AllocationObject.StartAddress == this.AllocationObject.EndAddress)
                {
                    return IECAddress.Format(new IECAddress(AllocationObject.MemorySection.SectionType, AllocationObject.StartAddress), AllocationObject.DataType);
                }

                // Otherwise the range runs from bit 0 of the start byte to bit 7 of the end byte.
                // For start 10 and end 12 it covers 10.0 through 12.7, formatted with DataType.
                return IECAddress.FormatRange(
                    new IECAddress(AllocationObject.MemorySection.SectionType, AllocationObject.StartAddress, 0), new IECAddress(AllocationObject.MemorySection.SectionType, AllocationObject.EndAddress, 7), AllocationObject.DataType);
            }
        }

        public override int? ModbusStartAddress
        {
            get
            {
                // Only Modbus allocations have a mapped Modbus base address. Other rows read null
                // and ignore writes.
                return (this.AllocationObject is IECMemoryAllocationModbus) ?
                    ((IECMemoryAllocationModbus)this.AllocationObject).ModbusMappingsAllocation.MinimumAddress
                    : null;
            }
            set
            {
                if (this.AllocationObject is IECMemoryAllocationModbus)
                {
                    ((IECMemoryAllocationModbus)this.AllocationObject).ModbusMappingsAllocation.MinimumAddress = value;
                }
            }
        }

        public override string ModbusAddressRange
        {
            get
            {
                // Non-Modbus rows leave this column empty rather than showing the not allocated
                // text.
                if (!(this.AllocationObject is IECMemoryAllocationModbus))
                {
                    return string.Empty;
                }

                IECMemoryAllocationModbus alloc = (IECMemoryAllocationModbus)this.AllocationObject;
                if (this.Size <= 0)
                {
                    return TabularView.Shared_NotAllocated;
                }

                // Same choice as the IEC range: a single address when start equals end, otherwise
                // a range, both typed by ModbusDataType.
                if (alloc.ModbusMappingsAllocation.StartAddress == alloc.ModbusMappingsAllocation.EndAddress)
                {
                    return ModbusMappingsAllocation.FormatAddress(alloc.ModbusMappingsAllocation.StartAddress, alloc.ModbusMappingsAllocation.ModbusDataType);
                }

                return ModbusMappingsAllocation.FormatAddressRange(alloc.ModbusMappingsAllocation.StartAddress, alloc.ModbusMappingsAllocation.EndAddress, alloc.ModbusMappingsAllocation.ModbusDataType);
            }
        }

        /// <summary>
        /// Refreshed when the allocation raises AvailableBytes, through
        /// OnAllocationObject_PropertyChanged.
        /// </summary>
        public int AvailableAllocationBytes
        {
            get
            {
                return AllocationObject.AvailableBytes;
            }
        }

        /// <summary>
        /// Maps allocation property names to the row columns that read them. Size and StartAddress
        /// changes also go to CallControllerSetChanges, EndAddress and AvailableBytes changes only
        /// refresh columns, and any other name is ignored.
        /// </summary>
        private void OnAllocationObject_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "Size")
            {
                this.OnPropertyChanged("Size");
                this.OnPropertyChanged("MinimumAllocationAddress");
                this.OnPropertyChanged("IECAddreesRange");

                this.CallControllerSetChanges(e.PropertyName);
            }
            else if (e.PropertyName == "StartAddress")
            {
                this.OnPropertyChanged("IECAddreesRange");
                this.OnPropertyChanged("MinimumAllocationAddress");

                this.CallControllerSetChanges(e.PropertyName);
            }
            else if (e.PropertyName == "EndAddress")
            {
                this.OnPropertyChanged("IECAddreesRange");
                this.OnPropertyChanged("MinimumAllocationAddress");
            }
            else if (e.PropertyName == "AvailableBytes")
            {
                this.OnPropertyChanged("AvailableAllocationBytes");
            }
        }

        /// <summary>
        /// Calls Controller.SetChanges by allocation type. The listed input types and Supervisory
        /// Modbus server types always call it. The Profibus and analog output copy types call it
        /// only for StartAddress, and any type not listed falls through the switch and does
        /// nothing.
        /// </summary>
        private void CallControllerSetChanges(string propertyChanged)
        {
            switch (AllocationObject.AllocationType)
            {
                case IECMemoryAllocationType.AnalogInputsSortedCopyOfInputs:
                case IECMemoryAllocationType.AnalogInputsChannelAlarmsEPT:
                case IECMemoryAllocationType.AnalogInputsChannelAlarmsEPB:
                case IECMemoryAllocationType.AnalogInputsChannelAlarmsBYP:
                case IECMemoryAllocationType.AnalogInputsChannelAlarmsEBS:
                case IECMemoryAllocationType.AnalogInputsChannelAlarmsREC:
                case IECMemoryAllocationType.AnalogInputsOMV:

                case IECMemoryAllocationType.DigitalInputsESP:
                case IECMemoryAllocationType.DigitalInputsEPT:
                case IECMemoryAllocationType.DigitalInputsEPB:
                case IECMemoryAllocationType.DigitalInputsBYP:
                case IECMemoryAllocationType.DigitalInputsEBS:
                case IECMemoryAllocationType.DigitalInputsREC:
                case IECMemoryAllocationType.DigitalInputsBYM:
                case IECMemoryAllocationType.DigitalInputsBYO:
                case IECMemoryAllocationType.DigitalInputsAB2:
                case IECMemoryAllocationType.DigitalInputsRB2:
                case IECMemoryAllocationType.DigitalInputsTBO:
                    {
                        // Since these two structures are mis-aligned with every single byte allocation (%IXAA.0 -> %IXAA.7) we can not add, modify or remove one of them.
                        // This is because these variables are register bits, the entire (%IXAA) must be used. So if the user adds or removes bits from either structure the
                        // alignment gets shifted. One option is to simply hardcode that these items may not be modified but we will instead shift the bytes allocations
                        // after any add, modify, or remove event to try to ensure subsequent variables do not move. It is not perfect, but it mostly keeps things where they are.
                        Controller.SetChanges();
                        break;
                    }

                case IECMemoryAllocationType.ProfibusNetworksDigitalAndAnalogInputs:
                case IECMemoryAllocationType.ProfibusNetworksDigitalAndAnalogOutputs:
                case IECMemoryAllocationType.AnalogOutputsSortedCopyOfOutputs:
                    {
                        // If we modified a start address, then we have already calculated the allocations.
                        // For allocation size changes, the reallocation will happen within the
                        // CreateCopyVariablesFromConnectedDevicesForPlacement function.
                        if (propertyChanged == "StartAddress")
                        {
                            Controller.SetChanges();
                        }

                        break;
                    }

                // these types of variables can be changed by the user
                case IECMemoryAllocationType.SupervisoryModbusServerCoilsNeverRedundant:
                case IECMemoryAllocationType.SupervisoryModbusServerInputContacts:
                case IECMemoryAllocationType.SupervisoryModbusServerInputRegisters:
                case IECMemoryAllocationType.SupervisoryModbusServerHoldingRegistersNeverRedundant:

                case IECMemoryAllocationType.SupervisoryModbusServerCoilsRedundant:
                case IECMemoryAllocationType.SupervisoryModbusServerInputStatusRedundant:
                case IECMemoryAllocationType.SupervisoryModbusServerInputRegistersRedundant:
                case IECMemoryAllocationType.SupervisoryModbusServerHoldingRegistersRedundant:
                case IECMemoryAllocationType.SupervisoryModbusServerHoldingRegistersRedundantOMV:
                case IECMemoryAllocationType.SupervisoryModbusServerHoldingRegistersRedundantRCO:

                case IECMemoryAllocationType.SupervisoryModbusServerCoilsInternalPEPB:
                case IECMemoryAllocationType.SupervisoryModbusServerCoilsInternalPEPT:
                    {
                        Controller.SetChanges();
                        break;
                    }
            }
        }

        /// <summary>
        /// Runs for every property name raised by a Modbus allocation, so both Modbus columns
        /// refresh on any of its changes.
        /// </summary>
        private void OnAllocationObjectModbus_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            this.OnPropertyChanged("ModbusAddressRange");
            this.OnPropertyChanged("ModbusStartAddress");
        }
    }
}
