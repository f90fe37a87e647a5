/*
 * Collapsible tag-management grid whose row selection is kept in step with the network topology's
 * SelectedItem. Show subscribes to topology changes and to the tag view tab's property changes,
 * makes the panel visible and notifies the table; Hide removes the same two handlers and collapses
 * the panel. When row loading finishes, the topology's selected item is selected in the grid. When
 * the user selects cells from a single row, that row's network item becomes the topology selection
 * and filters the DTM catalog.
 */
using System;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using FdtCore.Project;

namespace Architect.CustomControls
{
    /// <summary>
    ///     Interaction logic for DtmTagManagement.xaml
    /// </summary>
    public partial class DtmTagManagement : ICollapsibleControl
    {
        public DtmTagManagement()
        {
            InitializeComponent();
        }

        public void Show()
        {
            // Returning early when the panel is already visible keeps the two handlers from being
            // attached a second time.
            if (Visibility.Equals(Visibility.Visible)) return;

            FdtFrame.ProjectEnvironment.NetworkTopology.TopologyChanged += NetworkTopology_TopologyChanged;
            TableSources.TagManagement.TagManagementView.Instance.Tab.PropertyChanged += NetworkTopology_PropertyChanged;

            Visibility = Visibility.Visible;

            ArchitectApplication.Instance.ShowTagManagement = true;

            TableSources.TagManagement.TagManagementView.Instance.NotifyTable();
        }

        public void Hide()
        {
            // With no topology there is nothing to unsubscribe, and the panel also stays visible
            // in that case.
            if (FdtFrame.ProjectEnvironment?.NetworkTopology == null) return;

            FdtFrame.ProjectEnvironment.NetworkTopology.TopologyChanged -= NetworkTopology_TopologyChanged;
            TableSources.TagManagement.TagManagementView.Instance.Tab.PropertyChanged -= NetworkTopology_PropertyChanged;

            ArchitectApplication.Instance.ShowTagManagement = false;

            Visibility = Visibility.Collapsed;
        }

        private void SetSelectedItem(NetworkItem selectedItem)
        {
            if (selectedItem == null) return;

            // Reads the grid rows and sets the grid selection on the UI thread, since the
            // property-changed event may come from another thread.
            AsyncProvider.RunInUIThread(() =>
            {
                // Linear scan of the grid rows; the first row whose NetworkItem equals the
                // selected item is selected, and the loop stops.
                foreach (TableSources.TagManagement.Item item in NetworkItems.Items)
                {
                    if (!selectedItem.Equals(item.NetworkItem)) continue;

                    NetworkItems.SelectedItem = item;

                    break;
                }
            });
        }

        private void NetworkTopology_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Acts only when IsLoadingRowsAsync changes and is now false, so the selection is
            // applied once the rows it searches have been loaded.
            if (e.PropertyName != nameof(TableSources.TagManagement.TagManagementView.Instance.Tab.IsLoadingRowsAsync) || TableSources.TagManagement.TagManagementView.Instance.Tab.IsLoadingRowsAsync) return;

            SetSelectedItem(FdtFrame.ProjectEnvironment.NetworkTopology.SelectedItem);
        }

        private void NetworkTopology_TopologyChanged(object sender, EventArgs e)
        {
            TableSources.TagManagement.TagManagementView.Instance.NotifyTable();
        }

        private void DtmTagManagement_SelectedItemChanged(object sender, SelectedCellsChangedEventArgs e)
        {
            // Selection changes raised while rows are still loading are not pushed to the
            // topology.
            if (FdtFrame.ProjectEnvironment == null || TableSources.TagManagement.TagManagementView.Instance.Tab.IsLoadingRowsAsync) return;

            // A selection of three cells in one row gives one distinct item and selects that row's
            // item; cells spread over two rows, or no cells, give null and clear the topology
            // selection.
            var item = NetworkItems.SelectedCells.Select(c => c.Item).Distinct().Count() == 1
                ? NetworkItems.SelectedCells.First().Item as TableSources.TagManagement.Item
                : null;

            // When the row already matches the topology selection, the topology, the catalog
            // filter and the menu are left untouched.
            if (item != null && ((NetworkItem) item.NetworkItem).Equals(FdtFrame.ProjectEnvironment.NetworkTopology.SelectedItem)) return;

            FdtFrame.ProjectEnvironment.NetworkTopology.SelectedItem = item?.NetworkItem;

            TableSources.DtmCatalog.CatalogView.Instance.Filter(item?.NetworkItem);

            // Menu items are re-validated after the selection has changed.
            ActiveProjectWindow.Instance.ValidateMenu();
        }
    }
}
