/*
 * A catalog device that adds version, product model, interfaces, internal modules, language
 * tables, struct and enum types, and redundancy and diagnostic settings to Device. The Update
 * methods merge extra interfaces, structs and enums into the collections already set on the
 * device, and DetailedDescription combines name, optional version and description into display
 * text.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.Serialization;
using Architect.Devdesc;
using Architect.Enums;

namespace Architect.BaseObjects.Library
{
    [DataContract]
    public class LibraryDevice : Device, INotifyPropertyChanged
    {
        public LibraryDevice()
        {
        }

        public LibraryDeviceType DeviceType { get; set; }

        public String DeviceVersion { get; set; }

        public ProductModel ProductModel { get; set; }

        /// <summary>
        /// With DeviceVersion "2.1" the first line is the name followed by "(Device Version: 2.1)"
        /// and the second is the localized-or-default description; a null or empty version leaves
        /// just the name on the first line.
        /// </summary>
        public String DetailedDescription =>
            string.Join(
                Environment.NewLine,
                string.IsNullOrEmpty(DeviceVersion)
                    ? Name
                    : string.Join(
                        " ",
                        Name,
                        FormatDeviceVersion()),
                    Description.LocalizedOrDefault);

        [SuppressMessage("Microsoft.Usage", "CA2227:CollectionPropertiesShouldBeReadOnly", Justification = "The setter is required to correctly save/load of the property by the serializer.")]
        public IList<HardwareInterface> Interfaces { get; set; }

        [SuppressMessage("Microsoft.Usage", "CA2227:CollectionPropertiesShouldBeReadOnly", Justification = "The setter is required to correctly save/load of the property by the serializer.")]
        public IList<InternalModule> InternalModules { get; set; }

        [SuppressMessage("Microsoft.Usage", "CA2227:CollectionPropertiesShouldBeReadOnly", Justification = "The setter is required to correctly save/load of the property by the serializer.")]
        public IDictionary<String, Language> Languages { get; set; }

        [SuppressMessage("Microsoft.Usage", "CA2227:CollectionPropertiesShouldBeReadOnly", Justification = "The setter is required to correctly save/load of the property by the serializer.")]
        public IDictionary<String, StructType> StructTypes { get; set; }

        [SuppressMessage("Microsoft.Usage", "CA2227:CollectionPropertiesShouldBeReadOnly", Justification = "The setter is required to correctly save/load of the property by the serializer.")]
        public IDictionary<String, EnumType> EnumTypes { get; set; }

        public Boolean IsRedundant { get; set; }

        public RedundancyType RedundancyType { get; set; }

        public String DiagnosticType { get; set; }

        public Int32 DiagnosticSize { get; set; }

        /// <summary>
        /// Appends only when Interfaces is a List&lt;HardwareInterface&gt;; any other IList
        /// implementation, or a null argument, leaves it unchanged, and no duplicate check is made.
        /// </summary>
        public void UpdateInterfaces(IEnumerable<HardwareInterface> additionalInterfaces)
        {
            if (Interfaces != null && additionalInterfaces != null)
            {
                (Interfaces as List<HardwareInterface>)?.AddRange(additionalInterfaces);
            }
        }

        public void UpdateStructs(IEnumerable<StructType> additionalStructTypes)
        {
            // An entry already stored under the same name wins, including one added earlier in the
            // same batch, so existing definitions are never replaced; a null on either side makes
            // this a no-op.
            if (StructTypes != null && additionalStructTypes != null)
            {
                foreach (var type in additionalStructTypes)
                {
                    if (!StructTypes.ContainsKey(type.Name))
                    {
                        StructTypes.Add(type.Name, type);
                    }
                }
            }
        }

        public void UpdateEnums(IEnumerable<EnumType> additionalEnumTypes)
        {
            // Same first-wins merge as UpdateStructs, keyed by EnumType.Name.
            if (EnumTypes != null && additionalEnumTypes != null)
            {
                foreach (var type in additionalEnumTypes)
                {
                    if (!EnumTypes.ContainsKey(type.Name))
                    {
                        EnumTypes.Add(type.Name, type);
                    }
                }
            }
        }

        private String FormatDeviceVersion() => string.Format(
                "({0})",
                string.Join(" ",
                    "Device Version:",
                    DeviceVersion));
    }
}
