// Stand-in for the FDT container runtime (OEMFDTContainer.Runtime): the topology of a project, its
// nodes and events, and its export and import. Only the members the project uses.
using System.Collections.Generic;
using Fdt.Frame.ImportExport;
using OEMFDTContainer.Runtime.Exceptions;

namespace OEMFDTContainer.Runtime
{
    public delegate void TopologyNodeEventHandler(object sender, string nodeId, string parentNodeId);

    public delegate void TopologyNodeMovedEventHandler(object sender, string nodeId, string fromTopologyNodeId, string fromChannelId, string toTopologyNodeId, string toChannelId);

    public class TopologyEvents
    {
        public event TopologyNodeEventHandler NodeAdded;

        public event TopologyNodeMovedEventHandler NodeMoved;

        public event TopologyNodeEventHandler NodeRemoved;

        internal void OnNodeAdded(object sender, string nodeId, string parentNodeId)
        {
            NodeAdded?.Invoke(sender, nodeId, parentNodeId);
        }

        internal void OnNodeRemoved(object sender, string nodeId, string parentNodeId)
        {
            NodeRemoved?.Invoke(sender, nodeId, parentNodeId);
        }
    }

    /// <summary>
    /// The tree of a project: DTM nodes under communication channels of their parents.
    /// </summary>
    public interface ITopology
    {
        TopologyEvents Events { get; }

        ITopologyNodeCollection AllNodes { get; }

        ITopologyNodeCollection RootNodes { get; }

        /// <param name="validate">Checks first that the channel takes the DTM.</param>
        /// <returns>The new node, or null when the DTM could not be placed.</returns>
        ITopologyNode AddDTM(string dtmId, string parentNodeId, string channelId, bool validate);

        /// <param name="validate">Checks first and throws TopologyValidateRemoveException when the node cannot go.</param>
        void RemoveDTM(string nodeId, string parentNodeId, bool validate);

        bool ValidateRemoveDTM(string nodeId, string parentNodeId);

        /// <summary>Exports the node and those below it; the progress object receives the data at the end.</summary>
        /// <param name="inBackground">False runs the export on the calling thread.</param>
        void Export(ITopologyExportProgress progress, string startNodeId, bool inBackground);

        /// <param name="inBackground">False runs the import on the calling thread.</param>
        void Import(ITopologyImportProgress progress, TopologyImportExport importData, string parentNodeId, string channelId, bool inBackground, ImportBehavior behavior = null);
    }

    public interface ITopologyNodeCollection : IEnumerable<ITopologyNode>
    {
        ITopologyNode this[string nodeId] { get; }

        bool Contains(string nodeId);
    }

    public interface ITopologyNode
    {
        string NodeID { get; }

        ITopologyNodeCollection ChildNodes { get; }

        ITopologyNodeCollection ParentNodes { get; }

        string GetCommChannelID(string parentNodeId);
    }

    public interface IDTMTopologyNode : ITopologyNode
    {
        string GetCommChannelLabel(string parentNodeId);
    }

    /// <summary>A communication channel of the environment itself, at the root.</summary>
    public interface ICommChannelNode : ITopologyNode
    {
        BusCategory[] SupportedProtocols { get; }
    }

    public class ImportBehavior
    {
        public bool KeepDtmSystemTags { get; set; }

        public bool SucceedEvenDtmNotInstalled { get; set; }

        public bool NotStartDtm { get; set; }
    }

    /// <summary>
    /// Follows an export; returning false from a method cancels it.
    /// </summary>
    public interface ITopologyExportProgress
    {
        bool ExportStart(int numberOfNodesToExport);

        bool ExportedNode(ITopologyNode topologyNode, IDTMListItem dtmListItem, DtmNode dtmExportData);

        bool ExportNodeError(ITopologyNode topologyNode, IDTMListItem dtmListItem, RuntimeFrameException occurredException);

        void ExportEnd(TopologyImportExport exportData);
    }

    /// <summary>
    /// Follows an import; returning false from a method cancels it.
    /// </summary>
    public interface ITopologyImportProgress
    {
        bool ImportStart(int numberOfNodesToImport);

        bool ImportedNode(DtmNode importData, ITopologyNode importedNode, IDTMListItem dtmListItem);

        bool ImportNodeError(DtmNode importData, string dtmTag, TypeInfoProvider dtmInfo, RuntimeFrameException occurredException);

        void ImportEnd();
    }

    /// <summary>
    /// An import progress that also hears of the progress within a node.
    /// </summary>
    public interface ITopologyImportProgress2 : ITopologyImportProgress
    {
        bool ImportProgress(int percentage, DtmNode importData, IDTMListItem dtmListItem);
    }
}
