/*
 * Tracks one lock owner per record: the record counts as locked exactly when `_userInformation` is
 * non-null. `Lock` succeeds only on an unlocked record and raises the locked event. `Unlock`
 * throws if the record is not locked; otherwise it clears the owner and raises the unlocked event
 * with the former owner. Data-changed events carry the current owner, or null when unlocked.
 */
using System;
using SydaRio.FdtContainer.DbAdapter.Exceptions;
using OEMFDTContainer.Runtime;
using OEMFDTContainer.Runtime.Callbacks;

namespace SydaRio.FdtContainer.DbAdapter
{
    internal class DBRecord2 : IDBRecord2
    {
        #region Private Fields

        private readonly DBRecordEvents2 _events2;
        private UserInformation _userInformation;

        #endregion

        #region Constructor

        public DBRecord2()
        {
            _events2 = new DBRecordEvents2();
            _userInformation = null;
        }
        #endregion

        #region IDBRecord2 Members

        public bool IsLocked
        {
            get
            {
                return _userInformation != null;
            }
        }

        public DBRecordEvents2 Events
        {
            get
            {
                return _events2;
            }
        }

        public bool Lock(UserInformation userInformation, out UserInformation lockedByUser)
        {
            // On success this comes out null, because the record was unlocked; on failure it names
            // the current holder. A second `Lock` by the same user also fails.
            lockedByUser = _userInformation;
            bool r = false;
            if (!IsLocked)
            {
                _userInformation = userInformation;
                r = true;
                _events2.OnLocked(this, userInformation);
            }

            return r;
        }

        public void Unlock()
        {
            if (!IsLocked)
            {
                throw new UnlockRecordException(DbAdapterResource.UnlockRecordExceptionRecordNotLocked);
            }

            var userInformation = _userInformation;
            // The owner is cleared before the event fires, so handlers already see an unlocked
            // record while still receiving the previous owner.
            _userInformation = null;

            _events2.OnUnlocked(this, userInformation);
        }
        #endregion

        #region public methods
        public void TriggerDataChangedEvent(string changedData, string changeInfo)
        {
            _events2.OnDataChanged(this, _userInformation, changedData, changeInfo);
        }
        #endregion

        #region protected Methods

        protected void RaiseDataChangedEvent()
        {
            // Same event as `TriggerDataChangedEvent`, but with empty strings for both the changed
            // data and the change info.
            _events2.OnDataChanged(this, _userInformation, string.Empty, String.Empty);
        }

        #endregion
    }
}
