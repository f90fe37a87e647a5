/*
 * Describes a hardware device that is serialized through data contracts, adding family, slot
 * count, current consumption and level to the inherited identity fields; subclasses can override
 * ProcessListMaterials to add bill-of-materials entries.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.Serialization;
using Architect.Enums;

namespace Architect.BaseObjects
{
    [DataContract]
    public class Device : HardwareBase, INotifyPropertyChanged
    {
        public Device()
        {
        }

        [DataMember]
        public Guid Family { get; set; }

        [DataMember]
        public Int32 NumberOfSlots { get; set; }

        [DataMember]
        public Int32 CurrentConsumption { get; set; }

        [DataMember]
        public LevelType Level { get; set; }

        /// <summary>
        /// Gives an empty string while Name is null, otherwise the name and the
        /// localized-or-default description on two lines.
        /// </summary>
        public override string ToString()
        {
            return Name == null ? string.Empty : Name + "\n" + Description.LocalizedOrDefault;
        }

        /// <summary>
        /// Performs data processing for the list of materials (Bill of Materials).
        /// </summary>
        public virtual void ProcessListMaterials(List<Product> products)
        {
        }
    }
}
