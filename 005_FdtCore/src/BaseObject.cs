using System.ComponentModel;
using System.Windows;

namespace FdtCore
{
    /// <summary>
    /// Provides a helper to automatically raise PropertyChanged event for all derived classes.
    /// </summary>
    public class BaseObject : INotifyPropertyChanged
    {
        #region Methods
        /// <summary>
        /// Fires the PropertyChanged event automatically.
        /// </summary>
        /// <param name="name">Name of the property with changed value.</param>
        protected virtual void OnPropertyChanged(string name)
        {
            // The event is raised on the UI thread. Without a running WPF Application it is not
            // raised at all.
            AsyncProvider.RunInUIThread(() =>
            {
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
            });
        }
        #endregion
        #region Events

        /// <summary>
        /// Event to raise changes on property values.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;
        #endregion
    }
}
