using System.Collections.Generic;
using System.Runtime.Serialization;

using Architect.Enums;

namespace Architect.MemoryAllocation
{
    /// <summary>
    /// The Modbus range of a supervisory Modbus server area, holding the mappings of the
    /// allocations inside the area in their order. The list is not serialized: SetReferences of
    /// the allocations fills it again.
    /// </summary>
    [DataContract]
    public class ModbusMappings : ModbusMappingsAllocation
    {
        private List<ModbusMappingsAllocation> mappingsAllocations;

        public List<ModbusMappingsAllocation> MappingsAllocations
        {
            get
            {
                if (mappingsAllocations == null) mappingsAllocations = new List<ModbusMappingsAllocation>();
                return mappingsAllocations;
            }
        }

        /// <summary>
        /// Where the next mapping inside the range goes while the addresses are worked out.
        /// </summary>
        internal int NextMappingAddress { get; set; }

        internal override void Place(Dictionary<ModbusDataType, int> nextAddresses)
        {
            base.Place(nextAddresses);
            NextMappingAddress = StartAddress;
        }
    }
}
