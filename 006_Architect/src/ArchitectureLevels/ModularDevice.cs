using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.Linq;
using System.Runtime.Serialization;
using System.Windows;
using System.Xml;
using Architect.ArchitectureLevels.DeviceComponents;
using Architect.BaseObjects;
using Architect.BaseObjects.Library;
using Architect.BaseObjects.Verifications;
using Architect.Dialogs;
using Architect.Enums;
using Architect.FrameworkExtensions;
using Architect.FrameworkExtensions.Objects;
using Architect.Interfaces;
using Architect.Networks;
using Architect.Properties;

namespace Architect.ArchitectureLevels
{
    /// <summary>
    /// Represents a physical device with modules controlled and connected by industrial protocols.
    /// </summary>
    [DataContract]
    [KnownType(typeof(PlcModule))]
    [KnownType(typeof(PontoPlcModule))]
    public class ModularDevice : ArchitectureLevelDevice, INotifyPropertyChanged, IBusConfigurable
    {
        /// <summary>
        /// The list of racks compatible with the device
        /// </summary>
        private ObservableCollection<CommonRackInfo> compatibleRacks;

        /// <summary>
        /// The list of modules connected to the device
        /// </summary>
        private ExtendedBindingList<PlcModule> modules = new ExtendedBindingList<PlcModule>();

        /// <summary>
        /// Initializes a new instance of the <see cref="ModularDevice" /> class.
        /// </summary>
        public ModularDevice()
            : base()
        {
            // Assigning through the setter, rather than keeping the field initializer's list,
            // attaches the ListChanged handler.
            this.Modules = new ExtendedBindingList<PlcModule>();
        }

        /// <summary>
        /// Gets or sets the list of the modules connected to the device.
        /// </summary>
        /// <value>The list of modules connected to the device.</value>
        [DataMember]
        public ExtendedBindingList<PlcModule> Modules
        {
            get
            {
                return this.modules;
            }

            set
            {
                // The handler is attached before the list is stored. A null value throws here.
                value.ListChanged += this.OnModulesListChanged;
                this.modules = value;
                this.OnPropertyChanged("Modules");
            }
        }

        /// <summary>
        /// Gets or sets an object representing some information about the rack of the device.
        /// </summary>
        [DataMember]
        public RackInfo RackInfo { get; set; }

        /// <summary>
        /// Gets or sets zero-based index of the rack selected.
        /// </summary>
        [DataMember]
        public int SelectedRackIndex
        {
            get
            {
                CommonRackInfo rackInfo;
                // Returns 0 when the rack type is unknown to the repository. IndexOf gives -1 when
                // the rack is known but is no longer in CompatibleRacks.
                return LibraryWorker.RacksRepository.TryGetValue(this.RackInfo.RackType, out rackInfo) ? this.CompatibleRacks.IndexOf(rackInfo) : 0;
            }

            set
            {
                int rackIndex = value;
                // Out-of-range indexes are ignored. The change notification below still fires so a
                // bound selector re-reads the index of the rack actually in use.
                if (rackIndex >= 0 && rackIndex < this.CompatibleRacks.Count)
                {
                    CommonRackInfo rackInfo = this.CompatibleRacks[rackIndex];
                    string errorMessage = string.Empty;
                    if (!this.TryUpdateRackType(rackInfo.RackType, out errorMessage))
                    {
                        string title = string.Format(CultureInfo.CurrentCulture, ArchitectApplication.Instance.ApplicationName);
                        CustomMessageBox.Show(errorMessage, title, MessageBoxImage.Hand);
                    }
                }

                // This also fires after a failed rack change, so the UI goes back to the rack
                // actually kept.
                this.OnPropertyChanged("SelectedRackIndex");
            }
        }

        /// <summary>
        /// Gets a list containing all the compatible racks with the device.
        /// </summary>
        /// <value>The collection containing all compatible racks.</value>
        [SuppressMessage(
            "Microsoft.Usage",
            "CA2227:CollectionPropertiesShouldBeReadOnly",
            Justification = "The setter is required to correctly save/load of the property by the serializer.")]
        public ObservableCollection<CommonRackInfo> CompatibleRacks
        {
            get
            {
                // Built on first access and cached. UpdateCompatibleRacks refreshes or trims the
                // cache after module changes.
                if (this.compatibleRacks == null)
                {
                    this.compatibleRacks = this.GetCompatibleRacks();
                }

                return this.compatibleRacks;
            }

            set
            {
                this.compatibleRacks = value;
                this.OnPropertyChanged("CompatibleRacks");
            }
        }

        /// <summary>
        /// Gets a list containing all the compatible project profiles for the device
        /// </summary>
        public ObservableCollection<ProjectProfile> CompatibleProfiles
        {
            get
            {
                // A redundant device offers only the redundant profile. Every other device offers
                // all profiles, each call returning a fresh collection.
                return HalfClusterRedundancyHelper.IsRedundantDevice(this)
                    ? new ObservableCollection<ProjectProfile> { ProjectProfile.RedundantProfile }
                    : new ObservableCollection<ProjectProfile>(ProjectProfile.AllProfiles);
            }
        }
        
        /// <summary>
        /// Gets a filtered list containing all the modules that can be removed from the device rack.
        /// </summary>
        public ObservableCollection<PlcModule> FieldBusesOrIOs
        {
            get
            {
                // Removable means not virtual and not a coupler, PSU or alive slot.
                var removableModules = this.Modules.Where(module => !module.IsVirtual && !module.HardwareCategories.Contains((int)HardwareCategory.Coupler) && !module.HardwareCategories.Contains((int)HardwareCategory.Psu) && !module.HardwareCategories.Contains((int)HardwareCategory.AliveSlot));
                return removableModules != null ? new ObservableCollection<PlcModule>(removableModules) : new ObservableCollection<PlcModule>();
            }
        }

        /// <summary>
        /// Gets a list containing all the modules which are connected to removable interface slots but are not module redundancy link nor redundancy modules.
        /// </summary>
        public IEnumerable<PlcModule> RemovableModules
        {
            get 
            {
                // Redundancy link modules and redundancy modules are excluded even though they sit
                // in removable slots.
                var removableModules = this.FieldBusesOrIOs.Where(module => !HalfClusterRedundancyHelper.IsRedundancyLinkModule(module) && !module.IsRedundancyModule);
                return removableModules != null ? new List<PlcModule>(removableModules) : new List<PlcModule>();
            }
        }

        /// <summary>
        /// Gets a list of all the Input/Output field bus modules present on the device rack.
        /// </summary>
        public ObservableCollection<PlcModule> IOModules
        {
            get
            {
                var ioModules = this.Modules.Where(module => DeviceHelper.IsIOModule(module) && !module.IsVirtual);
                return ioModules != null ? new ObservableCollection<PlcModule>(ioModules) : new ObservableCollection<PlcModule>();
            }
        }

        /// <summary>
        /// Gets a list containing all the non virtual modules present on the device rack.
        /// </summary>
        public IEnumerable<PlcModule> NonVirtualModules
        {
            get
            {
                var ioModules = this.Modules.Where(module => !module.IsVirtual);
                return ioModules != null ? new List<PlcModule>(ioModules) : new List<PlcModule>();
            }
        }

        /// <summary>
        /// Gets a list of all the Input/Output channels present on the device rack.
        /// </summary>
        public IEnumerable<IOChannel> IOChannels
        {
            get
            {
                foreach (var module in this.IOModules)
                {
                    foreach (var channel in module.Channels)
                    {
                        yield return channel;
                    }
                }
            }
        }
        
        /// <summary>
        /// List of protocol instances including modules linked with protocols.
        /// </summary>
        /// <value>The list of ProtocolInstance linked to a module.</value>
        [SuppressMessage(
            "Microsoft.Usage",
            "CA2227:CollectionPropertiesShouldBeReadOnly",
            Justification = "The setter is required to correctly save/load of the property by the serializer.")]
        public ObservableCollection<BaseProtocolInstance> ProtocolInstances
        {
            get
            {
                if (this.Modules != null)
                {
                    var instances = from module in this.Modules
                                    where module.ProtocolInstances != null && module.ProtocolInstances.Any() && module.ProtocolInstances.First() is Architect.Networks.ProfibusConnection
                                    select module.ProtocolInstances.First();
                    return new ObservableCollection<BaseProtocolInstance>(instances);
                }

                return new ObservableCollection<BaseProtocolInstance>();
            }
        }

        /// <summary>
        /// Gets a value indicating whether the device has Profibus Master modules
        /// </summary>
        public bool HasProfibusMaster
        {
            get
            {
                if (this.Modules != null)
                {
                    var profibusMasters = this.Modules.Where(module => module.HardwareCategories.Contains((int)HardwareCategory.ProfibusDpMaster));
                    if (profibusMasters != null)
                    {
                        return profibusMasters.Any();
                    }
                }

                return false;
            }
        }

        /// <summary>
        /// Gets a value indicating whether the device has any modules that can be removed
        /// </summary>       
        public bool HasRemovableModules
        {
            get
            {
                // The null check guards only Modules; RemovableModules builds a new list on every
                // call.
                return this.Modules != null && this.RemovableModules.Any();
            }
        }

        /// <summary>
        /// Gets a value indicating whether the device has project profile configuration
        /// </summary>
        public bool HasProjectProfileConfiguration
        {
            get
            {
                // Only controllers of the Nexto and Hadron families expose profile configuration.
                // Remotes never do.
                return this is Controller && (this.Family == DeviceCategories.NextoFamilyId || this.Family == DeviceCategories.HadronFamilyId);
            }
        }

        /// <summary>
        /// Gets a value indicating whether the device have Rack Info configuration
        /// </summary>
        public bool HasRackInfoConfiguration
        {
            get
            {
                return this.Family == DeviceCategories.NextoFamilyId || this.Family == DeviceCategories.HadronFamilyId;
            }
        }

        /// <summary>
        /// Gets the next position available in the device rack.
        /// Already the number of used slots because the index of the slot is zero-based
        /// </summary>
        public int NextAvailableSlot 
        {
            // Slots are zero-based, so the used count is also the index of the first free slot.
            get { return this.UsedSlots; } 
        }

        /// <summary>
        /// Gets the number of slots used in the rack.
        /// </summary>
        public int UsedSlots
        {
            get
            {
                int usedSlots = 0;

                if (DeviceHelper.IsNexto(this.RackInfo) && this.NonVirtualModules != null && this.NonVirtualModules.Any())
                {
                    // Assumes Modules is ordered by slot, with the last entry in the highest slot.
                    // Example: last module at slot 5 taking 2 slots gives 7 used slots.
                    // SortRackSlotModules keeps that order after inserts and removals.
                    usedSlots = this.NonVirtualModules.Last().RackSlot + this.NonVirtualModules.Last().NumberOfSlots;
                }
                else if (DeviceHelper.IsPonto(this.RackInfo) && this.FieldBusesOrIOs != null && this.FieldBusesOrIOs.Any())
                {
                    // Ponto counts only removable I/O and fieldbus modules. Couplers, PSUs and
                    // alive slots do not occupy countable positions.
                    usedSlots = this.FieldBusesOrIOs.Last().RackSlot + this.FieldBusesOrIOs.Last().NumberOfSlots;
                }

                return usedSlots;
            }
        }

        /// <summary>
        /// Gets the number of slots available in the device rack.
        /// </summary>
        public int AvailableSlots
        {
            get
            {
                if (DeviceHelper.IsNexto(this.RackInfo))
                {
                    return this.RackInfo.NumberOfSlots - this.UsedSlots;
                }
                else if (DeviceHelper.IsPonto(this.RackInfo))
                {
                    if (this.FieldBusesOrIOs == null || !this.FieldBusesOrIOs.Any())
                    {
                        return this.MaxNumberOfIOs;
                    }

                    // For Ponto the limit is a number of modules, not a number of slots. Each
                    // module counts as one, whatever its NumberOfSlots.
                    return this.MaxNumberOfIOs - this.FieldBusesOrIOs.Count;
                }

                return 0;
            }
        }

        /// <summary>
        /// Gets a value indicating whether the rack of the device
        /// if we have another rack with more slots available for it
        /// </summary>
        public bool CanRackSizeIncrease
        {
            get
            {
                if (DeviceHelper.IsNexto(this.RackInfo))
                {
                    // A Nexto rack can grow while it has fewer slots than NX9003, the largest rack
                    // considered. Ponto never grows.
                    return this.RackInfo.NumberOfSlots < CommonRackInfo.GetSlots(RackType.NX9003);
                }
                else if (DeviceHelper.IsPonto(this.RackInfo))
                {
                    return false;
                }

                return false;
            }
        }

        /// <summary>
        /// Gets a value indicating whether the device can accept PROFIBUS Master redundancy
        /// </summary>
        /// <value><c>true</c> if PROFIBUS Master redundancy can be accepted; otherwise, <c>false</c></value>
        public bool AcceptProfibusMasterRedundancy
        {
            get
            {
                // Master redundancy needs at least two Profibus masters. The value -1 (no limit)
                // gives false here.
                return this.MaxNumberOfProfibusMaster >= 2;
            }
        }

        /// <summary>
        /// Gets or sets a value indicating the max number of IOs allowed.
        /// </summary>
        [DataMember]
        private int MaxNumberOfIOs { get; set; }

        /// <summary>
        /// Gets or sets a value indicating the max number of Ethernet modules allowed.
        /// </summary>
        [DataMember]
        private int MaxNumberOfEthernetModules { get; set; }

        /// <summary>
        /// Gets or sets a value indicating the number of profibus networks that can be used.
        /// </summary>
        /// <value>Number of profibus networks</value>
        [DataMember]
        private int MaxNumberOfProfibusMaster { get; set; }

        /// <summary>
        /// Gets or sets an array of strings storing which racks the device can have.
        /// </summary>
        [DataMember]
        private string[] AllCompatibleRacks { get; set; }

        /// <summary>
        /// Initializes device bus when the device is added in the application.
        /// </summary>
        /// <param name="moduleLibraryDevice">The device added.</param>
        public void InitializeBus(LibraryDevice moduleLibraryDevice)
        {
            // The rack must be set first because NextAvailableSlot and the budget below read
            // RackInfo.
            this.RackInfo = CommonRackInfo.GetDefaultFamilyRack(moduleLibraryDevice.Family);

            bool noModule = false;

            // Devices whose CPU does not include a power supply get an NX8000 PSU in the first
            // slot. The budget starts from its current.
            if (!DeviceHelper.IsCpuAndPowerSupply(moduleLibraryDevice))
            {
                CommonPowerSupplyInfo nxPsu = LibraryWorker.PowerSuppliesRepository[PowerSupplyType.NX8000];
                PlcModule powerSupply = new PlcModule(Guid.Empty, nxPsu.Name, nxPsu.DeviceIdentificationId, 0, this.NextAvailableSlot, nxPsu.NumberOfSlots, nxPsu.Description, nxPsu.HardwareCategories, nxPsu.CurrentConsumption, nxPsu.Family, nxPsu.LibraryCategory, nxPsu.ProductModel, moduleLibraryDevice.IsRedundant);
                this.Modules.Add(powerSupply);
                this.CurrentConsumption = powerSupply.CurrentConsumption;
                noModule = true;
            }

            PlcModule cpu = this.CreateBasicPlcModule(moduleLibraryDevice);
            // Budget bookkeeping: CurrentConsumption is the current still available, so consumers
            // subtract and suppliers add. With a separate PSU the CPU draws from it; without one
            // the CPU module supplies current itself. Either way the rack's own draw is
            // subtracted. Example: PSU 3000, CPU 1000, rack 200 gives 3000 - 1000 - 200 = 1800
            // left.
            this.CurrentConsumption = this.CurrentConsumption + ((noModule ? -cpu.CurrentConsumption : cpu.CurrentConsumption) - this.RackInfo.CurrentConsumption);
            this.Modules.Add(cpu);

            if (moduleLibraryDevice.IsRedundant)
            {
                PlcModule redundantModule = this.CreateRedundantPlcModule(moduleLibraryDevice, cpu.Name);
                this.Modules.Add(redundantModule);
                // Links the CPU to its twin so both can be handled as a redundant pair.
                cpu.RedundancyModuleId = redundantModule.Id;

                if (DeviceHelper.IsRedundantProfibusSlave(moduleLibraryDevice))
                {
                    // The redundancy link is a virtual module looked up by CPU model. Here the
                    // device is treated as a Remote.
                    LibraryDevice redundancyLinkModule = LibraryWorker.VirtualModulesRepository[cpu.ProductModel][DeviceHelper.GetRedundantProfibusModuleIdentifier(this as Remote)];
                    this.Modules.Add(this.CreateBasicPlcModule(redundancyLinkModule));
                }
            }

            // Limits depend on the CPU model, so they are read only after the CPU exists.
            this.UpdateRestrictions(cpu.ProductModel);

            this.OnPropertyChanged("Modules");
        }

        /// <summary>
        /// Add a new module to the device module collection.
        /// </summary>
        /// <param name="moduleLibraryDevice">New module to be added.</param>
        /// <param name="rackNumber">Rack Number.</param>
        /// <param name="rackSlot">Rack Slot.</param>
        /// <returns>true if the module has been successfully added</returns>
        public bool AddModule(LibraryDevice moduleLibraryDevice, int rackNumber, int rackSlot)
        {
            if (this.CanConnect(moduleLibraryDevice))
            {
                // Create unique name
                string name = DeviceHelper.FindUniqueModuleName(moduleLibraryDevice.Id, moduleLibraryDevice.Name, this);

                PlcModule plcModule = this.CreateBasicPlcModule(moduleLibraryDevice, name, rackNumber, rackSlot);

                // Add new module before the last module in the list when the device is redundant
                if (this.Modules.First().IsRedundant)
                {
                    this.Modules.Insert(this.Modules.Count - 1, plcModule);
                    this.SortRackSlotModules();
                }
                else
                {
                    this.Modules.Add(plcModule);
                }

                this.OnPropertyChanged("Modules");
                this.NotifyHasRemovableModules();
                this.CurrentConsumption -= plcModule.CurrentConsumption;
                this.UpdateCompatibleRacks(plcModule.ProductModel);
                this.SetChanges();

                // The Profibus notification fires only when the new master has exactly one
                // protocol instance.
                if (plcModule.HardwareCategories.Contains((int)HardwareCategory.ProfibusDpMaster) && plcModule.ProtocolInstances != null && plcModule.ProtocolInstances.Count == 1)
                {
                    this.NotifyProfibusMaster();
                }

                this.NotifyProtocolInstances();

                return true;
            }

            return false;
        }

        /// <summary>
        /// Add a new module instance to the device module collection
        /// </summary>
        /// <param name="plcModule">New module instance to be added.</param>
        /// <param name="position">Position to add the module instance</param>
        /// <returns>true if the module has been successfully added</returns>
        public bool AddModule(PlcModule plcModule, int position)
        {
            if (this.CanConnect(plcModule))
            {
                this.Modules.Insert(position, plcModule);
                this.OnPropertyChanged("Modules");
                this.NotifyHasRemovableModules();
                this.CurrentConsumption -= plcModule.CurrentConsumption;
                this.UpdateCompatibleRacks(plcModule.ProductModel);
                this.SetChanges();

                if (plcModule.HardwareCategories.Contains((int)HardwareCategory.ProfibusDpMaster) && plcModule.ProtocolInstances != null && plcModule.ProtocolInstances.Count == 1)
                {
                    this.NotifyProfibusMaster();
                }

                this.SortRackSlotModules();
                this.NotifyProtocolInstances();

                return true;
            }

            return false;
        }

        /// <summary>
        /// Removes a module.
        /// </summary>
        /// <param name="plcModule">the module to remove.</param>
        public void RemoveModule(PlcModule plcModule)
        {
            // Protocols and redundancy are cleared while the module is still in the list. Only
            // then is it removed and are the slots renumbered.
            plcModule.ClearProtocols(this);
            plcModule.RemoveRedundancy();
            this.Modules.Remove(plcModule);

            this.SortRackSlotModules();
            this.NotifyHasRemovableModules();
            this.NotifyProfibusMaster();
            this.NotifyProtocolInstances();
            // The module's draw is returned to the budget.
            this.CurrentConsumption += plcModule.CurrentConsumption;
            // A removed I/O module may lift a rack restriction, so the whole list is rebuilt
            // rather than trimmed.
            this.UpdateCompatibleRacks(plcModule.ProductModel, false);
            this.SetChanges();
            CommonNetworkBuilder.RefreshNetworks();
        }

        /// <summary>
        /// Removes multiple modules at once.
        /// </summary>
        /// <param name="modules">the modules to remove.</param>
        public void RemoveModules(IEnumerable<PlcModule> modules)
        {
            // Pass a separate collection, not Modules itself, since each removal changes Modules.
            foreach (var module in modules)
            {
                this.RemoveModule(module);
            }
        }

        /// <summary>
        /// Determines if the device can connect a module.
        /// </summary>
        /// <param name="module">the module to verify if it can connect.</param>
        /// <returns>A value indicating whether the device can connect the module.</returns>
        public bool CanConnect(Device module)
        {
            if (this.VerifyModuleBusRules(module))
            {
                PlcModule plcModule = module as PlcModule;
                bool skipCheckValidationForRedundancyLink = plcModule != null && plcModule.IsRedundancyModule;
                // The current budget is checked before slots, so a module that cannot be powered
                // is rejected without offering a larger rack.
                if (this.CurrentConsumption < module.CurrentConsumption)
                {
                    VerificationError.ShowMessage(VerificationErrorType.Consumption, new object[] { module.CurrentConsumption, this.CurrentConsumption }, skipCheckValidationForRedundancyLink);
                    return false;
                }

                // This is the slot total after the insert. A bigger rack is offered only while
                // this total still fits the largest Nexto rack, NX9003.
                int tempUsedSlots = this.UsedSlots + module.NumberOfSlots;
                if (this.AvailableSlots >= module.NumberOfSlots)
                {
                    return true;
                }
                else if (this.AvailableSlots < module.NumberOfSlots && DeviceHelper.IsNexto(this.RackInfo) && tempUsedSlots <= CommonRackInfo.GetSlots(RackType.NX9003))
                {
                    MessageBoxResult result = CustomMessageBox.Show(Resources.Verification_BusIsFullButNot24Slots, ArchitectApplication.Instance.ApplicationName, string.Empty, Architect.Properties.Resources.DialogButton_Yes, Visibility.Visible, Architect.Properties.Resources.DialogButton_No, MessageBoxImage.Question);

                    // The dialog's Yes button is reported as OK.
                    if (result == MessageBoxResult.OK)
                    {
                        // Picks the first rack with at least as many slots as the new total needs.
                        // Example: 13 slots needed skips a 12-slot rack and takes a 13-slot rack.
                        foreach (RackType rackType in CommonRackInfo.RackTypeList())
                        {
                            // We can iterate through this list since it contains RackInfo in increasing order of slots available.
                            if (CommonRackInfo.GetSlots(rackType) >= tempUsedSlots)
                            {
                                string errorMessage = string.Empty;
                                if (this.TryUpdateRackType(rackType, out errorMessage)) 
                                {
                                    return true;
                                }

                                string title = string.Format(CultureInfo.CurrentCulture, ArchitectApplication.Instance.ApplicationName);
                                CustomMessageBox.Show(errorMessage, title, MessageBoxImage.Hand);
                                return false;
                            }
                        }

                        // No rack holds the new total, so the module is refused.
                        return false;
                    }
                }
                else if (this.AvailableSlots < module.NumberOfSlots && !this.CanRackSizeIncrease)
                {
                    VerificationError.ShowMessage(VerificationErrorType.BusIsFull, null, skipCheckValidationForRedundancyLink);
                    return false;
                }
            }

            return false;
        }

        /// <summary>
        /// Determines if the module can be added to the device following the product rules. (Channel count, Number of modules, etc.)
        /// </summary>
        /// <param name="module">The module to verify.</param>
        /// <returns>returns true if module can be connected.</returns>
        public bool VerifyModuleBusRules(Device module)
        {
            // Fieldbus modules are refused on I/O-level devices before any family rule runs.
            if (DeviceHelper.IsFieldbusDevice(module) && this.Level == LevelType.IOLevel)
            {
                VerificationError.ShowMessage(VerificationErrorType.CannotInsertFieldbusOnIO, null, false);
                return false;
            }

            if (DeviceHelper.IsNexto(this.RackInfo) && DeviceHelper.IsNextoModule(module))
            {
                if (DeviceHelper.IsNextoJetIO(module) && HalfClusterRedundancyHelper.IsRedundantDevice(this))
                {
                    VerificationError.ShowMessage(VerificationErrorType.ModulesIncompatibleWithFeature, new object[] { DeviceCategories.FamilyNames[module.Family], Resources.Shared_HalfClusterRedundancy }, false);
                    return false;
                }
                else if (this is Remote && (this as Remote).CompatibleModules != null && (this as Remote).CompatibleModules.Any() && !((this as Remote).CompatibleModules.Contains(module.Name)))
                {
                    VerificationError.ShowMessage(VerificationErrorType.IncompatibleModule, new object[] { module.Name, (this as Remote).HeadModule.ProductModel.DisplayName() }, false);
                    return false;
                }
                else if (DeviceHelper.IsNextoOrJetIO(module) && this.IOModules.Any() && this.IOModules.First().Family != module.Family)
                {
                    VerificationError.ShowMessage(VerificationErrorType.CannotInsertDifferentFamilyModules, new object[] { DeviceCategories.FamilyNames[this.IOModules.First().Family], DeviceCategories.FamilyNames[module.Family] }, false);
                    return false;
                }
                else if (DeviceHelper.IsNextoOrJetIO(module))
                {
                    // "ALL" on the rack blocks every Nexto or JetIO I/O module. A module name
                    // blocks only that module.
                    if (this.RackInfo.RestrictedIOModule == "ALL" || this.RackInfo.RestrictedIOModule == module.Name)
                    {
                        VerificationError.ShowMessage(VerificationErrorType.IncompatibleRack, new object[] { this.RackInfo.RackType.ToString() }, false);
                        return false;
                    }
                }

                return this.ValidateLimitOfModules(module, true);
            }
            else if (DeviceHelper.IsPonto(this.RackInfo) && DeviceHelper.IsPontoIO(module))
            {
                if (this is Remote && (this as Remote).CompatibleModules != null && (this as Remote).CompatibleModules.Any() && !((this as Remote).CompatibleModules.Contains(module.Name)))
                {
                    VerificationError.ShowMessage(VerificationErrorType.IncompatibleModule, new object[] { module.Name, (this as Remote).HeadModule.ProductModel.DisplayName() }, false);
                    return false;
                }

                return this.ValidateLimitOfModules(module, true);
            }
            else if (DeviceHelper.IsHadronXtorm(this.RackInfo) && DeviceHelper.IsHadronXtormModule(module))
            {
                return this.ValidateLimitOfModules(module, true);
            }

            // A module whose family does not match the rack family is refused without a message.
            return false;
        }

        /// <summary>
        /// Update the Rack Type of the device.
        /// </summary>
        /// <param name="newRackSelection">The new rack Type to use.</param>
        /// <param name="errorMessage">Verification error message.</param>
        /// <returns>True, if rack size successfully updated.</returns>
        [SuppressMessage("Microsoft.Design", "CA1021:AvoidOutParameters", Justification = "It is necessary to return both the bool value for the method and the errorMessage")]
        public bool TryUpdateRackType(RackType newRackSelection, out string errorMessage)
        {
            errorMessage = string.Empty;
            // Keeping the same rack succeeds without touching the budget or raising change events.
            if (this.RackInfo.RackType == newRackSelection)
            {
                return true;
            }

            if (this.CanUpdateRackType(newRackSelection, out errorMessage))
            {
                // Swapping racks returns the old rack's draw and takes the new one's. Example: old
                // rack 200, new rack 300, budget 1800 becomes 1800 + 200 - 300 = 1700.
                this.CurrentConsumption = this.CurrentConsumption + (this.RackInfo.CurrentConsumption - LibraryWorker.RacksRepository[newRackSelection].CurrentConsumption);
                this.RackInfo.RackType = newRackSelection;

                this.OnPropertyChanged("SelectedRackIndex");
                this.SetChanges();

                return true;
            }

            return false;
        }

        /// <summary>
        /// Determines if the site can accept a new rack size.
        /// </summary>
        /// <param name="newRackType">New rack Type selected.</param>
        /// <param name="errorMessage">Verification error message.</param>
        /// <returns>True if rack Type can be changed.</returns>
        [SuppressMessage("Microsoft.Design", "CA1021:AvoidOutParameters", Justification = "It is necessary to return both the bool value for the method and the errorMessage")]
        public bool CanUpdateRackType(RackType newRackType, out string errorMessage)
        {
            errorMessage = string.Empty;

            // A smaller rack is refused when the modules already occupy more slots than it has.
            if (LibraryWorker.RacksRepository[newRackType].NumberOfSlots < this.UsedSlots)
            {
                errorMessage = string.Format(CultureInfo.CurrentCulture, Architect.Properties.Resources.Verification_NotEnoughSlotsInRack, this.RackInfo.RackType.ToString());
                return false;
            }

            // Only the extra draw of the new rack over the current one has to fit in the remaining
            // budget. A smaller rack always passes this check.
            if (LibraryWorker.RacksRepository[newRackType].CurrentConsumption - this.RackInfo.CurrentConsumption > this.CurrentConsumption)
            {
                string requiredCurrentString = LibraryWorker.RacksRepository[newRackType].CurrentConsumption.ToString(CultureInfo.InvariantCulture);
                // The old rack's draw is added back so the message shows what would be available
                // to the new rack alone.
                string currentLeft = (this.CurrentConsumption + this.RackInfo.CurrentConsumption).ToString(CultureInfo.InvariantCulture);

                errorMessage = string.Format(CultureInfo.CurrentCulture, Architect.Properties.Resources.Verification_NotEnoughCurrentForRack, requiredCurrentString, currentLeft, this.RackInfo.RackType.ToString());
                return false;
            }

            return true;
        }

        /// <summary>
        /// Validate that all restrictions of modules are properly respected.
        /// </summary>
        /// <param name="module">The module to verify.</param>
        /// <param name="showMessage">When true, a message is shown for validation failure</param>
        /// <returns>Returns true if the module can be accepted.</returns>
        public bool ValidateLimitOfModules(Device module, bool showMessage = false)
        {
            string error = string.Empty;

            // -1 in any limit means no restriction. The I/O limit is not checked for Ethernet or
            // Profibus master modules.
            if ((this.MaxNumberOfIOs != -1) && !DeviceHelper.IsNextoEthernet(module) && !DeviceHelper.IsNextoDPMaster(module) && (this.IOModules.Count >= this.MaxNumberOfIOs))
            {
                error = string.Format(CultureInfo.CurrentCulture, Architect.Properties.Resources.Verification_MaximumNumberIOs, this.MaxNumberOfIOs);
            }
            else
            {
                if (this.MaxNumberOfEthernetModules != -1 && DeviceHelper.IsNextoEthernet(module))
                {
                    // Counts every module in the Ethernet category, including the CPU when it is
                    // in that category.
                    if (this.Modules.Where(x => x.HardwareCategories.Contains((int)HardwareCategory.EthernetModule)).Count() >= this.MaxNumberOfEthernetModules)
                    {
                        error = string.Format(CultureInfo.CurrentCulture, Architect.Properties.Resources.Verification_MaximumNumberEthernet, this.MaxNumberOfEthernetModules);
                    }
                }

                // A Profibus check runs only when the Ethernet check left no error, so at most one
                // message is reported.
                if (string.IsNullOrEmpty(error) && this.MaxNumberOfProfibusMaster != -1 && DeviceHelper.IsNextoDPMaster(module))
                {
                    if (this.Modules.Where(x => x.HardwareCategories.Contains((int)HardwareCategory.ProfibusDpMaster)).Count() >= this.MaxNumberOfProfibusMaster)
                    {
                        error = string.Format(CultureInfo.CurrentCulture, Architect.Properties.Resources.Verification_MaximumNumberProfibusMaster, this.MaxNumberOfProfibusMaster);
                    }
                }
            }

            if (showMessage && !string.IsNullOrEmpty(error))
            {
                PlcModule plcModule = module as PlcModule;
                // Redundancy modules pass a flag to ShowMessage, as in CanConnect.
                bool skipCheckValidationForRedundancyLink = plcModule != null && plcModule.IsRedundancyModule;
                VerificationError.ShowMessage(error, skipCheckValidationForRedundancyLink);
            }

            return string.IsNullOrEmpty(error);
        }

        /// <summary>
        /// Returns a module which matches the specified Id.
        /// </summary>
        /// <param name="id">Guid of the instance to look for.</param>
        /// <returns>The requested module.</returns>
        public PlcModule GetModule(Guid id)
        {
            return this.Modules.Where(module => module.Id == id).FirstOrDefault();
        }

        /// <summary>
        /// Creates and returns a new redundant PlcModule
        /// </summary>
        /// <param name="moduleLibraryDevice">The <see cref="LibraryDevice"/> of the redundancy link module to create</param>
        /// <param name="name">The name of the redundancy link module</param>
        /// <param name="rackNumber">The rack number where the module should be added</param>
        /// <param name="rackSlot">The rack slot where the module should be added</param>
        /// <returns>the new redundant power supply module</returns>
        public PlcModule CreateRedundantPlcModule(LibraryDevice moduleLibraryDevice, string name, int rackNumber = 0, int rackSlot = 0)
        {
            // The redundant twin is named after the original with "_R". Example: "CPU" becomes
            // "CPU_R".
            name = string.Join("_", new string[] { name, "R" });
            // Slot 0 means "next free slot", so slot 0 cannot be requested explicitly here or in
            // CreateBasicPlcModule.
            rackSlot = rackSlot == 0 ? this.NextAvailableSlot : rackSlot;

            PlcModule redundantPlcModule = this.CreateBasicPlcModule(moduleLibraryDevice, name, rackNumber, rackSlot);
            redundantPlcModule.IsRedundancyModule = true;
            return redundantPlcModule;
        }

        /// <summary>
        /// Notify that a new Profibus Master has been added
        /// </summary>
        public void NotifyProfibusMaster()
        {
            this.OnPropertyChanged("HasProfibusMaster");
        }

        /// <summary>
        /// Notify that a module that can be removed has been added
        /// </summary>
        public void NotifyHasRemovableModules()
        {
            this.OnPropertyChanged("HasRemovableModules");
        }

        /// <summary>
        /// Notify that the Protocol Instances have been changed.
        /// </summary>
        public void NotifyProtocolInstances()
        {
            this.OnPropertyChanged("ProtocolInstances");
        }

        /// <summary>
        /// Gets the list of materials for this device.
        /// </summary>
        /// <param name="products">The list of material.</param>
        public override void ProcessListMaterials(List<Product> products)
        {
            foreach (var module in this.Modules)
            {
                module.ProcessListMaterials(products);
            }

            this.RackInfo.ProcessListMaterials(products);

            // No backplane connection needed for Ponto
            if (!DeviceHelper.IsPonto(this) && this.AvailableSlots > 0)
            {
                // One backplane connector cover is added for each free Nexto slot. Example: 12
                // slots with 9 used gives 3 covers.
                BillMaterialsHelper.ProcessMaterial(products, "NX9102", "Backplane Connector Cover", this.AvailableSlots);
            }
        }

        /// <summary>
        /// On the modules list changed event.
        /// </summary>
        /// <param name="sender">The Collection object.</param>
        /// <param name="e">The new item added.</param>
        protected virtual void OnModulesListChanged(object sender, ListChangedEventArgs e)
        {
        }

        /// <summary>
        /// Event triggered when a property has changed.
        /// </summary>
        /// <param name="name">The name of the property Changed.</param>
        protected override void OnPropertyChanged(string name)
        {
            // Locking the device also locks every network and module it owns.
            if (name == "IsLocked")
            {
                foreach (var network in this.Nets)
                {
                    network.IsLocked = this.IsLocked;
                }

                foreach (var module in this.Modules)
                {
                    module.IsLocked = this.IsLocked;
                }
            }

            base.OnPropertyChanged(name);
        }

        /// <summary>
        /// Sort the collection of module based on the rack slot
        /// </summary>
        private void SortRackSlotModules()
        {
            int rackSlot = 0;

            // Sort the Rack Slot after removing a module.
            foreach (var item in this.Modules)
            {
                if (DeviceHelper.IsPonto(item) && item.HardwareCategories.Contains((int)HardwareCategory.AliveSlot))
                {
                    // Ponto alive-slot modules get slot -1 and do not advance the counter, so they
                    // never shift the real modules.
                    item.RackSlot = -1;
                    continue;
                }

                if (!item.RackSlot.Equals(rackSlot))
                {
                    // Slots are renumbered contiguously from 0, each module starting where the
                    // previous one ends. Example: widths 1, 2, 1 give slots 0, 1, 3. Gaps left by
                    // a removal are closed this way.
                    item.RackSlot = rackSlot;
                }

                rackSlot = item.RackSlot + item.NumberOfSlots;
            }
        }

        /// <summary>
        /// Updates the restrictions for the device.
        /// </summary>
        /// <param name="productModel">Product model of the device</param>
        private void UpdateRestrictions(ProductModel productModel)
        {
            if (this.Family == DeviceCategories.PontoFamilyId)
            {
                // Ponto has a fixed limit of 10 I/O modules. The Ethernet and Profibus limits keep
                // their current values.
                this.MaxNumberOfIOs = 10;
            }
            else
            {
                XmlDocument xmlResources = XmlSafeLoading.CreateDocument();
                using (XmlReader reader = XmlSafeLoading.CreateReaderXml(Resources.Restrictions))
                {
                    xmlResources.Load(reader);
                }

                foreach (XmlElement resource in xmlResources.GetElementsByTagName("Device"))
                {
                    // The first Device entry whose Id equals the model name wins.
                    if (resource.SelectNodes("Id").Item(0).InnerText == productModel.ToString())
                    {
                        this.MaxNumberOfIOs = int.Parse(resource.SelectNodes("NumberOfIOs").Item(0).InnerText, CultureInfo.InvariantCulture);
                        this.MaxNumberOfEthernetModules = int.Parse(resource.SelectNodes("NumberOfEthernet").Item(0).InnerText, CultureInfo.InvariantCulture);
                        this.MaxNumberOfProfibusMaster = int.Parse(resource.SelectNodes("NumberOfProfibus").Item(0).InnerText, CultureInfo.InvariantCulture);
                        return;
                    }
                }

                // If no modules limit info found in restrictions file
                this.MaxNumberOfIOs = -1;
                this.MaxNumberOfEthernetModules = -1;
                this.MaxNumberOfProfibusMaster = -1;
            }
        }

        /// <summary>
        /// Get a list of racks that are compatible with this device based on product model.
        /// </summary>
        /// <returns>The list of compatible racks</returns>
        private ObservableCollection<CommonRackInfo> GetCompatibleRacks()
        {
            ObservableCollection<CommonRackInfo> compatibleRacks = null;

            // Once read, the rack list is kept in a serialized member and the XML is not read
            // again.
            if (this.AllCompatibleRacks == null)
            {
                // If CompatibleRacks list is not defined in Restrictions.xml, we default to a list according to device family.
                var xmlResources = XmlSafeLoading.CreateDocument();
                using (var reader = XmlSafeLoading.CreateReaderXml(Resources.Restrictions))
                {
                    xmlResources.Load(reader);
                }

                foreach (XmlElement resource in xmlResources.GetElementsByTagName("Device"))
                {
                    // The device entry is matched by the name of its coupler or alive-slot module,
                    // not by the CPU.
                    if (resource.SelectNodes("Id").Item(0).InnerText != this.Modules.FirstOrDefault(x => x.HardwareCategories.Contains((int)HardwareCategory.Coupler))?.Name &&
                        resource.SelectNodes("Id").Item(0).InnerText != this.Modules.FirstOrDefault(x => x.HardwareCategories.Contains((int)HardwareCategory.AliveSlot))?.Name)
                    {
                        continue;
                    }

                    // Rack types come from the first attribute of CompatibleRacks, separated by
                    // spaces.
                    this.AllCompatibleRacks = resource.SelectNodes("CompatibleRacks").Item(0).Attributes[0].InnerText.Split(' ');

                    if (!this.AllCompatibleRacks.Any())
                    {
                        break;
                    }

                    compatibleRacks = new ObservableCollection<CommonRackInfo>(CommonRackInfo.GetRacksByTypes(this.AllCompatibleRacks));
                    break;
                }

                if (compatibleRacks == null)
                {
                    // With no matching entry, all racks of the device family are offered, or none
                    // if the family has no racks.
                    var racks = CommonRackInfo.GetRacksByFamily(this.Family);

                    if (racks != null && racks.Any())
                    {
                        compatibleRacks = new ObservableCollection<CommonRackInfo>(racks);
                    }
                    else
                    {
                        compatibleRacks = new ObservableCollection<CommonRackInfo>();
                    }
                }
            }
            else
            {
                compatibleRacks = new ObservableCollection<CommonRackInfo>();

                // If device has CompatibleRacks in the list in Restrictions.xml
                foreach (string rackType in this.AllCompatibleRacks)
                {
                    compatibleRacks.Add(CommonRackInfo.GetRackByType(rackType));
                }
            }

            // Racks that restrict an I/O module already present are dropped from the result.
            foreach (var module in this.modules.Where(x => DeviceHelper.IsIOModule(x)))
            {
                this.RemoveRack(module.ProductModel, compatibleRacks);
            }

            return compatibleRacks;
        }

        /// <summary>
        /// Update the list of compatible racks after adding or removing an IO module.
        /// </summary>
        /// <param name="productModel">Product model of the module</param>
        /// <param name="removeRack">Remove a rack if IO module, add when IO module removed</param>
        private void UpdateCompatibleRacks(ProductModel productModel, bool removeRack = true)
        {
            if (removeRack)
            {
                // Adding a module can only remove racks, so the cached list is trimmed in place.
                this.RemoveRack(productModel, null);
            }
            else
            {
               this.CompatibleRacks = this.GetCompatibleRacks();
            }
        }

        /// <summary>
        /// Remove Racks from list of racks based on the model.
        /// </summary>
        /// <param name="productModel">Product model of the module</param>
        /// <param name="compatibleRacks">List of compatible racks</param>
        private void RemoveRack(ProductModel productModel, ObservableCollection<CommonRackInfo> compatibleRacks = null)
        {
            foreach (var rackInfo in LibraryWorker.RacksRepository.Values)
            {
                // A RackInfo is built only to read the restriction for that rack type.
                RackInfo rack = new RackInfo(rackInfo.RackType, rackInfo.Family);
                if (rack.RestrictedIOModule == "ALL" || rack.RestrictedIOModule == productModel.ToString())
                {
                    if (compatibleRacks == null)
                    {
                        this.CompatibleRacks.Remove(rackInfo);
                    }
                    else
                    {
                        compatibleRacks.Remove(rackInfo);
                    }
                }
            }
        }

        /// <summary>
        /// Create a basic PlcModule
        /// </summary>
        /// <param name="moduleLibraryDevice">The <see cref="LibraryDevice"/> of the module to create</param>
        /// <param name="name">The name of the instance</param>
        /// <param name="rackNumber">The rack number where the module should be added</param>
        /// <param name="rackSlot">The rack slot where the module should be added</param>
        /// <returns>The module instance based on the <see cref="LibraryDevice"/> informations (CPU, PSU, IO, etc.)</returns>
        private PlcModule CreateBasicPlcModule(LibraryDevice moduleLibraryDevice, string name = "", int rackNumber = 0, int rackSlot = 0)
        {
            // An empty name gets a unique name generated for this device.
            name = string.IsNullOrEmpty(name) ? DeviceHelper.FindUniqueModuleName(moduleLibraryDevice.Id, moduleLibraryDevice.Name, this) : name;
            // A rackSlot of 0 is replaced with the next free slot, so slot 0 is used only when the
            // rack is empty.
            rackSlot = rackSlot == 0 ? this.NextAvailableSlot : rackSlot;

            if (moduleLibraryDevice.Family == DeviceCategories.PontoFamilyId)
            {
                // Ponto modules also need their bases created. Other families skip that step.
                PontoPlcModule pontoPlcModule = new PontoPlcModule(Guid.Empty, name, moduleLibraryDevice.DeviceIdentificationId, rackNumber, rackSlot, moduleLibraryDevice.NumberOfSlots, moduleLibraryDevice.Description, moduleLibraryDevice.HardwareCategories, moduleLibraryDevice.CurrentConsumption, moduleLibraryDevice.Family, moduleLibraryDevice.LibraryCategory, moduleLibraryDevice.ProductModel, moduleLibraryDevice.IsRedundant);
                pontoPlcModule.CreateInterfaces(this, moduleLibraryDevice);
                pontoPlcModule.CreatePontoModulesBases(moduleLibraryDevice);
                pontoPlcModule.CreateDiagnosticAndAlarms(moduleLibraryDevice);
                pontoPlcModule.CreateChannelsInfo(moduleLibraryDevice);
                return pontoPlcModule;
            }
            else
            {
                PlcModule plcModule = new PlcModule(Guid.Empty, name, moduleLibraryDevice.DeviceIdentificationId, rackNumber, rackSlot, moduleLibraryDevice.NumberOfSlots, moduleLibraryDevice.Description, moduleLibraryDevice.HardwareCategories, moduleLibraryDevice.CurrentConsumption, moduleLibraryDevice.Family, moduleLibraryDevice.LibraryCategory, moduleLibraryDevice.ProductModel, moduleLibraryDevice.IsRedundant);
                plcModule.CreateInterfaces(this, moduleLibraryDevice);
                plcModule.CreateDiagnosticAndAlarms(moduleLibraryDevice);
                plcModule.CreateChannelsInfo(moduleLibraryDevice);
                return plcModule;
            }
        }
    }
}
