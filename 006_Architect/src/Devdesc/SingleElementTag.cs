#region Using Directives

using System.Linq;
using System.Xml.XPath;

#endregion

namespace Architect.Devdesc
{
    /// <summary>
    /// A text element of a device description: Name is the string identifier given in its "name"
    /// attribute and DefaultValue is its text.
    /// </summary>
    public class SingleElementTag
    {
        #region Constructors

        public SingleElementTag(string name, string value)
        {
            Name = name;
            DefaultValue = value;
        }
        #endregion

        #region Properties

        public string Name { get; set; }
        public string DefaultValue { get; set; }
        #endregion

        #region Methods

        /// <summary>
        /// Reads the first tag with the given name; without a "name" attribute the result is an
        /// empty tag rather than null.
        /// </summary>
        public static SingleElementTag GetFromDevdescSection(IXPathNavigable xmlElement, string tagName)
        {
            var element = DevdescManipulator.GetElementsByTagName(xmlElement, tagName).FirstOrDefault();

            if (element != null && element.HasAttribute(DevdescManipulator.NameAttribute))
            {
                var name = element.Attributes[DevdescManipulator.NameAttribute].Value;
                var defaultValue = DevdescManipulator.GetXmlTextTag(xmlElement, tagName).FirstOrDefault();

                return new SingleElementTag(name, defaultValue);
            }

            return new SingleElementTag(string.Empty, string.Empty);
        }
        #endregion
    }
}
