using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.Serialization;
using Architect.BaseObjects;
using Architect.BaseObjects.TcpNetwork;
using Architect.Networks;
using Architect.Properties;

namespace Architect.ArchitectureLevels.DeviceComponents
{
    /// <summary>
    /// An Ethernet interface of a device with its addressing, and the Modbus protocols configured
    /// on it. A change of an address is notified under the address's property name, so that the
    /// device holding the network revalidates its addressing.
    /// </summary>
    [DataContract]
    [KnownType(typeof(ModbusConnection))]
    [KnownType(typeof(RedundantModbusConnection))]
    public class Network : ArchitectObject
    {
        private VerifiableIPValue ipAddress;
        private VerifiableIPValue subnetworkMask;
        private VerifiableIPValue gatewayAddress;
        private LinkingPoint linkingPoint;
        private ObservableCollection<ModbusConnection> protocols;
        private bool dhcp;

        /// <param name="hasDhcpSupport">True if the interface can obtain its address from a DHCP server.</param>
        /// <param name="dhcp">True if the interface obtains its address from a DHCP server.</param>
        /// <param name="ip">The IP address.</param>
        /// <param name="mask">The subnet mask.</param>
        /// <param name="gateway">The gateway address.</param>
        /// <param name="name">The name of the interface.</param>
        /// <param name="hardwareCategories">The hardware categories of the interface.</param>
        public Network(bool hasDhcpSupport, bool dhcp, string ip, string mask, string gateway, string name, IList<int> hardwareCategories)
        {
            HasDhcpSupport = hasDhcpSupport;
            this.dhcp = dhcp;
            Name = name;
            HardwareCategories = hardwareCategories;
            ConnectionId = Guid.NewGuid();
            // The values are given before the fields are attached, so that the defaults do not
            // count as changes.
            IPAddress = new VerifiableIPValue { Value = ip };
            SubnetworkMask = new VerifiableIPValue { Value = mask };
            GatewayAddress = new VerifiableIPValue { Value = gateway };
        }

        [DataMember]
        public string Name { get; set; }

        [DataMember]
        [SuppressMessage("Microsoft.Usage", "CA2227:CollectionPropertiesShouldBeReadOnly", Justification = "The setter is required to correctly save/load of the property by the serializer.")]
        public IList<int> HardwareCategories { get; set; }

        /// <summary>
        /// Identifies the interface; the modules keep it to remove their interfaces from the device.
        /// </summary>
        [DataMember]
        public Guid ConnectionId { get; set; }

        /// <summary>
        /// The id of the interface in the controller's project, read back after the project was
        /// created or updated.
        /// </summary>
        [DataMember]
        public Guid IntegrationGuid { get; set; }

        [DataMember]
        public bool HasDhcpSupport { get; set; }

        [DataMember]
        public bool Dhcp
        {
            get
            {
                return dhcp;
            }

            set
            {
                dhcp = value;
                ModifiedForIntegration = ArchitectApplication.Instance.IsLoadingProject ? ModifiedForIntegration : true;
                OnPropertyChanged(nameof(Dhcp));
            }
        }

        /// <summary>
        /// True for an interface of an Ethernet expansion module.
        /// </summary>
        [DataMember]
        public bool IsExpansion { get; set; }

        [DataMember]
        public VerifiableIPValue IPAddress
        {
            get
            {
                // Created on first read (also after loading a file that lacks it), attached and
                // named like an assigned value.
                return ipAddress ?? (IPAddress = new VerifiableIPValue());
            }

            set
            {
                AttachAddress(ref ipAddress, value, nameof(IPAddress));
            }
        }

        [DataMember]
        public VerifiableIPValue SubnetworkMask
        {
            get
            {
                return subnetworkMask ?? (SubnetworkMask = new VerifiableIPValue());
            }

            set
            {
                AttachAddress(ref subnetworkMask, value, nameof(SubnetworkMask));
            }
        }

        [DataMember]
        public VerifiableIPValue GatewayAddress
        {
            get
            {
                return gatewayAddress ?? (GatewayAddress = new VerifiableIPValue());
            }

            set
            {
                AttachAddress(ref gatewayAddress, value, nameof(GatewayAddress));
            }
        }

        /// <summary>
        /// The addresses that are checked, whose error messages the device lists.
        /// </summary>
        public virtual IEnumerable<VerifiableIPValue> VerifiableIPAddresses
        {
            get
            {
                return new List<VerifiableIPValue> { IPAddress, SubnetworkMask, GatewayAddress };
            }
        }

        /// <summary>
        /// The Modbus clients and servers configured on this interface.
        /// </summary>
        [DataMember]
        public ObservableCollection<ModbusConnection> Protocols
        {
            get
            {
                return protocols ?? (protocols = new ObservableCollection<ModbusConnection>());
            }

            private set
            {
                protocols = value;
            }
        }

        /// <summary>
        /// Where the interface's connector is drawn; set again when the connector is laid out.
        /// </summary>
        public LinkingPoint LinkingPoint
        {
            get
            {
                return linkingPoint ?? (linkingPoint = new LinkingPoint());
            }

            set
            {
                linkingPoint = value;
            }
        }

        /// <summary>
        /// Removes the Modbus protocols of this interface and their links.
        /// </summary>
        public void ClearProtocols()
        {
            foreach (ModbusConnection protocol in Protocols)
            {
                ArchitectApplication.Instance.ActiveProject.ArchitectureLevelsSegment.NetworkPlanner.RemoveLinks(protocol);
            }

            Protocols.Clear();
        }

        /// <summary>
        /// Names the address fields as the validation messages show them.
        /// </summary>
        protected virtual void SetIPFieldsNames()
        {
            IPAddress.Name = Resources.Shared_IP;
            SubnetworkMask.Name = Resources.Shared_Mask;
            GatewayAddress.Name = Resources.Shared_Gateway;
        }

        /// <summary>
        /// Stores an address field, notifies its changes under the property's name and names it.
        /// </summary>
        private void AttachAddress(ref VerifiableIPValue field, VerifiableIPValue value, string propertyName)
        {
            field = value;
            field.ValueChanged += (sender, e) => NotifyIPAddressUpdated(propertyName);
            SetIPFieldsNames();
            OnPropertyChanged(propertyName);
        }

        /// <summary>
        /// Marks the interface as changed for the controller's project (unless a project is being
        /// loaded) and notifies the change of the address property.
        /// </summary>
        protected void NotifyIPAddressUpdated(string propertyName)
        {
            ModifiedForIntegration = ArchitectApplication.Instance.IsLoadingProject ? ModifiedForIntegration : true;
            OnPropertyChanged(propertyName);
        }
    }
}
