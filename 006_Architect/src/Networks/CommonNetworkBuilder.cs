/*
 * Holds the networks of the active architecture in two static lists, physical and logical.
 * BuildNetworks clears and refills both lists, and Draw and UpdateNetworksTrails read them.
 * RefreshNetworks first rebinds the unsaved connection references with SetReferences. Then, on the
 * UI thread, it builds networks from Ethernet subnets, established PROFIBUS and Modbus links and
 * redundancy connections, and draws them. Each network is a set of linking points with a drawing
 * priority. PlaceTrails puts each trail below its lowest point, stacking networks on one level.
 * DrawnEnds lets UpdateNetworksTrails redraw bus offsets only when an end point changed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Windows;
using Architect.ArchitectureLevels;
using Architect.ArchitectureLevels.DeviceComponents;
using Architect.Enums;

namespace Architect.Networks
{
    /// <summary>
    /// Joins the connections of the architecture to their devices, finds them by id for the links,
    /// and builds and draws the networks of the active project: the Ethernet subnets, PROFIBUS
    /// masters with their slaves, Modbus links and redundancy links, physical and logical.
    /// </summary>
    public static class CommonNetworkBuilder
    {
        /// <summary>
        /// Cleared and refilled by BuildNetworks. PlaceTrails, RecordDrawnEnds and the drawing
        /// calls read it.
        /// </summary>
        private static readonly List<NetworkInfo> PhysicalNetworks = new List<NetworkInfo>();

        private static readonly List<NetworkInfo> LogicalNetworks = new List<NetworkInfo>();

        /// <summary>
        /// The outermost points each network's bus ends were bound to when they were drawn.
        /// </summary>
        private static readonly Dictionary<NetworkInfo, LinkingPoint[]> DrawnEnds = new Dictionary<NetworkInfo, LinkingPoint[]>();

        /// <summary>
        /// When this is null, RefreshNetworks returns at once. ProtocolInstances and
        /// GetModbusConnections then yield nothing, so the lookups by id return null.
        /// </summary>
        private static ArchitectureEnvironment ActiveEnvironment => ArchitectApplication.Instance.ActiveProject.ArchitectureLevelsSegment;

        /// <summary>
        /// Rebinds the connections to their devices and draws the networks again.
        /// </summary>
        public static void RefreshNetworks()
        {
            ArchitectureEnvironment environment = ActiveEnvironment;
            if (environment == null)
            {
                return;
            }

            // SetReferences runs first so every interface linking point carries its device's
            // level, which PlaceTrails uses to count trails per level.
            SetReferences(environment);
            // The lambda uses the environment read above, so building and drawing both work on
            // that one environment.
            AsyncProvider.RunInUIThread(() =>
            {
                BuildNetworks(environment);
                Draw(environment.NetworkPlanner);
            });
        }

        /// <summary>
        /// Places the trail of each network below its lowest connector, the networks of one level
        /// one step apart, and rebinds the bus ends when the outermost connectors changed.
        /// </summary>
        public static void UpdateNetworksTrails()
        {
            PlaceTrails(PhysicalNetworks);
            PlaceTrails(LogicalNetworks);

            // Trails are always placed again. Bus offsets are redrawn only when some network was
            // never recorded, or its start or end point is a different object from the recorded
            // one.
            if (NetworkPlanner.PhysicalCanvas != null && PhysicalNetworks.Concat(LogicalNetworks).Any(network => !EndsAreDrawn(network)))
            {
                NetworkDrawing.RedrawAllBusOffsets(NetworkPlanner.PhysicalCanvas, PhysicalNetworks);
                NetworkDrawing.RedrawAllBusOffsets(NetworkPlanner.LogicalCanvas, LogicalNetworks);
                // Recording after the redraw means the next call skips the redraw until an end
                // point changes again.
                RecordDrawnEnds();
            }
        }

        /// <summary>
        /// Finds the centre of a connector in the coordinates of the levels grid.
        /// </summary>
        /// <returns>False when the connector is not (yet) on the levels grid.</returns>
        public static bool TryFindRootPoint(FrameworkElement element, out Point point)
        {
            point = new Point();
            // TranslatePoint only works between elements of one visual tree, so a connector
            // outside the levels grid gives false and (0, 0).
            if (element == null || NetworkPlanner.LevelsGrid == null || !element.IsDescendantOf(NetworkPlanner.LevelsGrid))
            {
                return false;
            }

            // Example: a 20 by 10 connector translates its local point (10, 5), its centre, into
            // grid coordinates.
            point = element.TranslatePoint(new Point(element.ActualWidth / 2, element.ActualHeight / 2), NetworkPlanner.LevelsGrid);
            return true;
        }

        public static void SetAllHalfClusterRedundancyReferences()
        {
            foreach (var instance in ProtocolInstances(ActiveEnvironment).Where(instance => instance.Value is BaseHalfClusterConnection))
            {
                ((BaseHalfClusterConnection)instance.Value).SetReferences(instance.Key);
            }
        }

        public static void SetAllProfibusReferences(ProfibusType profibusType)
        {
            // The null-conditional gives null for non-PROFIBUS instances, and null never equals
            // profibusType, so only PROFIBUS connections of that type pass.
            foreach (var instance in ProtocolInstances(ActiveEnvironment).Where(instance => (instance.Value as ProfibusConnection)?.ProtocolType == profibusType))
            {
                ((ProfibusConnection)instance.Value).SetReferences(instance.Key);
            }
        }

        public static ProfibusConnection GetProfibusConnectionByGuid(Guid connectionId)
        {
            // Returns the first connection with that id, or null when none matches or there is no
            // active environment.
            return GetProfibusConnections(ActiveEnvironment).FirstOrDefault(connection => connection.ConnectionId == connectionId);
        }

        public static ModbusConnection GetModbusConnectionByGuid(Guid connectionId)
        {
            return GetModbusConnections(ActiveEnvironment).FirstOrDefault(connection => connection.ConnectionId == connectionId);
        }

        /// <summary>
        /// Sets the parent device (and interface) of every connection of an environment, as they
        /// are not saved, and puts the interfaces' linking points on their device's level.
        /// </summary>
        internal static void SetReferences(ArchitectureEnvironment environment)
        {
            foreach (ArchitectureLevelDevice device in environment.AllDevices)
            {
                foreach (Network network in device.Nets)
                {
                    // Centre alignment makes FirstStep use FirstStepFromCenter for the Ethernet,
                    // PROFIBUS and Modbus trails of this interface.
                    network.LinkingPoint.Level = device.Level;
                    network.LinkingPoint.Alignment = LinkingPointAlignment.Center;
                    if (network is HalfClusterNetwork halfClusterNetwork)
                    {
                        halfClusterNetwork.RedundantLinkingPoint.Level = device.Level;
                        halfClusterNetwork.RedundantLinkingPoint.Alignment = LinkingPointAlignment.Center;
                    }

                    foreach (ModbusConnection connection in network.Protocols)
                    {
                        connection.SetReferences(device, network);
                    }
                }
            }

            // Second pass over module and remote instances. Each PROFIBUS or half-cluster instance
            // gets the device that holds it. Instances of neither type are skipped by the
            // null-conditional calls.
            foreach (var instance in ProtocolInstances(environment))
            {
                (instance.Value as ProfibusConnection)?.SetReferences(instance.Key);
                (instance.Value as BaseHalfClusterConnection)?.SetReferences(instance.Key);
            }
        }

        /// <summary>
        /// The Ethernet buses: the connectors of the interfaces on one subnet, where more than one
        /// interface is on it.
        /// </summary>
        internal static IEnumerable<LinkingPoint[]> EthernetBuses(ArchitectureEnvironment environment)
        {
            var subnets = environment.AllDevices.SelectMany(device => device.Nets).GroupBy(SubnetOf).Where(subnet => subnet.Key != null && subnet.Count() > 1);
            // A half-cluster interface adds two points to its bus, one for each PLC.
            return subnets.Select(subnet => subnet.SelectMany(PointsOf).ToArray());
        }

        internal static IEnumerable<ProfibusConnection> GetProfibusConnections(ArchitectureEnvironment environment)
        {
            return ProtocolInstances(environment).Select(instance => instance.Value).OfType<ProfibusConnection>();
        }

        internal static IEnumerable<ModbusConnection> GetModbusConnections(ArchitectureEnvironment environment)
        {
            return environment == null ? Enumerable.Empty<ModbusConnection>() : environment.AllDevices.SelectMany(device => device.Nets).SelectMany(network => network.Protocols);
        }

        /// <summary>
        /// The protocol instances of the modules of each modular device, and the PROFIBUS slave
        /// connections of the remotes, with the device that holds them.
        /// </summary>
        private static IEnumerable<KeyValuePair<ArchitectureLevelDevice, BaseProtocolInstance>> ProtocolInstances(ArchitectureEnvironment environment)
        {
            // Because this is an iterator, the null check runs only when enumeration starts.
            if (environment == null)
            {
                yield break;
            }

            foreach (ModularDevice device in environment.AllDevices.OfType<ModularDevice>())
            {
                foreach (BaseProtocolInstance instance in device.Modules.SelectMany(module => module.ProtocolInstances))
                {
                    yield return new KeyValuePair<ArchitectureLevelDevice, BaseProtocolInstance>(device, instance);
                }

                if (device is Remote remote && remote.ProfibusSlaves != null)
                {
                    foreach (ProfibusConnection slave in remote.ProfibusSlaves)
                    {
                        yield return new KeyValuePair<ArchitectureLevelDevice, BaseProtocolInstance>(remote, slave);
                    }
                }
            }
        }

        private static void BuildNetworks(ArchitectureEnvironment environment)
        {
            // Every refresh rebuilds the networks from scratch, so links removed since the last
            // build disappear.
            PhysicalNetworks.Clear();
            LogicalNetworks.Clear();

            foreach (LinkingPoint[] bus in EthernetBuses(environment))
            {
                AddNetwork(PhysicalNetworks, NetworkType.PhysicalEthernet, NetworkDrawing.LowestPriority, bus);
            }

            // Only DP masters start a PROFIBUS network. Slaves come from established links that
            // carry the master's id, and a master with no slave gets no network. The same points
            // make one physical and one logical network.
            foreach (ProfibusConnection master in GetProfibusConnections(environment).Where(connection => connection.ProtocolType == ProfibusType.DPMaster))
            {
                var slaves = environment.NetworkPlanner.ProfibusLinks.Where(link => link.MasterId == master.ConnectionId && link.ConnectionEstablished)
                    .Select(link => link.SlaveConnection).Where(slave => slave != null).ToList();
                if (slaves.Any())
                {
                    var points = PointsOf(master).Concat(slaves.SelectMany(PointsOf)).ToList();
                    AddNetwork(PhysicalNetworks, NetworkType.PhysicalProfibus, NetworkDrawing.LowPriority, points);
                    AddNetwork(LogicalNetworks, NetworkType.LogicalProfibus, NetworkDrawing.LowPriority, points);
                }
            }

            // Each established link with both ends set gives one logical network, client points
            // first. Modbus links get no physical network.
            foreach (ModbusLink link in environment.NetworkPlanner.ModbusLinks.Where(link => link.ConnectionEstablished && link.ClientConnection != null && link.ServerConnection != null))
            {
                AddNetwork(LogicalNetworks, NetworkType.LogicalModbus, NetworkDrawing.MediumPriority, PointsOf(link.ClientConnection).Concat(PointsOf(link.ServerConnection)));
            }

            // The redundancy module links join the two PLCs of a half-cluster controller, and the
            // redundancy panel is joined to each of them.
            foreach (var instance in ProtocolInstances(environment))
            {
                if (instance.Value is HalfClusterConnection halfClusterConnection)
                {
                    AddNetwork(PhysicalNetworks, NetworkType.PhysicalRedundancyModuleLink, NetworkDrawing.HighestPriority, PointsOf(halfClusterConnection));
                    AddNetwork(LogicalNetworks, NetworkType.LogicalRedundancyModuleLink, NetworkDrawing.HighestPriority, PointsOf(halfClusterConnection));
                }
                else if (instance.Value is RedundancyPanelConnection panelConnection && (instance.Key as Controller)?.RedundancyPanel != null)
                {
                    RedundancyPanelConnection panel = ((Controller)instance.Key).RedundancyPanel.PanelConnection;
                    // Two two-point networks: the main point joined to the panel's main point, and
                    // the redundant point joined to the panel's redundant one. Each goes into both
                    // lists, so this adds four networks.
                    foreach (LinkingPoint[] points in new[] { new[] { panelConnection.LinkingPoint, panel.LinkingPoint }, new[] { panelConnection.RedundantLinkingPoint, panel.RedundantLinkingPoint } })
                    {
                        AddNetwork(PhysicalNetworks, NetworkType.PhysicalRedundancyControlPanel, NetworkDrawing.HighPriority, points);
                        AddNetwork(LogicalNetworks, NetworkType.LogicalRedundancyControlPanel, NetworkDrawing.HighPriority, points);
                    }
                }
            }
        }

        private static void Draw(NetworkPlanner planner)
        {
            // Without both canvases the lists stay built but nothing is drawn, and DrawnEnds keeps
            // its earlier entries.
            if (NetworkPlanner.PhysicalCanvas == null || NetworkPlanner.LogicalCanvas == null)
            {
                return;
            }

            NetworkPlanner.PhysicalCanvas.Children.Clear();
            NetworkPlanner.LogicalCanvas.Children.Clear();
            NetworkPlanner.PhysicalCanvas.Visibility = planner.ShowPhysicalNetwork ? Visibility.Visible : Visibility.Collapsed;
            NetworkPlanner.LogicalCanvas.Visibility = planner.ShowLogicalNetwork ? Visibility.Visible : Visibility.Collapsed;
            // Trail heights are set, then start and end points recorded, so UpdateNetworksTrails
            // compares later ends with these.
            PlaceTrails(PhysicalNetworks);
            PlaceTrails(LogicalNetworks);
            RecordDrawnEnds();
            NetworkDrawing.Draw(NetworkPlanner.PhysicalCanvas, PhysicalNetworks);
            NetworkDrawing.Draw(NetworkPlanner.LogicalCanvas, LogicalNetworks);
        }

        private static void AddNetwork(List<NetworkInfo> networks, NetworkType networkType, int drawingPriority, IEnumerable<LinkingPoint> points)
        {
            NetworkInfo network = new NetworkInfo(0, networkType, drawingPriority);
            foreach (LinkingPoint point in points)
            {
                network.PointsInNetwork.Add(point);
            }

            networks.Add(network);
        }

        /// <summary>
        /// The connector of an interface or connection, and that of PLC B on a redundant one.
        /// </summary>
        private static IEnumerable<LinkingPoint> PointsOf(object connector)
        {
            // The HalfClusterNetwork case is checked before the plain Network case, so a
            // half-cluster interface gives both PLC points. Anything unmatched is cast to
            // BaseProtocolInstance, and that cast throws for any other type.
            switch (connector)
            {
                case HalfClusterNetwork network:
                    return new[] { network.LinkingPoint, network.RedundantLinkingPoint };
                case Network network:
                    return new[] { network.LinkingPoint };
                case RedundantProfibusConnection connection:
                    return new[] { connection.LinkingPoint, connection.RedundantLinkingPoint };
                case RedundantModbusConnection connection:
                    return new[] { connection.LinkingPoint, connection.RedundantLinkingPoint };
                case BaseHalfClusterConnection connection:
                    return new[] { connection.LinkingPoint, connection.RedundantLinkingPoint };
                default:
                    return new[] { ((BaseProtocolInstance)connector).LinkingPoint };
            }
        }

        /// <summary>
        /// The subnet of an interface, such as 192.168.0.0/255.255.255.0, or null when its address
        /// or mask is not valid.
        /// </summary>
        private static string SubnetOf(Network network)
        {
            IPAddress address = network.IPAddress.Value == null ? null : network.IPAddress.Value.GetIPAddress();
            IPAddress mask = network.SubnetworkMask.Value == null ? null : network.SubnetworkMask.Value.GetIPAddress();
            // An address and mask of different families, such as IPv4 with an IPv6 mask, give
            // null, so the two byte arrays below always have the same length.
            if (address == null || mask == null || address.AddressFamily != mask.AddressFamily)
            {
                return null;
            }

            byte[] maskBytes = mask.GetAddressBytes();
            return string.Join(".", address.GetAddressBytes().Select((addressByte, index) => addressByte & maskBytes[index])) + "/" + mask;
        }

        private static void PlaceTrails(IEnumerable<NetworkInfo> networks)
        {
            // The networks closest to their devices come first: point-to-point links, then the
            // buses.
            Dictionary<LevelType, int> placedByLevel = new Dictionary<LevelType, int>();
            // OrderBy is stable, so networks with equal priority keep the order BuildNetworks
            // added them in.
            foreach (NetworkInfo network in networks.OrderBy(network => network.DrawingPriority))
            {
                // After sorting by ascending Y, Last picks the point with the largest Y, the one
                // lowest on the grid.
                LinkingPoint lowest = network.PointsInNetwork.OrderBy(point => point.Y).Last();
                placedByLevel.TryGetValue(lowest.Level, out int placed);
                placedByLevel[lowest.Level] = placed + 1;
                // Example: the third network placed on a level (placed = 2) sits at the lowest
                // point's Y, plus its first step, plus two DefaultSteps.
                network.NetworkTrail.Y = lowest.Y + FirstStep(network.NetworkType, lowest.Alignment) + (placed * NetworkDrawing.DefaultStep);
            }
        }

        private static double FirstStep(NetworkType networkType, LinkingPointAlignment alignment)
        {
            switch (networkType)
            {
                // Redundancy links use fixed first steps whatever the alignment; other networks
                // use the alignment of their lowest point.
                case NetworkType.PhysicalRedundancyModuleLink:
                case NetworkType.LogicalRedundancyModuleLink:
                    return NetworkDrawing.PointToPointNetworksStep;
                case NetworkType.PhysicalRedundancyControlPanel:
                case NetworkType.LogicalRedundancyControlPanel:
                    return NetworkDrawing.FirstStepFromRedundancyPanel;
                default:
                    return alignment == LinkingPointAlignment.Center ? NetworkDrawing.FirstStepFromCenter : NetworkDrawing.FirstStepFromBottom;
            }
        }

        private static bool EndsAreDrawn(NetworkInfo network)
        {
            // A network that was never recorded, or whose start or end is now a different
            // LinkingPoint object, counts as not drawn.
            return DrawnEnds.TryGetValue(network, out LinkingPoint[] ends) && ends[0] == network.NetworkStart && ends[1] == network.NetworkEnd;
        }

        private static void RecordDrawnEnds()
        {
            // Cleared first so networks from an earlier build leave no entries behind.
            DrawnEnds.Clear();
            foreach (NetworkInfo network in PhysicalNetworks.Concat(LogicalNetworks))
            {
                DrawnEnds[network] = new[] { network.NetworkStart, network.NetworkEnd };
            }
        }
    }
}
