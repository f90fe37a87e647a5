using System.ComponentModel;

namespace Architect.TableSources.DtmCatalog
{
    /// <summary>
    /// The DTM catalogue as the catalogue control shows it: the whole catalogue while no network
    /// item is selected, else the DTMs the selected item can host.
    /// </summary>
    public class CatalogView : INotifyPropertyChanged
    {
        private static CatalogView instance;

        private readonly Tab catalogTab = new Tab();

        private readonly FilteredTab filteredTab = new FilteredTab();

        private Tab selectedView;

        private CatalogView()
        {
            selectedView = catalogTab;
        }

        public event PropertyChangedEventHandler PropertyChanged;

        public static CatalogView Instance => instance ?? (instance = new CatalogView());

        public Tab SelectedView
        {
            get
            {
                return selectedView;
            }

            private set
            {
                selectedView = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(SelectedView)));
            }
        }

        /// <summary>
        /// Shows what the selected network item can host (the project's selection, which the
        /// callers set first), or the whole catalogue when none is selected.
        /// </summary>
        public void Filter(object selectedItem)
        {
            if (selectedItem == null)
            {
                SelectedView = catalogTab;
            }
            else
            {
                filteredTab.UpdateSupported();
                SelectedView = filteredTab;
            }

            SelectedView.NotifyTabContent();
        }

        /// <summary>
        /// Reads the catalogue again, as after an update: both views start from its first group.
        /// </summary>
        public void ResetView()
        {
            filteredTab.UpdateSupported();
            catalogTab.Reset();
            filteredTab.Reset();
        }
    }
}
