/*
 * Holds one topology node's engineering bytes and custom-attribute XML. Both are stored in the
 * binaries and XML repositories under a data Id that is separate from the node Id. The public
 * setters need the lock, mark the record changed and raise the data-changed event. Save writes
 * both values only when the record changed or a full save is requested. New and cloned records
 * start as changed, so they are written on their first save, while Load clears the flag.
 */
using System;
using System.Runtime.Serialization;
using OEMFDTContainer.Runtime.Callbacks;
using Server = DataManagement.Server;

namespace DataManagement.FdtData
{
    [DataContract(Name = "NodeItemRecord")]
    internal class TopologyRecord : DataRecord, ITopologyRecord2, IValidateSave
    {
        [DataMember]
        private byte[] nodeData;

        [DataMember]
        private string customAttributes;

        public TopologyRecord(Guid nodeId)
        {
            Id = nodeId;
            // Each new node gets its own data Id, which keys both repositories; Load and Save
            // never use the node Id as a storage key.
            DataId = Guid.NewGuid();
            IsChanged = true;
        }

        public TopologyRecord(Guid nodeId, Guid dataId)
        {
            Id = nodeId;
            DataId = dataId;
            // Clone uses this constructor to keep an existing data Id, so the copy writes to the
            // same stored entries on its first save.
            IsChanged = true;
        }

        public bool IsChanged { get; private set; }

        public bool IsFullSaveRequired { get; private set; }

        public string NodeID => Id.ToString();

        [DataMember]
        internal Guid Id { get; set; }

        [DataMember]
        internal Guid DataId { get; set; }

        private Server.IParentDataRepository<byte[]> BinariesRepository { get; set; }

        private Server.IParentDataRepository<string> XmlRepository { get; set; }

        public void SaveCustomAttributes(string xmlCustomAttributes)
        {
            if (!IsLocked)
            {
                throw new InvalidLockStateException("The topology node record has not been locked before starting the operation");
            }

            customAttributes = xmlCustomAttributes;
            IsChanged = true;
            TriggerDataChangedEvent();
        }

        public string LoadCustomAttributes()
        {
            return customAttributes;
        }

        public void SaveEngineeringData(byte[] nodeData)
        {
            if (!IsLocked)
            {
                throw new InvalidLockStateException("The topology node record has not been locked before starting the operation");
            }

            this.nodeData = nodeData;
            IsChanged = true;
            TriggerDataChangedEvent();
        }

        public byte[] LoadEngineeringData()
        {
            return nodeData;
        }

        public void SetSaveRequired(bool isSaveRequired)
        {
            IsFullSaveRequired = isSaveRequired;
        }

        internal void Load(Server.IParentDataRepository<byte[]> binariesRepository, Server.IParentDataRepository<string> xmlRepository)
        {
            BinariesRepository = binariesRepository;
            XmlRepository = xmlRepository;

            // SetEngineeringData and SetCustomAttributes each clear IsChanged, so Save skips a
            // freshly loaded node unless a full save is required.
            byte[] loadedData = BinariesRepository.Get(DataId);
            SetEngineeringData(loadedData);

            string loadedCustomAttributes = XmlRepository.Get(DataId);
            SetCustomAttributes(loadedCustomAttributes);
        }

        internal bool Save(Server.IParentDataRepository<byte[]> binariesRepository, Server.IParentDataRepository<string> xmlRepository)
        {
            bool success = true;

            BinariesRepository = binariesRepository;
            XmlRepository = xmlRepository;

            if (IsChanged || IsFullSaveRequired)
            {
                // Both writes run even if the first one fails, and a failure in either makes the
                // result false.
                success &= BinariesRepository.Save<Server.TopologyItem>(DataId, nodeData);
                success &= XmlRepository.Save<Server.TopologyItem>(DataId, customAttributes);
            }

            return success;
        }

        internal object Clone()
        {
            // The clone keeps both Ids and shares the byte array by reference. It starts with
            // IsChanged true.
            return new TopologyRecord(Id, DataId)
            {
                nodeData = nodeData,
                customAttributes = customAttributes,
            };
        }

        private void SetEngineeringData(byte[] engineeringData)
        {
            nodeData = engineeringData;
            IsChanged = false;
        }

        private void SetCustomAttributes(string customAttributes)
        {
            this.customAttributes = customAttributes;
            IsChanged = false;
        }
    }
}
