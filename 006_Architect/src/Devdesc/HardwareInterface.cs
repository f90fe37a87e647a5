/*
 * Turns a devdesc interface element into a HardwareInterface. Numeric and boolean attributes are
 * parsed with the invariant culture, and the interface name comes from the first InterfaceName
 * text. GetInterfaceParameters collects the element's parameter elements through
 * HardwareParameter.GetFromDevdescSection into a dictionary keyed by parameter id. An input that
 * is not an XmlElement yields null.
 */
#region Using Directives

using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.Linq;
using System.Runtime.Serialization;
using System.Xml;
using System.Xml.XPath;

#endregion

namespace Architect.Devdesc
{
    [DataContract]
    public class HardwareInterface
    {
        #region Constants

        public const string InterfaceNameTagName = "InterfaceName";
        public const string ConnectorIdAttribute = "connectorId";
        public const string ExplicitAttribute = "explicit";
        public const string ModuleTypeAttribute = "moduleType";
        #endregion

        #region Constructors

        public HardwareInterface(int connectorId, bool isExplicit, int hardwareCategory, string name, 
            IDictionary<long, HardwareParameter> parameters)
        {
            ConnectorId = connectorId;
            IsExplicit = isExplicit;
            HardwareCategory = hardwareCategory;
            Name = name;
            Parameters = parameters;
        }
        #endregion

        #region Properties

        public int ConnectorId { get; set; }
        public bool IsExplicit { get; set; }
        public int HardwareCategory { get; set; }
        public string Name { get; set; }
        [SuppressMessage("Microsoft.Usage", "CA2227:CollectionPropertiesShouldBeReadOnly", 
            Justification = "The setter is required to correctly save/load of the property by the serializer.")]
        public IDictionary<long, HardwareParameter> Parameters { get; set; }
        #endregion

        #region Methods

        public static HardwareInterface GetFromDevdescSection(IXPathNavigable xmlElement)
        {
            XmlElement element = xmlElement as XmlElement;

            if (element != null)
            {
                // A missing attribute falls back to 0 or false. A value that is present but is not
                // a number, or for explicit is not "true" or "false" in any letter case, makes
                // Convert throw a FormatException that propagates to the caller.
                int connectorId = element.HasAttribute(ConnectorIdAttribute)
                    ? Convert.ToInt32(element.Attributes[ConnectorIdAttribute].Value, CultureInfo.InvariantCulture)
                    : 0;
                bool isExplicit = element.HasAttribute(ExplicitAttribute)
                    ? Convert.ToBoolean(element.Attributes[ExplicitAttribute].Value, CultureInfo.InvariantCulture)
                    : false;
                // The moduleType attribute becomes HardwareCategory, which InternalModule compares
                // with ModuleFamily.DP_Slave to pick the DP slave interface of a device.
                int hardwareCategory = element.HasAttribute(ModuleTypeAttribute)
                    ? Convert.ToInt32(element.Attributes[ModuleTypeAttribute].Value, CultureInfo.InvariantCulture)
                    : 0;
                // Name is null when the element has no InterfaceName text.
                string name = DevdescManipulator.GetXmlTextTag(element, InterfaceNameTagName).FirstOrDefault();
                IDictionary<long, HardwareParameter> parameters = GetInterfaceParameters(element);

                return new HardwareInterface(connectorId, isExplicit, hardwareCategory, name, parameters);
            }
            return null;
        }

        private static IDictionary<long, HardwareParameter> GetInterfaceParameters(IXPathNavigable xmlElement)
        {
            IDictionary<long, HardwareParameter> moduleParameters = new Dictionary<long, HardwareParameter>();

            // Parameter elements that HardwareParameter returns null for are skipped, and only the
            // first parameter for each ParameterId is kept. Because a missing ParameterId
            // attribute gives 0, two parameters without ids leave only the first in the
            // dictionary.
            foreach (XmlElement element in DevdescManipulator.GetParameterElements(xmlElement))
            {
                HardwareParameter parameter = HardwareParameter.GetFromDevdescSection(element);

                if (parameter != null && !moduleParameters.ContainsKey(parameter.ParameterId))
                {
                    moduleParameters.Add(parameter.ParameterId, parameter);
                }
            }
            return moduleParameters;
        }
        #endregion
    }
}
