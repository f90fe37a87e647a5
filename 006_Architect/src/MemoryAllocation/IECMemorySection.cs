using System.Runtime.Serialization;

using Architect.Enums;
using Architect.IECLanguageManager;

namespace Architect.MemoryAllocation
{
    /// <summary>
    /// One IEC memory section (%I, %Q or %M): the allocation of all its bytes, starting at byte 0,
    /// whose children are the areas of the section.
    /// </summary>
    [DataContract]
    public class IECMemorySection : IECMemoryAllocation
    {
        public IECMemorySection(IECMemorySectionType sectionType, int size)
        {
            SectionType = sectionType;
            Size = size;
            DataType = IECDataType.BYTE;
        }

        [DataMember]
        public IECMemorySectionType SectionType { get; private set; }

        public override IECMemorySection MemorySection => this;
    }
}
