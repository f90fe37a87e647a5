using System.Collections.Generic;
using System.Runtime.Serialization;

using Architect.Enums;

namespace Architect.MemoryAllocation
{
    /// <summary>
    /// The Modbus range of a supervisory Modbus server area, the parent of the mappings of the
    /// allocations inside the area.
    /// </summary>
    [DataContract]
    public class ModbusMappings : ModbusMappingsAllocation
    {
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
