/*
 * Reads one devdesc parameter element into a HardwareParameter. The result holds either a plain
 * default string or, when no Default text is found, a dictionary of nested default-value tags
 * built from the Default element. The constructor chosen decides which of DefaultValue and
 * DefaultValueElements is set; the other stays null.
 */
#region Using Directives

using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System.Xml;
using System.Xml.XPath;

#endregion

namespace Architect.Devdesc
{
    public class HardwareParameter
    {
        #region Constructors

        public HardwareParameter(long parameterId, SingleElementTag name, SingleElementTag description, string defaultValue, string type)
        {
            ParameterId = parameterId;
            NameTag = name;
            DescriptionTag = description;
            DefaultValue = defaultValue;
            ParameterType = type;
        }

        /// <summary>
        /// This constructor is for structured defaults and leaves DefaultValue null.
        /// DefaultValueElements has a private setter, and this constructor is the only code shown
        /// that sets it.
        /// </summary>
        public HardwareParameter(long parameterId, SingleElementTag name, SingleElementTag description, IDictionary<string, SingleElementTag> defaultValueElements, string type)
        {
            ParameterId = parameterId;
            NameTag = name;
            DescriptionTag = description;
            DefaultValueElements = defaultValueElements;
            ParameterType = type;
        }
        #endregion

        #region Properties

        public long ParameterId { get; set; }
        public SingleElementTag NameTag { get; set; }
        public SingleElementTag DescriptionTag { get; set; }
        public string DefaultValue { get; set; }
        public string ParameterType { get; set; }
        public IDictionary<string, SingleElementTag> DefaultValueElements { get; private set; }
        #endregion

        #region Methods

        public static HardwareParameter GetFromDevdescSection(IXPathNavigable xmlElement)
        {
            XmlElement element = xmlElement as XmlElement;

            if (element != null)
            {
                // A missing ParameterId attribute gives 0, while a non-numeric one makes
                // Convert.ToInt64 throw.
                long parameterId = element.HasAttribute("ParameterId")
                    ? Convert.ToInt64(element.Attributes["ParameterId"].Value, System.Globalization.CultureInfo.InvariantCulture)
                    : 0;
                SingleElementTag name = SingleElementTag.GetFromDevdescSection(element, "Name");
                SingleElementTag description = SingleElementTag.GetFromDevdescSection(element, "Description");
                string defaultValue = DevdescManipulator.GetXmlTextTag(element, "Default").FirstOrDefault();
                // The regex removes every run of word characters followed by a colon, so a type
                // such as "std:INT" becomes "INT". Without a type attribute the type is an empty
                // string.
                string type = element.HasAttribute("type")
                    ? Regex.Replace(element.Attributes["type"].Value, @"\w{1,}:", string.Empty)
                    : string.Empty;

                // Null or empty Default text selects the structured path. That path takes the
                // first Default element, or null if there is none, and passes it to
                // GetDefaultValueElements.
                if (!string.IsNullOrEmpty(defaultValue))
                {
                    return new HardwareParameter(parameterId, name, description, defaultValue, type);
                }
                else
                {
                    var DefaultValueTag = DevdescManipulator.GetElementsByTagName(element, "Default").FirstOrDefault();
                    var defaultValueElements = DevdescManipulator.GetDefaultValueElements(DefaultValueTag);

                    return new HardwareParameter(parameterId, name, description, defaultValueElements, type);
                }
            }
            return null;
        }
        #endregion
    }
}
