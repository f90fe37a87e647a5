/*
 * Ties an IEC memory allocation to the Modbus mapping that gives it addresses. The setter links
 * the mapping back to this allocation. SetReferences adds the mapping to the parent allocation's
 * ModbusMappings range before the base pass runs. PlaceMappings passes the shared next-address
 * table, one entry per Modbus data type, to the mapping's Place. NotifyAddresses raises change
 * notices only when the placed Modbus range differs from the last one it announced.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;

using Architect.Enums;

namespace Architect.MemoryAllocation
{
    /// <summary>
    /// An allocation that the supervisory Modbus server maps to Modbus addresses.
    /// </summary>
    [DataContract]
    public class IECMemoryAllocationModbus : IECMemoryAllocation
    {
        private ModbusMappingsAllocation modbusMappingsAllocation;
        /// <summary>
        /// The last start and end that NotifyAddresses announced. It compares them with the
        /// mapping's current range, so an unchanged range raises no notices.
        /// </summary>
        private int notifiedMappingStartAddress;
        private int notifiedMappingEndAddress;

        [DataMember]
        public ModbusMappingsAllocation ModbusMappingsAllocation
        {
            get { return modbusMappingsAllocation; }
            set
            {
                modbusMappingsAllocation = value;
                // Quantity is 0 while the mapping's Allocation is null, and MinimumAddress reaches
                // the memory through it.
                modbusMappingsAllocation.Allocation = this;
            }
        }

        public override void SetReferences(IECMemory memory)
        {
            if (Parent is IECMemoryAllocationModbus parent && parent.ModbusMappingsAllocation is ModbusMappings parentMappings)
            {
                ModbusMappingsAllocation.Parent = parentMappings;
                // The Contains check keeps the mapping in the parent's list only once when
                // SetReferences runs again.
                if (!parentMappings.MappingsAllocations.Contains(ModbusMappingsAllocation))
                {
                    parentMappings.MappingsAllocations.Add(ModbusMappingsAllocation);
                }
            }

            base.SetReferences(memory);
        }

        internal override void PlaceMappings(Dictionary<ModbusDataType, int> nextModbusAddresses)
        {
            ModbusMappingsAllocation.Place(nextModbusAddresses);
        }

        /// <summary>
        /// Also announces a move of the Modbus range, with AvailableBytes for the free range at its end.
        /// </summary>
        internal override void NotifyAddresses()
        {
            base.NotifyAddresses();
            if (notifiedMappingStartAddress != ModbusMappingsAllocation.StartAddress || notifiedMappingEndAddress != ModbusMappingsAllocation.EndAddress)
            {
                notifiedMappingStartAddress = ModbusMappingsAllocation.StartAddress;
                notifiedMappingEndAddress = ModbusMappingsAllocation.EndAddress;
                OnPropertyChanged(nameof(ModbusMappingsAllocation));
                OnPropertyChanged(nameof(AvailableBytes));
            }
        }
    }
}
