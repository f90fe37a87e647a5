using Newtonsoft.Json;
using System;
using System.ComponentModel;
using System.Runtime.Serialization;
using Newtonsoft.Json.Serialization;

namespace Architect.BaseObjects
{
    [DataContract]
    public class ArchitectObject : INotifyPropertyChanged
    {
        #region Events
        public event PropertyChangedEventHandler PropertyChanged;
        #endregion

        #region Members
        private bool isLocked;
        #endregion

        #region Properties       
        [DataMember]
        public bool ModifiedForIntegration { get; set; }

        public bool IsLocked
        {
            get
            {
                return isLocked;
            }
            set
            {
                isLocked = value;
                // Notifies on every set, even when the value is unchanged.
                OnPropertyChanged(nameof(IsLocked));
            }
        }

        /// <summary>
        /// Not a DataMember, so it is left out of data-contract serialization.
        /// </summary>
        public Type Type => GetType();
        #endregion

        #region Methods
        protected virtual void OnPropertyChanged(string name)
        {
            // Raised synchronously on the caller's thread, with no switch to the UI thread.
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
        }
        #endregion
    }
}
