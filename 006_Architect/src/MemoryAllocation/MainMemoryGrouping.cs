using System.Runtime.Serialization;

using Architect.Properties;

namespace Architect.MemoryAllocation
{
    /// <summary>
    /// The groups of the %I, %Q and %M areas and of the areas inside them.
    /// </summary>
    [DataContract]
    public class MainMemoryGrouping : AllocationGroupingBase
    {
        public override string Name => TabularView.GenAlloc_IQMVarAllocation;
    }
}
