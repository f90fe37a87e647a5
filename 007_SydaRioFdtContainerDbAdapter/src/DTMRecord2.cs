/*
 * Holds one record's engineering data bytes, its custom attributes string and its instance data
 * collection. The public Save methods require the record to be locked and raise the data changed
 * event. The OnLoad setters store values without that check or event, and the ForSave getters
 * return the stored values unchanged. A single _isDirty flag covers both values: any Save sets it,
 * and either OnLoad setter clears it.
 */
using OEMFDTContainer.Runtime.Callbacks;
using SydaRio.FdtContainer.DbAdapter.Exceptions;

namespace SydaRio.FdtContainer.DbAdapter
{
    internal class DTMRecord2 : DBRecord2, IDTMRecord2
    {
        private readonly IDTMInstanceData _dtmInstanceData;
        private readonly object _engineeringDataLock;
        private readonly object _customAttributesLock;
        private string _customAttributes;
        private byte[] _engineeringData;
        /// <summary>
        /// A new record starts dirty, with null engineering data and empty custom attributes.
        /// </summary>
        private bool _isDirty;

        public DTMRecord2(string dtmId)
        {
            DTMID = dtmId;
            // Each record owns its own instance data, created empty here.
            _dtmInstanceData = new DTMInstanceData();
            _engineeringDataLock = new object();
            _customAttributesLock = new object();
            _customAttributes = string.Empty;
            _isDirty = true;
        }

        public string DTMID { get; private set; }

        public IDTMInstanceData InstanceData
        {
            get
            {
                return _dtmInstanceData;
            }
        }

        public void SaveEngineeringData(byte[] engineeringData)
        {
            if (!IsLocked)
            {
                throw new DataRecordNotLockedException(
                    DbAdapterResource.DataRecordNotLockedExceptionCouldNotWriteEngineeringData);
            }

            lock (_engineeringDataLock)
            {
                _engineeringData = engineeringData;
                _isDirty = true;
            }

            RaiseDataChangedEvent();
        }

        public byte[] LoadEngineeringData()
        {
            return _engineeringData;
        }

        public void SaveCustomAttributes(string customAttributesData)
        {
            if (!IsLocked)
            {
                throw new DataRecordNotLockedException(
                    DbAdapterResource.DataRecordNotLockedExceptionCouldNotWriteCustomAttributes);
            }

            lock (_customAttributesLock)
            {
                _customAttributes = customAttributesData;
                _isDirty = true;
            }

            RaiseDataChangedEvent();
        }

        public string LoadCustomAttributes()
        {
            return _customAttributes;
        }

        internal bool IsDirty()
        {
            return _isDirty;
        }

        internal void SetEnigneeringDataOnLoad(byte[] data)
        {
            lock (_engineeringDataLock)
            {
                _engineeringData = data;
                // Clears the shared flag, so loading either value marks the whole record clean.
                _isDirty = false;
            }
        }

        internal byte[] GetEnigneeringDataForSave()
        {
            return _engineeringData;
        }

        internal void SetCustomAttributesOnLoad(string customAttributesData)
        {
            lock (_customAttributesLock)
            {
                _customAttributes = customAttributesData;
                _isDirty = false;
            }
        }

        internal string GetCustomAttributesForSave()
        {
            return _customAttributes;
        }
    }
}
