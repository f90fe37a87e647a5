using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Runtime.Serialization;
using System.Windows.Media;
using Architect.ArchitectureLevels;
using Architect.ArchitectureLevels.DeviceComponents;
using Architect.Enums;
using Architect.TableSources.Protocols;

namespace Architect.Networks
{
    /// <summary>
    /// A Modbus client or server configured on an Ethernet interface of a device. Its links to the
    /// servers or clients of other devices are kept by the network planner; the parent device and
    /// interface are not serialized and are set again by SetReferences after a project is opened.
    /// </summary>
    [DataContract]
    [KnownType(typeof(RedundantModbusConnection))]
    public class ModbusConnection : BaseProtocolInstance
    {
        /// <summary>
        /// The TCP port of a server of a non-redundant device.
        /// </summary>
        private const int DefaultTcpPort = 502;

        /// <summary>
        /// The TCP ports of the servers of a redundant device follow this one, 10001 to 10100.
        /// </summary>
        private const int RedundantTcpPortBase = 10000;

        public ModbusConnection()
        {
        }

        /// <param name="name">The protocol name.</param>
        /// <param name="parentDevice">The device the protocol is configured on.</param>
        /// <param name="parentNet">The Ethernet interface the protocol is configured on.</param>
        /// <param name="typeModbus">Client or server.</param>
        /// <param name="id">The number of the protocol on its device, from 1.</param>
        public ModbusConnection(string name, ArchitectureLevelDevice parentDevice, Network parentNet, TypeModbus typeModbus, int id)
            : base(parentDevice)
        {
            Name = name;
            ParentNet = parentNet;
            TypeModbus = typeModbus;
            Id = id;
            TcpPort = ((this is RedundantModbusConnection) ? RedundantTcpPortBase + id : DefaultTcpPort).ToString(CultureInfo.InvariantCulture);
        }

        [DataMember]
        public string Name { get; set; }

        [DataMember]
        public TypeModbus TypeModbus { get; set; }

        [DataMember]
        public int Id { get; set; }

        /// <summary>
        /// The TCP port the server listens on, which its clients connect to.
        /// </summary>
        [DataMember]
        public string TcpPort { get; set; }

        public Network ParentNet { get; set; }

        /// <summary>
        /// The links of this client to the servers of other devices, or of this server to their
        /// clients, established or not.
        /// </summary>
        public IEnumerable<ModbusLink> ModbusLinks
        {
            get
            {
                return ArchitectApplication.Instance.ActiveProject.ArchitectureLevelsSegment.NetworkPlanner.ModbusLinks
                    .Where(link => link.ClientId == ConnectionId || link.ServerId == ConnectionId).ToList();
            }
        }

        /// <summary>
        /// The protocols dialog's rows of a client: the servers it can connect to.
        /// </summary>
        public IList<ModbusServerItem> ModbusServers => ModbusLinks.Where(link => link.ClientId == ConnectionId).Select(link => new ModbusServerItem(link)).ToList();

        /// <summary>
        /// The protocols dialog's rows of a server: the clients that can connect to it.
        /// </summary>
        public IList<ModbusClientItem> ModbusClients => ModbusLinks.Where(link => link.ServerId == ConnectionId).Select(link => new ModbusClientItem(link)).ToList();

        public override Brush LinkingPointBrush => NetworkDrawing.NetworkBrushes[NetworkType.LogicalModbus];

        public override string ShortDescription => ParentDevice == null ? Name : string.Join(Environment.NewLine, ParentDevice.Name, Name);

        /// <summary>
        /// Sets the parent device and interface, and puts the linking point on the device's level.
        /// </summary>
        public virtual void SetReferences(ArchitectureLevelDevice parentDevice, Network parentNet)
        {
            ParentDevice = parentDevice;
            ParentNet = parentNet;
            LinkingPoint.Level = parentDevice.Level;
            LinkingPoint.Alignment = LinkingPointAlignment.Center;
        }

        public override string ToString()
        {
            return Name;
        }
    }
}
