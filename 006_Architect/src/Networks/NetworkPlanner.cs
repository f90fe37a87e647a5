using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using System.Windows.Controls;
using Architect.ArchitectureLevels;
using Architect.Enums;

namespace Architect.Networks
{
    /// <summary>
    /// The links of an architecture: every possible link between a PROFIBUS master and a slave,
    /// and between a Modbus client and a server of another device, established or not. One planner
    /// belongs to each environment and is saved with it. The view's grid and canvases, where the
    /// networks are drawn, are shared by all planners.
    /// </summary>
    [DataContract]
    public class NetworkPlanner
    {
        [DataMember]
        private List<ProfibusLink> profibusLinks = new List<ProfibusLink>();

        [DataMember]
        private List<ModbusLink> modbusLinks = new List<ModbusLink>();

        internal NetworkPlanner(ArchitectureEnvironment environment)
        {
            Environment = environment;
        }

        public IList<ProfibusLink> ProfibusLinks => profibusLinks ?? (profibusLinks = new List<ProfibusLink>());

        /// <summary>
        /// The established PROFIBUS links: their slaves are not offered to other masters.
        /// </summary>
        public IEnumerable<ProfibusLink> UnavailableProfibusLinks => ProfibusLinks.Where(link => link.ConnectionEstablished).ToList();

        public IList<ModbusLink> ModbusLinks => modbusLinks ?? (modbusLinks = new List<ModbusLink>());

        /// <summary>
        /// True while the physical networks are shown.
        /// </summary>
        public bool ShowPhysicalNetwork { get; private set; }

        /// <summary>
        /// True while the logical networks are shown.
        /// </summary>
        public bool ShowLogicalNetwork { get; private set; }

        internal static Grid LevelsGrid { get; private set; }

        internal static Canvas PhysicalCanvas { get; private set; }

        internal static Canvas LogicalCanvas { get; private set; }

        /// <summary>
        /// The environment whose devices the links join; set again after loading.
        /// </summary>
        internal ArchitectureEnvironment Environment { get; set; }

        /// <summary>
        /// Takes the levels grid, whose coordinates the connectors report, and the canvases on
        /// which the physical and logical networks are drawn, and draws them.
        /// </summary>
        public static void Initialize(Grid levelsGrid, Canvas physicalNetwork, Canvas logicalNetwork)
        {
            LevelsGrid = levelsGrid;
            PhysicalCanvas = physicalNetwork;
            LogicalCanvas = logicalNetwork;
            CommonNetworkBuilder.RefreshNetworks();
        }

        /// <summary>
        /// Adds the links of a new connection: a master to every slave, a slave to every master.
        /// </summary>
        public void CreateLinks(ProfibusConnection connection)
        {
            bool isMaster = connection.ProtocolType == ProfibusType.DPMaster;
            foreach (ProfibusConnection other in CommonNetworkBuilder.GetProfibusConnections(Environment).Where(other => other.ProtocolType != connection.ProtocolType))
            {
                ProfibusLink link = new ProfibusLink
                {
                    MasterId = isMaster ? connection.ConnectionId : other.ConnectionId,
                    SlaveId = isMaster ? other.ConnectionId : connection.ConnectionId,
                };

                if (!ProfibusLinks.Any(existing => existing.MasterId == link.MasterId && existing.SlaveId == link.SlaveId))
                {
                    ProfibusLinks.Add(link);
                }
            }
        }

        /// <summary>
        /// Removes the links of a connection that is removed.
        /// </summary>
        public void RemoveLinks(ProfibusConnection connection)
        {
            profibusLinks?.RemoveAll(link => link.MasterId == connection.ConnectionId || link.SlaveId == connection.ConnectionId);
        }

        /// <summary>
        /// Adds the links of a new client to the servers of the other devices, or of a new server
        /// to their clients.
        /// </summary>
        public void CreateLinks(ModbusConnection connection)
        {
            bool isClient = connection.TypeModbus == TypeModbus.ModbusClient;
            foreach (ModbusConnection other in CommonNetworkBuilder.GetModbusConnections(Environment).Where(other => other.TypeModbus != connection.TypeModbus && other.ParentDevice != connection.ParentDevice))
            {
                ModbusLinks.Add(new ModbusLink
                {
                    ClientId = isClient ? connection.ConnectionId : other.ConnectionId,
                    ServerId = isClient ? other.ConnectionId : connection.ConnectionId,
                });
            }
        }

        public void RemoveLinks(ModbusConnection connection)
        {
            modbusLinks?.RemoveAll(link => link.ClientId == connection.ConnectionId || link.ServerId == connection.ConnectionId);
        }

        /// <summary>
        /// Shows the physical networks, the logical ones, or neither (when another view is selected).
        /// </summary>
        public void SelectNetwork(bool showPhysicalNetwork, bool showLogicalNetwork)
        {
            ShowPhysicalNetwork = showPhysicalNetwork;
            ShowLogicalNetwork = showLogicalNetwork;
            CommonNetworkBuilder.RefreshNetworks();
        }
    }
}
