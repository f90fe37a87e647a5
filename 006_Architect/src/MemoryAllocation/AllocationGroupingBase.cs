using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Architect.MemoryAllocation
{
    [DataContract]
    public class AllocationGroupingBase
    {
        [DataMember]
        public List<IECMemoryAllocationGroup> Groups { get; private set; } = new List<IECMemoryAllocationGroup>();
        public virtual string Name { get { return ""; } }

        /// <summary>
        /// Call after loading so every group rebuilds its allocations from the saved ids.
        /// </summary>
        public void SetReferences(IECMemory memory)
        {
            Groups.ForEach(group =>
            {
                group.SetReferences(memory);
            });
        }
    }
}
