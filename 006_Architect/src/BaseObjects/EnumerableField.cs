/*
 * Holds a name/value pair with a localized description, serializable through data contracts; it
 * can be built from a plain name or from a LocalizedString whose default value becomes the plain
 * name.
 */
using System;
using System.Runtime.Serialization;

namespace Architect.BaseObjects
{
    [DataContract]
    public class EnumerableField
    {
        public EnumerableField(String name, String value, LocalizedString description)
        {
            Name = name;
            Value = value;
            Description = description;
        }

        /// <summary>
        /// Name is copied from the default value once, so it does not follow later changes to
        /// localizedName; the other constructor leaves LocalizedName null.
        /// </summary>
        public EnumerableField(LocalizedString localizedName, String value, LocalizedString description)
        {
            Name = localizedName.DefaultValue;
            LocalizedName = localizedName;
            Value = value;
            Description = description;
        }

        [DataMember]
        public String Name { get; set; }

        [DataMember]
        public LocalizedString LocalizedName { get; set; }

        [DataMember]
        public String Value { get; set; }

        [DataMember]
        public LocalizedString Description { get; set; }

        /// <summary>
        /// For example "Speed: Transfer rate" when Name is "Speed" and the description resolves to
        /// "Transfer rate".
        /// </summary>
        public override string ToString()
        {
            return Name == null ? string.Empty : $"{Name}: {Description.LocalizedOrDefault}";
        }
    }
}
