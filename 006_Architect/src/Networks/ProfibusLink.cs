using System;
using System.Globalization;
using System.Runtime.Serialization;
using System.Windows;
using System.Xml.XPath;
using Architect.ArchitectureLevels;
using Architect.ArchitectureLevels.DeviceComponents;
using Architect.BaseObjects;
using Architect.BaseObjects.Verifications;
using Architect.Dialogs;
using Architect.Enums;
using Architect.Properties;
using Architect.TableSources.Protocols;
using System.Security.Cryptography;
using System.Windows.Controls;

namespace Architect.Networks {
    /// <summary>
    /// Joins one PROFIBUS master connection to one slave connection by guid. Only the guids and the
    /// established flag are serialized; the connections are looked up on first use.
    /// </summary>
    [DataContract]
    public class ProfibusLink {
        #region Fields

        private bool connectionEstablished;
        private ProfibusConnection masterConnection;
        private ProfibusConnection slaveConnection;

        #endregion

        #region Properties

        /// <summary>Gets or sets a value indicating whether the or not there is a connection.</summary>
        [DataMember]
        public bool ConnectionEstablished {
            get {
                return this.connectionEstablished;
            }

            set {
                // Assigning the current value does nothing, so it neither marks the project
                // changed nor refreshes the networks.
                if (value != this.connectionEstablished) {
                    // The lock check is skipped while a project loads, so saved links are restored
                    // even on locked devices.
                    if (!ArchitectApplication.Instance.IsLoadingProject) {
                        // Check that one of the devices is not locked
                        if (this.MasterConnection.ParentDevice.IsLocked || (this.SlaveConnection != null && this.SlaveConnection.ParentDevice.IsLocked)) {
                            CustomMessageBox.Show(string.Format(CultureInfo.CurrentCulture, Resources.ProtocolLink_ConnectionCannotBeEstablished), ArchitectApplication.Instance.ApplicationName, MessageBoxImage.Warning);
                            // On refusal the slave is told to re-read its selected index, so its
                            // selector shows the unchanged state again.
                            if (this.SlaveConnection != null) {
                                this.SlaveConnection.NotifySelectedNetworkUpdated();
                            }
                            return;
                        }
                    }

                    this.connectionEstablished = value;

                    ArchitectApplication.Instance.ActiveProject.HasChanges = true;

                    if (this.SlaveConnection != null) {
                        // A redundant master module gets the same change mirrored onto its partner
                        // module's link, keeping both modules in step.
                        if (this.MasterConnection.ParentModule.IsRedundant) {
                            this.SetRedundancyConnection(value);
                        }

                        this.SlaveConnection.NotifySelectedNetworkUpdated();
                        // When the change comes from the slave's SlaveSelectedNetworkIndex setter,
                        // that setter refreshes the networks once after updating every link.
                        // Refreshing here as well would repeat the work for each link.
                        if (!SlaveConnection.IsUpdatingSelectedNetworkIndex) {
                            CommonNetworkBuilder.RefreshNetworks();
                        }
                    }

                    if (ArchitectApplication.Instance.ActiveProject.ArchitectureLevelsSegment.HasDeviceSelected) {
                        if (this.slaveConnection != null) {
                            this.slaveConnection.ParentDevice.SetChanges();
                        }
                        this.masterConnection.ParentDevice.SetChanges();
                    }
                }
            }
        }

        public string NetworkName {
            get {
                return this.MasterName;
            }
        }

        /// <summary>Gets or sets the guid of the profibus master connection.</summary>
        [DataMember]
        public Guid MasterId { get; set; }

        /// <summary>Gets the name of the parent master device and module with the profibus master connection.</summary>
        public string MasterName {
            get {
                if (this.MasterConnection == null) {
                    return string.Format(CultureInfo.CurrentCulture, Resources.ProtocolsDialog_ProfibusMasterNotFound);
                } else {
                    return this.MasterConnection.Name;
                }
            }
        }

        /// <summary>Gets the master connection of this protocol link.</summary>
        public ProfibusConnection MasterConnection {
            // Looked up once from MasterId and cached. A null result is looked up again on the
            // next read.
            get {
                if (this.masterConnection == null) {
                    this.masterConnection = CommonNetworkBuilder.GetProfibusConnectionByGuid(this.MasterId);
                }

                return this.masterConnection;
            }
        }

        /// <summary>Gets or sets the guid of the profibus slave connection.</summary>
        [DataMember]
        public Guid SlaveId { get; set; }

        /// <summary>Gets the name of the parent slave device and module with the profibus slave connection.</summary>
        public string SlaveName {
            get {
                if (this.SlaveConnection == null) {
                    return string.Format(CultureInfo.CurrentCulture, Resources.ProtocolsDialog_ProfibusSlaveNotFound);
                } else {
                    return this.SlaveConnection.Name;
                }
            }
        }

        /// <summary>Gets the slave connection of this protocol link.</summary>
        public ProfibusConnection SlaveConnection {
            get {
                if (this.slaveConnection == null) {
                    this.slaveConnection = CommonNetworkBuilder.GetProfibusConnectionByGuid(this.SlaveId);
                }

                return this.slaveConnection;
            }
        }

        /// <summary>
        /// Falls back to "1" when the slave connection cannot be resolved, matching the default
        /// slave address.
        /// </summary>
        public string SlaveAddress {
            get {
                if (this.SlaveConnection == null) {
                    return "1";
                }

                return this.SlaveConnection.SlaveAddress;
            }
        }

        #endregion

        #region Methods

        public override string ToString() {
            // A link with neither guid set is the blank placeholder at index 0 of
            // SlaveAvailableNetworks and reads as "no network selected".
            if (this.MasterId == Guid.Empty && this.SlaveId == Guid.Empty) {
                return string.Format(CultureInfo.CurrentCulture, Resources.Properties_ProfibusNoNetworkSelected);
            }

            return this.NetworkName;
        }

        #endregion

        /// <summary>
        /// Finds the master's partner module through RedundancyModuleId. On each of its links whose
        /// slave module is the partner of this slave module, it sets the same established state.
        /// That call re-enters ConnectionEstablished, but this link's field is already set, so the
        /// value guard stops the mirror from bouncing back.
        /// </summary>
        private void SetRedundancyConnection(bool connected) {
            PlcModule plcModule = (this.MasterConnection.ParentDevice as ModularDevice).GetModule(this.MasterConnection.ParentModule.RedundancyModuleId);
            if (plcModule != null) {
                foreach (BaseProtocolInstance protocolInstance in plcModule.ProtocolInstances) {
                    foreach (ProfibusLink profibusLink in (protocolInstance as ProfibusConnection).ProfibusLinks) {
                        if (profibusLink.SlaveConnection.ParentModule.Id.Equals(this.SlaveConnection.ParentModule.RedundancyModuleId)) {
                            profibusLink.ConnectionEstablished = connected;
                            profibusLink.SlaveConnection.NotifySelectedNetworkUpdated();
                        }
                    }
                }
            }
        }
    }
}
