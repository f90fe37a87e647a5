// Stand-in for the FDT container runtime (OEMFDTContainer.Runtime): the topology of a project, in
// memory. A node has the id of its DTM and is placed at the root or on a channel of its parent's
// DTM; export and import carry the nodes with their device types and engineering data.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using System.Xml.Linq;
using Fdt.Frame.ImportExport;
using OEMFDTContainer.Runtime.Callbacks;
using OEMFDTContainer.Runtime.Exceptions;

namespace OEMFDTContainer.Runtime
{
    internal class TopologyTree : ITopology
    {
        private readonly FrameProject project;
        private readonly List<Node> nodes = new List<Node>();

        internal TopologyTree(FrameProject project)
        {
            this.project = project;
        }

        public TopologyEvents Events { get; } = new TopologyEvents();

        public ITopologyNodeCollection AllNodes => new NodeCollection(nodes);

        public ITopologyNodeCollection RootNodes => new NodeCollection(nodes.Where(node => node.Links.Any(link => link.Parent == null)));

        internal IEnumerable<Node> Nodes => nodes.ToList();

        /// <summary>With validate, a DTM goes only on a channel of the parent that has a protocol it requires.</summary>
        public ITopologyNode AddDTM(string dtmId, string parentNodeId, string channelId, bool validate)
        {
            var dtm = (DtmListItem)project.DTMs[dtmId] ?? throw new RuntimeFrameException("The project holds no DTM " + dtmId + ".");
            if (parentNodeId != null)
            {
                Node parent = Find(parentNodeId) ?? throw new RuntimeFrameException("The topology holds no node " + parentNodeId + ".");
                InstalledChannel channel = parent.Channel(channelId);
                if (validate && (channel == null || !channel.Protocols.Any(protocol => dtm.DeviceType.RequiredProtocols.Any(required => required.ProtocolId == protocol.ProtocolId))))
                {
                    return null;
                }
            }

            Node node = Find(dtmId);
            if (node == null)
            {
                node = new Node(this, dtmId);
                nodes.Add(node);
            }

            node.Links.Add(new Link(parentNodeId, channelId));
            Events.OnNodeAdded(this, dtmId, parentNodeId);
            return node;
        }

        /// <summary>A node that is left without parents goes with those below it, which go first.</summary>
        public void RemoveDTM(string nodeId, string parentNodeId, bool validate)
        {
            if (validate && !ValidateRemoveDTM(nodeId, parentNodeId))
            {
                throw new TopologyValidateRemoveException("The node " + nodeId + " cannot be removed.");
            }

            Node node = Find(nodeId) ?? throw new RuntimeFrameException("The topology holds no node " + nodeId + ".");
            if (node.Links.Count(link => link.Parent != parentNodeId) == 0)
            {
                foreach (Node child in node.Children.ToList())
                {
                    RemoveDTM(child.NodeID, nodeId, false);
                }

                nodes.Remove(node);
            }

            node.Links.RemoveAll(link => link.Parent == parentNodeId);
            Events.OnNodeRemoved(this, nodeId, parentNodeId);
        }

        /// <summary>A node can go while its DTM is not connected.</summary>
        public bool ValidateRemoveDTM(string nodeId, string parentNodeId)
        {
            Node node = Find(nodeId);
            var dtm = (DtmListItem)project.DTMs[nodeId];
            return node != null && node.Links.Any(link => link.Parent == parentNodeId)
                   && (dtm == null || dtm.DTMState < DTMStateEnum.DTMStateReady4Comm);
        }

        public void Export(ITopologyExportProgress progress, string startNodeId, bool inBackground)
        {
            Run(inBackground, () =>
            {
                var exported = new List<Tuple<Node, Link>>();
                void Walk(Node node, Link link)
                {
                    exported.Add(Tuple.Create(node, link));
                    foreach (Node child in node.Children)
                    {
                        Walk(child, child.Links.First(childLink => childLink.Parent == node.NodeID));
                    }
                }

                foreach (Node start in startNodeId == null ? RootNodes.Cast<Node>() : new[] { Find(startNodeId) })
                {
                    Walk(start, start.Links.First());
                }

                var data = new TopologyImportExport();
                if (progress.ExportStart(exported.Count))
                {
                    foreach (Tuple<Node, Link> entry in exported)
                    {
                        var dtm = (DtmListItem)project.DTMs[entry.Item1.NodeID];
                        if (!dtm.IsInstalled)
                        {
                            if (!progress.ExportNodeError(entry.Item1, dtm, new DTMNotInstalledException("The DTM " + dtm.TAG + " is not installed.")))
                            {
                                break;
                            }

                            continue;
                        }

                        DtmNode exportNode = dtm.DeviceType.SupportedFDTVersion == FDTVersion.FdtVersion1 ? new Fdt1DtmNode { EngineeringData = dtm.GetEngineeringData() } : new DtmNode();
                        exportNode.DtmId = dtm.DTMID;
                        exportNode.Tag = dtm.TAG;
                        exportNode.ParentDtmId = entry.Item2.Parent;
                        exportNode.ChannelId = entry.Item2.Channel;
                        exportNode.DeviceType = dtm.DeviceType;
                        data.DtmNodes.Add(exportNode);
                        if (!progress.ExportedNode(entry.Item1, dtm, exportNode))
                        {
                            break;
                        }
                    }
                }

                progress.ExportEnd(data);
            });
        }

        /// <summary>
        /// Nodes whose parent is not in the data go under the given parent and channel, or at the
        /// root; the others keep their place below the imported parent.
        /// </summary>
        public void Import(ITopologyImportProgress progress, TopologyImportExport importData, string parentNodeId, string channelId, bool inBackground, ImportBehavior behavior = null)
        {
            Run(inBackground, () =>
            {
                var imported = new Dictionary<string, string>();
                if (progress.ImportStart(importData.DtmNodes.Count))
                {
                    foreach (DtmNode importNode in importData.DtmNodes)
                    {
                        bool isParentImported = importNode.ParentDtmId != null && imported.ContainsKey(importNode.ParentDtmId);
                        TypeInfoProvider type = importNode.DeviceType == null ? null : TypeInfoProvider.Create(importNode.DeviceType);
                        try
                        {
                            if (InstalledDtms.Find(importNode.DeviceType) == null && behavior?.SucceedEvenDtmNotInstalled != true)
                            {
                                throw new DTMNotInstalledException("The DTM " + importNode.Tag + " is not installed.");
                            }

                            string dtmId = behavior?.KeepDtmSystemTags == true ? importNode.DtmId : Guid.NewGuid().ToString();
                            if (project.DTMs.Contains(dtmId))
                            {
                                throw new RuntimeFrameException("The project already holds the DTM " + dtmId + ".");
                            }

                            byte[] engineeringData = (importNode as Fdt1DtmNode)?.EngineeringData;
                            DtmListItem dtm = engineeringData != null ? project.DtmList.Restore(dtmId, engineeringData, importNode.Tag) : project.DtmList.Add(dtmId, importNode.DeviceType, importNode.Tag);
                            ITopologyNode node = AddDTM(dtmId, isParentImported ? imported[importNode.ParentDtmId] : parentNodeId, isParentImported ? importNode.ChannelId : channelId, false);
                            imported[importNode.DtmId] = dtmId;
                            if ((progress is ITopologyImportProgress2 progress2 && !progress2.ImportProgress(100, importNode, dtm)) || !progress.ImportedNode(importNode, node, dtm))
                            {
                                break;
                            }
                        }
                        catch (RuntimeFrameException e)
                        {
                            if (!progress.ImportNodeError(importNode, importNode.Tag, type, e))
                            {
                                break;
                            }
                        }
                    }
                }

                progress.ImportEnd();
            });
        }

        internal Node Find(string nodeId)
        {
            return nodes.FirstOrDefault(node => node.NodeID == nodeId);
        }

        /// <summary>Takes the node and those below it out of the topology, as when its DTM goes.</summary>
        internal void RemoveNode(string nodeId)
        {
            foreach (Link link in Find(nodeId).Links.ToList())
            {
                RemoveDTM(nodeId, link.Parent, false);
            }
        }

        internal void Load(IEnumerable<ITopologyRecord2> records)
        {
            foreach (ITopologyRecord2 record in records)
            {
                var node = new Node(this, record.NodeID);
                node.Links.AddRange(XElement.Parse(Encoding.UTF8.GetString(record.LoadEngineeringData())).Elements("Link")
                    .Select(link => new Link((string)link.Attribute("Parent"), (string)link.Attribute("Channel"))));
                nodes.Add(node);
            }
        }

        private static void Run(bool inBackground, Action action)
        {
            if (inBackground)
            {
                Task.Run(action);
            }
            else
            {
                action();
            }
        }

        internal class Link
        {
            internal Link(string parent, string channel)
            {
                Parent = parent;
                Channel = channel;
            }

            internal string Parent { get; }

            internal string Channel { get; }
        }

        internal class Node : IDTMTopologyNode
        {
            private readonly TopologyTree tree;

            internal Node(TopologyTree tree, string nodeId)
            {
                this.tree = tree;
                NodeID = nodeId;
            }

            public string NodeID { get; }

            public ITopologyNodeCollection ChildNodes => new NodeCollection(Children);

            public ITopologyNodeCollection ParentNodes => new NodeCollection(Links.Select(link => tree.Find(link.Parent)).Where(parent => parent != null));

            internal List<Link> Links { get; } = new List<Link>();

            internal IEnumerable<Node> Children => tree.nodes.Where(node => node.Links.Any(link => link.Parent == NodeID));

            public string GetCommChannelID(string parentNodeId)
            {
                return Links.FirstOrDefault(link => link.Parent == parentNodeId)?.Channel;
            }

            public string GetCommChannelLabel(string parentNodeId)
            {
                string channelId = GetCommChannelID(parentNodeId);
                return tree.Find(parentNodeId)?.Channel(channelId)?.Label ?? channelId;
            }

            internal InstalledChannel Channel(string channelId)
            {
                return ((DtmListItem)tree.project.DTMs[NodeID])?.InstalledType?.Channels.FirstOrDefault(channel => channel.Id == channelId);
            }

            internal XElement ToXml()
            {
                return new XElement("Node", Links.Select(link => new XElement("Link",
                    link.Parent == null ? null : new XAttribute("Parent", link.Parent),
                    link.Channel == null ? null : new XAttribute("Channel", link.Channel))));
            }
        }

        private class NodeCollection : ITopologyNodeCollection
        {
            private readonly List<ITopologyNode> nodes;

            internal NodeCollection(IEnumerable<ITopologyNode> nodes)
            {
                this.nodes = nodes.ToList();
            }

            public ITopologyNode this[string nodeId] => nodes.FirstOrDefault(node => node.NodeID == nodeId);

            public bool Contains(string nodeId)
            {
                return this[nodeId] != null;
            }

            public IEnumerator<ITopologyNode> GetEnumerator()
            {
                return nodes.GetEnumerator();
            }

            IEnumerator IEnumerable.GetEnumerator()
            {
                return GetEnumerator();
            }
        }
    }
}
