/*
 * Base record that enforces a single-holder lock and announces lock, unlock and data changes
 * through its DBRecordEvents2 object; derived records check IsLocked before writing.
 */
namespace DataManagement.FdtData
{
    using System.Runtime.Serialization;

    using OEMFDTContainer.Runtime;
    using OEMFDTContainer.Runtime.Callbacks;

    [DataContract]
    public class DataRecord : IDBRecord2
    {
        public bool IsLocked => this.UserInformation != null;

        public DBRecordEvents2 Events { get; } = new DBRecordEvents2();

        private UserInformation UserInformation { get; set; }

        public bool Lock(UserInformation userInformation, out UserInformation lockedByUser)
        {
            // The current holder is reported before the check, so a successful lock returns null
            // here and a refused one returns the holder.
            lockedByUser = this.UserInformation;
            if (this.IsLocked)
            {
                return false;
            }

            // The Locked event fires before the holder is stored, so handlers still see IsLocked
            // as false.
            this.Events.OnLocked(this, userInformation);
            this.UserInformation = userInformation;

            return true;
        }

        public void Unlock()
        {
            if (!this.IsLocked)
            {
                throw new InvalidLockStateException("The data record has not been locked before starting the operation");
            }

            // Unlocked receives the departing holder, which is cleared only afterwards.
            this.Events.OnUnlocked(this, this.UserInformation);
            this.UserInformation = null;
        }

        public void TriggerDataChangedEvent(string changedData, string changeInfo)
        {
            this.Events.OnDataChanged(this, this.UserInformation, changedData, changeInfo);
        }

        protected void TriggerDataChangedEvent()
        {
            this.Events.OnDataChanged(this, this.UserInformation, string.Empty, string.Empty);
        }
    }
}
