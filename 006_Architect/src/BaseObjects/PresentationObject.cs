using System.ComponentModel;

namespace Architect.BaseObjects
{
    public class PresentationObject : INotifyPropertyChanged
    {
        #region Events
        public event PropertyChangedEventHandler PropertyChanged;
        #endregion

        #region Methods
        protected virtual void OnPropertyChanged(string name)
        {
            // Raised through AsyncProvider.RunInUIThread, unlike ArchitectObject, which raises on
            // the calling thread.
            AsyncProvider.RunInUIThread(() =>
            {
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
            });
        }
        #endregion

    }
}
