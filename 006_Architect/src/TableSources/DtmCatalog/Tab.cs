#region Using directives

using FdtCore.Catalog;
using Architect.BaseObjects;
using Architect.Properties;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Windows.Data;

#endregion

namespace Architect.TableSources.DtmCatalog
{
    public class Tab : TabBase
    {
        #region Fields

        private readonly CollectionViewSource groupedRows = new CollectionViewSource();
        private List<Item> ungroupedRows;
        private System.Collections.ObjectModel.ObservableCollection<Item> sourceRows;

        private CatalogEntry selectedItem;
        private CatalogGroup selectedGroup;

        #endregion

        #region Properties

        public CatalogEntry SelectedItem
        {
            get => selectedItem;
            set
            {
                // A null value is ignored, so the last selected entry is kept when the grid clears
                // its selection.
                if (value != null)
                {
                    selectedItem = value;
                }
            }
        }

        public CatalogGroup SelectedGroup
        {
            get => selectedGroup;
            set
            {
                selectedGroup = value;
                if (selectedGroup != null)
                {
                    // Set the group filters.
                    SetGroupFilters();
                    OnPropertyChanged(nameof(SelectedGroup));

                    // Update the view (might be null on startup).
                    // Only update, if we directly changed something (not the table source).
                    // Not very pretty, but functional.
                    if (!IsRunningAsyncTask && ArchitectApplication.Instance.ShowDtmCatalog)
                    {
                        NotifyTabContent();
                    }
                }
            }
        }

        public bool IsRunningAsyncTask => IsLoadingRowsAsync || Catalog?.IsUpdateRunning == true;

        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Performance", "CA1822:MarkMembersAsStatic", Justification = "We use this property in a xaml binding.")]
        public FdtCore.Catalog.DtmsCatalog Catalog => FdtFrame.Catalog;

        public IList<Filter> GroupFilters { get; private set; }

        public virtual List<Item> UngroupedRows
        {
            get
            {
                if (ArchitectApplication.Instance.ActiveProject != null && ArchitectApplication.Instance.ShowDtmCatalog && SelectedGroup != null)
                {
                    // While a load is running, the cached list is returned instead of being
                    // rebuilt. LoadRowsAsync enumerates ungroupedRows, so rebuilding it here would
                    // swap the list under that loop.
                    if (!IsLoadingRowsAsync)
                    {
                        // Flattens the selected group into one row per entry, each tagged with its
                        // subgroup. A group with two subgroups of 3 and 2 entries gives 5 rows.
                        var subRows = SelectedGroup.SubGroups.SelectMany(subGroup => subGroup.Items, (subGroup, device) => new Item { SubGroup = subGroup, CatalogEntry = device });
                        ungroupedRows = new List<Item>(subRows);
                        ProcessItemsIdsAndProperties(ungroupedRows.ToList<ItemBase>());
                    }

                    return ungroupedRows;
                }

                return new List<Item>();
            }
        }

        public System.Collections.ObjectModel.ObservableCollection<Item> SourceRows => sourceRows ?? (sourceRows = new System.Collections.ObjectModel.ObservableCollection<Item>());

        public object GroupedRows
        {
            get
            {
                // Reading this property starts a background load and returns an empty list for
                // now. The view is filled as LoadRowsAsync adds rows, so each read while no load
                // is running starts a new full reload.
                if (UngroupedRows.Any())
                {
                    if (IsLoadingRowsAsync)
                    {
                        return groupedRows.View;
                    }

                    // The source is assigned only once. Later loads refill the same SourceRows
                    // collection rather than replacing it.
                    if (groupedRows.Source == null)
                    {
                        groupedRows.Source = SourceRows;
                    }

                    // The grouping by subgroup name is added only once, so repeated reads do not
                    // stack duplicate group levels.
                    if (!groupedRows.GroupDescriptions.Any() && ArchitectApplication.Instance.ShowDtmCatalog)
                    {
                        groupedRows.GroupDescriptions.Add(new PropertyGroupDescription(nameof(Item.SubGroupName)));
                    }

                    // This flag has to be set before the load is queued. The property-changed
                    // notifications raised during loading make the binding read GroupedRows again,
                    // and with the flag set those reads return the view instead of starting
                    // another load.
                    SetIsLoadingRows(true);
                    AsyncProvider.Run(LoadRowsAsync);
                }

                return new List<Item>();
            }
        }

        #endregion

        #region Public Methods

        public void Reset()
        {
            // With no catalog there is nothing to show and the current selection is left
            // unchanged.
            if (Catalog == null)
            {
                return;
            }

            OnPropertyChanged(nameof(Catalog));
            if (Catalog.Groups.Any())
            {
                // Setting the property, not the field, rebuilds the filters and may refresh the
                // tab.
                SelectedGroup = Catalog.Groups.First();
            }
        }

        public void SetGroupFilters()
        {
            if (SelectedGroup == null)
            {
                return;
            }

            var filters = new List<Filter>();
            foreach (var subGroup in SelectedGroup.SubGroups)
            {
                if (subGroup.Items.Any())
                {
                    // One filter per non-empty subgroup, all starting disabled. Empty subgroups
                    // get no filter and so can never be toggled.
                    filters.Add(new Filter(subGroup.Name, false));
                }
            }

            GroupFilters = filters;
            OnPropertyChanged(nameof(GroupFilters));
        }

        /// <summary>
        /// Filter the sourceRows based on the UngroupedRows.
        /// </summary>
        public void FilterGroups()
        {
            // If at least one filter is enabled, only rows of enabled subgroups are shown. If none
            // is enabled, the else branch treats that as showing every row.
            if (GroupFilters.Any(group => group.Enabled))
            {
                SetIsLoadingRows(true);
                AsyncProvider.Run(() =>
                {
                    // Wait to let the UI update before loading.
                    WaitToStartLoading();

                    // First remove any sourceRows that should not be shown.
                    var rowsToRemove = GroupFilters.SelectMany(filter => SourceRows, (filter, item) => new { filter, item })
                                                   .Where(c => !c.filter.Enabled && c.item.SubGroupName.Equals(c.filter.Name, StringComparison.InvariantCulture) && SourceRows.Contains(c.item)).Select(c => c.item).ToList();
                    foreach (var item in rowsToRemove)
                    {
                        AsyncProvider.RunInUIThread(() => SourceRows.Remove(item));

                        // This is required to let the WPF binding to update. Otherwise, the UI will not update the rows.
                        Thread.Sleep(1);
                    }

                    // Then add the missing sourceRows to SourceRows.
                    var itemsToAdd = GroupFilters.SelectMany(filter => UngroupedRows, (filter, item) => new { filter, item })
                                                 .Where(c => c.filter.Enabled && c.item.SubGroupName.Equals(c.filter.Name, StringComparison.InvariantCulture) && !SourceRows.Contains(c.item)).Select(c => c.item).ToList();
                    foreach (var item in itemsToAdd)
                    {
                        // Find the first item that should be after our item.
                        var itemAfter = SourceRows.ToList().Find(searchItem => searchItem.Id > item.Id);

                        // Insert the item at the correct place.
                        if (itemAfter != null)
                        {
                            // The index is computed on the worker thread and captured by the
                            // closure. The UI-thread insert uses the position found at this
                            // moment.
                            var indexOfItemAfter = SourceRows.IndexOf(itemAfter);
                            AsyncProvider.RunInUIThread(() => SourceRows.Insert(indexOfItemAfter, item));

                            // This is required to let the WPF binding to update. Otherwise, the UI will not update the rows.
                            Thread.Sleep(1);
                        }
                        else
                        {
                            AsyncProvider.RunInUIThread(() => SourceRows.Add(item));

                            // This is required to let the WPF binding to update. Otherwise, the UI will not update the rows.
                            Thread.Sleep(1);
                        }
                    }

                    FinishLoading();
                });
            }
            else
            {
                SetIsLoadingRows(true);
                AsyncProvider.Run(() =>
                {
                    // Wait to let the UI update before loading.
                    WaitToStartLoading();

                    // The Contains check keeps rows that are already shown from being added twice.
                    var itemsToAdd = UngroupedRows.Where(item => !SourceRows.Contains(item)).ToList();
                    foreach (var item in itemsToAdd)
                    {
                        // Find the first item that should be after our item.
                        var itemAfter = SourceRows.ToList().Find(searchItem => searchItem.Id > item.Id);

                        // Insert the item at the correct place.
                        if (itemAfter != null)
                        {
                            var indexOfItemAfter = SourceRows.IndexOf(itemAfter);
                            AsyncProvider.RunInUIThread(() => SourceRows.Insert(indexOfItemAfter, item));

                            // This is required to let the WPF binding to update. Otherwise, the UI will not update the rows.
                            Thread.Sleep(1);
                        }
                        else
                        {
                            AsyncProvider.RunInUIThread(() => SourceRows.Add(item));

                            // This is required to let the WPF binding to update. Otherwise, the UI will not update the rows.
                            Thread.Sleep(1);
                        }
                    }

                    FinishLoading();
                });
            }
        }

        public void StartStopUpdate()
        {
            if (Catalog == null)
            {
                return;
            }

            if (Catalog.IsUpdateRunning)
            {
                Catalog.StopUpdate();
                // Unsubscribing on stop means a stopped update does not trigger the refresh.
                Catalog.UpdateFinished -= Catalog_UpdateFinished;
            }
            else
            {
                // Subscribing before starting ensures the finish event is not missed if the update
                // ends quickly.
                Catalog.UpdateFinished += Catalog_UpdateFinished;
                Catalog.StartUpdate();
            }
        }

        #endregion

        protected virtual void LoadRowsAsync()
        {
            // Wait to let the UI update before loading.
            WaitToStartLoading();

            AsyncProvider.RunInUIThread(() => SourceRows.Clear());

            // Iterate all rows to add to the DataGrid
            foreach (var item in ungroupedRows)
            {
                AsyncProvider.RunInUIThread(() => SourceRows.Add(item));

                // Send an update to the view so that it knows that GroupedRows has been set
                AsyncProvider.RunInUIThread(() => OnPropertyChanged(nameof(GroupedRows)));

                // This is required to let the WPF binding to update. Otherwise, the UI will not update the rows.
                Thread.Sleep(1);
            }

            FinishLoading();
        }

        protected void SetIsLoadingRows(bool isLoading)
        {
            IsLoadingRowsAsync = isLoading;
        }

        /// <summary>
        /// Locks frame operations and shows the loading note. Every call has to be paired with
        /// FinishLoading, which unlocks them again.
        /// </summary>
        protected void WaitToStartLoading()
        {
            FdtFrame.LockOperations();
            SetIsLoadingRows(true);
            LongOperationWaiter.Wait(LongOperationWaiter.LoadCatalogGuid);
            LongOperation.Instance.Update(true, LongOperationWaiter.LoadCatalogGuid, Resources.LongOperation_LoadingCatalog, 0);
        }

        protected void FinishLoading()
        {
            // Passing false with an empty message hides the note opened in WaitToStartLoading.
            LongOperation.Instance.Update(false, LongOperationWaiter.LoadCatalogGuid, "", 0);
            SetIsLoadingRows(false);
            FdtFrame.UnlockOperations();
        }

        #region EventHandling

        private void Catalog_UpdateFinished(object sender, EventArgs e)
        {
            // The handler removes itself, so each started update refreshes the view once and
            // repeated starts do not accumulate subscriptions.
            Catalog.UpdateFinished -= Catalog_UpdateFinished;

            // After update the devices may change, so reset the catalog view.
            CatalogView.Instance.ResetView();

            NotifyTabContent();
        }

        #endregion
    }
}
