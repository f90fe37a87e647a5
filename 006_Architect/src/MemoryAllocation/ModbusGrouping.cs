using System.Runtime.Serialization;

using Architect.Properties;

namespace Architect.MemoryAllocation
{
    /// <summary>
    /// The groups of the channel variables that the supervisory Modbus server maps.
    /// </summary>
    [DataContract]
    public class ModbusGrouping : AllocationGroupingBase
    {
        public override string Name => TabularView.GenAlloc_SupervisoryModbusServerVarAllocation;
    }
}
