/*
 * Represents a controller (CPU rack) created from a library template. It also follows each
 * Profibus DP master module to the modular devices connected to it, to update and allocate their
 * channels in the controller's IEC memory. The constructor copies the template's data, sets up the
 * bus, adds the half-cluster redundancy module where the redundancy type needs one, and creates an
 * empty IECMemory. UpdateConnectedDevicesChannels and FillVariablesAdresses both read that Memory
 * and walk the same master-to-remote path. SetChanges and ResetChanges turn the
 * NeedCreateOrUpdateProject flag on and off, and ResetChanges also clears the modification flags
 * on modules, nets and connected remotes.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Runtime.Serialization;
using System.Windows;
using Architect.ArchitectureLevels.DeviceComponents;
using Architect.BaseObjects.Library;
using Architect.Dialogs;
using Architect.Enums;
using Architect.IECLanguageManager;
using Architect.MemoryAllocation;
using Architect.ZENRIMEX;

namespace Architect.ArchitectureLevels
{
    /// <summary>
    /// Only the [DataMember] properties are serialized with the controller. Computed properties
    /// such as CpuModule and the Profibus channel lists are rebuilt from Modules each time they are
    /// read.
    /// </summary>
    [DataContract]
    public class Controller : ModularDevice
    {
        #region Public Constructors

        /// <summary>
        /// Create a controller based in a device repository
        /// </summary>
        /// <param name="device">The device that will be the template</param>
        /// <param name="uniqueDeviceName">The new name for the device</param>
        public Controller(LibraryDevice device, string uniqueDeviceName)
        {
            // set Separedely name before Project
            this.Name = uniqueDeviceName;

            // A new Guid is created on every construction, so two controllers built from the same
            // library device never share an Id. The name comes from the caller, not from the
            // template.
            this.Id = Guid.NewGuid();
            this.DeviceIdentificationId = device.DeviceIdentificationId;
            this.Description = device.Description;
            this.LibraryCategory = device.LibraryCategory;
            //Detalhes do controlador
            this.NumberOfSlots = device.NumberOfSlots;
            this.Level = device.Level;
            this.Family = device.Family;
            this.RedundancyType = device.RedundancyType;
            // The program language always starts as Structured Text, whatever the template says.
            this.LanguageProgram = "Structured Text (ST)";
            // Falls back to the default CPU categories when the template has none. Later code
            // tests these categories, for example the DP master checks on modules.
            this.HardwareCategories = device.HardwareCategories != null ? device.HardwareCategories : DeviceCategories.DefaultHardwareCategoriesForCpus;

            // ConfigureHalfClusterRedundancy calls AddModule, so it runs after the bus has been
            // initialized from the template.
            this.InitializeBus(device);
            this.ConfigureHalfClusterRedundancy();

            // Each controller gets its own empty memory map. Nothing is copied from the template.
            Memory = new IECMemory();
        }

        #endregion Public Constructors

        #region Public Properties

        /// <summary>
        /// If the modular device has redundancy type half cluster with panel, this panel will be the
        /// device attached on the slot 0
        /// </summary>
        [DataMember]
        public RedundancyPanel RedundancyPanel { get; set; }

        /// <summary>
        /// The IEC language currently used in the IEC program.
        /// </summary>
        [DataMember]
        public string LanguageProgram { get; set; }

        /// <summary>
        /// Backing field for Profile.
        /// </summary>
        private ProjectProfileType profile;

        /// <summary>
        /// The profile (INT or RDPF) of the project
        /// </summary>
        [DataMember]
        public ProjectProfileType Profile
        {
            get { return profile; }
            set
            {
                // Setting the value it already has does nothing: no notification is raised and no
                // change is flagged.
                if(profile != value)
                {
                    this.profile = value;
                    OnPropertyChanged("Profile");
                    // Needs ArchitectApplication.Instance.ActiveProject to be set. SetChanges only
                    // raises NeedCreateOrUpdateProject.
                    if (ArchitectApplication.Instance.ActiveProject.ArchitectureLevelsSegment.HasDeviceSelected) // após o ArchitectureLevelsSegment estar populado, bloqueio para não setar flag na criação do device
                    this.SetChanges();
                }
            }
        }

        /// <summary>
        /// The plc module that is of type CPU.
        /// </summary>
        public PlcModule CpuModule
        {
            // First throws InvalidOperationException when no module is a CPU. When several are,
            // the first one in Modules order is returned.
            get { return this.Modules.First(module => module.IsCpu()); }
        }

        /// <summary>
        /// Rebuilt from Name and a localized format on every read. OnPropertyChanged raises
        /// notifications for it whenever Name changes.
        /// </summary>
        public string NamePlcA
        {
            get { return String.Format(CultureInfo.CurrentCulture, Architect.Properties.Resources.Shared_RedundantPlcIdentification, Name, Architect.Properties.Resources.Shared_PlcA); }
        }
        public string NamePlcB
        {
            get { return String.Format(CultureInfo.CurrentCulture, Architect.Properties.Resources.Shared_RedundantPlcIdentification, Name, Architect.Properties.Resources.Shared_PlcB); }
        }

        /// <summary>
        /// A list of all profibus networks on the devices
        /// </summary>
        public IEnumerable<PlcModule> ProfibusNetworks
        {
            get
            {
                // Iteration is deferred, so the result reflects Modules at the time it is
                // enumerated, in slot-list order.
                foreach (var module in this.Modules)
                {
                    if (module.HardwareCategories.Contains(DeviceCategories.DPMasterCategory))
                    {
                        yield return module;
                    }
                }

            }
        }

        /// <summary>
        /// A list of all channels that have profibus mapping, working fropm the controller level.
        /// </summary>
        public IEnumerable<IOChannel> ProfibusMappingChannels
        {
            get
            {
                // Follows every DP master module, including redundancy ones, to each connected
                // ModularDevice, then takes all channels of that device's modules except its
                // redundancy modules. A device connected to two masters is visited once per
                // master, so its channels appear twice.
                return from c in (from module in this.Modules
                                  where module.HardwareCategories.Contains(DeviceCategories.DPMasterCategory)
                                  from device in module.GetConnectedDevices()
                                  where device is ModularDevice
                                  select new { remoteModule = module, modularDevice = device as ModularDevice })
                       from remoteModule in c.modularDevice.Modules
                       where !remoteModule.IsRedundancyModule
                       from channel in remoteModule.Channels
                       select channel;
            }
        }

        /// <summary>
        /// A list of all channels that have profibus mapping, working fropm the controller level.
        /// </summary>
        public IEnumerable<IOChannel> ProfibusIOChannels
        {
            get
            {
                // Same path as ProfibusMappingChannels, but it reads the remote's IOModules and
                // does not skip redundancy modules.
                return from c in (from module in this.Modules
                                  where module.HardwareCategories.Contains(DeviceCategories.DPMasterCategory)
                                  from device in module.GetConnectedDevices()
                                  where device is ModularDevice
                                  select new { remoteModule = module, modularDevice = device as ModularDevice })
                       from remoteModule in c.modularDevice.IOModules
                       from channel in remoteModule.Channels
                       select channel;
            }
        }

        /// <summary>
        /// A list of all virtual channels that have profibus mapping, working fropm the controller level.
        /// </summary>
        public IEnumerable<VirtualChannel> ProfibusVirtualChannels
        {
            get
            {
                // Same path again, yielding the virtual channels of every module of each remote,
                // redundancy modules included.
                return from c in (from module in this.Modules
                                  where module.HardwareCategories.Contains(DeviceCategories.DPMasterCategory)
                                  from device in module.GetConnectedDevices()
                                  where device is ModularDevice
                                  select new { remoteModule = module, modularDevice = device as ModularDevice })
                       from remoteModule in c.modularDevice.Modules
                       from channel in remoteModule.VirtualChannels
                       select channel;
            }
        }

        /// <summary>
        /// All memory allocations and structure of the controller
        /// </summary>
        [DataMember]
        public IECMemory Memory { get; set; }

        #endregion Public Properties

        #region Public Methods

        /// <summary>
        /// Update the controller and connected devices mappings
        /// </summary>
        public void UpdateConnectedDevicesChannels()
        {
            // Unlike the channel lists above, this skips redundancy DP masters and keeps only
            // connected devices that are Remote. The result is a flat list of remote/module pairs,
            // in master, device and module order.
            var changedConnections = from c in (from module in this.Modules
                                                where module.HardwareCategories.Contains(DeviceCategories.DPMasterCategory) && !module.IsRedundancyModule
                                                from device in module.GetConnectedDevices()
                                                where device is Remote
                                                select new { remoteModule = module, remote = device as Remote })
                                     from profibusModule in c.remote.Modules
                                     where !profibusModule.IsRedundancyModule
                                     select new { remote = c.remote, profibusModule };
            // Each module's diagnostic and alarm update receives the module processed just before
            // it (null for the first). The chain runs across remotes and masters, so the
            // enumeration order determines the result.
            PlcModule previousModule = null;

            foreach (var item in changedConnections)
            {
                // Start bytes are updated first, then channels are regenerated against Memory,
                // then diagnostics are updated.
                item.profibusModule.UpdateAllocationsStartBytes(this);
                item.profibusModule.UpdateChannels(Memory, item.remote);
                item.profibusModule.UpdateDiagnosticAndAlarms(previousModule);
                previousModule = item.profibusModule;
            }
        }

        /// <summary>
        /// Recomputes only start bytes, and only for the controller's own fieldbus modules that are
        /// not redundancy modules. Connected remotes are not touched.
        /// </summary>
        public void UpdateFieldbusesAllocations()
        {
            foreach (var module in Modules)
            {
                if (module.IsFieldbusDevice() && !module.IsRedundancyModule)
                {
                    module.UpdateAllocationsStartBytes(this);
                }
            }
        }

        /// <summary>
        /// Add special modyles depending on the kind of redundancy the module has configured
        /// </summary>
        public void ConfigureHalfClusterRedundancy()
        {
            // Redundancy types other than these two add nothing. Nothing checks whether the NX4010
            // module is already present, so a second call adds another one.
            switch (RedundancyType)
            {
                case RedundancyType.HalfClusterRedundantWithPanel:
                    // Only the panel variant creates a RedundancyPanel, which ProcessListMaterials
                    // later includes.
                    RedundancyPanel = HalfClusterRedundancyHelper.CreateRedundancyPanel();
                    var redundancyModule = LibraryWorker.SpecialModulesRepository[SpecialModuleType.NX4010];
                    AddModule(redundancyModule, 0, NextAvailableSlot);
                    break;
                case RedundancyType.HalfClusterRedundant:
                    redundancyModule = LibraryWorker.SpecialModulesRepository[SpecialModuleType.NX4010];
                    AddModule(redundancyModule, 0, NextAvailableSlot);
                    break;
            }
        }

        /// <summary>
        /// clear the protocol of the modules (both cpu and controller), in order to regenerate the channels
        /// </summary>
        public void ClearProtocols()
        {
            // Each module gets this controller so it can clear its protocols in the controller's
            // context.
            foreach (var module in Modules)
            {
                module.ClearProtocols(this);
            }
        }

        #endregion Public Methods

        /// <summary>
        /// Only raises the flag. Module and net flags are left as they are.
        /// </summary>
        public override void SetChanges()
        {
            NeedCreateOrUpdateProject = true;
        }

        public override void ResetChanges()
        {
            // The cast requires every device connected to a non-redundancy DP master to be a
            // Remote. Any other type throws InvalidCastException.
            foreach(var module in Modules)
            {
                module.ModifiedForIntegration = false;
                if(module.HardwareCategories.Contains(DeviceCategories.DPMasterCategory) && !module.IsRedundancyModule)
                {
                    foreach(var dev in module.GetConnectedDevices())
                    {
                        ((Remote)dev).ResetChanges();
                    }
                }
            }

            foreach(var net in Nets)
            {
                net.ModifiedForIntegration = false;
            }

            // The last-attempt error is cleared only while the project is still being created.
            if(Project.IsCreating)
            {
                Project.ErrorOnLastCreateAttempt = false;
            }

            NeedCreateOrUpdateProject = false;
        }

        public override void OpenProject()
        {
            // When the IEC tool is not installed, the user gets an information box, the controller
            // is unlocked, and the base opening is skipped.
            if (!NextoApplication.IsInstalled)
            {
                string applicationNotInstalled = string.Format(CultureInfo.CurrentCulture, Architect.Properties.Resources.CreateOrUpdateProject_ApplicationNotInstalled, "MasterTool IEC XE", "3.24");
                CustomMessageBox.Show(applicationNotInstalled, ArchitectApplication.Instance.ApplicationName, MessageBoxImage.Information);
                IsLocked = false;
                return;
            }
            base.OpenProject();
        }

        /// <summary>
        /// The order is: base materials, the optional panel, the connection materials of each
        /// module, and then, for redundant devices, the base processing a second time.
        /// </summary>
        public override void ProcessListMaterials(List<BaseObjects.Product> products)
        {
            base.ProcessListMaterials(products);
            RedundancyPanel?.ProcessListMaterials(products);

            foreach (var module in Modules)
            {
                module.ProcessConnectionsMaterials(products);
            }

            if (HalfClusterRedundancyHelper.IsRedundantDevice(this))
            {
                base.ProcessListMaterials(products);
            }
        }

        public void FillVariablesAdresses()
        {
            Dictionary<IECMemoryAllocationType, IECAddress> fisrtAddress = ZENRIMEX.ZENRIMEXStructure.IECVariablesStartAddresses(Memory);

            fisrtAddress.Add(IECMemoryAllocationType.ProfibusNetworksDigitalAndAnalogInputs, new IECAddress(IECMemorySectionType.I, Memory.GetAllocation(IECMemorySectionType.I, IECMemoryAllocationType.MemoryIRedundant, IECMemoryAllocationType.ProfibusNetworksDigitalAndAnalogInputs).StartAddress));
            fisrtAddress.Add(IECMemoryAllocationType.ProfibusNetworksDigitalAndAnalogOutputs, new IECAddress(IECMemorySectionType.Q, Memory.GetAllocation(IECMemorySectionType.Q, IECMemoryAllocationType.MemoryQRedundant, IECMemoryAllocationType.ProfibusNetworksDigitalAndAnalogOutputs).StartAddress));
            Dictionary<IECMemoryAllocationType, int> modbusStartAddresses = ZENRIMEX.ZENRIMEXStructure.ModbusVariablesStartAddresses(Memory);

            //profibus
            foreach (var channel in ProfibusMappingChannels)
            {
                // The same two dictionaries are passed to every call in turn. Mapping channels are
                // allocated first, in enumeration order, and virtual channels afterwards.
                channel.AllocateVariables(fisrtAddress, modbusStartAddresses);

                if (channel is IOChannelAnalog analogCh)
                {

                    foreach (var alarmChannel in analogCh.AlarmChannels)
                    {
                        // Alarm channels are allocated right after their analog channel, so their
                        // addresses follow it. Alarm channels without an ZENRIMEX structure are
                        // skipped.
                        alarmChannel.ZENRIMEXStructure?.AllocateVariables(fisrtAddress, modbusStartAddresses);
                    }
                }
            }

            //virtualChannels
            foreach (var virtualChannel in ProfibusVirtualChannels)
            {
                // Virtual channels without a ZENRIMEX structure are skipped.
                virtualChannel.ZENRIMEXStructure?.AllocateVariables(fisrtAddress, modbusStartAddresses);
            }
        }

        /// <summary>
        /// A Name change first raises NamePlcA and NamePlcB and renames the project folder (when a
        /// Project exists). The base notification for Name is raised afterwards.
        /// </summary>
        protected override void OnPropertyChanged(string name)
        {
            switch (name)
            {
                case "Name":
                    OnPropertyChanged("NamePlcA");
                    OnPropertyChanged("NamePlcB");
                    Project?.RenameFolderAndProject(Name);
                    break;
            }
            base.OnPropertyChanged(name);
        }
    }
}
