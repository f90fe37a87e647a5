/*
 * Holds instance data as records keyed by string in a SortedList, plus a format GUID. The public
 * changes (FormatId set, AddRecord, RemoveRecord) require the record to be locked and raise the
 * data changed event. The Internal methods set the same state without the lock check or the event.
 * Lookups and changes synchronize on the list's SyncRoot, and lookup failures are rethrown as the
 * adapter's own KeyNotFoundException or IndexOutOfRangeException.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using OEMFDTContainer.Runtime.Callbacks;
using SydaRio.FdtContainer.DbAdapter.Exceptions;
using IndexOutOfRangeException = SydaRio.FdtContainer.DbAdapter.Exceptions.IndexOutOfRangeException;
using KeyNotFoundException = SydaRio.FdtContainer.DbAdapter.Exceptions.KeyNotFoundException;

namespace SydaRio.FdtContainer.DbAdapter
{
    internal class DTMInstanceData : DBRecord2, IDTMInstanceData
    {
        private readonly SortedList<string, IDTMInstanceDataRecord> _dtmInstanceDataRecords;
        private readonly object _formatIdLock;
        /// <summary>
        /// Guid.Empty until it is set through FormatId or InternalSetFormatId.
        /// </summary>
        private Guid _formatId;

        public DTMInstanceData()
        {
            _dtmInstanceDataRecords = new SortedList<string, IDTMInstanceDataRecord>();
            _formatIdLock = new object();
        }

        public Guid FormatId
        {
            get
            {
                return _formatId;
            }
      
            set
            {
                if (!IsLocked)
                {
                    throw new DataRecordNotLockedException(
                        DbAdapterResource.DataRecordNotLockedExceptionCouldNotSetDtmInstanceData);
                }

                lock (_formatIdLock)
                {
                    _formatId = value;
                }

                RaiseDataChangedEvent();
            }
        }

        public IDTMInstanceDataRecord this[string key]
        {
            get
            {
                try
                {
                    lock (((ICollection)_dtmInstanceDataRecords).SyncRoot)
                    {
                        return _dtmInstanceDataRecords[key];
                    }
                }
                catch (Exception masked)
                {
                    // Any failure, whether a missing key or a null key, is reported as
                    // KeyNotFoundException with the original exception as inner.
                    throw new KeyNotFoundException("key", masked);
                }
            }
        }
        
        public IDTMInstanceDataRecord this[int index]
        {
            get
            {
                try
                {
                    lock (((ICollection)_dtmInstanceDataRecords).SyncRoot)
                    {
                        // The index follows sorted key order, not insertion order: after adding
                        // "b" and then "a", index 0 returns the record for "a".
                        return _dtmInstanceDataRecords.Values[index];
                    }
                }
                catch (Exception masked)
                {
                    throw new IndexOutOfRangeException(
                        DbAdapterResource.IndexOutOfRangeExceptionIndexOfDtmInstanceDataRecord,
                        masked);
                }
            }
        }

        public IDTMInstanceDataRecord AddRecord(string key)
        {
            lock (((ICollection)_dtmInstanceDataRecords).SyncRoot)
            {
                // The duplicate check runs before the lock check, so a duplicate key is reported
                // even when the record is not locked.
                if (_dtmInstanceDataRecords.ContainsKey(key))
                {
                    throw new AddDTMInstanceDataRecordException(
                        DbAdapterResource.AddDtmInstanceDataRecordExceptionDtmInstanceRecordExistsAlready);
                }

                if (!IsLocked)
                {
                    throw new DataRecordNotLockedException(
                        DbAdapterResource.DataRecordNotLockedExceptionCouldNotAddDtmInstanceData);
                }

                DTMInstanceDataRecord dtmInstanceDataRecord
                    = new DTMInstanceDataRecord(key);
                _dtmInstanceDataRecords.Add(key, dtmInstanceDataRecord);
                RaiseDataChangedEvent();
                return dtmInstanceDataRecord;
            }
        }

        public void RemoveRecord(string key)
        {
            lock (((ICollection)_dtmInstanceDataRecords).SyncRoot)
            {
                if (!_dtmInstanceDataRecords.ContainsKey(key))
                {
                    throw new RemoveDTMInstanceDataRecordException(
                        DbAdapterResource.RemoveDtmInstanceDataRecordExceptionDtmInstanceRecordDoesNotExist);
                }

                if (!IsLocked)
                {
                    throw new DataRecordNotLockedException(
                        DbAdapterResource.DataRecordNotLockedExceptionCouldNotRemoveDtmInstanceData);
                }

                // A child record that is itself locked cannot be removed; records that do not
                // implement IDBRecord2 skip this check.
                IDBRecord2 record = _dtmInstanceDataRecords[key] as IDBRecord2;

                if (record != null && record.IsLocked)
                {
                    throw new RemoveLockedRecordException(
                        DbAdapterResource.DataRecordNotLockedExceptionCouldNotRemoveDtmInstanceData);
                }

                _dtmInstanceDataRecords.Remove(key);
                RaiseDataChangedEvent();
            }
        }

        /// <summary>
        /// Count and DoesInstanceDataExist read the list without taking SyncRoot.
        /// </summary>
        public int Count()
        {
            return _dtmInstanceDataRecords.Count;
        }

        public bool DoesInstanceDataExist(string key)
        {
            return _dtmInstanceDataRecords.ContainsKey(key);
        }

        /// <summary>
        /// Adds without checking IsLocked or raising the change event; a duplicate key throws
        /// SortedList's ArgumentException rather than AddDTMInstanceDataRecordException.
        /// </summary>
        internal IDTMInstanceDataRecord InternalAddRecord(string key)
        {
            DTMInstanceDataRecord dtmInstanceDataRecord
                = new DTMInstanceDataRecord(key);
            lock (((ICollection)_dtmInstanceDataRecords).SyncRoot)
            {
                _dtmInstanceDataRecords.Add(key, dtmInstanceDataRecord);
            }

            return dtmInstanceDataRecord;
        }

        internal void InternalSetFormatId(Guid formatId)
        {
            lock (_formatIdLock)
            {
                _formatId = formatId;
            }
        }
    }
}
