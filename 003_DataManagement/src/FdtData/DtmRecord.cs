/*
 * A DTM's persistable record. It holds engineering bytes and custom-attribute XML, both stored
 * under the DTM Id, plus a container of keyed instance data blocks. The public setters need the
 * lock, mark the record changed and raise the data-changed event. Save writes the bytes and XML
 * only when the record changed or a full save is requested, but it always lets the container save
 * its blocks. Load reads both values back and clears the change flag, and Clone gives a copy whose
 * blocks read from memory.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using OEMFDTContainer.Runtime.Callbacks;
using Server = DataManagement.Server;

namespace DataManagement.FdtData
{
    [DataContract(Name = "DtmItemRecord")]
    public class DtmRecord : DataRecord, IDTMRecord2, IValidateSave
    {
        [DataMember]
        private byte[] dtmData;

        [DataMember]
        private string customAttributes;

        [DataMember]
        private DtmDataContainer dataBlocksContainer;

        internal DtmRecord(Guid dtmId)
        {
            Id = dtmId;
            dataBlocksContainer = new DtmDataContainer();
        }

        /// <summary>
        /// This is not a data member, so a deserialized record starts with it false.
        /// </summary>
        public bool IsChanged { get; private set; }

        public bool IsFullSaveRequired { get; private set; }

        public string DTMID => Id.ToString();

        public IDTMInstanceData InstanceData => dataBlocksContainer;

        [DataMember]
        internal Guid Id { get; set; }

        private Server.IParentDataRepository<byte[]> BinariesRepository { get; set; }

        private Server.IParentDataRepository<string> XmlRepository { get; set; }

        public void SaveCustomAttributes(string xmlCustomAttributes)
        {
            if (!IsLocked)
            {
                throw new InvalidLockStateException("The DTM record has not been locked before starting the operation");
            }

            customAttributes = xmlCustomAttributes;
            IsChanged = true;

            TriggerDataChangedEvent();
        }

        public string LoadCustomAttributes()
        {
            return customAttributes;
        }

        public void SaveEngineeringData(byte[] dtmData)
        {
            if (!IsLocked)
            {
                throw new InvalidLockStateException("The DTM record has not been locked before starting the operation");
            }

            this.dtmData = dtmData;
            IsChanged = true;

            TriggerDataChangedEvent();
        }

        public byte[] LoadEngineeringData()
        {
            return dtmData;
        }

        /// <summary>
        /// The flag is pushed to every block now in the container, so a full save also rewrites the
        /// block bytes and not only this record's data.
        /// </summary>
        public void SetSaveRequired(bool isSaveRequired)
        {
            IsFullSaveRequired = isSaveRequired;

            foreach (DtmDataRecord dataRecord in dataBlocksContainer.GetEnumerable())
            {
                dataRecord.SetSaveRequired(isSaveRequired);
            }
        }

        internal void Load(Guid formatId, Server.IParentDataRepository<byte[]> binariesRepository, Server.IParentDataRepository<string> xmlRepository, Server.IFilterDataRepository<Server.DtmDataItem> dtmDataRepository)
        {
            BinariesRepository = binariesRepository;
            XmlRepository = xmlRepository;

            // Both values are keyed by the DTM Id. The private setters clear IsChanged, so freshly
            // loaded data is not written back on the next save.
            byte[] loadedData = BinariesRepository.Get(Id);
            SetEngineeringData(loadedData);

            string loadedCustomAttributes = XmlRepository.Get(Id);
            SetCustomAttributes(loadedCustomAttributes);

            dataBlocksContainer.Load(Id, formatId, dtmDataRepository, binariesRepository);
        }

        internal bool Save(Server.IParentDataRepository<byte[]> binariesRepository, Server.IParentDataRepository<string> xmlRepository, Server.IFilterDataRepository<Server.DtmDataItem> dtmDataRepository)
        {
            bool success = true;

            BinariesRepository = binariesRepository;
            XmlRepository = xmlRepository;

            if (IsChanged || IsFullSaveRequired)
            {
                // &= runs both writes even if the first fails, and the result is false if either
                // one fails.
                success &= BinariesRepository.Save<Server.DtmItem>(Id, dtmData);
                success &= XmlRepository.Save<Server.DtmItem>(Id, customAttributes);
            }

            // This runs whatever IsChanged says, because block edits are tracked per block and
            // removals by the container.
            success &= dataBlocksContainer.Save(Id, dtmDataRepository, binariesRepository);

            return success;
        }

        internal object Clone()
        {
            // The engineering byte array is shared with this record, not copied. The clone starts
            // with IsChanged false and no repositories set.
            var clonedItem = new DtmRecord(Id)
            {
                dtmData = dtmData,
                customAttributes = customAttributes,
            };

            // The blocks are cloned one by one, so the copy's block data is served from memory
            // rather than from the repositories.
            clonedItem.dataBlocksContainer.SetData(dataBlocksContainer);

            return clonedItem;
        }

        internal IEnumerable<DtmDataRecord> GetDataBlocks()
        {
            return dataBlocksContainer.GetEnumerable();
        }

        private void SetEngineeringData(byte[] engineeringData)
        {
            dtmData = engineeringData;
            IsChanged = false;
        }

        private void SetCustomAttributes(string customAttributes)
        {
            this.customAttributes = customAttributes;
            IsChanged = false;
        }
    }
}
