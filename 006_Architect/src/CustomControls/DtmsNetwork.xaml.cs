/*
 * Collapsible tree panel of the network topology whose selection is kept in step with the
 * topology's SelectedItem. A tree selection change writes the new item to the topology, filters
 * the DTM catalog and re-validates the menu. Show pushes the topology's current selection back
 * into the tree by walking the item containers recursively. Only items that already have a
 * generated container are visited, because ContainerFromItem returns null for the others, so they
 * are skipped along with their children.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using FdtCore.Project;
using ToggleButton = System.Windows.Controls.Primitives.ToggleButton;

namespace Architect.CustomControls
{
    /// <summary>
    ///     Interaction logic for DtmsNetwork.xaml
    /// </summary>
    public partial class DtmsNetwork : ICollapsibleControl
    {
        public DtmsNetwork() { InitializeComponent(); }

        public void ResetSelectedItem()
        {
            // When the tree's SelectedItem is itself a TreeViewItem it is cleared directly;
            // otherwise its container has to be searched for.
            if (NetworkTree.SelectedItem is TreeViewItem item)
            {
                item.IsSelected = false;
                return;
            }

            if (NetworkTree.SelectedItem is NetworkItem selectedItem) DeselectItem(selectedItem, NetworkTree.Items, NetworkTree.ItemContainerGenerator);
        }

        public void Show()
        {
            ArchitectApplication.Instance.ShowNetworkTopology = true;
            Visibility = Visibility.Visible;

            if (FdtFrame.ProjectEnvironment?.NetworkTopology != null)
                SetSelectedItem(FdtFrame.ProjectEnvironment.NetworkTopology.SelectedItem, NetworkTree.Items, NetworkTree.ItemContainerGenerator);
        }

        public void Hide()
        {
            ArchitectApplication.Instance.ShowNetworkTopology = false;
            Visibility = Visibility.Collapsed;
        }

        /// <summary>
        /// Depth-first search. A matching child is deselected and not descended into, and the
        /// search goes on with its siblings.
        /// </summary>
        private static void DeselectItem(NetworkItem selectedItem, ItemCollection items, ItemContainerGenerator itemContainerGenerator)
        {
            if (items == null || itemContainerGenerator == null) return;

            foreach (var child in items)
            {
                if (!(itemContainerGenerator.ContainerFromItem(child) is TreeViewItem childItem)) continue;

                if (child.Equals(selectedItem))
                {
                    childItem.IsSelected = false;

                    continue;
                }

                DeselectItem(selectedItem, childItem.Items, childItem.ItemContainerGenerator);
            }
        }

        private static TreeViewItem GetParentItem(object sender) => (sender as ToggleButton)?.TemplatedParent as TreeViewItem;

        /// <summary>
        /// The return after a match ends only the current level, so the caller's loop goes on with
        /// later siblings.
        /// </summary>
        private void SetSelectedItem(NetworkItem selectedItem, ItemCollection items, ItemContainerGenerator itemContainerGenerator)
        {
            if (selectedItem == null)
            {
                // A null topology selection clears whatever the tree has selected.
                ResetSelectedItem();
                return;
            }

            foreach (var child in items)
            {
                if (!(itemContainerGenerator.ContainerFromItem(child) is TreeViewItem childItem)) continue;

                if (child.Equals(selectedItem))
                {
                    childItem.IsSelected = true;
                    return;
                }

                SetSelectedItem(selectedItem, childItem.Items, childItem.ItemContainerGenerator);
            }
        }

        private void NetworkTree_SelectedItemChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
        {
            // A new value that is not a NetworkItem sets the topology selection to null, while the
            // catalog filter still receives the raw value.
            if (FdtFrame.ProjectEnvironment != null) FdtFrame.ProjectEnvironment.NetworkTopology.SelectedItem = e.NewValue as NetworkItem;

            TableSources.DtmCatalog.CatalogView.Instance.Filter(e.NewValue);

            ActiveProjectWindow.Instance.ValidateMenu();
        }

        /// <summary>
        /// Clicking the expander toggle selects the TreeViewItem whose template contains the
        /// button.
        /// </summary>
        private void ToggleButton_Click(object sender, RoutedEventArgs e) { GetParentItem(sender).IsSelected = true; }
    }
}
