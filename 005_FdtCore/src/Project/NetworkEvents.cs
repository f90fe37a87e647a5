/*
 * Keeps the network tree in step with topology changes raised by the frame project. Create
 * attaches handlers for node added, moved and removed. Each handler goes through ExecuteOperation,
 * which turns the parent node id into a tree item and calls AddItem, MoveItem or RemoveItem. A
 * move is applied as a removal from the old parent followed by an add under the new one, with the
 * subtree rebuilt. A removal can also drop the device from the project's DTM list once its node is
 * detached. Any exception in a handler becomes an error message box.
 */
using OEMFDTContainer.Runtime;
using OEMFDTContainer.Runtime.Exceptions;
using System;
using System.Linq;
using System.Windows;
using System.Globalization;
using System.Diagnostics.CodeAnalysis;
using FdtCore.Properties;

namespace FdtCore.Project
{
    /// <summary>
    /// Class responsible for manage the network events
    /// </summary>
    public class NetworkEvents
    {
        /// <summary>
        /// Supplies both the frame project, whose topology and DTM list are read, and the
        /// NetworkTopology tree that these handlers update.
        /// </summary>
        private readonly ProjectEnvironment environment;

        /// <summary>
        /// Gets or sets a value indicating whether the network events should be blocked
        /// </summary>
        public bool BlockEvents { get; set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="NetworkEvents"/> class
        /// </summary>
        /// <param name="environment">The <see cref="ProjectEnvironment"/> object which indicates the current project environment</param>
        private NetworkEvents(ProjectEnvironment environment)
        {
            this.environment = environment;
        }

        /// <summary>
        /// Creates a new instance of the <see cref="NetworkEvents"/> class and registers its events
        /// </summary>
        /// <param name="environment">The <see cref="ProjectEnvironment"/> object which indicates the current project environment</param>
        /// <returns>A <see cref="NetworkEvents"/> instance</returns>
        public static NetworkEvents Create(ProjectEnvironment environment)
        {
            // The private constructor makes this factory the entry point, and the instance it
            // returns already listens to topology events.
            NetworkEvents networkEvents = new NetworkEvents(environment);
            networkEvents.Register();

            return networkEvents;
        }

        /// <summary>
        /// Registers the events
        /// </summary>
        public void Register()
        {
            TopologyEvents listEvents = environment.FrameProject.Topology.Events;

            listEvents.NodeAdded += NetworkEvents_NodeAdded;
            listEvents.NodeMoved += NetworkEvents_NodeMoved;
            listEvents.NodeRemoved += NetworkEvents_NodeRemoved;
        }

        /// <summary>
        /// Unregisters the events
        /// </summary>
        public void Unregister()
        {
            TopologyEvents listEvents = environment.FrameProject.Topology.Events;

            // The null check lets Unregister run when there is no events object. The handlers
            // removed here must match those added in Register.
            if (listEvents != null)
            { 
                listEvents.NodeAdded -= NetworkEvents_NodeAdded;
                listEvents.NodeMoved -= NetworkEvents_NodeMoved;
                listEvents.NodeRemoved -= NetworkEvents_NodeRemoved;
            }
        }

        private void AddItem(string nodeId, NetworkItem parent = null)
        {
            IFrameProject project = environment.FrameProject;
            // The device entry and the topology node are both looked up by the same id, so a node
            // id doubles as the device id here.
            IDTMListItem listItem = project.DTMs[nodeId];
            ITopologyNode node = project.Topology.AllNodes[nodeId];

            environment.NetworkTopology.AddItem(listItem, node, parent);
        }

        private void MoveItem(string nodeId, NetworkItem parent = null)
        {
            IFrameProject project = environment.FrameProject;
            IDTMListItem listItem = project.DTMs[nodeId];
            ITopologyNode node = project.Topology.AllNodes[nodeId];
            // Unlike AddItem, this re-adds the node's child nodes under the new item, so a moved
            // node arrives with its whole subtree.
            NetworkItem networkItem = environment.NetworkTopology.AddItem(listItem, node, parent);

            ITopologyNodeCollection childNodes = node.ChildNodes;
            environment.NetworkTopology.AddAllChildren(project.DTMs, childNodes, networkItem);
        }

        private void RemoveItem(string nodeId, NetworkItem parent = null)
        {
            // The project-side removal runs first, while the item can still be found in the
            // Parents lookup that RemoveFromProject reads. The parent's device id, or null when
            // there is no parent or it has no list item, goes along with the node id.
            RemoveFromProject(nodeId);
            environment.NetworkTopology.RemoveItem(nodeId, parent?.ListItem?.DTMID);
        }

        private void RemoveFromProject(string nodeId)
        {
            //Removing network node
            NetworkItem itemToRemove = environment.NetworkTopology.Parents[nodeId];
            // The device is removed from the DTM list only when its node is fully detached: no
            // parent nodes, no child nodes, and not among the root nodes.
            if (ExistsDeviceToRemove(itemToRemove))
            {
                IDTMList dtmList = environment.FrameProject.DTMs;

                try
                {
                    // Checking Contains first skips the removal call when the id is already gone
                    // from the list.
                    if (dtmList.Contains(nodeId))
                    {
                        dtmList.RemoveDTM(nodeId, false);
                    }
                }
                catch (DTMStartException)
                {
                    // When the first removal attempt throws DTMStartException, the user is told
                    // and removal is tried again with the flag set to true.
                    MessageProvider.Report(this, null, string.Format(CultureInfo.CurrentCulture, Resources.NetworkEvents_TopologyUpdateError), string.Format(CultureInfo.CurrentCulture, Resources.NetworkEvents_CannotExecuteOperation), "", MessageBoxImage.Error, MessageBoxButton.OK);

                    if (dtmList.Contains(nodeId))
                    {
                        dtmList.RemoveDTM(nodeId, true);
                    }
                }
            }

            bool ExistsDeviceToRemove(NetworkItem item)
            {
                ITopologyNode node = item.NodeItem;
                return !node.ParentNodes.Any() && !node.ChildNodes.Any() && !environment.FrameProject.Topology.RootNodes.Contains(node.NodeID);
            }
        }

        private void ExecuteOperation(string nodeId, string parentNodeId, Action<string, NetworkItem> eventOperation)
        {
            // A null parent id means a top-level node. Only ids that have an entry in the DTM list
            // are passed on, with a null parent.
            if (parentNodeId == null)
            {
                // Without a parent, only nodes known as devices are handled
                if (environment.FrameProject.DTMs[nodeId] != null)
                {
                    eventOperation(nodeId, null);
                }
            }
            else
            {
                // The parent id is resolved through the tree's Parents lookup. Any exception here
                // is caught by the calling event handler, since every call site sits inside a try
                // block.
                eventOperation(nodeId, environment.NetworkTopology.Parents[parentNodeId]);
            }
        }

        [SuppressMessage("Design", "CA1031:Do not catch general exception types", Justification = "These operations may have different outcomes when the copy/paste routines are implemented and we do not know what exceptions to expect. TODO: review this when copy/paste is implemented to evaluate if more specific exceptions can be used in the catch clause.")]
        private void NetworkEvents_NodeAdded(object sender, string nodeId, string parentNodeId)
        {
            try
            {
                // While BlockEvents is set, the addition is ignored and the tree stays as it is.
                if (!BlockEvents)
                {
                    ExecuteOperation(nodeId, parentNodeId, AddItem);
                }
            }
            catch (Exception)
            {
                MessageProvider.Report(this, null, string.Format(CultureInfo.CurrentCulture, Resources.NetworkEvents_TopologyUpdateError), string.Format(CultureInfo.CurrentCulture, Resources.NetworkEvents_CannotExecuteOperation), "", MessageBoxImage.Error, MessageBoxButton.OK);
            }
        }

        [SuppressMessage("Design", "CA1031:Do not catch general exception types", Justification = "These operations may have different outcomes when the copy/paste routines are implemented and we do not know what exceptions to expect. TODO: review this when copy/paste is implemented to evaluate if more specific exceptions can be used in the catch clause.")]
        private void NetworkEvents_NodeMoved(object sender, string nodeId, string fromTopologyNodeId, string fromChannelId, string toTopologyNodeId, string toChannelId)
        {
            try
            {
                // The move is applied as a removal from the old parent followed by an add under
                // the new one. BlockEvents is not checked here, so moves are processed even while
                // it is set.
                ExecuteOperation(nodeId, fromTopologyNodeId, RemoveItem);
                ExecuteOperation(nodeId, toTopologyNodeId, MoveItem);
            }
            catch (Exception)
            {
                // An exception from either step, even one thrown after the removal already
                // succeeded, is shown as a topology update error.
                MessageProvider.Report(this, null, string.Format(CultureInfo.CurrentCulture, Resources.NetworkEvents_TopologyUpdateError), string.Format(CultureInfo.CurrentCulture, Resources.NetworkEvents_CannotExecuteOperation), "", MessageBoxImage.Error, MessageBoxButton.OK);
            }
        }

        [SuppressMessage("Design", "CA1031:Do not catch general exception types", Justification = "These operations may have different outcomes when the copy/paste routines are implemented and we do not know what exceptions to expect. TODO: review this when copy/paste is implemented to evaluate if more specific exceptions can be used in the catch clause.")]
        private void NetworkEvents_NodeRemoved(object sender, string nodeId, string parentNodeId)
        {
            try
            {
                if (!BlockEvents)
                {
                    // RemoveItem may also remove the device from the project's DTM list, through
                    // RemoveFromProject.
                    ExecuteOperation(nodeId, parentNodeId, RemoveItem);
                }
            }
            catch (Exception)
            {
                MessageProvider.Report(this, null, string.Format(CultureInfo.CurrentCulture, Resources.NetworkEvents_TopologyUpdateError), string.Format(CultureInfo.CurrentCulture, Resources.NetworkEvents_CannotExecuteOperation), "", MessageBoxImage.Error, MessageBoxButton.OK);
            }
        }
    }
}
