/*
 * Builds an enumeration definition from a devdesc XML element. GetFromDevdescSection reads the
 * name and the optional base type from the element's attributes. GetEnumTypeValues then walks the
 * element's Enum children and turns each one into an EnumTypeValue keyed by its identifier. An
 * input that is not an XmlElement, or that lacks a name attribute, yields null instead of an
 * EnumType.
 */
#region Using Directives
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Xml;
using System.Xml.XPath;
#endregion

namespace Architect.Devdesc
{
    public class EnumType
    {
        #region Constants

        public const string EnumTagName = "Enum";
        public const string ValueTagName = "Value";
        public const string BasetypeAttribute = "basetype";
        #endregion

        #region Constructors

        public EnumType(string name, string baseType, IDictionary<string, EnumTypeValue> enumValues)
        {
            Name = name;
            BaseType = baseType;
            EnumValues = enumValues;
        }
        #endregion

        #region Properties

        public string Name { get; set; }
        public string BaseType { get; set; }
        [SuppressMessage("Microsoft.Usage", "CA2227:CollectionPropertiesShouldBeReadOnly", 
            Justification = "The setter is required to correctly save/load of the property by the serializer.")]
        public IDictionary<string, EnumTypeValue> EnumValues { get; set; }
        #endregion

        #region Methods

        public static EnumType GetFromDevdescSection(IXPathNavigable xmlElement)
        {
            XmlElement element = xmlElement as XmlElement;

            if (element != null && element.HasAttribute("name"))
            {
                string name = element.Attributes["name"].Value;
                // A missing basetype attribute gives an empty string rather than null.
                string baseType = element.HasAttribute(BasetypeAttribute)
                    ? element.Attributes[BasetypeAttribute].Value
                    : string.Empty;
                IDictionary<string, EnumTypeValue> enumValues = GetEnumTypeValues(element);

                return new EnumType(name, baseType, enumValues);
            }
            return null;
        }

        private static IDictionary<string, EnumTypeValue> GetEnumTypeValues(IXPathNavigable xmlElement)
        {
            IDictionary<string, EnumTypeValue> enumValues = new Dictionary<string, EnumTypeValue>();

            // Each Enum element is read for its identifier, the text of its first Value child
            // (null when there is none) and its VisibleName tag. Enum elements without an
            // identifier attribute are skipped.
            foreach (XmlElement element in DevdescManipulator.GetElementsByTagName(xmlElement, EnumTagName))
            {
                if (element.HasAttribute("identifier"))
                {
                    string name = element.Attributes["identifier"].Value;
                    string value = DevdescManipulator.GetXmlTextTag(element, ValueTagName).FirstOrDefault();
                    var visibleName = SingleElementTag.GetFromDevdescSection(element, "VisibleName");
                    EnumTypeValue enumTypeValue = new EnumTypeValue(name, value, visibleName);

                    // The first entry with a given identifier wins. A later duplicate, or an entry
                    // whose identifier is empty, is dropped silently, so if two Enum elements are
                    // both identified "A", only the first appears in the dictionary.
                    if (!string.IsNullOrEmpty(enumTypeValue.Name) && !enumValues.ContainsKey(enumTypeValue.Name))
                    {
                        enumValues.Add(enumTypeValue.Name, enumTypeValue);
                    }
                }
            }
            return enumValues;
        }
        #endregion
    }
}
