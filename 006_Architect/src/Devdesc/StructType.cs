/*
 * Reads a structure type definition. StructType.GetFromDevdescSection takes the name attribute,
 * and GetStructComponents turns each Component child into a StructTypeComponent keyed by its
 * identifier and carrying its type text and VisibleName tag. An input that is not an XmlElement,
 * or that lacks a name attribute, gives null.
 */
#region Using Directives

using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Xml;
using System.Xml.XPath;
#endregion

namespace Architect.Devdesc
{
    /// <summary>
    /// One member of a structure: its identifier, the text of its type attribute (empty when the
    /// attribute is absent) and its VisibleName tag.
    /// </summary>
    public class StructTypeComponent
    {
        public StructTypeComponent(string name, string type, SingleElementTag visibleName)
        {
            Name = name;
            ComponentType = type;
            VisibleName = visibleName;
        }

        public string Name { get; set; }
        public string ComponentType { get; set; }
        public SingleElementTag VisibleName { get; set; }
    }

    public class StructType
    {
        #region Constants

        public const string ComponentTagName = "Component";

        #endregion

        #region Constructors

        public StructType(string name, IDictionary<string, StructTypeComponent> structComponents)
        {
            Name = name;
            StructComponents = structComponents;
        }
        #endregion

        #region Properties

        public string Name { get; set; }
        [SuppressMessage("Microsoft.Usage", "CA2227:CollectionPropertiesShouldBeReadOnly", 
            Justification = "The setter is required to correctly save/load of the property by the serializer.")]
        public IDictionary<string, StructTypeComponent> StructComponents { get; set; }
        #endregion

        #region Methods

        public static StructType GetFromDevdescSection(IXPathNavigable xmlElement)
        {
            XmlElement element = xmlElement as XmlElement;

            // Only the attribute's presence is checked, so an empty name still yields a StructType
            // whose Name is "".
            if (element != null && element.HasAttribute("name"))
            {
                string name = element.Attributes["name"].Value;
                IDictionary<string, StructTypeComponent> structComponents = GetStructComponents(element);

                return new StructType(name, structComponents);
            }
            return null;
        }

        private static IDictionary<string, StructTypeComponent> GetStructComponents(IXPathNavigable xmlElement)
        {
            IDictionary<string, StructTypeComponent> structComponents = new Dictionary<string, StructTypeComponent>();

            foreach (XmlElement element in DevdescManipulator.GetElementsByTagName(xmlElement, ComponentTagName))
            {
                if (element.HasAttribute("identifier"))
                {
                    string name = element.Attributes["identifier"].Value;
                    // The type text is stored unchanged; no prefix stripping is applied here,
                    // unlike in HardwareParameter.
                    string type = element.HasAttribute("type") ? element.Attributes["type"].Value : string.Empty;
                    var visibleName = SingleElementTag.GetFromDevdescSection(element, "VisibleName");
                    StructTypeComponent structTypeComponent = new StructTypeComponent(name, type, visibleName);

                    // Duplicates keep the first component. For Component identifiers "x", "y", "x"
                    // the dictionary holds two entries, with the first "x". Components with empty
                    // identifiers are dropped.
                    if (!string.IsNullOrEmpty(structTypeComponent.Name) && !structComponents.ContainsKey(structTypeComponent.Name))
                    {
                        structComponents.Add(structTypeComponent.Name, structTypeComponent);
                    }
                }
            }
            return structComponents;
        }
        #endregion
    }
}
