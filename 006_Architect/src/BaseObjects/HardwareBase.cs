/*
 * Base data for a hardware item: id, library category, numeric category list, identification id,
 * name and localized description, all serialized through data contracts except the virtual
 * AvailableProtocols list.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.Serialization;

namespace Architect.BaseObjects
{
    [DataContract]
    public class HardwareBase : ArchitectObject
    {
        [DataMember]
        public Guid Id { get; set; }

        [DataMember]
        public String LibraryCategory { get; set; }

        [DataMember]
        [SuppressMessage("Microsoft.Usage", "CA2227:CollectionPropertiesShouldBeReadOnly", Justification = "The setter is required to correctly save/load of the property by the serializer.")]
        public IList<Int32> HardwareCategories { get; set; }

        [DataMember]
        public String DeviceIdentificationId { get; set; }

        private String name;
        [DataMember]
        public String Name
        {
            get
            {
                return name;
            }
            // A null or empty value is dropped and the old name kept; every accepted value raises
            // a change notification through the inherited OnPropertyChanged, even when it equals
            // the current one.
            set
            {
                if (IsValidName(value))
                {
                    name = value;
                    OnPropertyChanged(nameof(Name));
                }
            }
        }

        [DataMember]
        public LocalizedString Description { get; set; }

        /// <summary>
        /// Getter-only auto-property with no initializer, so it is null unless a subclass overrides
        /// it.
        /// </summary>
        public virtual List<KeyValuePair<String, String>> AvailableProtocols
        {
            get;
        }

        /// <summary>
        /// Subclasses can override this to narrow what the Name setter accepts.
        /// </summary>
        protected virtual Boolean IsValidName(String name) => !string.IsNullOrEmpty(name);
    }
}
