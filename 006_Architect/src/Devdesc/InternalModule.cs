/*
 * Builds an InternalModule description from a module element together with the element of the
 * device that contains it. The module's id, its order-number name and its description come from
 * the module element, and its category comes from the first category of its DeviceInfo. Slot count
 * and current consumption are looked up under the module's order number in the structured default
 * of the AvailableInternalModules parameter on the parent device's DP slave interface. Diagnostic
 * type and size come from the parent's DPSlave module entry whose Id equals the last
 * underscore-separated part of the ModuleId.
 */
#region Using Directives

using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Runtime.Serialization;
using System.Xml;
using System.Xml.XPath;

#endregion

namespace Architect.Devdesc
{
    [DataContract]
    public class InternalModule
    {
        #region Constants

        public const string ModuleIdTagName = "ModuleId";
        public const string DpModulesTagName = "DPModules";
        public const string CurrentConsumptionAttributeName = "CurrentConsumption";
        public const string SlotSizeAttributeName = "SlotSize";
        #endregion

        #region Constructors
        public InternalModule(string moduleId, SingleElementTag name, SingleElementTag description, int hardwareCategory, int numberOfSlots, 
            int currentConsumption, string diagnosticType, int diagnosticSize, IList<HardwareInterface> interfaces)
        {
            ModuleId = moduleId;
            NameTag = name;
            DescriptionTag = description;
            HardwareCategory = hardwareCategory;
            NumberOfSlots = numberOfSlots;
            CurrentConsumption = currentConsumption;
            DiagnosticType = diagnosticType;
            DiagnosticSize = diagnosticSize;
            Interfaces = interfaces;
        }
        #endregion

        #region Properties

        public string ModuleId { get; set; }
        public SingleElementTag NameTag { get; set; }
        public SingleElementTag DescriptionTag { get; set; }
        public int HardwareCategory { get; set; }
        public int NumberOfSlots { get; set; }
        public int CurrentConsumption { get; set; }
        public string DiagnosticType { get; set; }
        public int DiagnosticSize { get; set; }
        [SuppressMessage("Microsoft.Usage", "CA2227:CollectionPropertiesShouldBeReadOnly", 
            Justification = "The setter is required to correctly save/load of the property by the serializer.")]
        public IList<HardwareInterface> Interfaces { get; set; }
        #endregion

        #region Methods

        /// <summary>
        /// xmlElement is the module's own element. parentXmlElement is the device element that is
        /// searched both for the DP slave interface and for the DPSlave/DPModules/Module entries.
        /// </summary>
        public static InternalModule GetFromDevdescSection(IXPathNavigable xmlElement, IXPathNavigable parentXmlElement)
        {
            XmlElement element = xmlElement as XmlElement;

            if (element != null)
            {
                XmlElement deviceInfoElement = DevdescManipulator.GetElementsByTagName(xmlElement, "DeviceInfo").FirstOrDefault();
                string moduleId = DevdescManipulator.GetXmlTextTag(element, ModuleIdTagName).FirstOrDefault();
                SingleElementTag nameTag = SingleElementTag.GetFromDevdescSection(element, "OrderNumber");
                // Only the text before the first space is kept, so an order number "ABC 123"
                // becomes "ABC". This shortened value is both the NameTag default and the key for
                // the slot and current lookups below.
                nameTag.DefaultValue = nameTag.DefaultValue.Split(' ').FirstOrDefault();
                SingleElementTag descriptionTag = SingleElementTag.GetFromDevdescSection(element, "Description");
                // An empty category sequence gives a hardware category of 0.
                int hardwareCategory = DevdescManipulator.GetCategories(deviceInfoElement).ToList().FirstOrDefault();
                var interfaces = DevdescManipulator.GetInterfaces(element).ToList();
                // Only the first parent interface whose HardwareCategory equals
                // ModuleFamily.DP_Slave is used. When there is none this is null, and both lookups
                // below return 0.
                var profibusSlaveInterface = DevdescManipulator.GetDeviceInterfaces(parentXmlElement).Where(hardwareInterface => hardwareInterface.HardwareCategory == (int)ModuleFamily.DP_Slave).FirstOrDefault();
                int numberOfSlots = GetInternalModuleSlots(profibusSlaveInterface, nameTag.DefaultValue);
                int currentConsumption = GetInternalModuleCurrentConsumption(profibusSlaveInterface, nameTag.DefaultValue);
                // For a ModuleId "A_B_7" the diagnostics id is "7", while a ModuleId without
                // underscores is used whole.
                string diagnosticsId = moduleId.Contains("_")
                    ? moduleId.Split('_').Last()
                    : moduleId;
                // Module Ids are compared case-sensitively with the invariant culture. The result
                // is the first Diagnostic element found across the matching Module elements, or
                // null when none matches.
                var diagnosticElement = DevdescManipulator.GetElementsByTagName(parentXmlElement, "DPSlave", DpModulesTagName, "Module")
                    .Where(element1 => element1.HasAttribute("Id") && element1.Attributes["Id"].Value.Equals(diagnosticsId, System.StringComparison.InvariantCulture))
                    .SelectMany(element1 => DevdescManipulator.GetElementsByTagName(element1, "Diagnostic"), (element1, tag) => tag)
                    .FirstOrDefault();
                string diagnosticType = DevdescManipulator.GetDiagnosticType(diagnosticElement);
                int diagnosticSize = DevdescManipulator.GetDiagnosticSize(diagnosticElement);

                return new InternalModule(moduleId, nameTag, descriptionTag, hardwareCategory, numberOfSlots, currentConsumption, diagnosticType,
                    diagnosticSize, interfaces);
            }
            return null;
        }

        /// <summary>
        /// A value is found only when every step holds: the interface is not null, it has the
        /// AvailableInternalModules parameter, that parameter's default elements contain
        /// moduleName, that entry is a RecursiveElementTag, and its children include a SlotSize
        /// tag. Any missing step returns 0, and text that is found but is not numeric makes
        /// int.Parse throw.
        /// </summary>
        public static int GetInternalModuleSlots(HardwareInterface profibusSlaveInterface, string moduleName)
        {
            int slots = 0;

            if (profibusSlaveInterface != null && profibusSlaveInterface.Parameters.TryGetValue((long)ParameterId.AvailableInternalModules,
                out HardwareParameter availableInternalModulesParameter) &&
                availableInternalModulesParameter.DefaultValueElements
                .TryGetValue(moduleName, out SingleElementTag defaultValueElement) &&
                defaultValueElement is RecursiveElementTag recursiveDefaultValueElement &&
                recursiveDefaultValueElement.DefaultValue.TryGetValue(SlotSizeAttributeName, out SingleElementTag slotsValueTag))
            {
                slots = int.Parse(slotsValueTag.DefaultValue, System.Globalization.CultureInfo.InvariantCulture);
            }

            return slots;
        }

        /// <summary>
        /// Follows the same lookup chain as GetInternalModuleSlots but ends at the
        /// CurrentConsumption tag; any missing step gives 0.
        /// </summary>
        private static int GetInternalModuleCurrentConsumption(HardwareInterface profibusSlaveInterface, string moduleName)
        {
            int currentConsumption = 0;

            if (profibusSlaveInterface != null && profibusSlaveInterface.Parameters.TryGetValue((long)ParameterId.AvailableInternalModules,
                out HardwareParameter availableInternalModulesParameter) &&
                availableInternalModulesParameter.DefaultValueElements
                .TryGetValue(moduleName, out SingleElementTag defaultValueElement) &&
                defaultValueElement is RecursiveElementTag recursiveDefaultValueElement &&
                recursiveDefaultValueElement.DefaultValue.TryGetValue(CurrentConsumptionAttributeName, out SingleElementTag currentConsumptionValueTag))
            {
                currentConsumption = int.Parse(currentConsumptionValueTag.DefaultValue, System.Globalization.CultureInfo.InvariantCulture);
            }

            return currentConsumption;
        }
        #endregion
    }
}
