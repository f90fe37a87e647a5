namespace Architect.Devdesc
{
    using Architect.ArchitectureLevels.DeviceComponents;
    using Architect.BaseObjects;
    using Architect.BaseObjects.Library;
    using Architect.Enums;
    using Architect.Networks;
    using System;
    using System.Collections.Generic;
    using System.Diagnostics.CodeAnalysis;
    using System.Globalization;
    using System.IO;
    using System.Linq;
    using System.Text.RegularExpressions;
    using System.Xml;
    using System.Xml.XPath;

    /// <summary>
    /// Provides a manipulator object to access the content of the devdesc files
    /// </summary>
    public static class DevdescManipulator
    {
        #region Public Constants

        /// <summary>
        /// Looks for the Devices directory
        /// </summary>
        public const string DevicesDirectoryName = "Devices";

        /// <summary>
        /// Name of the devdesc file
        /// </summary>
        public const string DefaultDevdescFileName = "device.xml";

        /// <summary>
        /// Gets the pattern where search devdesc files
        /// </summary>
        public const string DevdescFilePattern = "*.devdesc.xml";

        /// <summary>
        /// Defines the namespace pattern
        /// </summary>
        public const string NamespacePattern = @"\w{1,}:";

        /// <summary>
        /// Category xml tag
        /// </summary>
        public const string CategoryTagName = "Category";

        /// <summary>
        /// Custom xml tag
        /// </summary>
        public const string CustomTagName = "Custom";

        /// <summary>
        /// Device xml tag
        /// </summary>
        public const string DeviceTagName = "Device";

        /// <summary>
        /// Device information xml tag
        /// </summary>
        public const string DeviceInfoTagName = "DeviceInfo";

        /// <summary>
        /// DeviceIdentification xml tag
        /// </summary>
        public const string DeviceIdentificationTagName = "DeviceIdentification";

        /// <summary>
        /// Type xml tag
        /// </summary>
        public const string TypeTagName = "Type";

        /// <summary>
        /// Connector xml tag
        /// </summary>
        public const string ConnectorTagName = "Connector";

        /// <summary>
        /// Modules xml tag
        /// </summary>
        public const string ModulesTagName = "Modules";

        /// <summary>
        /// Module xml tag
        /// </summary>
        public const string ModuleTagName = "Module";

        /// <summary>
        /// Name xml tag
        /// </summary>
        public const string NameTagName = "Name";

        /// <summary>
        /// Description xml tag
        /// </summary>
        public const string DescriptionTagName = "Description";

        /// <summary>
        /// Default xml tag
        /// </summary>
        public const string DefaultTagName = "Default";

        /// <summary>
        /// Parameter xml tag
        /// </summary>
        public const string ParameterTagName = "Parameter";

        /// <summary>
        /// Id xml tag
        /// </summary>
        public const string IdTagName = "Id";

        /// <summary>
        /// Version xml tag
        /// </summary>
        public const string VersionTagName = "Version";

        /// <summary>
        /// VisibleName xml tag
        /// </summary>
        public const string VisibleNameTagName = "VisibleName";

        /// <summary>
        /// Strings xml tag
        /// </summary>
        public const string StringsTagName = "Strings";

        /// <summary>
        /// Language xml tag
        /// </summary>
        public const string LanguageTagName = "Language";

        /// <summary>
        /// Types xml tag
        /// </summary>
        public const string TypesTagName = "Types";

        /// <summary>
        /// EnumType xml tag
        /// </summary>
        public const string EnumTypeTagName = "EnumType";

        /// <summary>
        /// StructType xml tag
        /// </summary>
        public const string StructTypeTagName = "StructType";

        /// <summary>
        /// OrderNumber xml tag
        /// </summary>
        public const string OrderNumberTagName = "OrderNumber";

        /// <summary>
        /// Diagnostic tag for input connector
        /// </summary>
        public const string DiagnosticTagName = "Diagnostic";

        /// <summary>
        /// DPSlave xml tag
        /// </summary>
        public const string DpSlaveTagName = "DPSlave";

        /// <summary>
        /// Defines the 'ParameterId' attribute name
        /// </summary>
        public const string ParameterIdAttribute = "ParameterId";

        /// <summary>
        /// Defines the 'name' attribute name
        /// </summary>
        public const string NameAttribute = "name";

        /// <summary>
        /// Defines the 'identifier' attribute name
        /// </summary>
        public const string IdentifierAttribute = "identifier";

        /// <summary>
        /// Defines the 'type' attribute name
        /// </summary>
        public const string TypeAttribute = "type";

        /// <summary>
        /// Defines the 'VarType' attribute name
        /// </summary>
        public const string VarTypeAttribute = "VarType";

        /// <summary>
        /// Defines the 'Size' attribute name
        /// </summary>
        public const string SizeAttribute = "Size";

        /// <summary>
        /// Defines the name of the profibus support structure
        /// </summary>
        public const string StructTypeProfibusBasesAttributeName = "TYPE_PROFIBUS_BASES";

        /// <summary>
        /// Defines the name of the DIAG_SEL tags descriptions structure
        /// </summary>
        public const string StructAlarmTagsDescriptionsAttributeName = "AlarmTagsDescriptions";

        /// <summary>
        /// Defines the current consumption parameter identifier
        /// </summary>
        public const long CurrentConsumptionParameterId = 0x85000000L;

        /// <summary>
        /// Defines the max consumption parameter identifier
        /// </summary>
        public const long MaxConsumptionParameterId = 0x8500000EL;

        /// <summary>
        /// Defines the number of slots id
        /// </summary>
        public const long NumberOfSlotsParameterId = 0x85000001L;

        /// <summary>
        /// Defines the network IP address parameter ID
        /// </summary>
        public const long NetworkIPAddressParameterId = 1;

        /// <summary>
        /// Defines the network subnetwork mask parameter ID
        /// </summary>
        public const long NetworkSubnetworkMaskParameterId = 2;

        /// <summary>
        /// Defines the network gateway address parameter ID
        /// </summary>
        public const long NetworkGatewayAddressParameterId = 3;

        /// <summary>
        /// Defines the network obtain ip automatically parameter ID
        /// </summary>
        public const long NetworkObtainIPAutomaticallyParameterId = 20;

        /// <summary>
        /// Defines the network redundancy non active plc A IP address parameter ID
        /// </summary>
        public const long NetworkRedundancyNonActivePlcAIPAddressParameterId = 4;

        /// <summary>
        /// Defines the network redundancy non active plc B IP address parameter ID
        /// </summary>
        public const long NetworkRedundancyNonActivePlcBIPAddressParameterId = 5;

        /// <summary>
        /// Defines the network redundancy active plc B IP address parameter ID
        /// </summary>
        public const long NetworkRedundancyActivePlcBIPAddressParameterId = 13;

        /// <summary>
        /// Defines the network redundancy active IP addressing method parameter ID
        /// </summary>
        public const long NetworkRedundancyIPAddressingMethodParameterId = 14;

        /// <summary>
        /// Defines the profibus station address parameter ID
        /// </summary>
        public const long ProfibusStationAddressParameterId = 0x50001;

        /// <summary>
        /// Defines the profibus slave modules information parameter ID
        /// </summary>
        public const long ProfibusSlaveModulesInformationParameterId = 0x80001010L;

        /// <summary>
        /// Defines the profibus module base parameter ID
        /// </summary>
        public const long ProfibusModuleBaseParameterId = 0x85000084L;

        /// <summary>
        /// Defines the profibus alarm tags names parameter ID
        /// </summary>
        public const long ProfibusAlarmTagsNamesParameterId = 0x85000086L;

        /// <summary>
        /// Defines the profibus redundant alarm tags names parameter ID
        /// </summary>
        public const long ProfibusRedundantAlarmsTagsNamesParameterId = 0x85000087L;

        /// <summary>
        /// Defines the profibus IX channels parameter ID
        /// </summary>
        public const long ProfibusIXChannelsParameterId = 0x85000088L;

        /// <summary>
        /// Defines the profibus IW channels parameter ID
        /// </summary>
        public const long ProfibusIWChannelsParameterId = 0x85000089L;

        /// <summary>
        /// Defines the profibus QX channels parameter ID
        /// </summary>
        public const long ProfibusQXChannelsParameterId = 0x8500008AL;

        /// <summary>
        /// Defines the profibus QW channels parameter ID
        /// </summary>
        public const long ProfibusQWChannelsParameterId = 0x8500008BL;

        #endregion Public Constants

        #region Public Methods

        /// <summary>
        /// Returns a list of all device description files
        /// </summary>
        /// <returns>List of all devices description files</returns>
        [SuppressMessage(
            "Microsoft.Design",
            "CA1024:UsePropertiesWhereAppropriate",
            Justification = "A property is not appropriate in this case.")]
        public static IList<FileInfo> GetDevDescFiles()
        {
            var files = new List<FileInfo>();
            files.AddRange(GetDevDescFiles(ArchitectApplication.Instance.DevicesPath));

            return files;
        }

        /// <summary>
        /// Gets a list of all categories in the 'Category' tag
        /// </summary>
        /// <param name="xmlElement">Section that contains categories</param>
        /// <returns>List of categories</returns>
        public static IEnumerable<int> GetCategories(this IXPathNavigable xmlElement)
        {
            // The "as" cast gives null for any IXPathNavigable that is not an XmlElement, so the
            // call throws NullReferenceException. Matching is recursive, so Category tags at any
            // depth below this element count. The method is an iterator, so none of this runs
            // until the result is enumerated.
            var categoryElements = (xmlElement as XmlElement).GetElementsByTagName(CategoryTagName);

            foreach (XmlElement categoryElement in categoryElements)
            {
                if (categoryElement != null)
                {
                    // Non-numeric text throws FormatException during enumeration. Empty text gives
                    // 0, because Convert.ToInt32 maps a null string to 0 but an empty string
                    // throws, so a blank Category tag fails rather than yielding 0.
                    yield return Convert.ToInt32(categoryElement.InnerText, CultureInfo.InvariantCulture);
                }
            }
        }

        /// <summary>
        /// Gets a list of all types in the 'Type' tag
        /// </summary>
        /// <param name="xmlElement">Section that contains categories</param>
        /// <returns>List of types</returns>
        public static IEnumerable<int> GetTypes(this IXPathNavigable xmlElement)
        {
            // Same rules as GetCategories, but for Type tags found at any depth, including Type
            // tags nested inside unrelated child sections.
            var categoryElements = (xmlElement as XmlElement).GetElementsByTagName(TypeTagName);

            foreach (XmlElement categoryElement in categoryElements)
            {
                if (categoryElement != null)
                {
                    yield return Convert.ToInt32(categoryElement.InnerText, CultureInfo.InvariantCulture);
                }
            }
        }

        /// <summary>
        /// Gets an element with the tagName Name in th xmlElement current node
        /// </summary>
        /// <param name="xmlElement">Name</param>
        /// <param name="tagName">Tag name</param>
        /// <returns>Enumerable element</returns>
        public static IEnumerable<XmlElement> GetElementsByTagName(IXPathNavigable xmlElement, string tagName)
        {
            // GetElementsByTagName matches descendants at every depth, not only direct children,
            // and the "as" cast must succeed or this throws once enumerated.
            var elements = (xmlElement as XmlElement).GetElementsByTagName(tagName);
            foreach (XmlElement element in elements)
            {
                if (element != null)
                {
                    yield return element;
                }
            }
        }

        /// <summary>
        /// Gets an element with the Tag name
        /// </summary>
        /// <param name="xmlElement">Name</param>
        /// <param name="tagsNames">Tags names</param>
        /// <returns>Enumerable element</returns>
        public static IEnumerable<XmlElement> GetElementsByTagName(IXPathNavigable xmlElement, params string[] tagsNames)
        {
            if (tagsNames != null && tagsNames.Any())
            {
                var tagsList = tagsNames.ToList();

                // Walks the path one tag at a time, narrowing to the first match of each level,
                // for example ("Types", "EnumType") finds the first Types element and then every
                // EnumType under it.
                while (tagsList.Count > 1)
                {
                    var elements = GetElementsByTagName(xmlElement, tagsList.First());

                    // If a level has no match, the current element is kept and the next tag is
                    // searched from there, so a missing intermediate tag silently widens the
                    // search instead of returning nothing.
                    if (elements != null && elements.Any())
                    {
                        xmlElement = elements.First();
                    }

                    tagsList.RemoveAt(0);
                }

                return GetElementsByTagName(xmlElement, tagsList.First());
            }

            // A null or empty tag list yields an empty list rather than every element.
            return new List<XmlElement>();
        }

        /// <summary>
        /// Gets an XmlText in the xmlElement current node
        /// </summary>
        /// <param name="xmlElement">Name</param>
        /// <param name="tagName">Tag name</param>
        /// <returns>Enumerable text</returns>
        public static IEnumerable<string> GetXmlTextTag(this IXPathNavigable xmlElement, string tagName)
        {
            // Only elements whose first child is a text node are yielded, so an element that is
            // empty or starts with a comment or child element is skipped. InnerText still
            // concatenates all descendant text.
            var names = (xmlElement as XmlElement).GetElementsByTagName(tagName);
            foreach (XmlElement name in names)
            {
                if (name != null && name.FirstChild is XmlText)
                {
                    yield return name.InnerText;
                }
            }
        }

        /// <summary>
        /// Gets an XmlText in the xmlElement current node
        /// </summary>
        /// <param name="xmlElement">Name</param>
        /// <param name="tagsNames">Tags names</param>
        /// <returns>Enumerable text</returns>
        public static IEnumerable<string> GetXmlTextTag(this IXPathNavigable xmlElement, params string[] tagsNames)
        {
            if (tagsNames != null && tagsNames.Any())
            {
                var tagsList = tagsNames.ToList();

                // Path narrowing follows the same rules as the element overload: the first match
                // is taken at each level, and a missing level falls back to the current element.
                while (tagsList.Count > 1)
                {
                    var elements = GetElementsByTagName(xmlElement, tagsList.First());

                    if (elements != null && elements.Any())
                    {
                        xmlElement = elements.First();
                    }

                    tagsList.RemoveAt(0);
                }

                return GetXmlTextTag(xmlElement, tagsList.First());
            }

            return new List<string>();
        }

        /// <summary>
        /// Gets a parameter element with the tagName Name
        /// </summary>
        /// <param name="xmlElement">Parent node</param>
        /// <returns>Enumerable element</returns>
        public static IEnumerable<XmlElement> GetParameterElements(this IXPathNavigable xmlElement)
        {
            var elements = GetElementsByTagName(xmlElement, ParameterTagName);
            foreach (var element in elements)
            {
                if (element != null)
                {
                    yield return element;
                }
            }
        }

        /// <summary>
        /// Gets a parameter element with the tagName Name
        /// </summary>
        /// <param name="xmlElement">Parent node</param>
        /// <param name="parameterId">Parameter Id</param>
        /// <returns>Enumerable element</returns>
        public static IEnumerable<XmlElement> GetParameterElements(this IXPathNavigable xmlElement, long parameterId)
        {
            // Every Parameter that has a ParameterId attribute is parsed before filtering, so one
            // non-numeric ParameterId throws FormatException even when a different id is sought.
            // Ids are compared as long because values such as 0x85000000 exceed int.MaxValue.
            var elements = GetElementsByTagName(xmlElement, ParameterTagName)
                .Where(param => param.HasAttribute(ParameterIdAttribute))
                .Select(param => new { param, paramId = Convert.ToInt64(param.Attributes[ParameterIdAttribute].Value, CultureInfo.InvariantCulture) })
                .Where(c => c.paramId == parameterId)
                .Select(c => c.param);
            foreach (var element in elements)
            {
                if (element != null)
                {
                    yield return element;
                }
            }
        }

        /// <summary>
        /// Checks if xmlElement element contains any of categories to match
        /// </summary>
        /// <param name="xmlElement">Xml node category</param>
        /// <param name="categoriesToMatch">All the categories to look in xmlElement</param>
        /// <returns>True if the xmlElement node contains all the categoriesToMatch</returns>
        public static bool ContainsCategories(this IXPathNavigable xmlElement, params int[] categoriesToMatch)
        {
            var allCategories = GetCategories(xmlElement);
            // allCategories is a lazy iterator, so ToArray re-reads the XML for every category
            // checked. Duplicate entries in categoriesToMatch are each counted, and an empty
            // categoriesToMatch returns true.
            var matchCategories = categoriesToMatch.Where(category => Array.IndexOf(allCategories.ToArray(), category) >= 0);
            // True only when every requested category is present, which the summary calls "any".
            return categoriesToMatch.Length == matchCategories.Count();
        }

        /// <summary>
        /// Gets the number of slots of the parent node
        /// </summary>
        /// <param name="xmlElement">Xml node to search in</param>
        /// <returns>Number of slots</returns>
        public static int GetNumberOfSlots(this IXPathNavigable xmlElement)
        {
            // Only the first parameter with this id is used, searched at any depth below the
            // element.
            var element = GetParameterElements(xmlElement, NumberOfSlotsParameterId).FirstOrDefault();
            var numberOfSlots = default(int);

            if (element != null)
            {
                // A missing Default tag or unparsable text leaves the value at 0, since TryParse
                // writes 0 on failure, so 0 means either "no slots" or "not readable".
                int.TryParse(GetXmlTextTag(element, DefaultTagName).FirstOrDefault(), out numberOfSlots);

                return numberOfSlots;
            }

            return numberOfSlots;
        }

        /// <summary>
        /// Gets the device current consumption
        /// </summary>
        /// <param name="xmlElement">Xml node to search in</param>
        /// <param name="useCurrentConsumption">Flag to know whether to use current or max consumption</param>
        /// <returns>Device current consumption</returns>
        public static int GetCurrentConsumption(this IXPathNavigable xmlElement, bool useCurrentConsumption = true)
        {
            // 0 is returned when no matching parameter exists.
            var currentConsumption = 0;

            var element = GetParameterElements(xmlElement, useCurrentConsumption ? CurrentConsumptionParameterId : MaxConsumptionParameterId).FirstOrDefault();

            if (element != null)
            {
                // Unlike GetNumberOfSlots this uses int.Parse, so a present parameter with a
                // missing Default tag (null) throws ArgumentNullException and non-numeric text
                // throws FormatException.
                currentConsumption = int.Parse(GetXmlTextTag(element, DefaultTagName).FirstOrDefault(), CultureInfo.InvariantCulture);
            }

            return currentConsumption;
        }

        /// <summary>
        /// Gets the diagnostic's type from the xmlElement node
        /// </summary>
        /// <param name="xmlElement">Parant node containin the input tag</param>
        /// <returns>Data type for the diagnostic tag, an empty string if the attribute was not found</returns>
        public static string GetDiagnosticType(this IXPathNavigable xmlElement)
        {
            if (xmlElement != null)
            {
                var input = xmlElement as XmlElement;
                if (input != null && input.HasAttribute(VarTypeAttribute))
                {
                    return input.Attributes[VarTypeAttribute].Value;
                }
            }

            // Empty string signals the attribute is absent, which covers a null input or a node
            // that is not an XmlElement.
            return string.Empty;
        }

        /// <summary>
        /// Gets the diagnostic's size from the xmlElement node
        /// </summary>
        /// <param name="xmlElement">Parant node containin the input tag</param>
        /// <returns>Size for the diagnostic tag, -1 if the attribute was not found</returns>
        public static int GetDiagnosticSize(this IXPathNavigable xmlElement)
        {
            if (xmlElement != null)
            {
                var input = xmlElement as XmlElement;
                int size;
                // -1 is returned for a missing attribute as well as for a non-integer one, so
                // callers cannot tell the two apart.
                if (input != null && input.HasAttribute(SizeAttribute) && int.TryParse(input.Attributes[SizeAttribute].Value, out size))
                {
                    return size;
                }
            }

            return -1;
        }

        /// <summary>
        /// Returns all 'Connector' elements defined
        /// </summary>
        /// <param name="xmlElement">XmlElement to search the elements in</param>
        /// <returns>Collection of connector elements</returns>
        public static IEnumerable<XmlElement> GetConnectors(IXPathNavigable xmlElement)
        {
            // Connectors are collected at any depth, so connectors of nested modules are included
            // along with those of the element itself.
            var connectorNodes = (xmlElement as XmlElement).GetElementsByTagName(ConnectorTagName);

            foreach (XmlElement connectorElement in connectorNodes)
            {
                if (connectorElement != null)
                {
                    yield return connectorElement;
                }
            }
        }

        /// <summary>
        /// Returns all 'DEVICE' element's interfaces defined as HardwareInterface objects
        /// </summary>
        /// <param name="xmlElement">XmlElement to search the interfaces in</param>
        /// <returns>Collection of hardware interface objects</returns>
        public static IEnumerable<HardwareInterface> GetDeviceInterfaces(this IXPathNavigable xmlElement)
        {
            var rootElement = GetElementsByTagName(xmlElement, DeviceTagName);
            if (rootElement != null && rootElement.Any())
            {
                // Only the first Device element is used, and its connectors are gathered
                // recursively.
                return GetInterfaces(rootElement.First());
            }

            return new List<HardwareInterface>();
        }

        /// <summary>
        /// Returns all interfaces defined as HardwareInterface objects
        /// </summary>
        /// <param name="xmlElement">XmlElement to search the interfaces in</param>
        /// <returns>Collection of hardware interface objects</returns>
        public static IEnumerable<HardwareInterface> GetInterfaces(this IXPathNavigable xmlElement)
        {
            var connectorNodes = GetConnectors(xmlElement);

            foreach (var connectorNode in connectorNodes)
            {
                // Connector sections for which no interface is built (null) are skipped.
                HardwareInterface hardwareInterface = HardwareInterface.GetFromDevdescSection(connectorNode);

                if (hardwareInterface != null)
                {
                    yield return hardwareInterface;
                }
            }
        }

        /// <summary>
        /// Gets a collection of internal modules defined as InternalModule objects
        /// </summary>
        /// <param name="xmlElement">XmlElement to search the internal modules in</param>
        /// <returns>Collection of internal modules</returns>
        public static IEnumerable<InternalModule> GetInternalModules(this IXPathNavigable xmlElement)
        {
            // Only the first Modules element is read; any further Modules sections are ignored.
            var internalModulesElements = GetElementsByTagName(xmlElement, ModulesTagName);

            if (internalModulesElements != null && internalModulesElements.Any())
            {
                var internalModulesRootElement = internalModulesElements.First();
                var moduleElements = GetElementsByTagName(internalModulesRootElement, ModuleTagName);

                foreach (var moduleElement in moduleElements)
                {
                    // The outer element is passed too, presumably so the module can resolve data
                    // defined outside its own section.
                    InternalModule internalModule = InternalModule.GetFromDevdescSection(moduleElement, xmlElement);

                    if (internalModule != null)
                    {
                        yield return internalModule;
                    }
                }
            }
        }

        /// <summary>
        /// Looks for default value tags in xmlElement.
        /// Default values can be recursive if found with a lower nesting level.
        /// </summary>
        /// <param name="xmlElement">Parent element</param>
        /// <returns>SingleElementTag or RecursiveElementTag</returns>
        public static IDictionary<string, SingleElementTag> GetDefaultValueElements(IXPathNavigable xmlElement)
        {
            var elementTags = new Dictionary<string, SingleElementTag>();

            var node = xmlElement as XmlElement;
            if (node != null)
            {
                // Unlike the other readers this walks direct children only, recursing explicitly
                // for nested elements.
                foreach (var defaultNode in node.ChildNodes)
                {
                    var defaultElement = defaultNode as XmlElement;
                    if (defaultElement != null && defaultElement.HasAttribute(NameAttribute))
                    {
                        var name = defaultElement.Attributes[NameAttribute].Value;
                        // On a duplicate name the first occurrence wins and later ones are
                        // ignored.
                        if (!elementTags.ContainsKey(name))
                        {
                            // An element whose first child is text is a leaf value; anything else,
                            // including an empty element, is treated as nested and recursed, so an
                            // empty element yields a RecursiveElementTag with no entries.
                            if (defaultElement.FirstChild is XmlText)
                            {
                                // Single element
                                var value = defaultElement.InnerText;
                                var singleElement = new SingleElementTag(name, value);

                                elementTags.Add(singleElement.Name, singleElement);
                            }
                            else
                            {
                                // Recursive element
                                var subDefaultValues = GetDefaultValueElements(defaultElement);
                                var element = new RecursiveElementTag(name, subDefaultValues);

                                elementTags.Add(element.Name, element);
                            }
                        }
                    }
                } // foreach
            }

            return elementTags;
        }

        /// <summary>
        /// Gets a collection of strings found in the devdesc file within the 'Strings' tag
        /// </summary>
        /// <param name="xmlElement">Xml parent node containing the 'Strings' tag</param>
        /// <returns>Enumerable strings</returns>
        public static IDictionary<string, Language> GetStrings(this IXPathNavigable xmlElement)
        {
            var stringsElements = new Dictionary<string, Language>();

            // Looks for Language elements under the first Strings element. If there is no Strings
            // element, Language tags anywhere below are used instead.
            var elements = GetElementsByTagName(xmlElement, StringsTagName, LanguageTagName);
            foreach (var element in elements)
            {
                Language language = Language.GetFromDevdescSection(element);
                // The first Language with a given name wins, and duplicates are dropped.
                if (language != null && !stringsElements.ContainsKey(language.Name))
                {
                    stringsElements.Add(language.Name, language);
                }
            }

            return stringsElements;
        }

        /// <summary>
        /// Gets a collection of struct types
        /// </summary>
        /// <param name="xmlElement">Xml parent node containing the 'Types' tag</param>
        /// <returns>Enumerable string compound structures</returns>
        public static IDictionary<string, StructType> GetStructTypes(this IXPathNavigable xmlElement)
        {
            var structTypes = new Dictionary<string, StructType>();

            // Struct types come from the first Types section only, with the same first-wins rule
            // for duplicate names.
            var elements = GetElementsByTagName(xmlElement, TypesTagName, StructTypeTagName);
            foreach (var element in elements)
            {
                StructType structType = StructType.GetFromDevdescSection(element);
                if (structType != null && !structTypes.ContainsKey(structType.Name))
                {
                    structTypes.Add(structType.Name, structType);
                }
            }

            return structTypes;
        }

        /// <summary>
        /// Gets a collection of enum types
        /// </summary>
        /// <param name="xmlElement">Xml parent node containing the 'Types' tag</param>
        /// <returns>Enumerable enum types</returns>
        public static IDictionary<string, EnumType> GetEnumTypes(this IXPathNavigable xmlElement)
        {
            var enumTypes = new Dictionary<string, EnumType>();

            // Enum types come from the first Types section only; a duplicate name keeps the first
            // definition.
            var elements = GetElementsByTagName(xmlElement, TypesTagName, EnumTypeTagName);
            foreach (var element in elements)
            {
                EnumType enumType = EnumType.GetFromDevdescSection(element);
                if (enumType != null && !enumTypes.ContainsKey(enumType.Name))
                {
                    enumTypes.Add(enumType.Name, enumType);
                }
            }

            return enumTypes;
        }

        /// <summary>
        /// Generates and returns the corresponding Network objects for every ethernet interface
        /// found in the library device passed as parameter
        /// </summary>
        /// <param name="libraryDevice">LibraryDevice containing the interfaces</param>
        /// <param name="createRedundantInterfaces">Determines if it will create a redundant network interface</param>
        /// <returns>Enumerable collection of Network objects</returns>
        public static IEnumerable<Network> ParseEthernetInterfaces(LibraryDevice libraryDevice, bool createRedundantInterfaces)
        {
            // Only explicit Ethernet interfaces produce networks; others are ignored.
            var ethernetInterfaces = libraryDevice.Interfaces.Where(hardwareInterface =>
                                            hardwareInterface.HardwareCategory == (int)HardwareCategory.Ethernet
                                            && hardwareInterface.IsExplicit);

            foreach (var ethernetInterface in ethernetInterfaces)
            {
                HardwareParameter ipAddressParameter;
                var ipAddressParameterValue =
                        ethernetInterface.Parameters.TryGetValue(NetworkIPAddressParameterId, out ipAddressParameter)
                            ? ipAddressParameter
                            : null;

                HardwareParameter subnetworkMaskParameter;
                var subnetworkMaskParameterValue =
                        ethernetInterface.Parameters.TryGetValue(NetworkSubnetworkMaskParameterId, out subnetworkMaskParameter)
                        ? subnetworkMaskParameter
                        : null;

                HardwareParameter gatewayParameter;
                var gatewayParameterValue =
                        ethernetInterface.Parameters.TryGetValue(NetworkGatewayAddressParameterId, out gatewayParameter)
                            ? gatewayParameter
                            : null;

                HardwareParameter obtainIpAutomaticallyParameter;
                var obtainIpAutomatically =
                        ethernetInterface.Parameters.TryGetValue(
                                NetworkObtainIPAutomaticallyParameterId,
                                out obtainIpAutomaticallyParameter)
                            ? obtainIpAutomaticallyParameter
                            : null;

                // The flag records whether the parameter exists at all, separately from its value,
                // so the network can tell "not supported" from "supported but off".
                var obtainIpAutomaticallyFlag = obtainIpAutomatically != null;
                // The && short-circuit avoids dereferencing a missing parameter. A present
                // parameter with a default other than "True" or "False" throws FormatException,
                // and a null default becomes false.
                var obtainIpAutomaticallyValue = obtainIpAutomaticallyFlag && ParseBooleanValue(obtainIpAutomatically.DefaultValue);
                var ipAddressDefault = ParseIPAddressValue(ipAddressParameterValue);
                var subnetworkMaskDefault = ParseIPAddressValue(subnetworkMaskParameterValue);
                var gatewayDefault = ParseIPAddressValue(gatewayParameterValue);

                // Check if the network should create redundant network components
                if (createRedundantInterfaces)
                {
                    // The redundant form takes no obtain-automatically setting; it uses addressing
                    // methods instead.
                    yield return ParseRedundantEthernetInterface(libraryDevice, ethernetInterface, ipAddressDefault, subnetworkMaskDefault, gatewayDefault);
                }
                else
                {
                    yield return new Network(
                        obtainIpAutomaticallyFlag,
                        obtainIpAutomaticallyValue,
                        ipAddressDefault,
                        subnetworkMaskDefault,
                        gatewayDefault,
                        ethernetInterface.Name,
                        new List<int> { ethernetInterface.HardwareCategory });
                }
            }
        }

        /// <summary>
        /// Parses a redundant ethernet interface
        /// </summary>
        /// <param name="libraryDevice">LibraryDevice containing the interfaces</param>
        /// <param name="hardwareInterface">Hardware interface representing the ethernet interface</param>
        /// <param name="ipAddressDefault">The IP address provided</param>
        /// <param name="subnetworkMaskDefault">The subnetwork mask provided</param>
        /// <param name="gatewayDefault">The gateway address provided</param>
        /// <returns>Half cluster network component</returns>
        public static HalfClusterNetwork ParseRedundantEthernetInterface(
            LibraryDevice libraryDevice,
            HardwareInterface hardwareInterface,
            string ipAddressDefault,
            string subnetworkMaskDefault,
            string gatewayDefault)
        {
            HardwareParameter redundancyNonActivePlcAIpAddressParameter;
            var nonActivePlcAIpAddressParameterValue =
                        hardwareInterface.Parameters.TryGetValue(
                                NetworkRedundancyNonActivePlcAIPAddressParameterId,
                                out redundancyNonActivePlcAIpAddressParameter)
                            ? redundancyNonActivePlcAIpAddressParameter
                            : null;

            HardwareParameter redundancyActivePlcBIpAddressParameter;
            var activePlcBIpAddressParameterValue =
                        hardwareInterface.Parameters.TryGetValue(
                                NetworkRedundancyActivePlcBIPAddressParameterId,
                                out redundancyActivePlcBIpAddressParameter)
                            ? redundancyActivePlcBIpAddressParameter
                            : null;

            HardwareParameter redundancyNonActivePlcBIpAddressParameter;
            var nonActivePlcBIpAddressParameterValue =
                        hardwareInterface.Parameters.TryGetValue(
                                NetworkRedundancyNonActivePlcBIPAddressParameterId,
                                out redundancyNonActivePlcBIpAddressParameter)
                            ? redundancyNonActivePlcBIpAddressParameter
                            : null;

            // Parse the addressing methods to the corresponding enumerable field
            var addressingMethods = ParseIPAddressingMethods(libraryDevice, hardwareInterface).ToList();

            // Get the default value of the active IP address
            HardwareParameter ipMethodParameter;
            // When the method parameter is absent, "0" is used as the default and matched against
            // the enum values as a string.
            var ipMethodsDefaultValue =
                        hardwareInterface.Parameters.TryGetValue(
                                NetworkRedundancyIPAddressingMethodParameterId,
                                out ipMethodParameter)
                            ? ipMethodParameter.DefaultValue
                            : "0";

            // Matching is an exact, case-sensitive string comparison. If nothing matches, an
            // empty name is passed, so no method is selected.
            var activeIpAddressingMethod = addressingMethods.Where(method => method.Value == ipMethodsDefaultValue).Select(method => method.Name);
            var nonActiveIpAddress = ParseIPAddressValue(nonActivePlcAIpAddressParameterValue);
            var activePlcBIpAddress = ParseIPAddressValue(activePlcBIpAddressParameterValue);
            var nonActivePlcBIpAddress = ParseIPAddressValue(nonActivePlcBIpAddressParameterValue);

            return new HalfClusterNetwork(
                addressingMethods,
                activeIpAddressingMethod.FirstOrDefault() ?? string.Empty,
                ipAddressDefault,
                nonActiveIpAddress,
                activePlcBIpAddress,
                nonActivePlcBIpAddress,
                subnetworkMaskDefault,
                gatewayDefault,
                hardwareInterface.Name,
                new List<int> { hardwareInterface.HardwareCategory });
        }

        /// <summary>
        /// Parses the ip addressing method enum type using a hardware interface
        /// </summary>
        /// <param name="libraryDevice">The device containing the information</param>
        /// <param name="hardwareInterface">The ethernet hardware interface</param>
        /// <returns>An enumerable list of ip addressing methods</returns>
        public static IEnumerable<EnumerableField> ParseIPAddressingMethods(
            LibraryDevice libraryDevice,
            HardwareInterface hardwareInterface)
        {
            HardwareParameter redundancyActiveIpAddressingMethodParameter;

            // Yields nothing when any required collection is null or the interface has no
            // addressing-method parameter. libraryDevice itself is dereferenced before these
            // checks, so a null device throws.
            if (hardwareInterface != null && libraryDevice.Languages != null && libraryDevice.StructTypes != null &&
                libraryDevice.EnumTypes != null &&
                hardwareInterface.Parameters.TryGetValue(
                    NetworkRedundancyIPAddressingMethodParameterId,
                    out redundancyActiveIpAddressingMethodParameter))
            {
                // Retrieve the enum type via parameter type name
                var enumTypeName = redundancyActiveIpAddressingMethodParameter.ParameterType;
                EnumType addressingMethodsEnumType;
                // The parameter's type name must exactly match an enum type key; otherwise the
                // result is empty.
                if (libraryDevice.EnumTypes.TryGetValue(
                    enumTypeName,
                    out addressingMethodsEnumType))
                {
                    foreach (var enumValue in addressingMethodsEnumType.EnumValues.Values)
                    {
                        var name = enumValue.Name;
                        var value = enumValue.Value;
                        var visibleName = new LocalizedString(
                            enumValue.VisibleName.Name,
                            enumValue.VisibleName.DefaultValue,
                            libraryDevice.Name);
                        var enumField = new EnumerableField(name, value, visibleName);

                        yield return enumField;
                    }
                }
            }
        }

        /// <summary>
        /// Parses the profibus interfaces
        /// </summary>
        /// <param name="hardwareInterfaces">Collection of hardware interfaces</param>
        /// <param name="createRedundantInterfaces">Determines whether to create redundant interfaces</param>
        /// <returns>An enumerable list with earch profibus interface</returns>
        public static IEnumerable<ProfibusConnection> ParseProfibusInterfaces(
            IList<HardwareInterface> hardwareInterfaces,
            bool createRedundantInterfaces)
        {
            // Both DP slave and DP master interfaces produce a connection; the category decides
            // which protocol type it gets.
            var profibusDP = hardwareInterfaces.Where(hardwareInterface => hardwareInterface.HardwareCategory == (int)HardwareCategory.ProfibusDP || hardwareInterface.HardwareCategory == (int)HardwareCategory.ProfibusDpMaster);

            foreach (var profibus in profibusDP)
            {
                // Create network component
                var connection = createRedundantInterfaces ? new RedundantProfibusConnection() : new ProfibusConnection();

                // Get the station address parameter
                HardwareParameter stationAddressParameter;
                // The station address is read only for slave (ProfibusDP) interfaces; masters
                // always get "0".
                var defaultAddress =
                    profibus.HardwareCategory == (int)HardwareCategory.ProfibusDP
                    && profibus.Parameters.TryGetValue(ProfibusStationAddressParameterId, out stationAddressParameter)
                    ? stationAddressParameter
                    : null;
                // A missing parameter yields "0", and a parameter whose default is null passes
                // null through.
                var stationAddressDefault = defaultAddress != null ? defaultAddress.DefaultValue : "0";
                connection.ProtocolType = profibus.HardwareCategory == (int)HardwareCategory.ProfibusDpMaster ? ProfibusType.DPMaster : ProfibusType.DPSlave;
                connection.SlaveAddress = stationAddressDefault;

                yield return connection;
            }
        }

        /// <summary>
        /// Parses the redundancy interfaces
        /// </summary>
        /// <param name="hardwareInterfaces">Collection of hardware interfaces</param>
        /// <returns>An enumerable list with earch redundancy interface</returns>
        public static IEnumerable<BaseHalfClusterConnection> ParseRedundancyInterfaces(IList<HardwareInterface> hardwareInterfaces)
        {
            var redundancyNode = hardwareInterfaces.Where(hardwareInterface => hardwareInterface.HardwareCategory == (int)HardwareCategory.Redundancy);

            // Every redundancy interface yields a pair, primary then secondary, so n interfaces
            // give 2n connections in that order.
            foreach (var redundant in redundancyNode)
            {
                yield return new HalfClusterConnection(RedundantIdentification.Primary);
                yield return new HalfClusterConnection(RedundantIdentification.Secondary);
            }
        }

        /// <summary>
        /// Reads the TYPE_PROFIBUS_BASES enum types found in the device marked with ProfibusType from the specified library device
        /// </summary>
        /// <param name="libraryDevice">Library device where to search the devdesc profibus type from</param>
        /// <returns>Enumerable field containg profibus bases</returns>
        public static IEnumerable<EnumerableField> ParseProfibusBases(LibraryDevice libraryDevice)
        {
            if (libraryDevice.Interfaces != null && libraryDevice.Languages != null && libraryDevice.StructTypes != null &&
                libraryDevice.EnumTypes != null)
            {
                foreach (var networkInterface in libraryDevice.Interfaces)
                {
                    HardwareParameter profibusModuleParameter;
                    if (networkInterface.Parameters.TryGetValue(
                        ProfibusModuleBaseParameterId,
                        out profibusModuleParameter))
                    {
                        // Retrieve the enum type via parameter type name
                        var enumTypeName = profibusModuleParameter.ParameterType;
                        StructType profibusBases;
                        EnumType moduleEnumType;
                        // Both the module enum and the TYPE_PROFIBUS_BASES struct must exist;
                        // without either, this interface contributes nothing.
                        if (libraryDevice.EnumTypes.TryGetValue(
                                enumTypeName,
                                out moduleEnumType) &&
                            libraryDevice.StructTypes.TryGetValue(
                                StructTypeProfibusBasesAttributeName,
                                out profibusBases))
                        {
                            // Retrieve the enum value
                            foreach (var enumValue in moduleEnumType.EnumValues.Values)
                            {
                                var moduleName = enumValue.Name;
                                var moduleValue = enumValue.Value;
                                StructTypeComponent structComponents;
                                // Enum values with no struct component of the same name are
                                // skipped, so the struct restricts and labels the bases offered.
                                if (profibusBases.StructComponents.TryGetValue(moduleName, out structComponents))
                                {
                                    var visibleName = structComponents.VisibleName;
                                    var component = new LocalizedString(visibleName.Name, visibleName.DefaultValue, libraryDevice.Name);
                                    var enumField = new EnumerableField(moduleName, moduleValue, component);

                                    yield return enumField;
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Parses the profibus diagnostic names
        /// </summary>
        /// <param name="libraryDevice">Devdesc xml library device</param>
        /// <returns>The corresponding viewmodal to create a diagnostic tags list</returns>
        public static IEnumerable<EnumerableField> ParseProfibusDiagnosticTags(LibraryDevice libraryDevice)
        {
            if (libraryDevice.Interfaces != null && libraryDevice.Languages != null && libraryDevice.StructTypes != null &&
                libraryDevice.EnumTypes != null)
            {
                // This product model reads its alarm names from the redundant-alarm parameter; all
                // others use the plain one.
                var diagNameParameterId = libraryDevice.ProductModel == ProductModel.PO5063V5 ? ProfibusRedundantAlarmsTagsNamesParameterId : ProfibusAlarmTagsNamesParameterId;

                foreach (var networkInterface in libraryDevice.Interfaces)
                {
                    HardwareParameter alarmParameter;
                    if (networkInterface.Parameters.TryGetValue(diagNameParameterId, out alarmParameter))
                    {
                        var parameter = alarmParameter;

                        // Retrieve the enum type via parameter type name
                        var structTypeName = parameter.ParameterType;
                        StructType diagNames, tagsDescriptions;
                        // The struct named by the parameter type gives the tag components, and
                        // AlarmTagsDescriptions gives their labels; both are required.
                        if (libraryDevice.StructTypes.TryGetValue(structTypeName, out diagNames) &&
                            libraryDevice.StructTypes.TryGetValue(
                                StructAlarmTagsDescriptionsAttributeName,
                                out tagsDescriptions))
                        {
                            var diagTags = diagNames.StructComponents;
                            var descriptions = tagsDescriptions;

                            // Generate the corresponding view model using the default value element
                            foreach (var element in parameter.DefaultValueElements.Values)
                            {
                                // The indexer throws KeyNotFoundException when a default value
                                // names a component absent from the struct.
                                var componentName = diagTags[element.Name];

                                // Remove the namespace from the component type if applicable
                                var diagComponentName = Regex.Replace(
                                    componentName.ComponentType,
                                    NamespacePattern,
                                    string.Empty);
                                EnumType outComponentsEnumType;
                                if (libraryDevice.EnumTypes.TryGetValue(diagComponentName, out outComponentsEnumType))
                                {
                                    // The element's default value must be an existing enum value
                                    // key, and the same key must be a component of the
                                    // descriptions struct below; otherwise KeyNotFoundException is
                                    // thrown mid-enumeration.
                                    var enumValue = outComponentsEnumType.EnumValues[element.DefaultValue];

                                    var name = new LocalizedString(
                                        enumValue.VisibleName.Name,
                                        enumValue.VisibleName.DefaultValue,
                                        libraryDevice.Name);

                                    // Get the description string identifier
                                    var descriptionsVisibleName = descriptions.StructComponents[element.DefaultValue].VisibleName;
                                    var label = new LocalizedString(
                                        descriptionsVisibleName.Name,
                                        descriptionsVisibleName.DefaultValue,
                                        libraryDevice.Name);

                                    yield return new EnumerableField(name, enumValue.Value, label);
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Returns the quantity of input bits parsed from the hardware interface, if defined
        /// </summary>
        /// <param name="hardwareInterface">Parent hardware interface</param>
        /// <returns>Quantity of inputs</returns>
        public static int ParseInputBitsQuantity(HardwareInterface hardwareInterface)
        {
            // Returns -1 when undefined or non-numeric, per ParseMemoryQuantity.
            return ParseMemoryQuantity(hardwareInterface, ProfibusIXChannelsParameterId);
        }

        /// <summary>
        /// Returns the quantity of input words parsed from the hardware interface, if defined
        /// </summary>
        /// <param name="hardwareInterface">Parent hardware interface</param>
        /// <returns>Quantity of inputs</returns>
        public static int ParseInputWordsQuantity(HardwareInterface hardwareInterface)
        {
            return ParseMemoryQuantity(hardwareInterface, ProfibusIWChannelsParameterId);
        }

        /// <summary>
        /// Returns the quantity of output bits parsed from the hardware interface, if defined
        /// </summary>
        /// <param name="hardwareInterface">Parent hardware interface</param>
        /// <returns>Quantity of outputs</returns>
        public static int ParseOutputBitsQuantity(HardwareInterface hardwareInterface)
        {
            return ParseMemoryQuantity(hardwareInterface, ProfibusQXChannelsParameterId);
        }

        /// <summary>
        /// Returns the quantity of output words parsed from the hardware interface, if defined
        /// </summary>
        /// <param name="hardwareInterface">Parent hardware interface</param>
        /// <returns>Quantity of outputs</returns>
        public static int ParseOutputWordsQuantity(HardwareInterface hardwareInterface)
        {
            return ParseMemoryQuantity(hardwareInterface, ProfibusQWChannelsParameterId);
        }

        /// <summary>
        /// Parses the default value of the ip address parameter into a string
        /// representation of the ip address
        /// </summary>
        /// <param name="ipAddressParameter">Parameter containing the ip address default value</param>
        /// <returns>String representation of the ip address</returns>
        public static string ParseIPAddressValue(HardwareParameter ipAddressParameter)
        {
            if (ipAddressParameter == null || string.IsNullOrEmpty(ipAddressParameter.DefaultValue))
            {
                return "0.0.0.0";
            }

            return NetworkHelper.ToIPAddress(ipAddressParameter.DefaultValue);
        }

        /// <summary>
        /// Parses the default value of a hardware parameter to a boolean value
        /// </summary>
        /// <param name="booleanValue">Hardware parameter containing the default value</param>
        /// <returns>Boolean value of the default value</returns>
        public static bool ParseBooleanValue(string booleanValue)
        {
            // Only "True" or "False" (any case, surrounding whitespace allowed) parse; null gives
            // false and anything else throws FormatException.
            return Convert.ToBoolean(booleanValue, CultureInfo.InvariantCulture);
        }

        #endregion Public Methods

        #region Private Methods

        /// <summary>
        /// Returns a list of all device description files located in the path directory
        /// </summary>
        /// <param name="path">Name of the parent directory</param>
        /// <returns>List of all devices description files</returns>
        [SuppressMessage(
            "Microsoft.Design",
            "CA1024:UsePropertiesWhereAppropriate",
            Justification = "A property is not appropriate in this case.")]
        private static IList<FileInfo> GetDevDescFiles(string path)
        {
            var files = new List<FileInfo>();

            if (Directory.Exists(path))
            {
                var directory = new DirectoryInfo(path);
                // Searches all subdirectories for files ending in ".devdesc.xml"; a missing
                // directory gives an empty list rather than an error.
                var devdescFiles = directory.GetFiles(DevdescFilePattern, SearchOption.AllDirectories);
                if (devdescFiles != null)
                {
                    files.AddRange(devdescFiles);
                }
            }

            return files;
        }

        /// <summary>
        /// Parses a memory quantity from a default value hardware parameter
        /// </summary>
        /// <param name="hardwareInterface">Hardware interface contaning the parameter</param>
        /// <param name="parameterId">Profibus parameter identifier</param>
        /// <returns>Interger telling the number of channels</returns>
        private static int ParseMemoryQuantity(HardwareInterface hardwareInterface, long parameterId)
        {
            HardwareParameter hardwareParameter;
            int numberOfChannels;
            // -1 means either the parameter is absent or its default is not an integer, so 0 stays
            // a valid count.
            if (hardwareInterface.Parameters.TryGetValue(parameterId, out hardwareParameter))
            {
                if (int.TryParse(
                        hardwareParameter.DefaultValue,
                        out numberOfChannels))
                {
                    return numberOfChannels;
                }
            }

            return -1;
        }
        #endregion Private Methods
    }
}
