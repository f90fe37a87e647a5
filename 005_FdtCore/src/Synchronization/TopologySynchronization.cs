/*
 * Brings a destination project environment up to date with changes made to the same project
 * elsewhere, using a source project as reference. Synchronize first removes network items whose
 * DTMs no longer exist in the source. It then walks the source topology depth-first and copies
 * every node the destination reports as added in parallel, by exporting it from the source and
 * importing it under its parent. The first difference found in a run shows one information
 * message, and later ones stay silent.
 */
using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;

using OEMFDTContainer.Runtime;
using OEMFDTContainer.Runtime.Exceptions;

using FdtCore.Project;
using FdtCore.Properties;

namespace FdtCore.Synchronization
{
    internal class TopologySynchronization
    {
        private readonly IFrameProject sourceProject;
        private readonly ProjectEnvironment destinationEnvironment;

        /// <summary>
        /// Reset to true at the start of each Synchronize, so the message appears at most once per
        /// run.
        /// </summary>
        private bool isFirstDetectedDifference;

        internal TopologySynchronization(IFrameProject sourceProject, ProjectEnvironment destinationEnvironment)
        {
            this.sourceProject = sourceProject;
            this.destinationEnvironment = destinationEnvironment;
        }

        internal void Synchronize()
        {
            if (sourceProject == null)
            {
                return;
            }

            isFirstDetectedDifference = true;
            UpdateDeletedNodes();
            UpdateAllNewNodes(sourceProject.Topology.RootNodes);
        }

        private void NotifySynchronizationOnce()
        {
            if (!isFirstDetectedDifference)
            {
                return;
            }

            MessageProvider.Report(this, null, Resources.ProjectSynchronization_ParallelChanges,
                Resources.ProjectSynchronization_DifferenceDetected, "", MessageBoxImage.Asterisk, MessageBoxButton.OK);

            isFirstDetectedDifference = false;
        }

        private void UpdateDeletedNodes()
        {
            // The ids are copied into a list first, so the loop walks a fixed snapshot even if
            // SynchronizeDeletedItem changes Parents.
            foreach (string storedId in destinationEnvironment.NetworkTopology.Parents
                .Select(item => item.Value.ListItem.DTMID)
                .ToList())
            {
                // An item counts as deleted elsewhere only when the source lacks it, it was not
                // newly created here, and it is not already marked deleted.
                if (!sourceProject.DTMs.Contains(storedId)
                    && destinationEnvironment.NetworkTopology.IsNotNewItem(storedId)
                    && destinationEnvironment.NetworkTopology.IsNotDeletedAlready(storedId))
                {
                    NotifySynchronizationOnce();
                    destinationEnvironment.NetworkTopology.SynchronizeDeletedItem(storedId);
                }
            }
        }

        private void UpdateAllNewNodes(ITopologyNodeCollection nodes, string parentId = null)
        {
            foreach (ITopologyNode node in nodes)
            {
                // The parent id is the same for the whole collection, so a deleted parent skips
                // every node here together with its whole subtree.
                if (!string.IsNullOrEmpty(parentId)
                    && destinationEnvironment.NetworkTopology.IsParentDeleted(parentId))
                {
                    continue;
                }

                // Recursion below runs whether or not this node was new, so new children under
                // existing nodes are still found; a new parent is imported before its children.
                if (destinationEnvironment.NetworkTopology.IsItemAddedInParallel(node.NodeID))
                {
                    NotifySynchronizationOnce();
                    IDTMListItem listItem = sourceProject.DTMs[node.NodeID];
                    UpdateAddedNode(listItem, node, parentId);
                }
                UpdateAllNewNodes(node.ChildNodes, node.NodeID);
            }
        }

        private void UpdateAddedNode(IDTMListItem listItem, ITopologyNode nodeItem, string parentId)
        {
            // DTMs not installed on this machine are left out.
            if (!listItem.IsInstalled)
            {
                return;
            }

            // Root nodes are imported with no parent and no channel.
            if (string.IsNullOrEmpty(parentId))
            {
                UpdateDtm(listItem.DTMID, null, null);
            }
            else
            {
                // Depth-first order means a newly added parent has already been imported before
                // this lookup.
                NetworkItem parentItem = destinationEnvironment.NetworkTopology.Parents[parentId];
                string channelId = nodeItem.GetCommChannelID(parentId);

                UpdateDtm(listItem.DTMID, channelId, parentItem);
            }
        }

        private void UpdateDtm(string dtmId, string channelId, NetworkItem parentItem)
        {
            var export = new NodeSynchronizationExport();
            // Export results arrive through the callback object. The task polls TopologyData every
            // 100 ms on a pool thread, and Wait blocks the caller until ExportEnd has set it.
            sourceProject.Topology.Export(export, dtmId, false);
            Task.Run(() =>
            {
                while (export.TopologyData == null)
                {
                    Thread.Sleep(100);
                }
            }).Wait();

            Fdt.Frame.ImportExport.TopologyImportExport topologyData = export.TopologyData;
            if (topologyData == null)
            {
                return;
            }

            ImportNodeWithData(dtmId, topologyData, channelId, parentItem);
        }

        private void ImportNodeWithData(string dtmId, Fdt.Frame.ImportExport.TopologyImportExport topologyData,
            string channelId, NetworkItem parentItem)
        {
            // Stays false unless the import left an entry for the DTM in the destination topology;
            // the finally block then removes the DTM from the frame project, even when Import
            // throws.
            bool nodeCreated = false;

            try
            {
                string importedParentId = parentItem?.ListItem.DTMID;
                var import = new NodeSynchronizationImport(sourceProject, destinationEnvironment.NetworkTopology);
                // Keeps the source's system tags and lets the import succeed for DTMs that are not
                // installed.
                var behavior = new ImportBehavior
                {
                    KeepDtmSystemTags = true,
                    SucceedEvenDtmNotInstalled = true,
                    NotStartDtm = true,  // No need to waste ressources starting imported DTMs.
                };

                destinationEnvironment.FrameProject.Topology.Import(import, topologyData, importedParentId, channelId, false, behavior);

                if (destinationEnvironment.NetworkTopology.Parents.ContainsKey(dtmId))
                {
                    // The imported item exists in the topology, so raise its change notification
                    // and keep the node.
                    destinationEnvironment.NetworkTopology.NotifyItemChanged(dtmId);
                    nodeCreated = true;
                }
            }
            finally
            {
                //Remove the newly created node if update fails.
                if (!nodeCreated && destinationEnvironment.FrameProject.DTMs.Contains(dtmId))
                {
                    destinationEnvironment.FrameProject.DTMs.RemoveDTM(dtmId, true);
                }
            }
        }
    }
}
