/*
 * Holds one topology node's engineering data and custom attributes in memory, identified by
 * NodeID. The Save methods require the record to be locked (IsLocked), store the value under a
 * lock kept separately for each value, mark the record dirty and then raise the change event. The
 * InternalSet methods store values without the lock check and clear the dirty flag.
 */
using System;
using SydaRio.FdtContainer.DbAdapter.Exceptions;
using OEMFDTContainer.Runtime.Callbacks;

namespace SydaRio.FdtContainer.DbAdapter
{
    internal class TopologyRecord2 : DBRecord2, ITopologyRecord2
    {
        private readonly object _engineeringDataLock;
        private readonly object _customAttributesDataLock;
        private byte[] _engineeringData;
        private string _customAttributesData;
        /// <summary>
        /// Shared by both values and true for a new record, so any InternalSet call clears it even
        /// when the other value was changed through a Save method.
        /// </summary>
        private bool _isDirty;


        public TopologyRecord2(string nodeId)
        {
            NodeID = nodeId;
            _engineeringDataLock = new object();
            _customAttributesDataLock = new object();
            _isDirty = true;
        }

        #region Implementation of ITopologyRecord

        public String NodeID
        {
            get; 
            private set;
        }

        public void SaveEngineeringData(byte[] engineeringData)
        {
            if (!IsLocked)
            {
                throw new DataRecordNotLockedException(DbAdapterResource.DataRecordNotLockedExceptionCouldNotSaveTopologyEngineeringData);
            }

            lock (_engineeringDataLock)
            {
                _engineeringData = engineeringData;
                _isDirty = true;
            }
            // Raised outside the lock, so event handlers do not run while _engineeringDataLock is
            // held.
            RaiseDataChangedEvent();
        }

        public byte[] LoadEngineeringData()
        {
            // Returns the stored reference without locking; it is null until data is set.
            return _engineeringData;
        }

        public void SaveCustomAttributes(string customAttributesData)
        {
            if (!IsLocked)
            {
                throw new DataRecordNotLockedException(DbAdapterResource.DataRecordNotLockedExceptionCouldNotSaveTopologyCustomAttributes);
            }

            lock (_customAttributesDataLock)
            {
                _customAttributesData = customAttributesData;
                _isDirty = true;
            }
            RaiseDataChangedEvent();
        }

        public string LoadCustomAttributes()
        {
            return _customAttributesData;
        }

        #endregion


        internal bool IsDirty()
        {
            return _isDirty;
        }


        internal void InternalSetEnigneeringData(byte[] data)
        {
            lock (_engineeringDataLock)
            {
                _engineeringData = data;
                _isDirty = false;
            }
        }


        internal void InternalSetCustomAttributes(string customAttributesData)
        {
            lock(_customAttributesDataLock)
            {
                _customAttributesData = customAttributesData;
                _isDirty = false;
            }
        }
    }
}
