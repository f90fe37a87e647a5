/*
 * Connects a ProjectRecord to server storage: SetServerContext picks the repositories, Load fills
 * the record from them, and Save writes engineering data, custom attributes, DTMs and topology
 * nodes back. Update instead copies another record read from a file. Each of these stores the
 * SavingContextSummary it was given as LastSaveSummary, with Save doing so only when every part
 * succeeded. Load and Save also record whether the connection changed and pass that flag to each
 * DTM and node through SetSaveRequired.
 */
namespace DataManagement.FdtData
{
    using System;
    using System.Linq;

    using DataManagement.Server;

    public partial class ProjectRecord : IDisposable
    {
        public void Dispose()
        {
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }

        internal void RestoreFlushedData()
        {
            // Flattens every data block of every live DTM and restores each one.
            foreach (DtmDataRecord element in this.dtmsContainer.GetEnumerable().SelectMany(dtm => dtm.GetDataBlocks(), (dtm, dtmData) => dtmData))
            {
                element.RestoreFlushedData();
            }
        }

        internal void SetServerContext(DatabaseRepositories repositories)
        {
            this.DtmsRepository = repositories.Dtms;
            // The as-casts leave the delete handlers null when a repository does not implement
            // IDeleteDataRepository; SaveDtms and SaveTopologyNodes call them only for pending
            // removals.
            this.DtmsDeleteHandler = this.DtmsRepository as IDeleteDataRepository;

            this.NodesRepository = repositories.TopologyNodes;
            this.NodeDeleteHandler = this.NodesRepository as IDeleteDataRepository;

            this.BinariesRepository = repositories.Binaries;
            this.XmlRepository = repositories.XmlAttributes;
            this.DtmDataRepository = repositories.DtmDataBlocks;
        }

        internal void Load(SavingContextSummary newContextSummary)
        {
            // Loads the server copy into the current containers: engineering data and attributes
            // reset IsChanged, then DTMs and nodes are added, and an id already present makes the
            // container's Add throw.
            this.HasConnectionChanged = newContextSummary.HasConnectionChanged;

            byte[] projectData = this.BinariesRepository.Get(this.Id);
            this.SetEngineeringData(projectData);

            string customAttributes = this.XmlRepository.Get(this.Id);
            this.SetCustomAttributes(customAttributes);

            this.LoadDtms();
            this.LoadTopologyNodes();

            this.LastSaveSummary = newContextSummary;
        }

        internal bool Save(SavingContextSummary newContextSummary)
        {
            bool successful = true;

            // Set before saving because SaveDtms and SaveTopologyNodes pass it to every DTM and
            // node.
            this.HasConnectionChanged = newContextSummary.HasConnectionChanged;

            // Single & instead of && evaluates every part even after one fails, so DTMs and nodes
            // are still written when binary or XML saving fails; the result is true only if all
            // four succeeded.
            bool result = successful
                   & this.BinariesRepository.Save<ProjectItem>(this.Id, this.projectData)
                   & this.XmlRepository.Save<ProjectItem>(this.Id, this.customAttributes)
                   & this.SaveDtms()
                   & this.SaveTopologyNodes();

            if (result)
            {
                this.LastSaveSummary = newContextSummary;
            }

            return result;
        }

        internal void Update(SavingContextSummary newContextSummary, ProjectRecord projectFromFile)
        {
            // Takes the file record's data and attribute references directly but clones its DTMs
            // and nodes; IsChanged is left as it was.
            this.projectData = projectFromFile.projectData;
            this.customAttributes = projectFromFile.customAttributes;
            this.dtmsContainer.SetData(projectFromFile.dtmsContainer);
            this.nodesContainer.SetData(projectFromFile.nodesContainer);
            this.LastSaveSummary = newContextSummary;
        }

        protected virtual void Dispose(bool dispose)
        {
        }

        private void SetEngineeringData(byte[] engineeringData)
        {
            this.projectData = engineeringData;
            this.IsChanged = false;
        }

        private void SetCustomAttributes(string customAttributes)
        {
            this.customAttributes = customAttributes;
            this.IsChanged = false;
        }

        private void LoadDtms()
        {
            foreach (DtmItem dtmEntry in this.DtmsRepository.GetAll(this.Id))
            {
                DtmRecord newDtm = this.dtmsContainer.Add(dtmEntry.Id);
                newDtm.Load(dtmEntry.FormatId, this.BinariesRepository, this.XmlRepository, this.DtmDataRepository);
            }
        }

        /// <summary>
        /// Server deletions run before the remaining DTMs are saved. Each id leaves the pending
        /// list only when its Remove call succeeds.
        /// </summary>
        private bool SaveDtms()
        {
            bool successful = true;

            // Example: with pending ids A and B, if A fails and B succeeds, only B is confirmed, A
            // stays pending for the next save, and the method returns false.
            foreach (Guid dtmId in this.dtmsContainer.GetToRemove())
            {
                if (this.DtmsDeleteHandler.Remove(dtmId))
                {
                    this.dtmsContainer.ConfirmRemoved(dtmId);
                }
                else
                {
                    successful = false;
                }
            }

            foreach (DtmRecord dtm in this.dtmsContainer.GetEnumerable())
            {
                // Each DTM's row, flags and own data are saved even when an earlier item failed,
                // because the result is accumulated with &=.
                successful &= this.DtmsRepository.Save(this.Id, new DtmItem(dtm.Id, dtm.InstanceData.FormatId));
                dtm.SetSaveRequired(this.HasConnectionChanged);
                successful &= dtm.Save(this.BinariesRepository, this.XmlRepository, this.DtmDataRepository);
            }

            return successful;
        }

        private void LoadTopologyNodes()
        {
            foreach (TopologyItem nodeEntry in this.NodesRepository.GetAll(this.Id))
            {
                // Nodes are added with their stored data id, then their binary and XML parts are
                // loaded.
                TopologyRecord newNode = this.nodesContainer.Add(nodeEntry.Id, nodeEntry.DataId);
                newNode.Load(this.BinariesRepository, this.XmlRepository);
            }
        }

        private bool SaveTopologyNodes()
        {
            bool successful = true;

            foreach (Guid nodeId in this.nodesContainer.GetToRemove())
            {
                if (this.NodeDeleteHandler.Remove(nodeId))
                {
                    this.nodesContainer.ConfirmRemoved(nodeId);
                }
                else
                {
                    successful = false;
                }
            }

            foreach (TopologyRecord node in this.nodesContainer.GetEnumerable())
            {
                successful &= this.NodesRepository.Save(this.Id, new TopologyItem(node.Id, node.DataId));
                node.SetSaveRequired(this.HasConnectionChanged);
                successful &= node.Save(this.BinariesRepository, this.XmlRepository);
            }

            return successful;
        }
    }
}
