using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Xml;
using System.Xml.XPath;
using Architect.ArchitectureLevels;
using Architect.Devdesc;
using Architect.Enums;

namespace Architect.BaseObjects.Library
{
    /// <summary>
    /// Tools for loading library lists.
    /// </summary>
    public static class LibraryWorker
    {
        #region Fields

        /// <summary>
        /// Information on all racks.
        /// </summary>
        private static Dictionary<RackType, CommonRackInfo> racksRepository;

        /// <summary>
        /// Information on all power supplies.
        /// </summary>
        private static Dictionary<PowerSupplyType, CommonPowerSupplyInfo> powerSuppliesRepository;

        /// <summary>
        /// Language tags for device fronts.
        /// </summary>
        private static Dictionary<string, Languages> languagesRepository;

        #endregion

        #region Properties

        /// <summary>
        /// All the virtual special modules in the library.
        /// </summary>
        public static Dictionary<SpecialModuleType, LibraryDevice> SpecialModulesRepository { get; private set; }

        /// <summary>
        /// All the virtual modules in the library.
        /// </summary>
        public static Dictionary<ProductModel, Dictionary<string, LibraryDevice>> VirtualModulesRepository { get; private set; }

        /// <summary>
        /// All the Nexto CPUs in the library.
        /// </summary>
        public static ICollection<Device> NextoCpus { get; private set; }

        /// <summary>
        /// All the Nexto I/O modules in the library.
        /// </summary>
        public static ICollection<Device> NextoIOs { get; private set; }

        /// <summary>
        /// All the Nexto modules in the library.
        /// </summary>
        public static ICollection<Device> NextoModules { get; private set; }

        /// <summary>
        /// All the Nexto remotes in the library.
        /// </summary>
        public static ICollection<Device> NextoRemotes { get; private set; }

        /// <summary>
        /// All the Ponto I/O devices in the library.
        /// </summary>
        public static ICollection<Device> PontoIOs { get; private set; }

        /// <summary>
        /// All the Ponto remotes in the library.
        /// </summary>
        public static ICollection<Device> PontoRemotes { get; private set; }

        /// <summary>
        /// All the supervisory devices in the library.
        /// </summary>
        public static ICollection<Device> SupervisoryDevices { get; private set; }

        /// <summary>
        /// All devices in the library.
        /// </summary>
        public static Dictionary<string, LibraryDevicesGroup> AllDevicesOrdered { get; private set; }

        /// <summary>
        /// Gets racks repository.
        /// </summary>
        public static Dictionary<RackType, CommonRackInfo> RacksRepository
        {
            get
            {
                if (racksRepository == null)
                {
                    racksRepository = new Dictionary<RackType, CommonRackInfo>();
                    // Only the rack collection is filled lazily here. It scans the description
                    // files for the first CPU that declares a current-consumption Custom section.
                    // The dictionary is assigned before LoadRacks runs, because
                    // InitializeRackRepository writes into the field directly and would hit a null
                    // reference otherwise.
                    LoadRacks();
                }

                return racksRepository;
            }
        }

        /// <summary>
        /// Gets power supplies repository.
        /// </summary>
        public static Dictionary<PowerSupplyType, CommonPowerSupplyInfo> PowerSuppliesRepository
        {
            get
            {
                if (powerSuppliesRepository == null)
                {
                    // This getter never loads anything. Entries are added only by
                    // ConfigurePowerSupply during LoadDevicesForLibrary, so reading this before
                    // the library has loaded returns an empty dictionary.
                    powerSuppliesRepository = new Dictionary<PowerSupplyType, CommonPowerSupplyInfo>();
                }

                return powerSuppliesRepository;
            }
        }

        /// <summary>
        /// Gets language tags for device fronts.
        /// </summary>
        public static IDictionary<string, Languages> LanguagesByDevice
        {
            get
            {
                if (languagesRepository == null)
                {
                    // Entries come from every device created during library loading, and later
                    // from the update calls. The first language table registered for a device name
                    // wins unless UpdateLanguagesCollection is used.
                    languagesRepository = new Dictionary<string, Languages>();
                }

                return languagesRepository;
            }
        }

        /// <summary>
        /// Gets a value indicating whether the library was loaded.
        /// </summary>
        public static bool IsLibraryLoaded { get; private set; }

        #endregion

        #region Methods

        /// <summary>
        /// Prepares all required lists for library. It does not create new objects, instead
        /// it reorders (and possibly filters by search text) and sends to the application. 
        /// </summary>
        /// <param name="filter">The filter to apply.</param>
        /// <param name="searchText">The search pattern to apply.</param>
        public static void ReloadLibrary(object filter = null, string searchText = null)
        {
            // We need to load all the devices only at first usage
            LoadDevicesForLibrary();

            // Filter groups, if necessary
            Dictionary<string, LibraryDevicesGroup> groupsToLoad = AllDevicesOrdered;
            // A filter that is not a List of Filter, or one that enables no category, returns the
            // whole set of groups. This means an all-disabled filter list shows everything rather
            // than nothing.
            if (filter != null)
            {
                groupsToLoad = FilterGroups(filter, groupsToLoad);
            }

            // Filter items, if necessary
            List<LibraryDevicesGroup> list = groupsToLoad.Values.ToList();
            // Null and empty search text both skip text filtering. Whitespace-only text still goes
            // through FilterDevices, where splitting gives no words, so every device in a group
            // matches.
            if (!string.IsNullOrEmpty(searchText))
            {
                list = FilterDevices(searchText, list, true);
            }

            // The groups are handed over as they are, not copied. When no filter or search
            // applies, the application receives the same group objects held in AllDevicesOrdered.
            ArchitectApplication.Instance.SetLibraryDevices(list);
        }

        /// <summary>
        /// Organizes the device descriptions read during initialization into the library device collections.
        /// </summary>
        /// <returns>True if the library loaded successfully.</returns>
        public static bool LoadDevicesForLibrary()
        {
            // Loading happens once per process. After the flag is set, later calls skip the file
            // scan, the ordering and the filter push. A new device description file therefore
            // needs a restart to appear.
            if (IsLibraryLoaded)
            {
                return true;
            }

            // Creates the lists for all devices from the library
            NextoCpus = new List<Device>();
            // The lists are recreated before the scan because the Configure methods append to
            // them. Half-cluster CPUs, dual Ponto heads and Nexto Jet head updates all rely on
            // these lists already existing during the loop.
            NextoIOs = new List<Device>();
            NextoModules = new List<Device>();
            NextoRemotes = new List<Device>();
            PontoIOs = new List<Device>();
            PontoRemotes = new List<Device>();
            SupervisoryDevices = new List<Device>();

            // File order matters here. ConfigureNextoIO looks up heads already in NextoRemotes,
            // and the Nexto Jet Profibus head merges into a remote that must already be
            // registered. A module read before its head gets its diagnostic data later, through
            // UpdateProfibusModulesDiagnosticInfo.
            foreach (FileInfo deviceDesc in DevdescManipulator.GetDevDescFiles())
            {
                // The document comes from XmlSafeLoading rather than a plain XmlDocument so that
                // both the document and its reader use that helper's settings. Any load or parse
                // exception propagates and stops the whole library load, leaving IsLibraryLoaded
                // false.
                XmlDocument xmlDoc = XmlSafeLoading.CreateDocument();
                using (XmlReader reader = XmlSafeLoading.CreateReader(deviceDesc.FullName))
                {
                    xmlDoc.Load(reader);
                }

                XmlElement documentElement = xmlDoc.DocumentElement;
                // A description file without Device/DeviceInfo is ignored entirely, including for
                // racks and power supplies.
                XmlElement deviceInfoSection = DevdescManipulator.GetElementsByTagName(documentElement, "Device", "DeviceInfo").FirstOrDefault();
                if (deviceInfoSection != null)
                {
                    // Only the first declared category picks the branch. A device listing several
                    // categories is classified by whichever comes first in the file.
                    switch (deviceInfoSection.GetCategories().FirstOrDefault())
                    {
                        // Only Nexto-family CPUs are listed, and names in the exclusion list are
                        // skipped. Any other CPU family is read but dropped.
                        case (int)HardwareCategory.Cpu:
                            {
                                string deviceName = deviceInfoSection.GetXmlTextTag("Name").FirstOrDefault();
                                Guid deviceFamily = FindMatchingFamily(deviceName);
                                // NX3035 is excluded here as a CPU, but IsProfibusHeadNextoJet
                                // uses the same prefix to attach Profibus modules to an existing
                                // remote of that name.
                                if (IsNextoFamily(deviceFamily) && !IsCpuToExclude(deviceName))
                                {
                                    ConfigureNextoCpu(documentElement, deviceInfoSection, deviceFamily, deviceName);
                                }

                                break;
                            }

                        case (int)HardwareCategory.Fieldbus:
                        // Both fieldbus categories end up in NextoModules, whatever family their
                        // name maps to.
                        case ExtraCategories.FieldbusHead:
                            ConfigureNextoFieldbus(documentElement, deviceInfoSection);
                            break;

                        // Special modules are added only when the name maps to the Nexto family
                        // and parses to a SpecialModuleType. They go into SpecialModulesRepository
                        // rather than into a visible library group.
                        case 44000:
                            {
                                string deviceName = deviceInfoSection.GetXmlTextTag("Name").FirstOrDefault();
                                Guid deviceFamily = FindMatchingFamily(deviceName);
                                if (IsNextoFamily(deviceFamily))
                                {
                                    ConfigureNextoSpecialModules(documentElement, deviceInfoSection, deviceFamily, deviceName);
                                }

                                break;
                            }

                        case (int)HardwareCategory.DigitalInput:
                        case (int)HardwareCategory.DigitalOutput:
                        case (int)HardwareCategory.AnalogInput:
                        case (int)HardwareCategory.AnalogOutput:
                        case (int)HardwareCategory.NextoJetAlarmModule:
                        case (int)HardwareCategory.NextoJetDigitalOutput:
                        case (int)HardwareCategory.NextoJetAnalogOutput:
                        case (int)HardwareCategory.NextoJetCounter:
                            // Every listed I/O category goes to NextoIOs regardless of family. The
                            // Jet family only changes the device type.
                            ConfigureNextoIO(documentElement, deviceInfoSection);
                            break;

                        case (int)HardwareCategory.GenericSupervisoryStation:
                            ConfigureSupervisory(documentElement, deviceInfoSection);
                            break;

                        case (int)HardwareCategory.PowerSupply:
                            // Power supplies are stored only in PowerSuppliesRepository and never
                            // get a library group.
                            ConfigurePowerSupply(documentElement, deviceInfoSection);
                            break;
                    }

                    // This check is independent of the switch. A file with no categories at all
                    // falls through to the Profibus detection below.
                    if (!deviceInfoSection.GetCategories().Any())
                    {
                        XmlElement deviceIdentification = DevdescManipulator
                            .GetElementsByTagName(documentElement, "Device", "DeviceIdentification")
                            .FirstOrDefault();

                        // Only the first declared type is compared, so a file whose type list
                        // starts with something else is not treated as Profibus.
                        if (deviceIdentification != null
                            && deviceIdentification.GetTypes().FirstOrDefault() == 33)
                        {
                            // Any DeviceIdentification with a type of 33 is a Profibus module.
                            string deviceName = deviceInfoSection.GetXmlTextTag("Name").FirstOrDefault();
                            Guid deviceFamily = FindMatchingFamily(deviceName);

                            // A Profibus description whose name maps to neither the Nexto nor the
                            // Ponto family is dropped.
                            if (IsNextoFamily(deviceFamily))
                            {
                                ConfigureNextoProfibus(documentElement, deviceInfoSection, deviceFamily, deviceName, deviceIdentification.GetTypes().ToList());
                            }
                            else if (IsPontoFamily(deviceFamily))
                            {
                                ConfigurePontoProfibus(documentElement, deviceInfoSection, deviceFamily, deviceName, deviceIdentification.GetTypes().ToList());
                            }
                        }
                    }
                }
            }

            // The flag is set before ordering and filter loading, so a failure in either of those
            // still leaves the library marked as loaded. That failed step will not be retried.
            IsLibraryLoaded = true;
            // Groups are built only after every file is read, because half-cluster CPUs and
            // head-derived modules are added to the lists during the scan.
            OrderDevicesList();
            LoadFilters();
            return IsLibraryLoaded;
        }

        /// <summary>
        /// Only adds a collection to the <see cref="LanguagesByDevice"/> collection, if it has not yet been created.
        /// </summary>
        /// <param name="deviceName">The name of the device.</param>
        /// <param name="deviceLanguages">The device language dictionary.</param>
        public static void AddToLanguagesCollection(string deviceName, IDictionary<string, Language> deviceLanguages)
        {
            // Existing entries are never replaced here. Virtual modules with the same name under
            // different heads keep the languages of whichever was registered first.
            if (!LanguagesByDevice.ContainsKey(deviceName))
            {
                LanguagesByDevice.Add(deviceName, new Languages(deviceName, deviceLanguages));
            }
        }

        /// <summary>
        /// Updates a collection of languages where entries exist and adds a collection when entries do not exist.
        /// </summary>
        /// <param name="deviceName">The name of the device.</param>
        /// <param name="deviceLanguages">The device language dictionary.</param>
        public static void UpdateLanguagesCollection(string deviceName, IDictionary<string, Language> deviceLanguages)
        {
            // An existing entry is merged through UpdateLanguages instead of being replaced. This
            // lets a module created from its own file also take strings from the head that lists
            // it.
            if (LanguagesByDevice.TryGetValue(deviceName, out Languages languages))
            {
                languages.UpdateLanguages(deviceLanguages);
            }
            else
            {
                LanguagesByDevice.Add(deviceName, new Languages(deviceName, deviceLanguages));
            }
        }

        /// <summary>
        /// Updates the <see cref="AllDevicesOrdered"/> list with all the constrained devices lists.
        /// </summary>
        private static void OrderDevicesList()
        {
            void IncludeDevices(IEnumerable<Device> devices, string groupName)
            {
                // Empty collections produce no group. Filters and search therefore never show a
                // category with no devices from the scan.
                if (devices.Any())
                {
                    LibraryDevicesGroup group = new LibraryDevicesGroup(groupName, devices.OrderBy(q => q.Name).ToList());
                    // Several groups share a category name (each family's controllers, modules and
                    // remotes), so the key is the group's place in the order.
                    AllDevicesOrdered.Add(AllDevicesOrdered.Count.ToString(CultureInfo.InvariantCulture), group);
                }
            }

            // Groups are built only once. Because IsLibraryLoaded also guards the caller, this
            // list is never rebuilt even if the device lists change afterwards.
            if (AllDevicesOrdered == null)
            {
                AllDevicesOrdered = new Dictionary<string, LibraryDevicesGroup>();

                // The call order sets the order of the dictionary values, which is the order the
                // groups and filters are shown. Dictionary enumeration follows insertion order
                // only while nothing is removed.
                IncludeDevices(NextoCpus, LibraryCategories.ControllersNextoCategoryName);
                IncludeDevices(NextoModules, LibraryCategories.ModulesNextoCategoryName);
                IncludeDevices(NextoIOs, LibraryCategories.IOModulesNextoCategoryName);
                IncludeDevices(PontoIOs, LibraryCategories.IOModulesPontoCategoryName);
                IncludeDevices(NextoRemotes, LibraryCategories.RemoteNextoCategoryName);
                IncludeDevices(PontoRemotes, LibraryCategories.RemotePontoCategoryName);
                IncludeDevices(SupervisoryDevices, LibraryCategories.SupervisoryCategoryName);
            }
        }

        /// <summary>
        /// Loads the filters based on the defined list groups, which are loaded from Profiset default description files (devdesc).
        /// </summary>
        private static void LoadFilters()
        {
            // One filter is made per existing group, all starting disabled. FilterGroups treats
            // "none enabled" as "show all", so the initial view is unfiltered.
            List<Filter> filters = new List<Filter>();

            foreach (KeyValuePair<string, LibraryDevicesGroup> group in AllDevicesOrdered)
            {
                filters.Add(new Filter(group.Key, group.Value.Category, false));
            }

            ArchitectApplication.Instance.SetLibraryFilters(filters);
        }

        /// <summary>
        /// Updates the search results. Updates the collection of devices that are present when filtering a search term.
        /// </summary>
        /// <param name="filters">Filters containing ctegories with flags specifying which should be included in the search.</param>
        /// <param name="groups">groups of library devices.</param>
        /// <returns> An updated groups of Library devices based on the search results.</returns>
        private static Dictionary<string, LibraryDevicesGroup> FilterGroups(object filters, Dictionary<string, LibraryDevicesGroup> groups)
        {
            Dictionary<string, LibraryDevicesGroup> currentGroups = new Dictionary<string, LibraryDevicesGroup>();
            List<Filter> filter = filters as List<Filter>;
            if (filter != null)
            {
                foreach (Filter category in filter)
                {
                    if (category.Enabled)
                    {
                        // The indexer throws KeyNotFoundException if an enabled filter names a
                        // group that does not exist. Filters therefore must come from LoadFilters.
                        currentGroups.Add(category.Identifier, groups[category.Identifier]);
                    }
                }
            }

            // An empty selection means no restriction. Without this fallback, clearing every
            // filter would show an empty library.
            return currentGroups.Any() ? currentGroups : groups;
        }

        /// <summary>
        /// Updates a collection of devices to contain only those that match the entered search pattern.
        /// </summary>
        /// <param name="searchText">The search pattern to apply.</param>
        /// <param name="groups">A collection of LibraryDeviceGroup.</param>
        /// <param name="ignoreEmptyCategories">Indicates whether the search will ignore an empty category.</param>
        /// <returns>A list containing only devices in the library that match the search text.</returns>
        private static List<LibraryDevicesGroup> FilterDevices(string searchText, List<LibraryDevicesGroup> groups, bool ignoreEmptyCategories)
        {
            IEnumerable<Device> SelectDevices(LibraryDevicesGroup devicesGroup)
            {
                // A search is split on spaces, and every word must appear somewhere in "name
                // description category", case-insensitively. For example, "nx 2003" matches NX2003
                // but "nx 9999" does not. Words may also match across the joining spaces.
                string[] words = searchText.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
                return devicesGroup.Devices.Where(device => words.All(word => string.Format(CultureInfo.CurrentCulture, "{0} {1} {2}", device.Name, device.Description.LocalizedOrDefault, devicesGroup.Category).ToUpper(CultureInfo.CurrentCulture).Contains(word.ToUpper(CultureInfo.CurrentCulture))));
            }
            
            List<LibraryDevicesGroup> resultGroups = new List<LibraryDevicesGroup>();
            foreach (LibraryDevicesGroup group in groups)
            {
                LibraryDevicesGroup resultGroup;
                // If the whole search text appears in the category name, the group is returned
                // unchanged with all its devices. For example, searching "Ponto" keeps every
                // device in a group whose name contains it.
                if (group.Category.ToUpper(CultureInfo.CurrentCulture).Contains(searchText.ToUpper(CultureInfo.CurrentCulture)))
                {
                    resultGroup = group;
                }
                else
                {
                    // A new group object is built with only the matching devices, so the stored
                    // group in AllDevicesOrdered is not altered by searching.
                    resultGroup = new LibraryDevicesGroup(group.Category, SelectDevices(group).ToList());
                }

                // Passing true drops groups left with no matching devices. A group matched by
                // category name is kept even if it holds no devices.
                if (!ignoreEmptyCategories || resultGroup.Devices.Any())
                {
                    resultGroups.Add(resultGroup);
                }
            }

            return resultGroups;
        }

        /// <summary>
        /// Loads information on various racks and cards from the device description file.
        /// </summary>
        private static void LoadRacks()
        {
            foreach (FileInfo deviceDesc in DevdescManipulator.GetDevDescFiles())
            {
                XmlDocument xmlDoc = XmlSafeLoading.CreateDocument();
                IEnumerable<XmlElement> currentConsumptionCustom;
                using (XmlReader reader = XmlSafeLoading.CreateReader(deviceDesc.FullName))
                {
                    xmlDoc.Load(reader);
                }

                // Only CPU descriptions are read for rack data. Other files are loaded and then
                // skipped.
                if (xmlDoc.DocumentElement.ContainsCategories((int)HardwareCategory.Cpu))
                {
                    currentConsumptionCustom = DevdescManipulator.GetElementsByTagName(
                        xmlDoc.DocumentElement.GetParameterElements(0x85000000)    // currentConsumption
                        .FirstOrDefault(), "Custom");
                    // The first matching CPU with a current-consumption parameter decides the
                    // racks. The loop stops after it, so later CPU files never contribute rack
                    // types.
                    if (currentConsumptionCustom.Any())
                    {
                        InitializeRackRepository(currentConsumptionCustom.FirstOrDefault());
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Initializes the rack repository from the provided <paramref name="currentConsumptionCustomTag"/>.
        /// </summary>
        /// <param name="currentConsumptionCustomTag">Custom section that describes current consumption of a device.</param>
        private static void InitializeRackRepository(XmlElement currentConsumptionCustomTag)
        {
            // Parse devices section defining racks and slots
            foreach (XmlElement field in currentConsumptionCustomTag.ChildNodes)
            {
                RackType rackType;
                // Child element names must match RackType member names exactly as parsed by
                // Enum.TryParse. A duplicate rack name keeps the first entry.
                if (Enum.TryParse(field.Name, out rackType) && !racksRepository.ContainsKey(rackType))
                {
                    // Parse rack section
                    string name = field.Name;
                    // The inner text must be an invariant-culture integer. Anything else throws
                    // FormatException and stops rack loading.
                    int currentConsumption = int.Parse(field.InnerText, CultureInfo.InvariantCulture);

                    // Determine the family
                    Guid family = FindMatchingFamily(field.Name);
                    CommonRackInfo rackInfo = new CommonRackInfo(name, rackType, currentConsumption, family);
                    racksRepository.Add(rackType, rackInfo);
                }
            }

            // A Ponto rack always exists after loading. If the description does not define one, it
            // is added with zero consumption and the Ponto family.
            if (!racksRepository.ContainsKey(RackType.PontoRack))
            {
                // Add a Ponto rack with no consumption.
                CommonRackInfo defaultRackInfo = new CommonRackInfo(RackType.PontoRack.ToString(), RackType.PontoRack, 0, DeviceCategories.PontoFamilyId);
                racksRepository.Add(RackType.PontoRack, defaultRackInfo);
            }
        }
        #endregion

        #region Generate Library Devices
 
        /// <summary>
        /// Creates a basic library device.
        /// </summary>
        /// <param name="documentElement">Xml representation of the device file.</param>
        /// <param name="deviceInfoSection">Device information from a devdesc.xml file. </param>
        /// <param name="familyId">The family identifier.</param>
        /// <param name="deviceName">The device name.</param>
        /// <param name="productModel">The product model enum.</param>
        /// <returns>Created library device.</returns>
        private static LibraryDevice CreateBasicLibraryDevice(XmlElement documentElement, XmlElement deviceInfoSection, Guid familyId = default(Guid), string deviceName = "", ProductModel productModel = ProductModel.None)
        {
            // An empty or null name argument falls back to the Name tag of DeviceInfo. The
            // half-cluster and dual-head paths pass derived names to override the tag.
            deviceName = string.IsNullOrEmpty(deviceName) ? deviceInfoSection.GetXmlTextTag("Name").FirstOrDefault() : deviceName;
            
            // Guid.Empty stands for "not given". A name that matches no family pattern also yields
            // Guid.Empty, so the device has no family.
            familyId = familyId == Guid.Empty ? FindMatchingFamily(deviceName) : familyId;
            
            // Parse the header
            string deviceVersion = documentElement.GetXmlTextTag("DeviceIdentification", "Version").FirstOrDefault();
            string deviceId = documentElement.GetXmlTextTag("DeviceIdentification", "Id").FirstOrDefault();

            // Every library device is created with an empty Id. A per-instance identifier is not
            // set here.
            LibraryDevice specialModule = new LibraryDevice
            {
                Id = default(Guid),
                Family = familyId,
                Name = deviceName,
                DeviceIdentificationId = deviceId,
                DeviceVersion = deviceVersion,
                ProductModel = productModel == ProductModel.None ? Enum.TryParse(deviceName, out ProductModel categoryEnum) ? categoryEnum : ProductModel.None : productModel,
                Languages = documentElement.GetStrings(),
                StructTypes = documentElement.GetStructTypes(),
                EnumTypes = documentElement.GetEnumTypes(),
                Description = LocalizedString.GetFromDevdescSection(deviceInfoSection, "Description", deviceName)
            };
            // Languages are registered under the device name, so later devices with the same name
            // do not replace these strings.
            AddToLanguagesCollection(specialModule.Name, specialModule.Languages);

            return specialModule;
        }

        /// <summary>
        /// Creates a library module device.
        /// </summary>
        /// <param name="documentElement">Xml representation of the device file.</param>
        /// <param name="deviceInfoSection">Device information from a devdesc.xml file. </param>
        /// <param name="familyId">The family identifier.</param>
        /// <param name="deviceName">The device name.</param>
        /// <param name="productModel">The product model enum.</param>
        /// <param name="hardwareCategoriesOverride">Option hardware category list.</param>
        /// <returns>Created library device.</returns>
        private static LibraryDevice CreateModuleLibraryDevice(XmlElement documentElement, XmlElement deviceInfoSection, Guid familyId = default(Guid), string deviceName = "", ProductModel productModel = ProductModel.None, List<int> hardwareCategoriesOverride = null)
        {
            LibraryDevice module = CreateBasicLibraryDevice(documentElement, deviceInfoSection, familyId, deviceName, productModel);

            module.Interfaces = documentElement.GetDeviceInterfaces().ToList();     
            module.NumberOfSlots = documentElement.GetNumberOfSlots();
            // An override replaces the categories from the file. Profibus heads pass their
            // DeviceIdentification types here, because their DeviceInfo has no categories.
            module.HardwareCategories = hardwareCategoriesOverride ?? deviceInfoSection.GetCategories().ToList();
            // The flag passed here is the inverse of the power-supply check, so a CPU that carries
            // its own power supply is read with the flag off. The device must be fully built at
            // this point, because the check reads it.
            module.CurrentConsumption = documentElement.GetCurrentConsumption(!DeviceHelper.IsNextoCpuWithPowerSupply(module));

            return module;
        }

        /// <summary>
        /// Creates a profibus library device.
        /// </summary>
        /// <param name="documentElement">Xml representation of the device file.</param>
        /// <param name="deviceInfoSection">Device information from a devdesc.xml file. </param>
        /// <param name="familyId">The family identifier.</param>
        /// <param name="deviceName">The device name.</param>
        /// <param name="hardwareCategories">Replacement hardware categories.</param>
        /// <param name="productModel">The product model enum.</param>
        /// <param name="isRedundantOverride">Optional value replacing the detected redundancy.</param>
        /// <returns>Created library device.</returns>
        private static LibraryDevice CreateBasicProfibusPonto(XmlElement documentElement, XmlElement deviceInfoSection, Guid familyId, string deviceName, List<int> hardwareCategories, ProductModel productModel = ProductModel.None, bool? isRedundantOverride = null)
        {
            // Creates and configures an empty ponto module item.
            LibraryDevice deviceItem = CreateModuleLibraryDevice(documentElement, deviceInfoSection, familyId, deviceName, productModel, hardwareCategories);

            // Configure remainder as ponto head.
            deviceItem.Level = LevelType.IOLevel;
            deviceItem.LibraryCategory = "Remote";
            deviceItem.InternalModules = documentElement.GetInternalModules().ToList();
            deviceItem.DeviceType = LibraryDeviceType.PontoRemoteHead;
            // An explicit override wins over the detected redundancy. The dual Ponto head path
            // uses this to create one non-redundant and one redundant head from a single file.
            deviceItem.IsRedundant = isRedundantOverride ?? DeviceHelper.IsRedundantProfibusSlave(deviceItem);

            // The description is rewritten only for the head that was forced redundant. Detected
            // redundancy leaves the description as it is.
            if (isRedundantOverride.HasValue && isRedundantOverride.Value && deviceItem.Description != null)
            {
                DualPontoHeadHelper.UpdateDualPontoHeadDescription(deviceItem);
            }

            return deviceItem;
        }

        /// <summary>
        /// Creates and configures a Nexto CPU library device. This method can be called for:
        /// <list type="bullet">
        ///     <listheader>
        ///         <description>Nexto CPUs</description>
        ///     </listheader>
        ///     <item>
        ///         <description>CPU_NX</description>
        ///     </item>
        ///     <item>
        ///         <description>CPU_NJ</description>
        ///     </item>
        ///     <item>
        ///         <description>CPU_NXrX</description>
        ///     </item>
        /// </list>
        /// <list type="bullet">
        ///     <listheader>
        ///         <description>Nexto CPU Modbus TCP Head</description>
        ///     </listheader>
        ///     <item>
        ///         <description>HEAD_NX345_MODBUS</description>
        ///     </item>
        /// </list>
        /// </summary>
        /// <param name="documentElement">Xml representation of the device file.</param>
        /// <param name="deviceInfoSection">Device information from a devdesc.xml file. </param>
        /// <param name="familyId">The family identifier.</param>
        /// <param name="deviceName">The device name.</param>
        /// <param name="productModel">The product model enum.</param>
        /// <param name="redundancyType">The redundancy type enum.</param>
        private static void ConfigureNextoCpu(
            XmlElement documentElement,
            XmlElement deviceInfoSection,
            Guid familyId,
            string deviceName,
            ProductModel productModel = ProductModel.None,
            RedundancyType redundancyType = RedundancyType.NonRedundant)
        {
            LibraryDevice cpu = CreateModuleLibraryDevice(documentElement, deviceInfoSection, familyId, deviceName, productModel);
            // A Modbus TCP head is filed under NextoRemotes even though it arrives through the CPU
            // category, so it never gets the half-cluster variants.
            if (DeviceHelper.IsModbusTcpHead(cpu))
            {
                cpu.DeviceType = LibraryDeviceType.NextoRemoteHead;
                cpu.Level = LevelType.IOLevel;
                cpu.LibraryCategory = LibraryCategories.RemoteCategoryIdentifier;
                NextoRemotes.Add(cpu);
            }
            else
            {
                cpu.DeviceType = DeviceHelper.IsCpuAndPowerSupply(cpu)
                        ? LibraryDeviceType.NextoCpuWithPowerSupply
                        : LibraryDeviceType.NextoCpu;
                cpu.Level = LevelType.Control;
                cpu.LibraryCategory = "Control";
                // This call creates NonRedundant by default. The recursive calls below pass the
                // half-cluster variants.
                cpu.RedundancyType = redundancyType;
                NextoCpus.Add(cpu);

                // Create cpus with redundancy
                if (HalfClusterRedundancyHelper.IsRedundantCpu(deviceName))
                {
                    // Each variant reuses the same document under a derived name, keeping the
                    // product model of the base CPU. All three entries end up in NextoCpus.
                    ConfigureNextoCpu(documentElement, deviceInfoSection, familyId, HalfClusterRedundancyHelper.GetHalfClusterName(deviceName), cpu.ProductModel, RedundancyType.HalfClusterRedundant);
                    ConfigureNextoCpu(documentElement, deviceInfoSection, familyId, HalfClusterRedundancyHelper.GetHalfClusterWithPanelName(deviceName), cpu.ProductModel, RedundancyType.HalfClusterRedundantWithPanel);
                }
            }
        }

        /// <summary>
        /// Creates and configures a Nexto Profibus device. This method can be called for:
        /// <list type="bullet">
        ///     <listheader>
        ///         <description>Nexto Profibus Heads</description>
        ///     </listheader>
        ///     <item>
        ///         <description>HEAD_NX345_Profibus_v1</description>
        ///     </item>
        /// </list>
        /// <list type="bullet">
        ///     <listheader>
        ///         <description>Nexto Virtual Modules</description>
        ///     </listheader>
        ///     <item>
        ///         <description>NX9493_v1</description>
        ///     </item>
        /// </list>
        /// </summary>
        /// <param name="documentElement">Xml representation of the device file.</param>
        /// <param name="deviceInfoSection">Device information from a devdesc.xml file. </param>
        /// <param name="familyId">The family identifier.</param>
        /// <param name="deviceName">The device name.</param>
        /// <param name="hardwareCategoriesOverride">Hardware categories.</param>
        private static void ConfigureNextoProfibus(XmlElement documentElement, XmlElement deviceInfoSection, Guid familyId, string deviceName, List<int> hardwareCategoriesOverride)
        {
            // The Nexto Jet head does not become its own device. Its internal modules are added to
            // the remote named by the text before the first underscore. For example, NX3035_NJ
            // extends NX3035.
            if (IsProfibusHeadNextoJet(deviceName))
            {
                // Hardcoded to include Profibus for NX3035.
                string deviceNamePrefix = deviceName.Split('_').FirstOrDefault();  

                // If no remote with that name has been loaded yet, the modules are dropped
                // silently. That remote's file must be read first.
                foreach (LibraryDevice remote in NextoRemotes)
                {
                    if (remote.Name.Equals(deviceNamePrefix, StringComparison.OrdinalIgnoreCase))
                    {
                        ((List<InternalModule>)remote.InternalModules).AddRange(documentElement.GetInternalModules());

                        // Update Ponto I/Os with diagnostic values.
                        UpdateProfibusModulesDiagnosticInfo(remote);
                        // The cast requires the remote's InternalModules to be a List. Devices
                        // built here always assign one through ToList.
                        break;
                    }
                }
            }
            else
            {
                // Creates and configures an empty ponto module item.
                LibraryDevice device = CreateModuleLibraryDevice(
                    documentElement,
                    deviceInfoSection,
                    familyId,
                    deviceName,
                    hardwareCategoriesOverride: hardwareCategoriesOverride);

                // Configure remainder as ponto head.
                device.Level = LevelType.IOLevel;
                device.LibraryCategory = "Remote";
                device.InternalModules = documentElement.GetInternalModules().ToList();
                device.DeviceType = LibraryDeviceType.NextoRemoteHead;
                // Diagnostic data must be set before UpdateProfibusModulesDiagnosticInfo runs, and
                // the head must already be in NextoRemotes so that later I/O files can find it.
                device.IsRedundant = DeviceHelper.IsRedundantProfibusSlave(device);

                // Copy head diagnostic characteristics to modules.
                XmlElement diagnosticTag = DevdescManipulator.GetElementsByTagName(documentElement, "DPSlave", "Diagnostic").FirstOrDefault();
                if (diagnosticTag != null)
                {
                    device.DiagnosticType = diagnosticTag.GetDiagnosticType();
                    device.DiagnosticSize = diagnosticTag.GetDiagnosticSize();
                }

                NextoRemotes.Add(device);
                               
                // Update Ponto I/Os with diagnostic values.
                UpdateProfibusModulesDiagnosticInfo(device);

                // Create profibus virtual modules.
                foreach (InternalModule virtualModule in device.InternalModules)
                {
                    // Only Nexto modules whose names match the virtual pattern become virtual
                    // modules. Other internal modules just stay inside the head.
                    if (IsProfibusVirtualModule(virtualModule.NameTag.DefaultValue))
                    {
                        ConfigureVirtualProfibusModule(device, virtualModule);
                    }
                }             
            }
        }

        /// <summary>
        /// Creates and configures a Ponto Profibus device. This method can be called for:
        /// <list type="bullet">
        ///     <listheader>
        ///         <description>Ponto Profibus Heads</description>
        ///     </listheader>
        ///     <item>
        ///         <description>PO5063_Profibus_v1</description>
        ///     </item>
        /// </list>
        /// </summary>
        /// <param name="documentElement">Xml representation of the device file.</param>
        /// <param name="deviceInfoSection">Device information from a devdesc.xml file. </param>
        /// <param name="familyId">The family identifier.</param>
        /// <param name="deviceName">The device name.</param>
        /// <param name="hardwareCategories">The hardware categories support by this device.</param>
        /// <param name="productModel">The product model enum.</param>
        /// <param name="isRedundantOverride">Optional value replacing the detected redundancy.</param>
        private static void ConfigurePontoProfibus(XmlElement documentElement, XmlElement deviceInfoSection, Guid familyId, string deviceName, List<int> hardwareCategories, ProductModel productModel = ProductModel.None, bool? isRedundantOverride = null)
        {
            // A dual head description yields a non-redundant and a redundant head.
            if (DualPontoHeadHelper.IsDualProfibusPontoDevice(deviceName))
            {
                // The dual head produces two library entries with fixed product models, and
                // returns before the dual file itself would be added as a device.
                ConfigurePontoProfibus(documentElement, deviceInfoSection, familyId, DualPontoHeadHelper.GetNonRedundantName(deviceName), hardwareCategories, ProductModel.PO5063V1, false);
                ConfigurePontoProfibus(documentElement, deviceInfoSection, familyId, DualPontoHeadHelper.GetRedundantName(deviceName), hardwareCategories, ProductModel.PO5063V5, true);
                return;
            }

            LibraryDevice deviceItem = CreateBasicProfibusPonto(documentElement, deviceInfoSection, familyId, deviceName, hardwareCategories, productModel, isRedundantOverride);

            // Copy head diagnostic characteristics to modules.
            XmlElement diagnosticTag = DevdescManipulator.GetElementsByTagName(documentElement, "DPSlave", "Diagnostic").FirstOrDefault();
            if (diagnosticTag != null)
            {
                deviceItem.DiagnosticType = diagnosticTag.GetDiagnosticType();
                deviceItem.DiagnosticSize = diagnosticTag.GetDiagnosticSize();
            }

            // For each module in the head, create the ponto/virtual device.
            foreach (InternalModule module in deviceItem.InternalModules)
            {
                // Ponto I/O names are tested before virtual names. A name matching both goes only
                // to PontoIOs.
                if (IsProfibusPontoIO(module.NameTag.DefaultValue))
                {
                    ConfigurePontoIO(deviceItem, module);
                }
                else if (IsProfibusVirtualModule(module.NameTag.DefaultValue))
                {
                    ConfigureVirtualProfibusModule(deviceItem, module);
                }
            }

            PontoRemotes.Add(deviceItem);
        }

        /// <summary>
        /// Creates and configures a Nexto I/O library device. This method can be called for:
        /// <list type="bullet">
        ///     <listheader>
        ///         <description>Nexto CAN I/O Modules</description>
        ///     </listheader>
        ///     <item>
        ///         <description>NX21121_I</description>
        ///     </item>
        ///     <item>
        ///         <description>NX21121_O</description>
        ///     </item>
        ///     <item>
        ///         <description>NX2112_I2</description>
        ///     </item>
        ///     <item>
        ///         <description>NX2112_O2</description>
        ///     </item>
        /// </list>
        /// <list type="bullet">
        ///     <listheader>
        ///         <description>Nexto Profibus I/O Modules</description>
        ///     </listheader>
        ///     <item>
        ///         <description>NX20121_I2</description>
        ///     </item>
        ///     <item>
        ///         <description>NX20121_IHL</description>
        ///     </item>
        ///     <item>
        ///         <description>NX21123_A</description>
        ///     </item>
        ///     <item>
        ///         <description>NX20123_O</description>
        ///     </item>
        ///     <item>
        ///         <description>NX20123_O2</description>
        ///     </item>
        ///     <item>
        ///         <description>NX20123_OHL</description>
        ///     </item>
        ///     <item>
        ///         <description>NX20123_O_Bypass</description>
        ///     </item>
        ///     <item>
        ///         <description>NX20123_O_Control</description>
        ///     </item>
        ///     <item>
        ///         <description>NX2123A_Con</description>
        ///     </item>
        ///     <item>
        ///         <description>NX21421_C</description>
        ///     </item>
        ///     <item>
        ///         <description>NX21123_A_v2</description>
        ///     </item>
        ///     <item>
        ///         <description>NX20121_I2_v2</description>
        ///     </item>
        ///     <item>
        ///         <description>NX20123_OHL_v2</description>
        ///     </item>
        /// </list>
        /// <list type="bullet">
        ///     <listheader>
        ///         <description>Nexto Ethernet I/O Modules</description>
        ///     </listheader>
        ///     <item>
        ///         <description>NX31121_I</description>
        ///     </item>
        /// </list>
        /// <list type="bullet">
        ///     <listheader>
        ///         <description>Nexto Profinet I/O Modules</description>
        ///     </listheader>
        ///     <item>
        ///         <description>NX31121_I2</description>
        ///     </item>
        /// </list>
        /// <list type="bullet">
        ///     <listheader>
        ///         <description>Nexto Jet / Modbus TCP I/O Modules</description>
        ///     </listheader>
        ///     <item>
        ///         <description>NJ1014_DIH_v2</description>
        ///     </item>
        ///     <item>
        ///         <description>NJ1024_DOH_P_v2</description>
        ///     </item>
        ///     <item>
        ///         <description>NJ2012_DIH_DOH_P_v2</description>
        ///     </item>
        ///     <item>
        ///         <description>NJ2012_DIH_DOH_P_v3</description>
        ///     </item>
        ///     <item>
        ///         <description>NJ2012_DIH_DOH_PwM_v2</description>
        ///     </item>
        ///     <item>
        ///         <description>NJ2022_AIH_AOH_v2</description>
        ///     </item>
        ///     <item>
        ///         <description>NJ2023_AIH_v2</description>
        ///     </item>
        ///     <item>
        ///         <description>NJ_RELE_AMS_SCOM_v2</description>
        ///     </item>
        ///     <item>
        ///         <description>NJ_RELE_OUT_v2</description>
        ///     </item>
        ///     <item>
        ///         <description>NJ_RELE_ESTADO_v2</description>
        ///     </item>
        ///     <item>
        ///         <description>NJ11024_DOH_P_v3</description>
        ///     </item>
        /// </list>
        /// </summary>
        /// <param name="documentElement">Xml representation of the device file.</param>
        /// <param name="deviceInfoSection">Device information from a devdesc.xml file. </param>
        private static void ConfigureNextoIO(XmlElement documentElement, XmlElement deviceInfoSection)
        {
            LibraryDevice module = CreateModuleLibraryDevice(documentElement, deviceInfoSection);
            module.Level = LevelType.IOLevel;
            module.LibraryCategory = "IO";
            // Jet-family modules get their own type, whatever their slot count. Other modules use
            // the two-slot type only when exactly two slots are declared, and the one-slot type
            // otherwise, including zero.
            module.DeviceType = module.Family == DeviceCategories.JetFamilyId
                ? LibraryDeviceType.NextoJetModule
                : module.NumberOfSlots == 2
                    ? LibraryDeviceType.NextoModuleTwoSlotsVirtual
                    : LibraryDeviceType.NextoModuleOneSlotVirtual;

            // Take the diagnostic, interface and type information from a head that already lists this module.
            InternalModule parentHead = FindNextoProfibusModule(module.Name);
            // Only a head loaded before this module is found here. Modules loaded before their
            // head get the same data later, from UpdateProfibusModulesDiagnosticInfo.
            if (parentHead != null)
            {
                module.DiagnosticType = parentHead.DiagnosticType;
                module.DiagnosticSize = parentHead.DiagnosticSize;
                module.UpdateInterfaces(parentHead.Interfaces);
                module.UpdateStructs(FindNextoProfibusStructs(module.Name));
                module.UpdateEnums(FindNextoProfibusEnums(module.Name));
                // FindNextoProfibusHead uses the same match as FindNextoProfibusModule, so a head
                // exists whenever parentHead is not null.
                UpdateLanguagesCollection(module.Name, FindNextoProfibusHead(module.Name).Languages);
            }            

            NextoIOs.Add(module);
        }

        /// <summary>
        /// Creates and configures a Ponto I/O library device. This method can be called for:
        /// <list type="bullet">
        ///     <listheader>
        ///         <description>Ponto Profibus I/O Modules</description>
        ///     </listheader>
        ///     <item>
        ///         <description>PO1003_I</description>
        ///     </item>
        ///     <item>
        ///         <description>PO1006_I</description>
        ///     </item>
        ///     <item>
        ///         <description>PO1106_I</description>
        ///     </item>
        ///     <item>
        ///         <description>PO1403_I</description>
        ///     </item>
        ///     <item>
        ///         <description>PO1603_I</description>
        ///     </item>
        ///     <item>
        ///         <description>PO2003_O</description>
        ///     </item>
        ///     <item>
        ///         <description>PO2006_O</description>
        ///     </item>
        ///     <item>
        ///         <description>PO2106_O</description>
        ///     </item>
        ///     <item>
        ///         <description>PO2603_O</description>
        ///     </item>
        ///     <item>
        ///         <description>PO2803_O</description>
        ///     </item>
        ///     <item>
        ///         <description>PO7002_P</description>
        ///     </item>
        ///     <item>
        ///         <description>PO7052_RS232_SER</description>
        ///     </item>
        ///     <item>
        ///         <description>PO7061_WEATHER</description>
        ///     </item>
        ///     <item>
        ///         <description>PO7072_RS485_SER</description>
        ///     </item>
        /// </list>
        /// </summary>
        /// <param name="parentPontoHead">The parent ponto head.</param>
        /// <param name="module">Module information found in XML section.</param>
        private static void ConfigurePontoIO(LibraryDevice parentPontoHead, InternalModule module)
        {
            // Ponto I/O is unique by name across all heads. The first head listing a module
            // supplies its languages, types and diagnostics.
            if (!PontoIOs.Where(pontoModule => pontoModule.Name == module.NameTag.DefaultValue).Any())
            {
                LibraryDevice device = new LibraryDevice {
                    Id = default(Guid),
                    Family = DeviceCategories.PontoFamilyId,
                    Name = module.NameTag.DefaultValue,
                    Description = new LocalizedString(module.DescriptionTag.Name, module.DescriptionTag.DefaultValue, module.NameTag.DefaultValue),
                    ProductModel = Enum.TryParse(module.NameTag.DefaultValue, out ProductModel categoryEnum) ? categoryEnum : 0,
                    Languages = parentPontoHead.Languages,
                    StructTypes = parentPontoHead.StructTypes,
                    EnumTypes = parentPontoHead.EnumTypes,
                    Interfaces = module.Interfaces,
                    CurrentConsumption = module.CurrentConsumption,
                    NumberOfSlots = module.NumberOfSlots,
                    DiagnosticType = module.DiagnosticType,
                    DiagnosticSize = module.DiagnosticSize,
                    HardwareCategories = new List<int> { module.HardwareCategory },
                    Level = LevelType.IOLevel,
                    LibraryCategory = "IO",
                    DeviceType = LibraryDeviceType.PontoIO
                };
                AddToLanguagesCollection(device.Name, device.Languages);

                PontoIOs.Add(device);
            }
        }

        /// <summary>
        /// Creates and configures a virtual library module.
        /// </summary>
        /// <param name="parentHead">The parent head.</param>
        /// <param name="module">Module information found in XML section.</param>
        private static void ConfigureVirtualProfibusModule(LibraryDevice parentHead, InternalModule module)
        {
            // Key loading repository
            if (VirtualModulesRepository == null)
            {
                VirtualModulesRepository = new Dictionary<ProductModel, Dictionary<string, LibraryDevice>>();
            }

            // Verify if the dictionary has an entry for the provided parent head product model.
            if (!VirtualModulesRepository.ContainsKey(parentHead.ProductModel))
            {
                VirtualModulesRepository.Add(parentHead.ProductModel, new Dictionary<string, LibraryDevice>());
            }

            // Virtual modules are unique by name within each parent product model. The same module
            // under heads of different models gets separate entries.
            if (!VirtualModulesRepository[parentHead.ProductModel].Keys.Where(virtualModule => virtualModule == module.NameTag.DefaultValue).Any())
            {
                LibraryDevice device = new LibraryDevice
                {                    
                    Id = default(Guid),
                    Family = parentHead.Family,
                    Name = module.NameTag.DefaultValue,
                    Description = new LocalizedString(module.DescriptionTag.Name, module.DescriptionTag.DefaultValue, module.NameTag.DefaultValue),
                    ProductModel = Enum.TryParse(module.NameTag.DefaultValue.Split('_').First(), out ProductModel categoryEnum) ? categoryEnum : 0,
                    Languages = parentHead.Languages,
                    StructTypes = parentHead.StructTypes,
                    EnumTypes = parentHead.EnumTypes,
                    Interfaces = module.Interfaces,
                    CurrentConsumption = module.CurrentConsumption,
                    NumberOfSlots = module.NumberOfSlots,
                    DiagnosticType = module.DiagnosticType,
                    DiagnosticSize = module.DiagnosticSize,
                    HardwareCategories = new List<int> { module.HardwareCategory },
                    Level = LevelType.IOLevel,
                    LibraryCategory = "IO",
                    DeviceType = LibraryDeviceType.VirtualDevice
                };

                VirtualModulesRepository[parentHead.ProductModel].Add(device.Name, device);
                AddToLanguagesCollection(device.Name, device.Languages);
            }
        }

        /// <summary>
        /// Creates and configures a Nexto Fieldbus library device. This method can be called for:
        /// <list type="bullet">
        ///     <listheader>
        ///         <description>Nexto CAN Modules</description>
        ///     </listheader>
        ///     <item>
        ///         <description>NX9452_v1</description>
        ///     </item>
        ///     <item>
        ///         <description>NX9452_vRF</description>
        ///     </item>
        ///     <item>
        ///         <description>NX9452_vRF_2</description>
        ///     </item>
        /// </list>
        /// <list type="bullet">
        ///     <listheader>
        ///         <description>Nexto Profibus Modules</description>
        ///     </listheader>
        ///     <item>
        ///         <description>NX9492_v1</description>
        ///     </item>
        /// </list>
        /// <list type="bullet">
        ///     <listheader>
        ///         <description>Nexto Ethernet Modules</description>
        ///     </listheader>
        ///     <item>
        ///         <description>NX9831_v1</description>
        ///     </item>
        ///     <item>
        ///         <description>NX9841_v1</description>
        ///     </item>
        /// </list>
        /// <list type="bullet">
        ///     <listheader>
        ///         <description>Nexto Profinet Modules</description>
        ///     </listheader>
        ///     <item>
        ///         <description>NX9612_v1</description>
        ///     </item>
        /// </list>
        /// </summary>
        /// <param name="documentElement">Xml representation of the device file.</param>
        /// <param name="deviceInfoSection">Device information from a devdesc.xml file. </param>
        private static void ConfigureNextoFieldbus(XmlElement documentElement, XmlElement deviceInfoSection)
        {
            LibraryDevice module = CreateModuleLibraryDevice(documentElement, deviceInfoSection);
            module.Level = LevelType.Control;
            module.LibraryCategory = "Module";
            module.DeviceType = LibraryDeviceType.NextoModuleTwoSlotsSmallDisplay;
            NextoModules.Add(module);
        }

        /// <summary>
        /// Creates and configures a library special virtual module, currently known as a special module. This method can be called for:
        /// <list type="bullet">
        ///     <listheader>
        ///         <description>Panel Program</description>
        ///     </listheader>
        ///     <item>
        ///         <description>DER_NX300PLUS</description>
        ///     </item>
        /// </list>
        /// </summary>
        /// <param name="documentElement">Xml representation of the device file.</param>
        /// <param name="deviceInfoSection">Device information from a devdesc.xml file. </param>
        /// <param name="familyId">The family identifier.</param>
        /// <param name="deviceName">The device name.</param>
        private static void ConfigureNextoSpecialModules(XmlElement documentElement, XmlElement deviceInfoSection, Guid familyId, string deviceName)
        {
            // Key loading repository
            if (SpecialModulesRepository == null)
            {
                SpecialModulesRepository = new Dictionary<SpecialModuleType, LibraryDevice>();
            }

            // A name that is not a SpecialModuleType member is ignored, and the first file for
            // each type wins.
            if (Enum.TryParse(deviceName, out SpecialModuleType specialModuleType) && !SpecialModulesRepository.ContainsKey(specialModuleType))
            {
                LibraryDevice module = CreateModuleLibraryDevice(documentElement, deviceInfoSection, familyId, deviceName);
                module.Level = LevelType.Control;
                module.LibraryCategory = "Module";
                module.DeviceType = LibraryDeviceType.NextoModuleTwoSlotsSmallDisplay;
                SpecialModulesRepository.Add(specialModuleType, module);
            }
        }

        /// <summary>
        /// Creates and configures a supervisory library device. This method can be called for:
        /// <list type="bullet">
        ///     <listheader>
        ///         <description>Blue Plant</description>
        ///     </listheader>
        ///     <item>
        ///         <description>BlueAbtm</description>
        ///     </item>
        ///     <item>
        ///         <description>BlueBrk</description>
        ///     </item>
        /// </list>
        /// </summary>
        /// <param name="documentElement">Xml representation of the device file.</param>
        /// <param name="deviceInfoSection">Device information from a devdesc.xml file. </param>
        private static void ConfigureSupervisory(XmlElement documentElement, XmlElement deviceInfoSection)
        {
            LibraryDevice supervisoryDevice = CreateBasicLibraryDevice(documentElement, deviceInfoSection);
            supervisoryDevice.Level = LevelType.Supervision;
            supervisoryDevice.LibraryCategory = "Supervisory";
            supervisoryDevice.DeviceType = LibraryDeviceType.BluePlantGenericStation;
            supervisoryDevice.Interfaces = documentElement.GetInterfaces().ToList();
            SupervisoryDevices.Add(supervisoryDevice);
        }

        /// <summary>
        /// Creates and configures a power supply library device. This method can be called for:
        /// <list type="bullet">
        ///     <listheader>
        ///         <description>Power Supplies</description>
        ///     </listheader>
        ///     <item>
        ///         <description>REX010230</description>
        ///     </item>
        ///     <item>
        ///         <description>REX010229</description>
        ///     </item>
        ///     <item>
        ///         <description>REX010238</description>
        ///     </item>
        ///     <item>
        ///         <description>REX020117</description>
        ///     </item>
        ///     <item>
        ///         <description>REX020119</description>
        ///     </item>
        ///     <item>
        ///         <description>REX020116</description>
        ///     </item>
        /// </list>
        /// </summary>
        /// <param name="documentElement">Xml representation of the device file.</param>
        /// <param name="deviceInfoSection">Device information from a devdesc.xml file. </param>
        private static void ConfigurePowerSupply(XmlElement documentElement, XmlElement deviceInfoSection)
        {
            string specificationName = deviceInfoSection.GetXmlTextTag("Name").FirstOrDefault();
            // Only names that parse to a PowerSupplyType are stored, and the first file for each
            // type wins.
            if (Enum.TryParse(specificationName, out PowerSupplyType powerSupplyType)
                && !PowerSuppliesRepository.ContainsKey(powerSupplyType))
            {
                // Inside the device information we have name, description and categories
                IDictionary<string, Language> deviceLanguages = documentElement.GetStrings();
                LocalizedString description = LocalizedString.GetFromDevdescSection(deviceInfoSection, "Description", specificationName);
                List<int> hardwareCategories = deviceInfoSection.GetCategories().ToList();
                List<HardwareInterface> interfaces = documentElement.GetDeviceInterfaces().ToList();

                // Inside the device header we have the rest of the information we need
                int numberOfSlots = documentElement.GetNumberOfSlots();
                // Power supplies always pass true here. CPU modules pass the inverse of the
                // power-supply check.
                int currentConsumption = documentElement.GetCurrentConsumption(true);

                // Determine the family
                Guid family = FindMatchingFamily(specificationName);
                string deviceId = documentElement.GetXmlTextTag("DeviceIdentification", "Id").FirstOrDefault();

                CommonPowerSupplyInfo powerSupplyInfo = new CommonPowerSupplyInfo(specificationName, deviceId, description, hardwareCategories, interfaces, numberOfSlots, currentConsumption, family, deviceLanguages);
                PowerSuppliesRepository.Add(powerSupplyType, powerSupplyInfo);
                AddToLanguagesCollection(powerSupplyInfo.Name, powerSupplyInfo.Languages);
            }
        }

        #endregion

        #region Auxiliary methods

        /// <summary>
        /// Gets the list of available ethernet switches.
        /// </summary>
        public static ICollection<EthernetSwitchInfo> EthernetSwitches { get; } = new List<EthernetSwitchInfo>
            {
                new EthernetSwitchInfo("CET2-0500",5),
                new EthernetSwitchInfo("ET2-0800",8),
            };

        /// <summary>
        /// Groups the device by corresponding family.
        /// </summary>
        /// <param name="deviceName">The name of the checked device.</param>
        /// <returns>The corresponding group id of the specified device.</returns>
        private static Guid FindMatchingFamily(string deviceName)
        {
            // Patterns are anchored only at the end. Any prefix is allowed but suffixes are not:
            // for example, CPU_NX3004 matches the Nexto family, while NX3004_v1 matches none.
            string expressionCpu = "NX\\d{4}$";
            string expressionJet = "NJ\\d{4}$";
            string expressionNextoExpress = "XP\\d{3}$";
            string expressionHadron = "HX\\d{4}$";
            string expressionPonto = "PO\\d{4}$";
            string expressionBluePlan = "Blue\\w{4,5}$";

            // Find all CPUs, PSs and remote modules.
            if (Regex.IsMatch(deviceName, expressionCpu) || IsProfibusHeadNextoJet(deviceName))
            {
                return DeviceCategories.NextoFamilyId;
            }

            if (Regex.IsMatch(deviceName, expressionJet))
            {
                return DeviceCategories.JetFamilyId;
            }

            if (Regex.IsMatch(deviceName, expressionNextoExpress))
            {
                return DeviceCategories.NextoExpressFamilyId;
            }

            if (Regex.IsMatch(deviceName, expressionHadron))
            {
                return DeviceCategories.HadronFamilyId;
            }

            if (Regex.IsMatch(deviceName, expressionPonto))
            {
                return DeviceCategories.PontoFamilyId;
            }

            if (Regex.IsMatch(deviceName, expressionBluePlan))
            {
                return DeviceCategories.BluePlantSupervisoryFamilyId;
            }

            // An empty family makes every Nexto or Ponto family test fail, so such devices are
            // skipped by callers that require a family.
            return Guid.Empty;
        }

        /// <summary>
        /// Finds the profibus head that matches the specified child device name.
        /// </summary>
        /// <param name="deviceName">The name of the device.</param>
        /// <returns>Returns the parent head that corresponds with a child device.</returns>
        private static LibraryDevice FindNextoProfibusHead(string deviceName)
        {
            return NextoRemotes
                    .Select(head => new Tuple<Device, LibraryDevice>(head, head as LibraryDevice))
                    .Where(c => c.Item2.InternalModules != null)
                    .SelectMany(c => c.Item2.InternalModules, (c, module) => new Tuple<Tuple<Device, LibraryDevice>, InternalModule>(c, module))
                    .Where(c => c.Item2.NameTag.DefaultValue.Equals(deviceName, StringComparison.InvariantCulture))
                    .Select(c => c.Item1.Item2).FirstOrDefault();
        }

        /// <summary>
        /// Finds the profibus internal module that matches the specified child device name.
        /// </summary>
        /// <param name="deviceName">The name of the device.</param>
        /// <returns>Returns the child that corresponds with the parent head device.</returns>
        private static InternalModule FindNextoProfibusModule(string deviceName)
        {
            return NextoRemotes
                    .Select(head => new Tuple<Device, LibraryDevice>(head, head as LibraryDevice))
                    .Where(c => c.Item2.InternalModules != null)
                    .SelectMany(c => c.Item2.InternalModules, (c, module) => new Tuple<Tuple<Device, LibraryDevice>, InternalModule>(c, module))
                    .Where(c => c.Item2.NameTag.DefaultValue.Equals(deviceName, StringComparison.InvariantCulture))
                    .Select(c => c.Item2).FirstOrDefault();
        }

        /// <summary>
        /// Finds the profibus structs that match the specified child device name.
        /// </summary>
        /// <param name="deviceName">The name of the device.</param>
        /// <returns>Returns the structs that correspond with a child device.</returns>
        private static IEnumerable<StructType> FindNextoProfibusStructs(string deviceName)
        {
            return NextoRemotes
                    .Select(head => new Tuple<Device, LibraryDevice>(head, head as LibraryDevice))
                    .Where(c => c.Item2.InternalModules != null)
                    .SelectMany(c => c.Item2.InternalModules, (c, module) => new Tuple<Tuple<Device, LibraryDevice>, InternalModule>(c, module))
                    .Where(c => c.Item2.NameTag.DefaultValue.Equals(deviceName, StringComparison.InvariantCulture))
                    .SelectMany(c => c.Item1.Item2.StructTypes.Values, (c, structType) => structType);
        }

        /// <summary>
        /// Finds the profibus enumerations that match the specified child device name.
        /// </summary>
        /// <param name="deviceName">The name of the device.</param>
        /// <returns>Returns the enums that correspond with a child device.</returns>
        private static IEnumerable<EnumType> FindNextoProfibusEnums(string deviceName)
        {
            return NextoRemotes
                    .Select(head => new Tuple<Device, LibraryDevice>(head, head as LibraryDevice))
                    .Where(c => c.Item2.InternalModules != null)
                    .SelectMany(c => c.Item2.InternalModules, (c, module) => new Tuple<Tuple<Device, LibraryDevice>, InternalModule>(c, module))
                    .Where(c => c.Item2.NameTag.DefaultValue.Equals(deviceName, StringComparison.InvariantCulture))
                    .SelectMany(c => c.Item1.Item2.EnumTypes.Values, (c, enumType) => enumType);
        }

        /// <summary>
        /// Adds the corresponding diagnostic attributes to the modules bundle in a Remote.
        /// </summary>
        /// <param name="remote">Represents a Remote entity.</param>
        private static void UpdateProfibusModulesDiagnosticInfo(LibraryDevice remote)
        {
            foreach (InternalModule module in remote.InternalModules)
            {
                foreach (LibraryDevice io in NextoIOs)
                {
                    // Only I/O without a diagnostic type is updated, so the first head to list a
                    // module sets its data and later heads leave it alone.
                    if (string.IsNullOrEmpty(io.DiagnosticType) && module.NameTag.DefaultValue.Equals(io.Name, StringComparison.InvariantCulture))
                    {
                        io.DiagnosticType = module.DiagnosticType;
                        io.DiagnosticSize = module.DiagnosticSize;
                        io.UpdateInterfaces(module.Interfaces);
                        io.UpdateStructs(remote.StructTypes.Values);
                        io.UpdateEnums(remote.EnumTypes.Values);
                        UpdateLanguagesCollection(io.Name, remote.Languages);
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Determines whether the family identifier is a Nexto family.
        /// </summary>
        /// <param name="family">family.</param>
        /// <returns>Returns a value indicating if the family identifier corresponds to a Nexto family.</returns>
        private static bool IsNextoFamily(Guid family)
        {
            return family == DeviceCategories.NextoFamilyId;
        }

        /// <summary>
        /// Determines whether the family identifier is a Ponto family.
        /// </summary>
        /// <param name="family">family.</param>
        /// <returns>Returns a value indicating if the family identifier corresponds to a Ponto family.</returns>
        private static bool IsPontoFamily(Guid family)
        {
            return family == DeviceCategories.PontoFamilyId;
        }

        /// <summary>
        /// Determines whether a CPU is temporary and should not be included in library.
        /// </summary>
        /// <param name="deviceName">The device name.</param>
        /// <returns>Returns a value indicating if the CPU is temporary and should not be included in library.</returns>
        private static bool IsCpuToExclude(string deviceName)
        {
            // Names are matched exactly, so a prefixed CPU name is not excluded.
            return new List<string> { "NX3035" }.Contains(deviceName);
        }

        /// <summary>
        /// Determines whether the profibus module is a Ponto IO.
        /// </summary>
        /// <param name="deviceName">The name of the device.</param>
        /// <returns>Returns a value indicating if the type of profibus module corresponds to ponto IO.</returns>
        private static bool IsProfibusPontoIO(string deviceName)
        {
            string expressionIOPontoIH = "PO1\\d{3}$";
            string expressionIOPontoO = "PO2\\d{3}$";
            string expressionIOPontoPlus = "PO7\\d{3}$";
            string specialCaseNameIOPontoDiagnostic = "PO7078";

            // Because && binds tighter than ||, the PO7078 exception applies only to the PO7
            // pattern. The PO1 and PO2 patterns never check it.
            return Regex.IsMatch(deviceName, expressionIOPontoIH) ||
                   Regex.IsMatch(deviceName, expressionIOPontoO) ||
                   Regex.IsMatch(deviceName, expressionIOPontoPlus) &&
                   !deviceName.Equals(specialCaseNameIOPontoDiagnostic, StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Determines whether the profibus module is a virtual device.
        /// </summary>
        /// <param name="deviceName">The name of the device.</param>
        /// <returns>Returns a value indicating if the type of profibus module corresponds to virtual device.</returns>
        private static bool IsProfibusVirtualModule(string deviceName)
        {
            // The character class [0-Z] covers the ASCII range from 0 to Z. This includes digits,
            // uppercase letters and some punctuation, but not lowercase letters. A name like
            // NX9493_v1 matches because the match is unanchored at the start and "NX9493_" is
            // followed by the end only through v1... no: "v" is excluded, so the suffix only
            // matches when it uses uppercase letters and digits.
            string expression9XXX = "((NX)|(PO))9\\d{3}_?[0-Z]{0,}$";
            return Regex.IsMatch(deviceName, expression9XXX);
        }

        /// <summary>
        /// Determines whether the device name corresponds to a Nexto Jet head.
        /// </summary>
        /// <param name="deviceName">The type of profibus module.</param>
        /// <returns>Returns a value indicating whether the device name corresponds to a Nexto Jet head.</returns>
        private static bool IsProfibusHeadNextoJet(string deviceName)
        {
            // The pattern is anchored only at the end. Any name ending in NX, then four digits,
            // then _NJ counts as the Jet head.
            string expressionNextoJetHead = "NX\\d{4}_NJ$";
            return Regex.IsMatch(deviceName, expressionNextoJetHead);
        }

        #endregion
    }
}
