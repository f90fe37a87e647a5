using System;
using System.Globalization;
using System.Linq;
using System.Runtime.Serialization;
using System.Windows;
using System.Xml.XPath;
using Architect.ArchitectureLevels;
using Architect.BaseObjects;
using Architect.Dialogs;
using Architect.Enums;
using Architect.Properties;
using Architect.TableSources.Protocols;

namespace Architect.Networks {
    /// <summary>
    /// Joins a Modbus client connection to a server connection by guid. Only the guids and the
    /// established flag are serialized; the connections are looked up on first use.
    /// </summary>
    [DataContract]
    public class ModbusLink {
        #region Fields

        private bool connectionEstablished;
        private ModbusConnection clientConnection;
        private ModbusConnection serverConnection;
        #endregion

        #region Properties

        /// <summary>Gets or sets a value indicating whether the or not there is a connection.</summary>
        [DataMember]
        public bool ConnectionEstablished {
            get {
                return this.connectionEstablished;
            }

            set {
                // Assigning the current value does nothing, so the project is not marked changed.
                if (value != this.connectionEstablished) {
                    // The lock check is skipped while a project loads, so saved links are restored
                    // even on locked devices.
                    if (!ArchitectApplication.Instance.IsLoadingProject) {
                        // Check that one of the devices is not locked
                        if (this.ClientConnection.ParentDevice.IsLocked || this.ServerConnection.ParentDevice.IsLocked) {
                            CustomMessageBox.Show(string.Format(CultureInfo.CurrentCulture, Resources.ProtocolLink_ConnectionCannotBeEstablished), ArchitectApplication.Instance.ApplicationName, MessageBoxImage.Warning);
                            // On refusal the field stays unchanged and nothing else is updated.
                            return;
                        }
                    }

                    this.connectionEstablished = value;
                    // Unlike the PROFIBUS link, networks are refreshed on every accepted change,
                    // right after the flag is stored.
                    CommonNetworkBuilder.RefreshNetworks();

                    ArchitectApplication.Instance.ActiveProject.HasChanges = true;

                    // Both devices are marked changed only while a device is selected in the
                    // architecture levels segment.
                    if (ArchitectApplication.Instance.ActiveProject.ArchitectureLevelsSegment.HasDeviceSelected) {
                        this.clientConnection.ParentDevice.SetChanges();
                        this.serverConnection.ParentDevice.SetChanges();
                    }
                }
            }
        }

        /// <summary>Gets the TCP-port on the Modbus Server network interface that the Modbus Client is connected to.</summary>
        public string TcpPort {
            // The client has no port of its own here; the link reports the server connection's TCP
            // port.
            get {
                return this.ServerConnection.TcpPort;
            }
        }

        /// <summary>Gets or sets the guid of the Modbus Server connection.</summary>
        [DataMember]
        public Guid ServerId { get; set; }

        /// <summary>Gets the name of the Modbus Server network interface that the Modbus Client is connected to.</summary>
        public string ServerName {
            get {
                // If several nets are present, the net name is appended to the device name
                Controller controller = this.ServerConnection.ParentDevice as Controller;
                // A device that is not a controller, or a controller with at most one net, shows
                // the device name alone. Otherwise the name is "<controller>_<net>", formatted
                // with the invariant culture.
                if (controller == null || controller.Nets.Count <= 1) {
                    return this.ServerConnection.ParentDevice.Name;
                } else {
                    return string.Format(CultureInfo.InvariantCulture, "{0}_{1}", controller.Name, this.ServerConnection.ParentNet.Name);
                }
            }
        }

        /// <summary>Gets the protocol name of the Architecture Levels device Modbus Server network interface.</summary>
        public string ServerProtocolName {
            get {
                return this.ServerConnection.Name;
            }
        }

        /// <summary>Gets the Modbus Server connection of this Modbus connection.</summary>
        public ModbusConnection ServerConnection {
            get {
                // Looked up once from ServerId and cached. A null result is looked up again on the
                // next read.
                if (this.serverConnection == null) {
                    this.serverConnection = CommonNetworkBuilder.GetModbusConnectionByGuid(this.ServerId);
                }

                return this.serverConnection;
            }
        }

        /// <summary>Gets the IP-address of the Modbus Server network interface that the Modbus Client is connected to.</summary>
        public string ServerIP {
            get {
                return this.ServerConnection.ParentNet.IPAddress.Value;
            }
        }

        /// <summary>Gets or sets the guid of the Modbus Client connection.</summary>
        [DataMember]
        public Guid ClientId { get; set; }

        /// <summary>Gets the name of the Modbus Client network interface that is connected to the Server.</summary>
        public string ClientName {
            get {
                // If several nets are present, the net name is appended to the device name
                Controller controller = this.ClientConnection.ParentDevice as Controller;
                // Same naming rule as ServerName, applied to the client side.
                if (controller == null || controller.Nets.Count <= 1) {
                    return this.ClientConnection.ParentDevice.Name;
                } else {
                    return string.Format(CultureInfo.InvariantCulture, "{0}_{1}", controller.Name, this.ClientConnection.ParentNet.Name);
                }
            }
        }

        /// <summary>Gets the protocol name of the Architecture Levels device Modbus Client network interface.</summary>
        public string ClientProtocolName {
            get {
                return this.ClientConnection.Name;
            }
        }

        /// <summary>Gets the Modbus Client connection of this Modbus connection.</summary>
        public ModbusConnection ClientConnection {
            get {
                // Looked up once from ClientId and cached, like ServerConnection.
                if (this.clientConnection == null) {
                    this.clientConnection = CommonNetworkBuilder.GetModbusConnectionByGuid(this.ClientId);
                }

                return this.clientConnection;
            }
        }

        /// <summary>Gets the IP-address of the Modbus Client network interface that is connected to the server.</summary>
        public string ClientIP {
            get {
                return this.ClientConnection.ParentNet.IPAddress.Value;
            }
        }

        #endregion
    }
}
