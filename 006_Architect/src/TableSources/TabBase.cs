using System.Collections.Generic;
using System.ComponentModel;

namespace Architect.TableSources
{
    /// <summary>
    /// Base of the tables: the grid binds to a tab's rows, its loading state and its row header
    /// width.
    /// </summary>
    public class TabBase : INotifyPropertyChanged
    {
        private bool isLoadingRowsAsync;

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// True while the rows are being added to the grid in the background; each change is
        /// raised, so views know when the rows are complete.
        /// </summary>
        public bool IsLoadingRowsAsync
        {
            get
            {
                return isLoadingRowsAsync;
            }

            set
            {
                isLoadingRowsAsync = value;
                OnPropertyChanged(nameof(IsLoadingRowsAsync));
            }
        }

        public double RowHeaderWidth { get; set; } = RowHeaderDefinitions.GetRowHeaderWidth(0);

        public bool CanUserAddRows { get; set; }

        public bool CanUserDeleteRows { get; set; }

        /// <summary>
        /// Makes the grid read the rows again, which rebuilds them from the model.
        /// </summary>
        public void NotifyTabContent()
        {
            OnPropertyChanged("GroupedRows");
        }

        /// <summary>
        /// Numbers the rows from 0 in their order and gives them the header width that fits the
        /// number of rows.
        /// </summary>
        protected void ProcessItemsIdsAndProperties(List<ItemBase> items)
        {
            RowHeaderWidth = RowHeaderDefinitions.GetRowHeaderWidth(items.Count);

            int id = 0;
            foreach (ItemBase item in items)
            {
                item.Id = id++;
                item.RowHeaderWidth = RowHeaderWidth;
            }

            OnPropertyChanged(nameof(RowHeaderWidth));
        }

        protected void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
