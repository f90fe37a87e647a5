using Architect.ArchitectureLevels;
using Architect.ArchitectureLevels.DeviceComponents;
using Architect.BaseObjects;
using Architect.BaseObjects.Verifications;
using Architect.Dialogs;
using Architect.Enums;
using Architect.Properties;
using Architect.TableSources.Protocols;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Runtime.Serialization;
using System.Windows;
using System.Windows.Media;
using System.Xml.XPath;

namespace Architect.Networks {
    /// <summary>
    /// One PROFIBUS endpoint, DP master or DP slave, on a module of a modular device. Its links are
    /// computed from the network planner on each read rather than stored.
    /// </summary>
    [DataContract]
    [KnownType(typeof(ProfibusConnection))]
    public class ProfibusConnection : BaseProtocolInstance, INotifyPropertyChanged {
        #region Fields

        /// <summary>
        /// Default slave address. The getter puts it back for a DP slave whenever the stored value
        /// is null or empty.
        /// </summary>
        private string slaveAddress = "1";
        #endregion
        /// <summary>Gets or sets the module to which the connection belongs..</summary>
        [DataMember]
        public Guid ParentModuleId { get; set; }

        /// <summary>Gets the module to which the connection belongs.</summary>
        public PlcModule ParentModule {
            get {
                if (this.ParentDevice == null) {
                    // A null ParentDevice means references are not yet set, so all PROFIBUS
                    // references of this protocol type are rebuilt first.
                    CommonNetworkBuilder.SetAllProfibusReferences(this.ProtocolType);
                }
                // Null when no module of the device has ParentModuleId.
                return ((ModularDevice)this.ParentDevice).Modules.Where(module => module.Id == this.ParentModuleId).FirstOrDefault();
            }
        }
        /// <summary>Gets the name of the PProfibus connection.</summary>
        public string Name {
            get {                
                if (this.ParentDevice == null) {
                    CommonNetworkBuilder.SetAllProfibusReferences(this.ProtocolType);
                }
                // Empty when the device or module cannot be resolved. ShortDescription then shows
                // nothing.
                if (this.ParentDevice != null && this.ParentModule != null && this.ParentDevice is ModularDevice) {
                    return string.Join(".", this.ParentDevice.Name, this.ParentModule.Name);
                } else {
                    return string.Empty;
                }
            }
        }

        /// <summary>Gets the type of the PROFIBUS protocol.</summary>
        [DataMember]
        public ProfibusType ProtocolType { get; set; }

        /// <summary>
        /// True while SlaveSelectedNetworkIndex rewrites every link, so ProfibusLink skips its
        /// per-link network refresh.
        /// </summary>
        public bool IsUpdatingSelectedNetworkIndex { get; set; }

        /// <summary>Gets the index of the network in <see cref="SlaveAvailableNetworks"/> to which the master is connected to.</summary>
        public int SlaveSelectedNetworkIndex {
            // Index 0 means no network. For links A and B with only B established, the list is
            // [placeholder, A, B] and the result is 2. A DP master always gets 0.
            get {
                if (this.ProtocolType == ProfibusType.DPSlave) {
                    // I ommit the first one because is always set to null value networkLink.
                    foreach (ProfibusLink networkLink in this.SlaveAvailableNetworks.Skip(1)) {
                        if (networkLink.ConnectionEstablished) {
                            return this.SlaveAvailableNetworks.IndexOf(networkLink);
                        }
                    }
                }

                return 0;
            }

            set {
                // value counts the placeholder at index 0, so value - 1 indexes ProfibusLinks. A
                // value of 0 gives -1, which clears every link. A negative value is no entry of the
                // list (a selector cleared when it moves to another device) and leaves the links.
                int profibusLinkIndex = value - 1;
                if (this.ProtocolType == ProfibusType.DPSlave && value >= 0) {
                    //Only check when is from association and is linkable
                    if (value > 0 && !ArchitectApplication.Instance.IsLoadingProject && this.SlaveAvailableNetworks[value].MasterConnection.ParentDevice.IsLocked) {
                        CustomMessageBox.Show(string.Format(CultureInfo.CurrentCulture, Resources.ProtocolLink_ConnectionCannotBeEstablished), ArchitectApplication.Instance.ApplicationName, MessageBoxImage.Warning);
                        // Re-raises the index change so the selector reverts to the current link.
                        this.NotifySelectedNetworkUpdated();
                        return;
                    }
                    this.IsUpdatingSelectedNetworkIndex = true;
                    // Links that are established come first, so the previously connected link is
                    // switched off before the chosen one is switched on.
                    List<ProfibusLink> selectednetworks = this.ProfibusLinks.OrderByDescending(x => x.ConnectionEstablished).ToList();
                    for (int i = 0; i < selectednetworks.Count; i++) {
                        // ProfibusLink does not override Equals, so this matches the same
                        // instance. Both lists are built from the planner's own link objects.
                        if (profibusLinkIndex >= 0 && this.ProfibusLinks[profibusLinkIndex].Equals(selectednetworks[i])) {                            
                            selectednetworks[i].ConnectionEstablished = true;
                        } else {
                            selectednetworks[i].ConnectionEstablished = false;
                        }
                    }
                    // A single refresh after all links are updated, made while the flag is still
                    // set.
                    CommonNetworkBuilder.RefreshNetworks();
                    this.IsUpdatingSelectedNetworkIndex = false;
                }
            }
        }

        /// <summary>Gets the list of networks to which the slave can be connected to.</summary>
        public IList<ProfibusLink> SlaveAvailableNetworks {
            // A new list on every read, with a blank placeholder link at index 0 followed by this
            // slave's links. It is empty for any type other than DP slave.
            get {
                List<ProfibusLink> networkIndexs = new List<ProfibusLink>();

                if (this.ProtocolType == ProfibusType.DPSlave) {
                    networkIndexs.Add(new ProfibusLink());
                    networkIndexs.AddRange(this.ProfibusLinks);
                }

                return networkIndexs;
            }
        }

        /// <summary>Gets or sets the address on the PROFIBUS network of the slave.</summary>
        [DataMember]
        public string SlaveAddress {
            get {
                if (string.IsNullOrEmpty(this.slaveAddress) && this.ProtocolType == ProfibusType.DPSlave) {
                    this.slaveAddress = "1";
                }

                return this.slaveAddress;
            }

            set {
                // Input that fails the numeric check is ignored, and the previous address stays.
                if (Validations.IsNumbersOnly(value, true)) {
                    this.slaveAddress = value;

                    if (this.ParentDevice != null) {
                        // During project load the device keeps its loaded integration flag; a user
                        // edit marks it modified.
                        this.ParentDevice.ModifiedForIntegration = ArchitectApplication.Instance.IsLoadingProject ? this.ParentDevice.ModifiedForIntegration : true;
                    }

                    ArchitectApplication.Instance.ActiveProject.HasChanges = true;

                    // A connection read from a project file is not joined to its device yet, and
                    // only a user edit marks the controllers changed.
                    if (!ArchitectApplication.Instance.IsLoadingProject) {
                        this.SetChangesToController();
                    }

                    this.SetRedundancySlaveAddress(value);                   
                }
            }
        }

        /// <summary>
        /// Hides the inherited member of the same name. OnPropertyChanged raises this event, and it
        /// is the one this class exposes through INotifyPropertyChanged.
        /// </summary>
        public new event PropertyChangedEventHandler PropertyChanged;

        public override Brush LinkingPointBrush {
            get {
                return NetworkDrawing.NetworkBrushes[NetworkType.LogicalProfibus];
            }
        }

        public override string ShortDescription {
            get {
                string shortDescription = string.Empty;
                if (!string.IsNullOrEmpty(this.Name)) {
                    shortDescription = this.Name;

                    if (this.ProtocolType == ProfibusType.DPSlave) {
                        string slaveAddressDescription = string.Format(CultureInfo.CurrentCulture, "{0}: {1}", Resources.ProtocolsDialog_ProfibusSlaveAddressColumn, this.SlaveAddress);
                        shortDescription += Environment.NewLine + slaveAddressDescription;
                    }
                }

                return shortDescription;
            }
        }

        /// <summary>Gets the list of Profibus slave connections to which this master connection is linked to.</summary>
        public ObservableCollection<ProfibusLink> ProfibusLinks {
            // Rebuilt from the network planner on every read, so changes to the returned
            // collection are not kept. A master lists its slaves, a slave its masters, and any
            // other type gets an empty collection.
            get {
                if (this.ProtocolType == ProfibusType.DPMaster) {
                    return new ObservableCollection<ProfibusLink>(this.GetProfibusSlaves());
                } else if (this.ProtocolType == ProfibusType.DPSlave) {
                    return new ObservableCollection<ProfibusLink>(this.GetProfibusMasters());
                } else {
                    return new ObservableCollection<ProfibusLink>(); ;
                }
            }
        }

        /// <summary>Gets the list of Profibus slaves to which this master connection is linked to.</summary>
        public ObservableCollection<ProfibusSlaveItem> ProfibusSlaves {
            get {
                return new ObservableCollection<ProfibusSlaveItem>(this.GetProfibusSlaves().Select(x => new ProfibusSlaveItem(x)));
            }
        }

        #region Methods

        /// <summary>Sets the changes to the "Model Changes Log" and the processor configuration for each device in the Profibus network.</summary>
        public void SetChangesToController() {
            foreach (ArchitectureLevelDevice architectureLevelDevice in this.ProfibusLinks.Where(link => link.ConnectionEstablished).Select(link => link.MasterConnection.ParentDevice)) {
                architectureLevelDevice.SetChanges();
            }
        }

        /// <summary>Raises the <see cref="INotifyPropertyChanged.PropertyChanged"/> event for the <see cref="SlaveSelectedNetworkIndex"/> property.</summary>
        public void NotifySelectedNetworkUpdated() {
            this.OnPropertyChanged("SlaveSelectedNetworkIndex");
        }

        /// <summary>Raises the <see cref="INotifyPropertyChanged.PropertyChanged"/> event for the <see cref="SlaveAvailableNetworks"/> and the
        /// <see cref="SlaveSelectedNetworkIndex"/> properties.</summary>
        public void NotifyNetworksAvailableUpdated() {
            this.OnPropertyChanged("SlaveAvailableNetworks");
            this.OnPropertyChanged("SlaveSelectedNetworkIndex");
        }

        /// <summary>
        /// For each connected device: one cable, a derivator for each IsNexto device except the
        /// last, and a terminator for the last if it is IsNexto. One extra terminator starts the
        /// segment. For example, three IsNexto remotes give 3 cables, 2 derivators and 2
        /// terminators; no connected devices adds nothing.
        /// </summary>
        public override void ProcessListMaterials(List<Product> products) {
            ObservableCollection<ArchitectureLevelDevice> devices = this.ParentModule.GetConnectedDevices();
            if (devices.Any()) {
                BillMaterialsHelper.ProcessMaterial(products, "AL2602", "PROFIBUS Terminator connector", 1);

                ArchitectureLevelDevice lastDevice = devices.Last();
                foreach (Remote device in devices) {
                    BillMaterialsHelper.ProcessMaterial(products, "AL2303", "Segment XX m Custom PROFIBUS Cable", 1);

                    if (!device.Equals(lastDevice) && DeviceHelper.IsNexto(device)) {
                        BillMaterialsHelper.ProcessMaterial(products, "AL2601", "PROFIBUS Derivator connector", 1);
                    }
                    if (device.Equals(lastDevice) && DeviceHelper.IsNexto(device)) {
                        BillMaterialsHelper.ProcessMaterial(products, "AL2602", "PROFIBUS Terminator connector", 1);
                    }
                }
            }
        }

        public virtual void SetReferences(ArchitectureLevelDevice parentDevice) {
            this.ParentDevice = parentDevice;
            this.LinkingPoint.Level = parentDevice.Level;
            this.LinkingPoint.Alignment = LinkingPointAlignment.Bottom;
        }

        /// <summary>Raises the <see cref="PropertyChanged"/> event.</summary>
        /// <param name="name">The name of the changed property.</param>
        protected void OnPropertyChanged(string name) {
            if (this.PropertyChanged != null) {
                this.PropertyChanged(this, new PropertyChangedEventArgs(name));
            }
        }


        #endregion

        /// <summary>
        /// Only a DP slave on a Remote propagates its address. The target is the slave connection
        /// whose module is this module's redundancy partner.
        /// </summary>
        private void SetRedundancySlaveAddress(string slaveAddress) {
            if (this.ProtocolType == ProfibusType.DPSlave) {
                if (this.ParentDevice is Remote remote) {
                    if (remote.ProfibusSlaves != null) {
                        foreach (ProfibusConnection profibusConnection in remote.ProfibusSlaves) {
                            if (profibusConnection.ParentModuleId.Equals(this.ParentModule.RedundancyModuleId) && !string.Equals(profibusConnection.slaveAddress, slaveAddress)) {
                                profibusConnection.SlaveAddress = slaveAddress;
                            }
                        }
                    }
                }
            }
        }

        public ProfibusConnection() {

        }

        public ProfibusConnection(ArchitectureLevelDevice parentDevice,PlcModule parentModule, ProfibusType profibusType) : base(parentDevice) {
            ParentModuleId = parentModule.Id;
            ProtocolType = profibusType;
        }

        /// <summary>
        /// A master's slave links are those whose MasterId is this connection. Any slave already
        /// listed in UnavailableProfibusLinks under a different master is excluded. The slave
        /// module's IsRedundant must equal the master's IsRedundant or IsRedundancyModule, and both
        /// IsRedundancyModule flags must match.
        /// </summary>
        private IEnumerable<ProfibusLink> GetProfibusSlaves() {
            NetworkPlanner planner = ArchitectApplication.Instance.ActiveProject.ArchitectureLevelsSegment.NetworkPlanner;
            return planner.ProfibusLinks.Where(profibus => {
                if (this.ConnectionId == profibus.MasterId) {
                    if (!planner.UnavailableProfibusLinks.Where(uSlaveLink => {
                        return uSlaveLink.SlaveId.Equals(profibus.SlaveId) && !uSlaveLink.MasterId.Equals(profibus.MasterId);
                    }).Select(uSlaveLink => uSlaveLink.SlaveId).Any()) {
                        if (profibus.SlaveConnection.ParentModule.IsRedundant == (this.ParentModule.IsRedundant || this.ParentModule.IsRedundancyModule)) {
                            return profibus.SlaveConnection.ParentModule.IsRedundancyModule == this.ParentModule.IsRedundancyModule;
                        }
                    }
                }
                return false;
            });
        }

        /// <summary>
        /// Same role matching as GetProfibusSlaves, seen from the slave side and without the
        /// unavailable-link filter.
        /// </summary>
        private IEnumerable<ProfibusLink> GetProfibusMasters() {
            return ArchitectApplication.Instance.ActiveProject.ArchitectureLevelsSegment.NetworkPlanner.ProfibusLinks.Where(profibus => {
                if (this.ConnectionId == profibus.SlaveId) {
                    if (profibus.MasterConnection.ParentModule.IsRedundant == (this.ParentModule.IsRedundant || this.ParentModule.IsRedundancyModule)) {
                        return profibus.MasterConnection.ParentModule.IsRedundancyModule == this.ParentModule.IsRedundancyModule;
                    }
                }
                return false;
            });
        }
    }
}
