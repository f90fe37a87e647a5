using Newtonsoft.Json;
using System;
using Architect.Interfaces;
using System.Runtime.Serialization;

namespace Architect.BaseObjects
{
    [DataContract]
    public class VerifiableField : ArchitectObject, IVerifiable
    {
        #region Members
        private string name;
        private string value;
        private bool isValid = true;
        private string errorMessage;
        #endregion

        #region Events
        internal event EventHandler ValueChanged;
        #endregion

        #region Properties
        public string Name 
        {
            get
            {
                return name;
            }
            set
            {
                name = value;
                OnPropertyChanged(nameof(Name));
            }
        }
        public bool IsValid 
        {
            get
            {
                return isValid;
            }
            set
            {
                isValid = value;
                OnPropertyChanged(nameof(IsValid));
            }
        }

        [DataMember]
        public string Value
        {
            get 
            {
                return value;
            }
            set 
            {
                // Rejected input is dropped silently. The old value stays and neither notification
                // is raised.
                if(!IsValidInputValue(value))
                {
                    return;
                }

                this.value = value;

                OnPropertyChanged(nameof(Value));
                // Raised after PropertyChanged, and only for accepted values.
                OnValueChanged();
            }
        }

        [DataMember]
        public string ErrorMessage 
        {
            get
            {
                return errorMessage;
            }
            set
            {
                // Any non-empty message marks the field invalid. Null or empty sets it back to
                // valid.
                IsValid = string.IsNullOrEmpty(value);
                errorMessage = value;
                OnPropertyChanged(nameof(ErrorMessage));
            }
        }
        #endregion

        #region Methods
        /// <summary>
        /// The base accepts everything, including null. Subclasses override this to filter Value.
        /// </summary>
        public virtual bool IsValidInputValue(string value)
        {
            return true;
        }

        protected void OnValueChanged()
        {
            ValueChanged?.Invoke(this, EventArgs.Empty);
        }
        #endregion
    }
}
