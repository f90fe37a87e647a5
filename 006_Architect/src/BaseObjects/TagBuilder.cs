using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime.Serialization;

namespace Architect.BaseObjects
{
    [DataContract]
    public class TagBuilder : INotifyPropertyChanged
    {
        #region Members
        [DataMember]
        private string prefix;
        [DataMember]
        private string root;
        [DataMember]
        private string suffix;
        [DataMember]
        private string separator = "_";
        #endregion

        #region Properties
        [DataMember]
        public string DefaultTag { get; set; }
        [DataMember]
        public string Description { get; set; }
        #endregion

        #region Events
        public event PropertyChangedEventHandler PropertyChanged;
        #endregion

        #region Constructor
        public TagBuilder()
        {
        }
        #endregion

        #region Properties
        public string Prefix
        {
            get
            {
                return prefix;
            }
            set
            {
                prefix = value;
                // Setters raise change only for FormattedTag. Bindings to Prefix, Root, Suffix or
                // Separator themselves get no notification.
                OnPropertyChanged(nameof(FormattedTag));
            }
        }
        public string Root
        {
            get
            {
                return root;
            }
            set
            {
                root = value;
                OnPropertyChanged(nameof(FormattedTag));
            }
        }
        public string Suffix
        {
            get
            {
                return suffix;
            }
            set
            {
                suffix = value;
                OnPropertyChanged(nameof(FormattedTag));
            }
        }
        public string Separator
        {
            get
            {
                return separator;
            }
            set
            {
                separator = value;
                OnPropertyChanged(nameof(FormattedTag));
            }
        }
        /// <summary>
        /// Joins the non-empty parts in the order prefix, root, suffix. Null or empty parts are
        /// skipped, so no doubled separator appears. With prefix "P", an empty root, suffix "01"
        /// and separator "_", the result is "P_01". When all three are empty, it falls back to
        /// DefaultTag.
        /// </summary>
        public string FormattedTag
        {
            get
            {
                List<string> elements = new List<string>();

                if (!string.IsNullOrEmpty(Prefix))
                {
                    elements.Add(Prefix);
                }

                if (!string.IsNullOrEmpty(Root))
                {
                    elements.Add(Root);
                }

                if (!string.IsNullOrEmpty(Suffix))
                {
                    elements.Add(Suffix);
                }

                if (!elements.Any())
                {
                    return DefaultTag;
                }

                // string.Join treats a null Separator as empty, so the parts are then concatenated
                // directly.
                return string.Join(Separator, elements);
            }

        }
        #endregion

        #region Methods
        protected void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
        #endregion
    }
}
