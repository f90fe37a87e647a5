#define CODE_ANALYSIS

namespace Architect.ArchitectureLevels.DeviceComponents
{
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Diagnostics.CodeAnalysis;
    using System.Globalization;
    using System.Linq;
    using System.Runtime.Serialization;
    using System.Windows.Media.Imaging;
    using Architect.BaseObjects;
    using Architect.BaseObjects.Library;
    using Architect.Devdesc;
    using Architect.Enums;
    using Architect.Interfaces;
    using Architect.MemoryAllocation;
    using Architect.Networks;
    using FrameworkExtensions;

    /// <summary>
    /// <para>
    /// Represents a Modular Device module and all it's configurations that are different from
    /// unparameterized/generic modules, for example: Module Variable Masters, Diagnostic messages,
    /// Parameterized Structure, etc. In general, everything that is configured in a module that is not contained
    /// in a Library Device must be added to a Module subclass, and make sure it will be serialized correctly, for
    /// projects open in older versions are still supported in newer versions.
    /// </para>
    /// Common Module Information:<para />
    /// All modules contains minimum information inherited from the parent classes, by default all modules have<para />
    /// - Name: A custom name given by the user to represent this module<para />
    /// - Description: A custom description information given by the user to represent this module<para />
    /// - DeviceIdentificationId: The identifier of the module in the library<para />
    /// - ProductModel: The model of the module given by the user<para />
    /// - Family: The flag of a given family of devices by the library, one device can be part of more than one family<para />
    ///     - I/O Modules<para />
    ///     - Base Communication Plus Module<para />
    ///     - Power Supply Module<para />
    ///     - Isolator fieldbus<para />
    ///     - BaseConfigurationCPU<para />
    ///     - Network module<para />
    ///     - BaseBusCoupler<para />
    ///     - MemoryCard<para />
    ///     - MemoryCardNX<para />
    ///     - PowerModuleNX<para />
    ///     - Isolation<para />
    ///     - CPU<para />
    ///     - BasePlatform<para />
    ///     - Rack<para />
    /// - IsLocked: Indicates if the module can be edited or not<para />
    /// - CatalogNumbers: The Catalog number of this module, the catalog number is constant inside the library<para />
    /// - HardwareCategories: The hardware categories of the devices based on library information.The library uses hardware categories to classify
    ///      and filter the devices of the library<para />
    /// - LibraryCategory: Category of the library corresponding to the Nature of the Product. Ex: Module, Processors, Bus, etc...<para />
    /// - RackNumber: The rack number<para />
    /// - RackSlot: The Rack Slot Number where this Module is plugged<para />
    /// - NumberOfSlots: The corresponding number of slots<para />
    /// - CurrentConsumption: Current consumption of the module<para />
    /// - ProtocolInstances: Instances of protocol port, types:<para />
    ///     - ProfibusConnection<para />
    ///     - RedundantProfibusConnection<para />
    ///     - HalfClusterConnection<para />
    ///     - RedundancyPanelConnection<para />
    /// - NetworksIds: The Networks Identification that this module is part<para />
    /// - Channels: Module IOChannels<para/>
    ///     - IOChannel<para />
    ///     - AnalogIOChannel<para />
    /// - VirtualChannels: Module virtual channels<para/>
    ///     - VirtualChannel<para />
    ///     - AlarmLevelChannel<para />
    /// - AlarmTags: List containing the alarm tags defined by the library.
    /// This list is called in the code generation step and is used to generate diagnostic scm<para />
    /// </summary>
    [DataContract]
    [KnownType(typeof(PlcModule))]
    [KnownType(typeof(BaseProtocolInstance))]
    [KnownType(typeof(ProfibusConnection))]
    [KnownType(typeof(RedundantProfibusConnection))]
    [KnownType(typeof(HalfClusterConnection))]
    [KnownType(typeof(RedundancyPanelConnection))]
    [KnownType(typeof(IOChannel))]
    [KnownType(typeof(IOChannelAnalog))]
    [KnownType(typeof(VirtualChannel))]
    [KnownType(typeof(AlarmLevelChannel))]
    public class PlcModule : Device, IBusPositionable
    {
        private const string DiagnosticVariablePattern = "DG_{0}";

        private const int EthernetExpansionModuleCategory = 45000;

        private const int ProfibusMasterCategory = 32;

        private const int ProfibusSlaveCategory = 33;

        private const int IOandEptCategory = 36;

        private const string ClaimForceAlarmIdentifier = "CMFGA";

        private const string ChannelEnableIdentifier = "AMA";

        private Dictionary<IECMemoryAllocationType, int> allocationsStartBytes;

        [DataMember]
        private ObservableCollection<BaseProtocolInstance> protocolInstances = new ObservableCollection<BaseProtocolInstance>();

        private int rackNumber;

        private int rackSlot;

        [DataMember]
        private List<IOChannel> channels = new List<IOChannel>();

        [DataMember]
        private List<VirtualChannel> virtualChannels = new List<VirtualChannel>();

        private bool isRedundant;

        /// <summary>
        /// Gets the diagnostic start byte.
        /// </summary>
        /// <value>The diagnostic start byte.</value>
        public int DiagnosticStartByte { get; private set; } = -1;

        /// <summary>
        /// Gets the alarms accumulated bits.
        /// </summary>
        /// <value>The alarms accumulated bits.</value>
        public int AlarmsAccumulatedBits { get; private set; } = -1;

        /// <summary>
        /// Initializes a new instance of the <see cref="PlcModule" /> class.
        /// </summary>
        public PlcModule()
        {
            this.NetworksIds = new List<Guid>();
            this.AlarmTags = new Dictionary<string, EnumerableField>();
            this.protocolInstances = new ObservableCollection<BaseProtocolInstance>();
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="PlcModule" /> class.
        /// </summary>
        /// <param name="id">Identification of the Module from the Library</param>
        /// <param name="name">Name of the Module</param>
        /// <param name="deviceIdentificationId">Definition name of the Library Device</param>
        /// <param name="rackNumber">Rack Number</param>
        /// <param name="rackSlot">Slot index</param>
        /// <param name="numberOfSlots">Number of occupied slots</param>
        /// <param name="description">Description of the device</param>
        /// <param name="hardwareCategories">List of services provided by the device</param>
        /// <param name="currentConsumption">Module current comsumption</param>
        /// <param name="family">Family code number from the library</param>
        /// <param name="libraryCategory">Category of the library</param>
        /// <param name="productModel">Product Model of this module</param>
        /// <param name="isRedundant">Indicates if this module has a redundant module.</param>
        public PlcModule(Guid id, string name, string deviceIdentificationId, int rackNumber, int rackSlot, int numberOfSlots, LocalizedString description, IList<int> hardwareCategories, int currentConsumption, Guid family, string libraryCategory, ProductModel productModel, bool isRedundant)
        {
            // An empty id gets a new Guid, so every module ends up with a usable id.
            this.Id = id == Guid.Empty ? Guid.NewGuid() : id;
            this.Name = name;
            this.DeviceIdentificationId = deviceIdentificationId;
            this.ProductModel = productModel;
            this.Description = description;
            this.RackNumber = rackNumber;
            this.RackSlot = rackSlot;
            this.NumberOfSlots = numberOfSlots;
            this.HardwareCategories = hardwareCategories;
            this.CurrentConsumption = currentConsumption;
            this.Family = family;
            this.LibraryCategory = libraryCategory;
            this.IsRedundant = isRedundant;
            this.NetworksIds = new List<Guid>();
            this.AlarmTags = new Dictionary<string, EnumerableField>();
            this.protocolInstances = new ObservableCollection<BaseProtocolInstance>();
        }

        #region Properties

        /// <summary>
        /// Gets or sets the integration identifier of this module.
        /// </summary>
        /// <value>The integration identifier.</value>
        [DataMember]
        public Guid IntegrationGuid { get; set; }

        /// <summary>
        /// Gets or sets the product model of this module.
        /// </summary>
        [DataMember]
        public ProductModel ProductModel { get; set; }

        /// <summary>
        /// Gets the module protocol instances.
        /// </summary>
        /// <value>The protocol instances.</value>
        public ObservableCollection<BaseProtocolInstance> ProtocolInstances
        {
            get
            {
                // The backing field can be null after deserialization, because DataContract skips
                // field initializers and constructors. The getter restores an empty list in that
                // case.
                if (this.protocolInstances == null)
                {
                    this.protocolInstances = new ObservableCollection<BaseProtocolInstance>();
                }

                return this.protocolInstances;
            }
        }

        /// <summary>
        /// Gets the reversed protocol instances.
        /// </summary>
        public IEnumerable<BaseProtocolInstance> ReversedProtocolInstances
        {
            get
            {
                if (this.protocolInstances == null)
                {
                    this.protocolInstances = new ObservableCollection<BaseProtocolInstance>();
                }

                return this.protocolInstances.Reverse();
            }
        }

        /// <summary>
        /// Gets the module icon.
        /// </summary>
        public BitmapImage ModuleIcon => CommonRackInfo.GetModuleIcon(this);

        /// <summary>
        /// Gets or sets the rack number.
        /// </summary>
        /// <value>The rack number.</value>
        [DataMember]
        public int RackNumber
        {
            get
            {
                return this.rackNumber;
            }

            set
            {
                if (value != this.rackNumber)
                {
                    this.rackNumber = value;
                    this.ModifiedForIntegration = ArchitectApplication.Instance.IsLoadingProject ? this.ModifiedForIntegration : true;
                }
            }
        }

        /// <summary>
        /// Gets or sets the slot.
        /// </summary>
        /// <value>The slot.</value>
        [DataMember]
        public int RackSlot
        {
            get
            {
                return this.rackSlot;
            }

            set
            {
                if (value != this.rackSlot)
                {
                    this.rackSlot = value;
                    this.ModifiedForIntegration = ArchitectApplication.Instance.IsLoadingProject ? this.ModifiedForIntegration : true;
                }
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether this instance is redundant.
        /// </summary>
        /// <value><c>true</c> if this instance is redundant; otherwise, <c>false</c>.</value>
        [DataMember]
        public bool IsRedundant
        {
            get
            {
                return this.isRedundant;
            }

            set
            {
                // While a project is loading, the stored value is taken as it is. No partner
                // module is created or removed, and the module is not marked as changed for
                // integration.
                if (ArchitectApplication.Instance.IsLoadingProject)
                {
                    this.isRedundant = value;
                }
                else if (!this.isRedundant.Equals(value))
                {
                    // When redundancy is turned off, links are cleared before the flag changes and
                    // the partner module is removed after it. The partner is found through
                    // RedundancyModuleId on the currently selected modular device.
                    if (!value)
                    {
                        this.ResetConnections();

                        this.isRedundant = value;
                        this.RemoveRedundancy();

                        this.ModifiedForIntegration = true;
                    }
                    else
                    {
                        ArchitectProject activeProject = ArchitectApplication.Instance.ActiveProject;
                        var segment = activeProject.ArchitectureLevelsSegment;
                        // When redundancy is turned on, the flag is set only if a partner could be
                        // created. On failure it is forced back to false, so a refused request
                        // never leaves the module marked redundant.
                        if (this.CreateRedundancy(segment.SelectedModularDevice))
                        {
                            this.ResetConnections();

                            this.isRedundant = value;
                            // The selected device is told to refresh its protocol instances so
                            // that the new partner's connections show up.
                            segment.SelectedModularDevice?.NotifyProtocolInstances();
                            this.ModifiedForIntegration = true;
                        }
                        else
                        {
                            this.isRedundant = false;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether this instance is a redundancy module.
        /// </summary>
        /// <value><c>true</c> if this instance is a redundancy module; otherwise, <c>false</c>.</value>
        [DataMember]
        public bool IsRedundancyModule { get; set; }

        /// <summary>
        /// Gets or sets the redundancy module id.
        /// </summary>
        /// <value>The redundancy module id.</value>
        [DataMember]
        public Guid RedundancyModuleId { get; set; }

        /// <summary>
        /// Gets or sets the networks ids.
        /// </summary>
        /// <value>The networks ids.</value>
        [DataMember]
        [SuppressMessage("Microsoft.Usage", "CA2227:CollectionPropertiesShouldBeReadOnly", Justification = "The setter is required to correctly save/load of the property by the serializer.")]
        public IList<Guid> NetworksIds { get; set; }

        #endregion Properties

        #region Alarms Properties

        /// <summary>
        /// Gets or sets the alarm tags.
        /// </summary>
        /// <value>The alarm tags.</value>
        [DataMember]
        [SuppressMessage("Microsoft.Usage", "CA2227:CollectionPropertiesShouldBeReadOnly", Justification = "The setter is required to correctly save/load of the property by the serializer.")]
        public IDictionary<string, EnumerableField> AlarmTags { get; set; }

        #endregion Alarms Properties

        #region PlcModule Properties

        /// <summary>
        /// Gets a value indicating whether this instance is virtual.
        /// </summary>
        /// <value><c>true</c> if this instance is virtual; otherwise, <c>false</c>.</value>
        public bool IsVirtual => this.ProductModel == ProductModel.PO9100 || this.ProductModel == ProductModel.NX9900;

        /// <summary>
        /// Gets the Module IOChannels.
        /// </summary>
        public IList<IOChannel> Channels
        {
            get
            {
                if (this.channels == null)
                {
                    this.channels = new List<IOChannel>();
                }

                // The channels are built lazily on first read, from the bit and word quantities.
                // If every quantity is zero the list stays empty, and each later read tries to
                // build it again.
                if (!this.channels.Any())
                {
                    this.CreateChannels();
                }

                return this.channels;
            }
        }

        /// <summary>
        /// Gets the Module virtual channels.
        /// </summary>
        public IList<VirtualChannel> VirtualChannels
        {
            get
            {
                if (this.virtualChannels == null)
                {
                    this.virtualChannels = new List<VirtualChannel>();
                }

                // A redundancy partner never gets virtual channels, because its alarms are not
                // regenerated here. For other modules, one virtual channel is created per alarm
                // tag the first time the list is read.
                if (!this.virtualChannels.Any() && !this.IsRedundancyModule)
                {
                    this.CreateVirtualChannels();
                }

                return this.virtualChannels;
            }
        }

        /// <summary>
        /// Gets the alarms relative end address.
        /// </summary>
        /// <value>The alarms relative end address.</value>
        public int AlarmsRelativeEndAddress => this.AlarmTags.Count >= 0 ? this.AlarmsAccumulatedBits + this.AlarmTags.Count - 1 : -1;

        /// <summary>
        /// Gets the name of the diagnostic variable.
        /// </summary>
        /// <value>The name of the diagnostic variable.</value>
        public string DiagnosticVariableName => string.Format(CultureInfo.InvariantCulture, DiagnosticVariablePattern, this.Name);

        /// <summary>
        /// Gets the diagnostic size (in bytes).
        /// </summary>
        [DataMember]
        public int DiagnosticSize { get; private set; }

        /// <summary>
        /// Gets the number of bits in the input area.
        /// </summary>
        [DataMember]
        public int InputBitsQuantity { get; private set; }

        /// <summary>
        /// Gets the number of words in the input area.
        /// </summary>
        [DataMember]
        public int InputWordsQuantity { get; private set; }

        /// <summary>
        /// Gets the number of bits in the output area.
        /// </summary>
        [DataMember]
        public int OutputBitsQuantity { get; private set; }

        /// <summary>
        /// Gets the number of words in the output area.
        /// </summary>
        [DataMember]
        public int OutputWordsQuantity { get; private set; }

        #endregion PlcModule Properties

        #region Methods

        /// <summary>
        /// Creates the interfaces. The method will create all connections that this module must have, for example:
        /// Ethernet and Profibus connections. When adding new types of connections, it should be added in the
        /// <paramref name="moduleLibraryDevice"/> or here. In this method the connections will be assigned to the
        /// correct module, also can be added to the <paramref name="parentDevice"/> in cases that the host controller
        /// has many ports.
        /// </summary>
        /// <param name="parentDevice">The parent device.</param>
        /// <param name="moduleLibraryDevice">
        /// The module library device from this module description is. Each driver will come with all possible
        /// interfaces defined internally in this class
        /// </param>
        public void CreateInterfaces(ArchitectureLevelDevice parentDevice, LibraryDevice moduleLibraryDevice)
        {
            if (moduleLibraryDevice.Interfaces != null)
            {
                // Each Ethernet port is renamed with the module name as a prefix, for example
                // module A and port ETH1 become A_ETH1. Its id is recorded so that ClearProtocols
                // can later remove it from the parent.
                foreach (var ethernetInterface in DevdescManipulator.ParseEthernetInterfaces(moduleLibraryDevice, HalfClusterRedundancyHelper.IsRedundantDevice(parentDevice)))
                {
                    ethernetInterface.Name = string.Join("_", this.Name, ethernetInterface.Name);
                    ethernetInterface.IsExpansion = moduleLibraryDevice.HardwareCategories.Contains(
                        EthernetExpansionModuleCategory);
                    this.NetworksIds.Add(ethernetInterface.ConnectionId);
                    parentDevice.AddNetwork(ethernetInterface);
                }

                foreach (var profibusInterface in DevdescManipulator.ParseProfibusInterfaces(moduleLibraryDevice.Interfaces, HalfClusterRedundancyHelper.IsRedundantDevice(parentDevice)))
                {
                    profibusInterface.ParentDevice = parentDevice;
                    profibusInterface.ParentModuleId = this.Id;

                    // Master ports belong to this module. Slave ports go to the remote parent
                    // device and are dropped for any other parent.
                    if (profibusInterface.ProtocolType == ProfibusType.DPMaster)
                    {
                        this.AddProfibus(profibusInterface);
                    }
                    else if (parentDevice is Remote remote)
                    {
                        remote.AddProfibus(profibusInterface);
                    }
                }

                foreach (HalfClusterConnection redundancyInterface in DevdescManipulator.ParseRedundancyInterfaces(moduleLibraryDevice.Interfaces))
                {
                    redundancyInterface.ParentDevice = parentDevice;
                    redundancyInterface.ParentModuleId = this.Id;
                    this.AddHalfClusterConnection(redundancyInterface);
                }

                // A redundancy panel connection is added only for the link module of a half
                // cluster that has a panel.
                if (HalfClusterRedundancyHelper.IsRedundancyLinkModule(this) && parentDevice.RedundancyType.Equals(RedundancyType.HalfClusterRedundantWithPanel))
                {
                    this.AddRedundancyPanelConnection(new RedundancyPanelConnection(parentDevice));
                }
            }
        }

        /// <summary>
        /// Adds the profibus.
        /// </summary>
        /// <param name="profibus">The profibus.</param>
        public void AddProfibus(ProfibusConnection profibus)
        {
            // This uses the backing field and not ProtocolInstances, so it throws if the field was
            // left null by deserialization.
            this.protocolInstances.Add(profibus);

            // Links in the active project's network planner are created at the moment the port is
            // added.
            ArchitectApplication.Instance.ActiveProject.ArchitectureLevelsSegment.NetworkPlanner.CreateLinks(profibus);
        }

        /// <summary>
        /// Adds the half cluster connection.
        /// </summary>
        /// <param name="halfClusterConnection">The half cluster connection.</param>
        public void AddHalfClusterConnection(HalfClusterConnection halfClusterConnection)
        {
            this.protocolInstances.Add(halfClusterConnection);
        }

        /// <summary>
        /// Adds the redundancy panel connection.
        /// </summary>
        /// <param name="redundancyPanelConnection">The redundancy panel connection.</param>
        public void AddRedundancyPanelConnection(RedundancyPanelConnection redundancyPanelConnection)
        {
            this.protocolInstances.Add(redundancyPanelConnection);
        }

        /// <summary>
        /// This method will generate an alias name to the module.
        /// </summary>
        /// <returns>A string representation of the module.</returns>
        public override string ToString()
        {
            if (this.Name == null)
            {
                return string.Empty;
            }

            return this.Name + Environment.NewLine + this.Description?.ToString();
        }

        /// <summary>
        /// Clears the protocols.
        /// </summary>
        /// <param name="parentDevice">The parent device.</param>
        public void ClearProtocols(ArchitectureLevelDevice parentDevice)
        {
            if (this.NetworksIds != null && this.NetworksIds.Any())
            {
                parentDevice.RemoveNetworks(this.NetworksIds);
            }

            // Only Profibus links are removed from the planner. Other protocol instances stay in
            // the list.
            foreach (var protocol in this.ProtocolInstances)
            {
                if (protocol is ProfibusConnection profibus)
                {
                    ArchitectApplication.Instance.ActiveProject.ArchitectureLevelsSegment.NetworkPlanner.RemoveLinks(profibus);
                }
            }
        }

        /// <summary>
        /// Removes the redundancy.
        /// </summary>
        public void RemoveRedundancy()
        {
            var device = ArchitectApplication.Instance.ActiveProject.ArchitectureLevelsSegment.SelectedModularDevice;
            var module = device.GetModule(this.RedundancyModuleId);
            if (module != null)
            {
                device.RemoveModule(module);
                device.NotifyProtocolInstances();
            }
        }

        /// <summary>
        /// Returns all devices connected to the ProfibusConnections of this module
        /// </summary>
        public ObservableCollection<ArchitectureLevelDevice> GetConnectedDevices()
        {
            // Only Profibus master modules report connected devices. Every other module gets an
            // empty collection.
            if (this.HardwareCategories.Contains(ProfibusMasterCategory))
            {
                var profibusConnections = this.ProtocolInstances.Where(protocol => protocol is ProfibusConnection).Select(protocol => protocol as ProfibusConnection);

                // Look only within master connections
                if (profibusConnections != null && profibusConnections.Any())
                {
                    // Only established links to an existing slave count, and links owned by a
                    // redundancy partner are skipped so that slaves are not counted twice.
                    var slaveProfibusConnections = profibusConnections.SelectMany(profibus => profibus.ProfibusLinks, (profibus, link) => new { profibus, link }).Where(
                        c => c.link.ConnectionEstablished && !c.profibus.ParentModule.IsRedundancyModule && c.link.SlaveConnection != null).Select(c => c.link.SlaveConnection);

                    if (slaveProfibusConnections != null && slaveProfibusConnections.Any())
                    {
                        return new ObservableCollection<ArchitectureLevelDevice>(slaveProfibusConnections.Select(slave => slave.ParentDevice));
                    }
                }
            }

            return new ObservableCollection<ArchitectureLevelDevice>();
        }

        /// <summary>
        /// Creates diagnostic and alarms. This method will create information that can't be store in Library Devices
        /// </summary>
        /// <param name="moduleLibraryDevice">
        /// The module library device from this module description is. Each driver will come with all possible
        /// interfaces defined internally in this class
        /// </param>
        public void CreateDiagnosticAndAlarms(LibraryDevice moduleLibraryDevice)
        {
            this.DiagnosticSize = moduleLibraryDevice.DiagnosticSize;
            foreach (var diagnosticTag in DevdescManipulator.ParseProfibusDiagnosticTags(moduleLibraryDevice))
            {
                // A duplicate tag name throws, so calling this twice on the same module fails.
                this.AlarmTags.Add(diagnosticTag.Name, diagnosticTag);
            }
        }

        /// <summary>
        /// Creates the channels info from the library.
        /// </summary>
        /// <param name="moduleLibraryDevice">
        /// The module library device from this module description is. Each driver will come with all possible
        /// interfaces defined internally in this class
        /// </param>
        public void CreateChannelsInfo(LibraryDevice moduleLibraryDevice)
        {
            // Fill information from the LibraryDevice
            foreach (HardwareInterface hardwareInterface in moduleLibraryDevice.Interfaces)
            {
                // When several interfaces have the IO category, the last one wins.
                if (hardwareInterface.HardwareCategory == IOandEptCategory)
                {
                    this.InputBitsQuantity = DevdescManipulator.ParseInputBitsQuantity(hardwareInterface);
                    this.InputWordsQuantity = DevdescManipulator.ParseInputWordsQuantity(hardwareInterface);

                    this.OutputBitsQuantity = DevdescManipulator.ParseOutputBitsQuantity(hardwareInterface);
                    this.OutputWordsQuantity = DevdescManipulator.ParseOutputWordsQuantity(hardwareInterface);
                }
            }
        }

        /// <summary>
        /// Updates the channels.
        /// </summary>
        /// <param name="controllerMemory">IECMemory instance that contains information about memory allocations.</param>
        /// <param name="parentDevice">ModularDevice instance that contains information about the parent device.</param>
        public void UpdateChannels(IECMemory controllerMemory, ModularDevice parentDevice)
        {
            var remote = parentDevice as Remote;
            // The slave address of a remote's primary slave prefixes the tags, for example R05.
            // For a device that is not a remote it stays -1, so alarm descriptions read R-1.
            var slaveAddress = remote != null ? int.Parse(remote.PrimarySlave.SlaveAddress, CultureInfo.InvariantCulture) : -1;
            var moduleName = parentDevice.Name;

            // IO modules are tagged by their slot with two digits, for example M03 for slot 3. All
            // other modules use CBR.
            var moduleType = DeviceHelper.IsIOModule(this)
                                             ? string.Format(CultureInfo.InvariantCulture, "M{0:00}", this.RackSlot)
                                             : "CBR";

            foreach (var virtualChannel in this.VirtualChannels)
            {
                // Only virtual channels whose name matches a library alarm tag get an ZENRIMEX
                // structure.
                if (this.AlarmTags.TryGetValue(virtualChannel.Name, out var alarmTag))
                {
                    var alarmTag2 = alarmTag.LocalizedName.LocalizedOrDefault;
                    var alarmDescription = string.Format(CultureInfo.InvariantCulture, "R{0:00}_{1} : {2} - {3}", slaveAddress, moduleType, this.ProductModel, alarmTag.Description.LocalizedOrDefault);
                    virtualChannel.UpdateZENRIMEXStructure(moduleName, moduleType, alarmTag2, alarmDescription, true, true);
                }
            }

            foreach (var channel in this.Channels)
            {
                // Channel tags use R plus the slave address on remotes and the parent device's
                // name otherwise. This differs from moduleName, which the alarms above used.
                moduleName = slaveAddress >= 0 ? string.Format(CultureInfo.InvariantCulture, "R{0:00}", slaveAddress) : parentDevice.Name;

                // Virtual product models only get a tag and variable. They get no ZENRIMEX structure,
                // auxiliary variables or failure alarm.
                if (this.IsVirtual)
                {
                    channel.UpdateTagAndVariable(moduleName, moduleType);
                }
                else
                {
                    channel.UpdateZENRIMEXStructure(moduleName, moduleType, true, true, controllerMemory.EnableMaintenanceOperationOverrides, controllerMemory.AnalogInputsChannelAlarmType);

                    if (channel.ChannelType == IOChannelType.AnalogInput)
                    {
                        // The auxiliary variables link the head module's claim force alarm channel
                        // and this module's channel enable channel. They exist only on remotes.
                        if (channel is IOChannelAnalog analogChannel && remote != null)
                        {
                            analogChannel.UpdateAuxiliaryVariables(remote.HeadModule.GetVirtualChannel(ClaimForceAlarmIdentifier), this.GetVirtualChannel(ChannelEnableIdentifier));
                            analogChannel.UpdateAlarmLevelsChannels(true, true, controllerMemory.EnableMaintenanceOperationOverrides);
                        }
                    }

                    // Appending to the description is not idempotent. Each call adds the channel
                    // tag again, so repeated updates grow the text.
                    this.UpdateChannelFailureAlarm(channel);
                }
            }
        }

        /// <summary>
        /// Updates the diagnostic and alarms.
        /// </summary>
        /// <param name="previousModule">previousModule ArchitectureLevelsDevice instance that contains information about the previous Module.</param>
        public void UpdateDiagnosticAndAlarms(PlcModule previousModule)
        {
            // Modules are chained in rack order. The first module starts at alarm bit 0, and its
            // diagnostics start at the Profibus diagnostics allocation found by
            // UpdateAllocationsStartBytes, which must run first.
            if (previousModule == null)
            {
                this.AlarmsAccumulatedBits = 0;
                this.DiagnosticStartByte = this.GetAllocationStartByte(Enums.IECMemoryAllocationType.ProfibusNetworksSlaveAndModulesDiagnostics);
            }
            else
            {
                this.AlarmsAccumulatedBits = previousModule.AlarmsRelativeEndAddress + 1;

                // Example: if the previous module starts at byte 100 with size 6, this one starts
                // at 106. A previous module with no diagnostics passes its own start on unchanged.
                // A start of -1 means no allocation was found, and it carries forward along the
                // chain.
                this.DiagnosticStartByte = previousModule.DiagnosticSize > 0
                    ? previousModule.DiagnosticStartByte + previousModule.DiagnosticSize
                    : previousModule.DiagnosticStartByte;
            }
        }

        /// <summary>
        /// Updates the channel fail alarm.
        /// </summary>
        /// <param name="channel">ArchitectureLevelsIOChannel instance that contains information about the channel.</param>
        public void UpdateChannelFailureAlarm(IOChannel channel)
        {
            var virtualChannel = this.GetVirtualChannel(VirtualChannel.GetChannelFailureAlarmIdentifier(channel.Id));
            if (virtualChannel != null)
            {
                virtualChannel.Tag.Description = string.Format(CultureInfo.InvariantCulture, "{0} - {1}", virtualChannel.Tag.Description, channel.Tag.FormattedTag);
            }
        }

        /// <summary>
        /// Gets the virtual channel.
        /// </summary>
        /// <param name="channelIdentifier">String that contains the channel identifier.</param>
        /// <returns>Virutal channel.</returns>
        public VirtualChannel GetVirtualChannel(string channelIdentifier)
        {
            // This reads the backing field directly rather than VirtualChannels, so it never
            // triggers lazy creation. It returns null until VirtualChannels has been read at least
            // once, or when no channel has that name.
            return this.virtualChannels.Find(virtualChannel => virtualChannel.Name == channelIdentifier);
        }

        /// <summary>
        /// Processes the connections Materials.
        /// </summary>
        /// <param name="products">IList instance that contais information about the products.</param>
        public void ProcessConnectionsMaterials(List<Product> products)
        {
            foreach (var protocolInstance in this.ProtocolInstances)
            {
                protocolInstance.ProcessListMaterials(products);
            }
        }

        /// <summary>
        /// Processes the list Materials.
        /// </summary>
        /// <param name="products">IList instance that contains information about the products.</param>
        public override void ProcessListMaterials(List<Product> products)
        {
            // Virtual models do not appear in the bill of materials.
            if (!this.IsVirtual)
            {
                BillMaterialsHelper.ProcessMaterial(products, this.ProductModel.DisplayName(), this.Description.DefaultValue, 1);
            }
        }

        /// <summary>
        /// Updates the Allocations Start Bytes.
        /// </summary>
        /// <param name="parentDevice">ArchitectureLevelsDevice instance that contains information about the Parent Device.</param>
        public void UpdateAllocationsStartBytes(Controller parentDevice)
        {
            if (this.HardwareCategories.Contains(ProfibusMasterCategory) ||
                this.HardwareCategories.Contains(ProfibusSlaveCategory) || this.HardwareCategories.Contains(IOandEptCategory))
            {
                // The keys are filled only once. Later calls just refresh the start addresses, so
                // the key set stays fixed.
                if (this.allocationsStartBytes == null || !this.allocationsStartBytes.Any())
                {
                    this.allocationsStartBytes = new Dictionary<IECMemoryAllocationType, int>
                    {
                        { IECMemoryAllocationType.ProfibusNetworksDigitalAndAnalogInputs, 0 },
                        { IECMemoryAllocationType.ProfibusNetworksDigitalAndAnalogOutputs, 0 },
                        { IECMemoryAllocationType.ProfibusNetworksSlaveAndModulesDiagnostics, 0 },
                        { IECMemoryAllocationType.ProfibusAlarmsEPT, 0 },
                        { IECMemoryAllocationType.ProfibusAlarmsEPB, 0 },
                        { IECMemoryAllocationType.ProfibusAlarmsBYP, 0 },
                        { IECMemoryAllocationType.ProfibusAlarmsEBS, 0 },
                        { IECMemoryAllocationType.ProfibusAlarmsREC, 0 }
                    };
                }

                // The keys are copied first because values are written back into the dictionary
                // while the loop runs.
                foreach (var allocationType in new List<IECMemoryAllocationType>(this.allocationsStartBytes.Keys))
                {
                    IECMemoryAllocation subAllocation;

                    if (allocationType == IECMemoryAllocationType.ProfibusNetworksDigitalAndAnalogInputs)
                    {
                        subAllocation = parentDevice.Memory.GetAllocation(IECMemorySectionType.I, IECMemoryAllocationType.MemoryIRedundant, allocationType);
                    }
                    else if (allocationType == IECMemoryAllocationType.ProfibusNetworksSlaveAndModulesDiagnostics)
                    {
                        subAllocation = parentDevice.Memory.GetAllocation(IECMemorySectionType.Q, IECMemoryAllocationType.MemoryQDiagnosticsRedundant, allocationType);
                    }
                    else
                    {
                        subAllocation = parentDevice.Memory.GetAllocation(IECMemorySectionType.Q, IECMemoryAllocationType.MemoryQRedundant, allocationType);
                    }

                    // -1 marks an allocation that the controller memory does not contain.
                    this.allocationsStartBytes[allocationType] = subAllocation?.StartAddress ?? -1;
                }
            }
        }

        /// <summary>
        /// Gets the allocation start byte.
        /// </summary>
        /// <param name="allocationType">The allocation type.</param>
        /// <returns>Integer representing the from allocation start byte.</returns>
        public int GetAllocationStartByte(IECMemoryAllocationType allocationType)
        {
            // This throws if UpdateAllocationsStartBytes never built the dictionary. That happens
            // when the module is in none of the Profibus or IO categories, or when the method was
            // not called.
            if (this.allocationsStartBytes.TryGetValue(allocationType, out var startByte))
            {
                return startByte;
            }

            return -1;
        }

        /// <summary>
        /// Determines whether [is valid name] [the specified name].
        /// </summary>
        /// <param name="name">The name.</param>
        /// <returns><c>true</c> if [is valid name] [the specified name]; otherwise, <c>false</c>.</returns>
        protected override bool IsValidName(string name)
        {
            var isValid = base.IsValidName(name);
            // The module is marked as changed for integration only by a valid rename made outside
            // project loading. An existing mark is never cleared.
            this.ModifiedForIntegration = isValid && !ArchitectApplication.Instance.IsLoadingProject || this.ModifiedForIntegration;
            return isValid;
        }

        /// <summary>
        /// Raises the property changed event.
        /// </summary>
        /// <param name="name">Property Name.</param>
        protected override void OnPropertyChanged(string name)
        {
            // Locking or unlocking a master also locks or unlocks every slave device it is
            // connected to.
            if (name == nameof(this.IsLocked))
            {
                foreach (var connectedDevice in this.GetConnectedDevices())
                {
                    connectedDevice.IsLocked = this.IsLocked;
                }
            }

            base.OnPropertyChanged(name);
        }
        private void CreateChannels()
        {
            // Channel ids run on across the types in a fixed order: digital inputs, digital
            // outputs, analog inputs, analog outputs. Example: with 8 input bits and 2 input
            // words, ids 0-7 are digital and 8-9 are analog.
            int currentChannelId = 0;
            if (this.InputBitsQuantity > 0)
            {
                currentChannelId = this.CreateChannels(IOChannelType.DigitalInput, this.InputBitsQuantity, currentChannelId);
            }

            if (this.OutputBitsQuantity > 0)
            {
                currentChannelId = this.CreateChannels(IOChannelType.DigitalOutput, this.OutputBitsQuantity, currentChannelId);
            }

            if (this.InputWordsQuantity > 0)
            {
                currentChannelId = this.CreateChannels(IOChannelType.AnalogInput, this.InputWordsQuantity, currentChannelId);
            }

            if (this.OutputWordsQuantity > 0)
            {
                this.CreateChannels(IOChannelType.AnalogOutput, this.OutputWordsQuantity, currentChannelId);
            }
        }

        private int CreateChannels(IOChannelType channelType, int quantity, int currentChannelId)
        {
            for (int i = 0; i < quantity; i++)
            {
                if (channelType == IOChannelType.DigitalInput || channelType == IOChannelType.DigitalOutput)
                {
                    this.channels.Add(new IOChannel(channelType, currentChannelId));
                }

                if (channelType == IOChannelType.AnalogInput || channelType == IOChannelType.AnalogOutput)
                {
                    this.channels.Add(new IOChannelAnalog(channelType, currentChannelId));
                }

                currentChannelId++;
            }

            return currentChannelId;
        }

        private void CreateVirtualChannels()
        {
            foreach (var key in this.AlarmTags.Keys)
            {
                this.virtualChannels.Add(new VirtualChannel(key, IOChannelType.ProfibusAlarm));
            }
        }

        /// <summary>
        /// Only Profibus modules can take part in redundancy. A slave module needs no partner and
        /// returns true at once. A master module gets a partner master placed in the slot right
        /// after it. Any other module returns false, so the IsRedundant setter leaves the flag
        /// false.
        /// </summary>
        private bool CreateRedundancy(ModularDevice parentDevice)
        {
            if (this.HardwareCategories.Contains(ProfibusSlaveCategory))
            {
                return true;
            }
            else if (this.HardwareCategories.Contains(ProfibusMasterCategory))
            {
                var nextoModules = LibraryWorker.NextoModules.Where(module => module.HardwareCategories.Contains(ProfibusMasterCategory)).Select(module => module as LibraryDevice);
                var redundantModuleIndex = parentDevice.Modules.IndexOf(this) + 1;
                // The partner is built from the first library module in the master category. Its
                // rack number and slot are passed as 0, and the rack position comes from
                // redundantModuleIndex in AddModule instead.
                var redundantModule = parentDevice.CreateRedundantPlcModule(nextoModules.FirstOrDefault(), this.Name, 0, 0);
                // The partner id is stored before AddModule is tried, so it stays set even when
                // the add is refused. RemoveRedundancy then looks it up with GetModule and finds
                // nothing to remove.
                this.RedundancyModuleId = redundantModule.Id;
                // When the parent refuses the module, the interfaces the partner already created
                // are torn down and the networks refreshed before returning false. This stops
                // orphaned links from staying in the planner.
                if (!parentDevice.AddModule(redundantModule, redundantModuleIndex))
                {
                    redundantModule.ClearProtocols(parentDevice);
                    CommonNetworkBuilder.RefreshNetworks();
                    return false;
                }
            }
            else
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Every established Profibus link of the module's Profibus connections is dropped; its half
        /// cluster and redundancy panel connections have none.
        /// </summary>
        private void ResetConnections()
        {
            foreach (var protocol in this.ProtocolInstances.OfType<ProfibusConnection>())
            {
                foreach (var link in protocol.ProfibusLinks)
                {
                    if (link.ConnectionEstablished)
                    {
                        link.ConnectionEstablished = false;
                    }
                }
            }
        }
        #endregion Methods
    }
}
