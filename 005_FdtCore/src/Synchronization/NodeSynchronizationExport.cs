/*
 * Collects the results of a topology export from the runtime's progress callbacks: the last
 * exported node, the last failing node with its exception, and the final export data. Every
 * callback returns true. TopologyData stays null until ExportEnd runs, and TopologySynchronization
 * polls it to detect completion.
 */
using OEMFDTContainer.Runtime;
using OEMFDTContainer.Runtime.Exceptions;

using TopologyImportExport = Fdt.Frame.ImportExport.TopologyImportExport;
using ImportExportDtmNode = Fdt.Frame.ImportExport.DtmNode;

using FdtCore.Project;

namespace FdtCore.Synchronization
{
    public class NodeSynchronizationExport : ITopologyExportProgress
    {
        internal ITopologyNode CurrentNode { get; private set; }
        internal IDTMListItem CurrentItem { get; private set; }
        internal ImportExportDtmNode CurrentItemData { get; private set; }

        internal ITopologyNode ErrorNode { get; private set; }
        internal IDTMListItem ErrorItem { get; private set; }
        internal RuntimeFrameException ErrorException { get; private set; }

        internal TopologyImportExport TopologyData { get; private set; }

        public bool ExportedNode(ITopologyNode topologyNode, IDTMListItem dtmListItem, ImportExportDtmNode dtmExportData)
        {
            // Overwritten for each node, so only the most recent one remains.
            CurrentNode = topologyNode;
            CurrentItem = dtmListItem;
            CurrentItemData = dtmExportData;

            return true;
        }

        public void ExportEnd(TopologyImportExport exportData)
        {
            TopologyData = exportData;
        }

        public bool ExportNodeError(ITopologyNode topologyNode, IDTMListItem dtmListItem, RuntimeFrameException exception)
        {
            // Only the latest error is kept.
            ErrorNode = topologyNode;
            ErrorItem = dtmListItem;
            ErrorException = exception;

            return true;
        }

        public bool ExportStart(int exportNodesCount)
        {
            return true;
        }
    }
}
