/*
 * Keeps a DTM's instance data blocks in memory, keyed by string, and persists them to server
 * repositories. Adding or removing a block needs the lock and raises the data-changed event. A
 * removed record is parked in a pending-removal map, so the next Save deletes its server row
 * before each live record saves itself. Load rebuilds the map from the repository with bytes
 * fetched lazily per record. SetData replaces the map with clones taken from a container read from
 * file.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using OEMFDTContainer.Runtime.Callbacks;
using Server = DataManagement.Server;

namespace DataManagement.FdtData
{
    /// <summary>
    /// The persistable counterpart of IDTMInstanceData
    /// </summary>
    [DataContract(Name = "DtmInstanceDataRecordsContainer")]
    internal class DtmDataContainer : DataRecord, IDTMInstanceData
    {
        [DataMember]
        private Dictionary<string, DtmDataRecord> dataBlocks;

        /// <summary>
        /// This is not a data member, so it is null after deserialization because
        /// DataContractSerializer skips the constructor. Reach it through DataBlocksToRemove, which
        /// recreates it.
        /// </summary>
        private Dictionary<string, DtmDataRecord> dataBlocksToRemove;
        [DataMember]
        private Guid formatId;

        public DtmDataContainer()
        {
            dataBlocks = new Dictionary<string, DtmDataRecord>();
            dataBlocksToRemove = new Dictionary<string, DtmDataRecord>();
        }

        /// <summary>
        /// Guid: Identification of the format used to save instance data (only compilers are authorized to
        /// modify the value of this Id)
        /// </summary>
        /// <remarks>This Guid must not be Guid:Empty</remarks>
        public Guid FormatId
        {
            get => formatId;
            set
            {
                if (!IsLocked)
                {
                    throw new InvalidLockStateException("The DTM instance data items were not locked before starting the operation");
                }

                formatId = value;
                TriggerDataChangedEvent();
            }
        }

        private Dictionary<string, DtmDataRecord> DataBlocksToRemove
        {
            get
            {
                if (dataBlocksToRemove == null)
                {
                    dataBlocksToRemove = new Dictionary<string, DtmDataRecord>();
                }

                return dataBlocksToRemove;
            }
        }

        private Server.IDataRepository<Server.DtmDataItem> DtmDataBlocksRepository { get; set; }

        private Server.IDeleteDataRepository DtmDataDeleteHandler { get; set; }

        public IDTMInstanceDataRecord this[string key]
        {
            get
            {
                try
                {
                    // Any failure is rethrown as InvalidItemException, including a missing key
                    // (KeyNotFoundException) and a null key (ArgumentNullException).
                    return dataBlocks[key];
                }
                catch (Exception)
                {
                    throw new InvalidItemException("Could not find the required DTM instance data item");
                }
            }
        }

        public IDTMInstanceDataRecord this[int index]
        {
            get
            {
                try
                {
                    // Walks the dictionary in its enumeration order. An index below zero or at or
                    // past Count makes ElementAt throw, which becomes InvalidItemException.
                    return dataBlocks.ElementAt(index).Value;
                }
                catch (Exception)
                {
                    throw new InvalidItemException("Could not find the required DTM instance data item");
                }
            }
        }

        public IDTMInstanceDataRecord AddRecord(string key)
        {
            // The duplicate check runs before the lock check, so an existing key reports
            // InvalidItemException even when the container is unlocked.
            if (Exists(key))
            {
                throw new InvalidItemException("Item already exists.");
            }

            if (!IsLocked)
            {
                throw new InvalidLockStateException("The DTM instance data items were not locked before starting the operation");
            }

            var dataRecord = new DtmDataRecord(key);
            dataBlocks.Add(key, dataRecord);

            TriggerDataChangedEvent();

            return dataRecord;
        }

        public void RemoveRecord(string key)
        {
            if (!Exists(key))
            {
                throw new InvalidItemException("Item does not exist");
            }

            // Removal requires the locked state, like adding.
            if (!IsLocked)
            {
                throw new InvalidLockStateException("The DTM instance data items were not locked before starting the operation");
            }

            // The record is kept rather than just dropped, so Save can delete its server row. The
            // indexer overwrites an earlier pending entry for the same key instead of throwing.
            DataBlocksToRemove[key] = dataBlocks[key];
            dataBlocks.Remove(key);

            TriggerDataChangedEvent();
        }

        public int Count()
        {
            return dataBlocks.Count;
        }

        internal bool Exists(string key)
        {
            return dataBlocks.ContainsKey(key);
        }

        internal void Load(Guid dtmId, Guid loadedFormatId, Server.IFilterDataRepository<Server.DtmDataItem> dtmDataRepository, Server.IParentDataRepository<byte[]> binariesRepository)
        {
            // The field is set directly, so loading needs no lock and raises no change event.
            formatId = loadedFormatId;
            DtmDataBlocksRepository = dtmDataRepository;
            DtmDataDeleteHandler = dtmDataRepository as Server.IDeleteDataRepository;

            // Each stored item becomes a record that holds the repositories and reads its bytes
            // only on first ReadData. A repeated key from the repository makes Add throw
            // ArgumentException.
            foreach (Server.DtmDataItem dataItem in DtmDataBlocksRepository.GetAll(dtmId))
            {
                var dataRecord = new DtmDataRecord(dataItem.Key);
                dataBlocks.Add(dataRecord.Key, dataRecord);
                dataRecord.Load(dtmId, dataItem.Descriptor, dtmDataRepository, binariesRepository);
            }
        }

        internal bool Save(Guid dtmId, Server.IFilterDataRepository<Server.DtmDataItem> dtmDataRepository, Server.IParentDataRepository<byte[]> binariesRepository)
        {
            bool success = true;

            DtmDataBlocksRepository = dtmDataRepository;
            DtmDataDeleteHandler = dtmDataRepository as Server.IDeleteDataRepository;

            // Deletes server rows for removed keys first, so a key removed and re-added is saved
            // as a new item; a key live again then leaves the pending removals, so a later save
            // does not delete its row.
            foreach (Server.DtmDataItem dataItem in DtmDataBlocksRepository.GetAll(dtmId))
            {
                // Example: key "A" is removed and then re-added. Here its old row is deleted and
                // "A" leaves the pending map; the record's own Save then finds no row and creates
                // one with a new Id. When Remove returns false, the result becomes false and the
                // key stays pending, unless it is live and dropped below.
                if (DataBlocksToRemove.ContainsKey(dataItem.Key))
                {
                    if (DtmDataDeleteHandler.Remove(dataItem.Id))
                    {
                        DataBlocksToRemove.Remove(dataItem.Key);
                    }
                    else
                    {
                        success = false;
                    }
                }
            }

            foreach (string key in dataBlocks.Keys)
            {
                DataBlocksToRemove.Remove(key);
            }

            foreach (DtmDataRecord dataRecord in GetEnumerable())
            {
                // &= keeps going after a failed record, so every record is attempted and any
                // single false makes the result false.
                success &= dataRecord.Save(dtmId, dtmDataRepository, binariesRepository);
            }

            return success;
        }

        internal void SetData(DtmDataContainer dataContainerFromFile)
        {
            formatId = dataContainerFromFile.formatId;
            // The records are cloned so that edits here don't reach the file copy. Pending
            // removals are left as they were, and no lock check or event is involved.
            dataBlocks = dataContainerFromFile.dataBlocks.
                ToDictionary(entry => entry.Key, entry => (DtmDataRecord)entry.Value.Clone());
        }

        internal IEnumerable<DtmDataRecord> GetEnumerable()
        {
            // This is a lazy iterator over the live dictionary. Adding or removing a record while
            // a caller still enumerates makes the dictionary throw InvalidOperationException.
            foreach (var dataRecord in dataBlocks.Values)
            {
                yield return dataRecord;
            }
        }
    }
}
