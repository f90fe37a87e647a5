/*
 * One keyed block of DTM instance data. Its bytes are held in memory after WriteData or Clone, or
 * in a server repository behind a lazy read delegate. IsChanged picks the source: ReadData returns
 * the field when it is set and calls the delegate otherwise. Save writes the metadata row and
 * flushes changed bytes to the binaries repository, clearing them from memory. It then points the
 * delegate back at the repository.
 */
using System;
using System.Runtime.Serialization;
using OEMFDTContainer.Runtime.Callbacks;
using Server = DataManagement.Server;

namespace DataManagement.FdtData
{
    [DataContract(Name = "DtmInstanceDataRecord")]
    internal class DtmDataRecord : IDTMInstanceDataRecord, IValidateSave
    {
        [DataMember]
        private byte[] dtmBlockData;
        /// <summary>
        /// Set by Load, Save and Clone through SetReadingMethod, which also clears IsChanged so
        /// that reads go through this delegate.
        /// </summary>
        private LazyReadDtmData readDtmData;

        public DtmDataRecord(string key)
        {
            Key = key;
        }

        public bool IsChanged { get; private set; }

        public bool IsFullSaveRequired { get; private set; }

        [DataMember]
        public string Key { get; private set; }

        [DataMember]
        public string Descriptor { get; set; }

        private Server.IFilterDataRepository<Server.DtmDataItem> DtmDataBlocksRepository { get; set; }

        private Server.IParentDataRepository<byte[]> BinariesRepository { get; set; }

        public void WriteData(byte[] data)
        {
            dtmBlockData = data;
            IsChanged = true;
        }

        public byte[] ReadData()
        {
            return IsChanged ? dtmBlockData : readDtmData();
        }

        public void SetSaveRequired(bool isSaveRequired)
        {
            IsFullSaveRequired = isSaveRequired;
        }

        internal void Load(Guid dtmId, string descriptor, Server.IFilterDataRepository<Server.DtmDataItem> dtmDataRepository, Server.IParentDataRepository<byte[]> binariesRepository)
        {
            DtmDataBlocksRepository = dtmDataRepository;
            BinariesRepository = binariesRepository;

            Descriptor = descriptor;
            SetReadingMethod(() => LoadBytesFromRepository(dtmId, Key));
        }

        internal bool Save(Guid dtmId, Server.IFilterDataRepository<Server.DtmDataItem> dtmDataRepository, Server.IParentDataRepository<byte[]> binariesRepository)
        {
            bool success = true;

            DtmDataBlocksRepository = dtmDataRepository;
            BinariesRepository = binariesRepository;

            // An existing row keeps its Id, so its stored bytes are overwritten in place. A new
            // row gets a fresh Guid that keys both the row and its bytes.
            Server.DtmDataItem existingDataItem = DtmDataBlocksRepository.Get(dtmId, Key);

            Server.DtmDataItem dataItem = existingDataItem == null ?
                new Server.DtmDataItem(Guid.NewGuid(), Descriptor, Key) :
                new Server.DtmDataItem(existingDataItem.Id, Descriptor, existingDataItem.Key);

            success &= DtmDataBlocksRepository.Save(dtmId, dataItem);

            // When neither flag is set, only the metadata row is written and the stored bytes stay
            // as they were.
            if (IsChanged || IsFullSaveRequired)
            {
                // when saving we can flush the data to the repository, as it's not required to keep it in memory
                // after sending it
                byte[] blockData = ReadDataToSave();
                success &= BinariesRepository.Save<Server.DtmDataItem>(dataItem.Id, blockData);
            }

            // The in-memory copy is gone after a flush, so reads must return to the repository;
            // the delegate captures dtmId and Key now.
            SetReadingMethod(() => LoadBytesFromRepository(dtmId, Key));

            return success;
        }

        internal void RestoreFlushedData()
        {
            // With IsChanged false, ReadData fetches the bytes through the delegate and parks them
            // in the field, where Clone and a later full save find them. IsChanged stays false.
            dtmBlockData = ReadData();
        }

        internal object Clone()
        {
            var clonedObject = new DtmDataRecord(Key)
            {
                Descriptor = Descriptor,
                dtmBlockData = dtmBlockData,
            };

            // The clone's delegate reads only its own field, never a repository. The byte array is
            // shared by reference with this record.
            clonedObject.SetReadingMethod(() => GetBlockData(clonedObject));

            return clonedObject;
        }

        private byte[] LoadBytesFromRepository(Guid dtmId, string key)
        {
            // Gets the item's Id by owner and key, then reads the bytes stored under that Id. It
            // uses the repositories set by the last Load or Save.
            Server.DtmDataItem item = DtmDataBlocksRepository.Get(dtmId, key);
            if (item == null)
            {
                throw new InvalidItemException("DTM instance data not found.");
            }

            return BinariesRepository.Get(item.Id);
        }

        private void SetReadingMethod(LazyReadDtmData readingMethod)
        {
            readDtmData = readingMethod;
            IsChanged = false;
        }

        private byte[] ReadDataToSave()
        {
            var temp = dtmBlockData;

            IsChanged = false;
            dtmBlockData = null;

            return temp;
        }

        internal static byte[] GetBlockData(DtmDataRecord dataRecordFromFile)
        {
            return dataRecordFromFile.dtmBlockData;
        }
    }
}
