/*
 * Holds one language's string table, read from an element that carries a lang attribute.
 * GetLanguageStrings maps each String child's identifier to its inner text.
 * UpdateStringsCollection later merges further strings into the same table.
 */
#region Using Directives

using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Xml;
using System.Xml.XPath;

#endregion

namespace Architect.Devdesc
{
    public class Language
    {
        #region Constants

        public const string StringTagName = "String";
        public const string LangAttribute = "lang";
        #endregion

        #region Constructors
        public Language(string name, IDictionary<string, string> stringsCollection)
        {
            Name = name;
            StringsCollection = stringsCollection;
        }
        #endregion

        #region Properties

        public string Name { get; set; }
        [SuppressMessage("Microsoft.Usage", "CA2227:CollectionPropertiesShouldBeReadOnly", 
            Justification = "The setter is required to correctly save/load of the property by the serializer.")]
        public IDictionary<string, string> StringsCollection { get; set; }
        #endregion

        #region Methods

        public static Language GetFromDevdescSection(IXPathNavigable xmlElement)
        {
            XmlElement element = xmlElement as XmlElement;

            if (element != null && element.HasAttribute(LangAttribute))
            {
                string name = element.Attributes[LangAttribute].Value;
                IDictionary<string, string> stringsCollection = GetLanguageStrings(element);

                return new Language(name, stringsCollection);
            }
            return null;
        }

        /// <summary>
        /// Merging only adds keys that are new, so existing entries win. For example, merging
        /// {"a":"x","b":"y"} into {"a":"old"} leaves a as "old" and adds b. Incoming entries are
        /// not filtered here, so empty values can enter the table even though GetLanguageStrings
        /// drops them.
        /// </summary>
        public void UpdateStringsCollection(IDictionary<string, string> stringsCollection)
        {
            foreach (string key in stringsCollection.Keys)
            {
                if(!StringsCollection.ContainsKey(key))
                    StringsCollection.Add(key, stringsCollection[key]);
            }
        }

        private static IDictionary<string, string> GetLanguageStrings(IXPathNavigable xmlElement)
        {
            IDictionary<string, string> strings = new Dictionary<string, string>();

            foreach (XmlElement element in DevdescManipulator.GetElementsByTagName(xmlElement, StringTagName))
            {
                // A String element is kept only when both its identifier and its inner text are
                // non-empty. InnerText joins all nested text, and the first occurrence of an
                // identifier wins.
                if(element.HasAttribute("identifier"))
                {
                    string identifier = element.Attributes["identifier"].Value;
                    string value = element.InnerText;

                    if (!string.IsNullOrEmpty(identifier) && !string.IsNullOrEmpty(value) && !strings.ContainsKey(identifier))
                    {
                        strings.Add(identifier, value);
                    }
                }
            }
            return strings;
        }
        #endregion
    }
}
