/*
 * The FDT project record holds a project's engineering data bytes, custom attribute XML, DTM list
 * and topology nodes, and hands the lists to the runtime as its DTM and topology tables.
 * SaveEngineeringData and SaveCustomAttributes require the lock taken through the DataRecord base,
 * mark the record changed and raise a data-changed event with empty strings. The Load methods
 * return the stored values with no lock check. The data members form the serialized file form,
 * while the repositories and summaries live only in memory.
 */
namespace DataManagement.FdtData
{
    using System;
    using System.Runtime.Serialization;

    using OEMFDTContainer.Runtime.Callbacks;

    using DataManagement.Server;

    [DataContract(Name = "FdtProjectRecord")]
    public partial class ProjectRecord : DataRecord, IProjectRecord2
    {
        [DataMember]
        private byte[] projectData;

        [DataMember]
        private string customAttributes;

        [DataMember]
        private DtmListContainer dtmsContainer;

        [DataMember]
        private TopologyNodesContainer nodesContainer;

        internal ProjectRecord(Guid projectId)
        {
            this.Id = projectId;

            this.dtmsContainer = new DtmListContainer();
            this.nodesContainer = new TopologyNodesContainer();
        }

        public bool IsChanged { get; private set; }

        /// <summary>
        /// Both name and identifier are the GUID's string form; no separate name is stored.
        /// </summary>
        public string ProjectName => this.Id.ToString();

        public string ProjectID => this.Id.ToString();

        public string BulkDataRootPath { get; }

        public IDTMTable2 DTMTable => this.dtmsContainer;

        public ITopologyTable2 TopologyTable => this.nodesContainer;

        [DataMember]
        public Guid Id { get; set; }

        internal SavingContextSummary LastSaveSummary { get; private set; }

        internal bool HasConnectionChanged { get; private set; }

        private IDataRepository<DtmItem> DtmsRepository { get; set; }

        private IDeleteDataRepository DtmsDeleteHandler { get; set; }

        private IDataRepository<TopologyItem> NodesRepository { get; set; }

        private IDeleteDataRepository NodeDeleteHandler { get; set; }

        private IParentDataRepository<byte[]> BinariesRepository { get; set; }

        private IParentDataRepository<string> XmlRepository { get; set; }

        private IFilterDataRepository<DtmDataItem> DtmDataRepository { get; set; }

        public void SaveCustomAttributes(string xmlCustomAttributes)
        {
            // An unlocked write throws and leaves the stored attributes unchanged.
            if (!this.IsLocked)
            {
                throw new InvalidLockStateException("The project database item has not been locked before starting the operation");
            }

            this.customAttributes = xmlCustomAttributes;
            this.IsChanged = true;
            this.TriggerDataChangedEvent();
        }

        public string LoadCustomAttributes()
        {
            return this.customAttributes;
        }

        public void SaveEngineeringData(byte[] projectData)
        {
            if (!this.IsLocked)
            {
                throw new InvalidLockStateException("The project database item has not been locked before starting the operation");
            }

            this.projectData = projectData;
            this.IsChanged = true;
            this.TriggerDataChangedEvent();
        }

        public byte[] LoadEngineeringData()
        {
            // Returns the held array itself, so a caller's changes to it reach this record.
            return this.projectData;
        }
    }
}
