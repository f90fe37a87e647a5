/*
 * Keeps records in a SortedList keyed by DTM ID, each one created as a DTMRecord2. Lookups, adds
 * and removals synchronize on the list's SyncRoot. Lookup failures become the adapter's
 * KeyNotFoundException or IndexOutOfRangeException, with the original exception inside. Adding and
 * removing need no lock on the table and raise no event, but a record that is locked cannot be
 * removed.
 */
using System;
using OEMFDTContainer.Runtime.Callbacks;
using System.Collections;
using System.Collections.Generic;
using SydaRio.FdtContainer.DbAdapter.Exceptions;
using IndexOutOfRangeException = SydaRio.FdtContainer.DbAdapter.Exceptions.IndexOutOfRangeException;
using KeyNotFoundException = SydaRio.FdtContainer.DbAdapter.Exceptions.KeyNotFoundException;

namespace SydaRio.FdtContainer.DbAdapter
{
    internal class DTMTable2 : IDTMTable2
    {
        /// <summary>
        /// Sorted by the default string comparer, so the integer indexer follows that order rather
        /// than insertion order.
        /// </summary>
        private readonly SortedList<string, IDTMRecord2> _dtmRecords;

        public DTMTable2()
        {
            _dtmRecords = new SortedList<string, IDTMRecord2>();
        }

        public IDTMRecord2 this[string dtmId]
        {
            get
            {
                try
                {
                    lock (((ICollection)_dtmRecords).SyncRoot)
                    {
                        return _dtmRecords[dtmId];
                    }
                }
                catch (Exception masked)
                {
                    throw new KeyNotFoundException("DTM ID", masked);
                }
            }
        }

        public IDTMRecord2 this[int index]
        {
            get
            {
                try
                {
                    lock (((ICollection)_dtmRecords).SyncRoot)
                    {
                        return _dtmRecords.Values[index];
                    }
                }
                catch (Exception masked)
                {
                    throw new IndexOutOfRangeException(
                        DbAdapterResource.IndexOutOfRangeExceptionIndexOfDtmRecordInDtmTable, masked);
                }
            }
        }

        public IDTMRecord2 Add(string dtmId)
        {
            lock (((ICollection)_dtmRecords).SyncRoot)
            {
                // The check and the insert happen under one lock, so two threads adding the same
                // ID cannot both succeed.
                if (_dtmRecords.ContainsKey(dtmId))
                {
                    throw new AddDTMRecordException(
                        DbAdapterResource.AddDtmRecordExceptionDtmRecordWithGivenIdAlreadyExists);
                }

                DTMRecord2 dtmRecord = new DTMRecord2(dtmId);
                _dtmRecords.Add(dtmId, dtmRecord);

                return dtmRecord;
            }
        }

        public void RemoveDTM(string dtmId)
        {
            lock (((ICollection)_dtmRecords).SyncRoot)
            {
                if (!_dtmRecords.ContainsKey(dtmId))
                {
                    throw new RemoveDTMRecordException(
                        DbAdapterResource.RemoveDtmRecordExceptionCouldNotRemoveANotExistingRecord);
                }

                // Records that do not implement IDBRecord2 skip the locked check.
                IDBRecord2 record = _dtmRecords[dtmId] as IDBRecord2;

                if (record != null && record.IsLocked)
                {
                    throw new RemoveLockedRecordException(
                        DbAdapterResource.RemoveLockedRecordExceptionLockedEntryCouldNotBeRemoved);
                }

                _dtmRecords.Remove(dtmId);
            }
        }

        /// <summary>
        /// Reads the count without taking SyncRoot.
        /// </summary>
        public int Count()
        {
            return _dtmRecords.Count;
        }

        public bool DoesDtmIdExist(string dtmId)
        {
            return _dtmRecords.ContainsKey(dtmId);
        }
    }
}
