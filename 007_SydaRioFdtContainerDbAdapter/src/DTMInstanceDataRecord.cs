/*
 * Holds one instance data record whose bytes are either kept in memory or fetched on demand
 * through a DtmInstanceDataReader delegate. The _isDirty flag chooses the source: true means _data
 * is current, and false means reads go through the reader. The internal methods switch between
 * these two modes around loading and saving.
 */
using OEMFDTContainer.Runtime.Callbacks;

namespace SydaRio.FdtContainer.DbAdapter
{
    internal class DTMInstanceDataRecord : IDTMInstanceDataRecord
    {
        private readonly object _dataLock;
        private readonly object _descriptorLock;
        private byte[] _data;
        private string _descriptor;
        /// <summary>
        /// True for a new record and after WriteData; false after a reader is set or the data is
        /// handed over for saving.
        /// </summary>
        private bool _isDirty;
        private DtmInstanceDataReader _dataReader;

        public DTMInstanceDataRecord(string key)
        {
            Key = key;
            _dataLock = new object();
            _descriptorLock = new object();
            _isDirty = true;
        }

        public string Descriptor
        {
            get
            {
                return _descriptor;
            }

            set
            {
                lock (_descriptorLock)
                {
                    _descriptor = value;
                }
            }
        }

        public string Key { get; private set; }

        public byte[] ReadData()
        {
            lock (_dataLock)
            {
                // A new record returns null until data is written, because it starts dirty with no
                // data.
                return _isDirty
                        ? _data
                        : _dataReader.Invoke();
            }
        }

        public void WriteData(byte[] data)
        {
            lock (_dataLock)
            {
                _data = data;
                _isDirty = true;
            }
        }

        internal bool IsDirty()
        {
            return _isDirty;
        }

        internal void InternalSetDataReader(DtmInstanceDataReader reader)
        {
            lock (_dataLock)
            {
                _dataReader = reader;
                _isDirty = false;
            }
        }

        /// <summary>
        /// Pulls the reader's bytes into memory so that the data no longer depends on the reader.
        /// </summary>
        internal void InternalLoadDataForSaveAs()
        {
            lock (_dataLock)
            {
                if (!_isDirty)
                {
                    _data = _dataReader.Invoke();
                    _isDirty = true;
                }
            }
        }

        /// <summary>
        /// Hands the in-memory bytes to the caller and drops them, so later reads go through the
        /// current reader.
        /// </summary>
        internal byte[] InternalReadDataToSave()
        {
            lock (_dataLock)
            {
                byte[] result = _data;
                _isDirty = false;
                _data = null;
                return result;
            }
        }

        internal void InternalSetDescriptor(string descriptor)
        {
            lock (_descriptorLock)
            {
                _descriptor = descriptor;
            }
        }
    }
}
