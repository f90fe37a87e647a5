/*
 * Receives progress callbacks while an exported DTM node is imported into the destination
 * topology. For each imported node it looks up the network item with the same DTM id and sets its
 * name from the source project's "FdtCoreTag" custom attribute. Error callbacks only return true
 * and discard the exception.
 */
using OEMFDTContainer.Runtime;
using OEMFDTContainer.Runtime.Exceptions;

using ImportExportDtmNode = Fdt.Frame.ImportExport.DtmNode;

using FdtCore.Project;

namespace FdtCore.Synchronization
{
    public class NodeSynchronizationImport : ITopologyImportProgress
    {
        private readonly IFrameProject sourceProject;
        private readonly NetworkTopology topology;

        internal NodeSynchronizationImport(IFrameProject sourceProject, NetworkTopology topology)
        {
            this.sourceProject = sourceProject;
            this.topology = topology;
        }

        #region ITopologyImportProgress members

        public bool ImportedNode(ImportExportDtmNode importData, ITopologyNode importedNode, IDTMListItem dtmListItem)
        {
            string dtmId = dtmListItem.DTMID;
            NetworkItem importedParent;
            if (topology.Parents.TryGetValue(dtmId, out importedParent))
            {
                // The DTM id is looked up in the source project's DTM list, so that list must
                // contain it.
                importedParent.Name = sourceProject.DTMs[dtmId].CustomAttributes["FdtCoreTag"];
                return true;
            }

            return false;
        }

        public void ImportEnd()
        {
        }

        public bool ImportNodeError(ImportExportDtmNode importData, string dtmTag, TypeInfoProvider dtmInfo, RuntimeFrameException exception)
        {
            return true;
        }

        public bool ImportStart(int importNodesCount)
        {
            return true;
        }

        #endregion
    }
}
