/*
 * Keeps a project's DTM records by id and serves them to the FDT runtime by id string or by
 * position. It also tracks removed records that the server must still delete. Removal moves a
 * record from the live dictionary to a pending dictionary; during save the owner reads pending ids
 * with GetToRemove and clears each with ConfirmRemoved once the server deletion succeeds. Only the
 * live dictionary is serialized.
 */
namespace DataManagement.FdtData
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Runtime.Serialization;

    using OEMFDTContainer.Runtime.Callbacks;

    [DataContract(Name = "DtmRecordsContainer")]
    public class DtmListContainer : IDTMTable2
    {
        [DataMember]
        private Dictionary<Guid, DtmRecord> dtms;
        private Dictionary<Guid, DtmRecord> dtmsToRemove;

        internal DtmListContainer()
        {
            this.dtms = new Dictionary<Guid, DtmRecord>();
            this.dtmsToRemove = new Dictionary<Guid, DtmRecord>();
        }

        /// <summary>
        /// The pending dictionary is not a data member, and data contract deserialization skips
        /// constructors, so it can be null after loading a project file; this getter recreates it
        /// on first use.
        /// </summary>
        private Dictionary<Guid, DtmRecord> DtmsToRemove
        {
            get
            {
                if (this.dtmsToRemove == null)
                {
                    this.dtmsToRemove = new Dictionary<Guid, DtmRecord>();
                }

                return this.dtmsToRemove;
            }
        }

        public IDTMRecord2 this[string dtmId]
        {
            get
            {
                // Any failure, whether a malformed GUID string or an unknown id, surfaces as
                // InvalidItemException.
                try
                {
                    return this.dtms[new Guid(dtmId)];
                }
                catch (Exception)
                {
                    throw new InvalidItemException("Could not find the required DTM item");
                }
            }
        }

        public IDTMRecord2 this[int index]
        {
            get
            {
                try
                {
                    // Position follows the dictionary's enumeration order; an index outside
                    // 0..Count-1 becomes InvalidItemException.
                    KeyValuePair<Guid, DtmRecord> entry = this.dtms.ElementAt(index);

                    return entry.Value;
                }
                catch (Exception)
                {
                    throw new InvalidItemException("Could not find the required DTM item");
                }
            }
        }

        public IDTMRecord2 Add(string dtmId)
        {
            Guid id = new Guid(dtmId);

            if (this.Exists(id))
            {
                throw new InvalidItemException("Item already exists");
            }

            DtmRecord newDtm = new DtmRecord(id);
            this.dtms.Add(id, newDtm);

            return newDtm;
        }

        public void RemoveDTM(string dtmId)
        {
            Guid id = new Guid(dtmId);
            if (!this.Exists(id))
            {
                throw new InvalidItemException("Item does not exist");
            }

            DtmRecord record = this.dtms[id];
            if (record != null && record.IsLocked)
            {
                throw new InvalidLockStateException("The DTM item was not unlocked before starting the operation");
            }

            // The record is parked for server deletion before it leaves the live set; removing the
            // same id again before a save replaces the parked entry for that id.
            this.DtmsToRemove[id] = record;
            _ = this.dtms.Remove(id);
        }

        public int Count()
        {
            return this.dtms.Count;
        }

        /// <summary>
        /// Unlike the string overload, this does not check first; a duplicate id makes
        /// Dictionary.Add throw ArgumentException.
        /// </summary>
        internal DtmRecord Add(Guid dtmId)
        {
            DtmRecord dtm = new DtmRecord(dtmId);
            this.dtms.Add(dtmId, dtm);

            return dtm;
        }

        internal bool Exists(Guid dtmId)
        {
            return this.dtms.ContainsKey(dtmId);
        }

        internal void SetData(DtmListContainer dtmsFromFile)
        {
            // Replaces the live records with clones of the file's records, so the two containers
            // share no DtmRecord; pending removals are kept.
            this.dtms = dtmsFromFile.dtms.ToDictionary(entry => entry.Key, entry => (DtmRecord)entry.Value.Clone());
        }

        internal IEnumerable<DtmRecord> GetEnumerable()
        {
            // Iterates the live dictionary lazily; adding or removing DTMs while a caller is still
            // enumerating throws.
            foreach (DtmRecord item in this.dtms.Values)
            {
                yield return item;
            }
        }

        internal List<Guid> GetToRemove()
        {
            // Returns a copied list, so the caller may call ConfirmRemoved while walking it
            // without changing a dictionary under enumeration.
            return this.DtmsToRemove.Values.Select(dtmRecord => dtmRecord.Id).ToList();
        }

        internal void ConfirmRemoved(Guid itemId)
        {
            _ = this.DtmsToRemove.Remove(itemId);
        }
    }
}
