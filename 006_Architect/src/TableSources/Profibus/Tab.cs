/*
 * Builds the rows of a Profibus table for the selected controller, one Item per non-redundancy
 * module of each Remote device connected to the controller's Profibus networks. UngroupedRows
 * rebuilds that list and chains each item's values from the item before it. GroupedRows starts a
 * background load that copies those rows one at a time into SourceRows through the UI dispatcher,
 * and the CollectionViewSource groups them by Network. While IsLoadingRowsAsync is set, the rows
 * are not rebuilt and the ListChanged handler does nothing. After loading, an edit to SourceRows
 * recomputes values from the changed index to the end.
 */
namespace Architect.TableSources.Profibus
{
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Linq;
    using System.Threading;
    using System.Windows;
    using System.Windows.Data;
    using Architect.ArchitectureLevels;
    using Architect.FrameworkExtensions.Objects;

    public class Tab : TabBase
    {
        public List<Item> UngroupedRows
        {
            get
            {
                // Rows exist only when a Controller is selected; any other selection gets a fresh
                // empty list.
                if (ArchitectApplication.Instance.ActiveProject.ArchitectureLevelsSegment.SelectedDevice is Controller controller)
                {
                    // During an async load the cached list is returned unchanged, so rows are not
                    // rebuilt while they are being copied into SourceRows.
                    if (!this.IsLoadingRowsAsync)
                    {
                        controller.UpdateFieldbusesAllocations();
                        controller.UpdateConnectedDevicesChannels();

                        // Example: a Remote with modules A, a redundancy module R and B yields two
                        // items, A and B, both tied to that Remote's PrimarySlave; devices that
                        // are not Remote are dropped.
                        IEnumerable<Item> profibusItems =
                            controller.ProfibusNetworks
                                .SelectMany(module => module.GetConnectedDevices(), (module, connectedDevice) => (module, connectedDevice))
                                .Where(c => c.connectedDevice is Remote)
                                .Select(c => (c, remote: c.connectedDevice as Remote))
                                .SelectMany(c => c.remote.Modules, (c, remoteModule) => (c, remoteModule))
                                .Where(c => !c.remoteModule.IsRedundancyModule)
                                .Select(c =>
                                    new Item
                                    {
                                        MasterModule = c.Item1.c.module,
                                        SlaveConnection = c.Item1.remote.PrimarySlave,
                                        RemoteModule = c.remoteModule
                                    });

                        this.ungroupedRows = new List<Item>(profibusItems);

                        // The first item is initialized on its own and each later item derives
                        // from its predecessor, so the query's order matters.
                        if (this.ungroupedRows.Any())
                        {
                            this.ungroupedRows[0].InitializeFirstItemValues();

                            for (int i = 1; i < this.ungroupedRows.Count; i++)
                            {
                                this.ungroupedRows[i].UpdateItemValues(this.ungroupedRows[i - 1]);
                            }
                        }

                        this.ProcessItemsIdsAndProperties(this.ungroupedRows.ToList<ItemBase>());
                    }

                    return this.ungroupedRows;
                }

                return new List<Item>();
            }
        }

        public ExtendedBindingList<Item> SourceRows
        {
            get
            {
                if (this.sourceRows == null)
                {
                    this.sourceRows = new ExtendedBindingList<Item>();
                    this.sourceRows.ListChanged += this.ProfibusItems_ListChanged;
                }

                return this.sourceRows;
            }
        }

        public object GroupedRows
        {
            get
            {
                // Reading UngroupedRows here also rebuilds it unless a load is running.
                if (this.UngroupedRows.Any())
                {
                    if (this.IsLoadingRowsAsync)
                    {
                        // A later read during the load gets the view that is being filled.
                        return this.groupedRows.View;
                    }

                    if (this.groupedRows.Source == null)
                    {
                        this.groupedRows.Source = this.SourceRows;
                    }

                    if (!this.groupedRows.GroupDescriptions.Any())
                    {
                        this.groupedRows.GroupDescriptions.Add(new PropertyGroupDescription("Network"));
                    }

                    // The flag is set before the load starts, so reads from the PropertyChanged
                    // calls raised during loading return the view instead of starting another
                    // load; this first call returns an empty list.
                    this.IsLoadingRowsAsync = true;
                    AsyncProvider.Run(this.LoadRowsAsync);
                    return new List<Item>();
                }

                return new List<Item>();
            }
        }

        private void LoadRowsAsync()
        {
            // SourceRows feeds the UI, so every change goes through the dispatcher, and
            // PropertyChanged after each added row makes the binding read GroupedRows again.
            Application.Current.Dispatcher.Invoke(() => this.SourceRows.Clear());
            Thread.Sleep(50);

            foreach (Item profibusItem in this.ungroupedRows)
            {
                Application.Current.Dispatcher.Invoke(() => this.SourceRows.Add(profibusItem));
                Application.Current.Dispatcher.Invoke(() => this.OnPropertyChanged(nameof(this.GroupedRows)));
                Thread.Sleep(1);
            }

            // Rows added during the load skip the ListChanged recomputation because their values
            // were already chained in UngroupedRows.
            this.IsLoadingRowsAsync = false;
        }

        private void ProfibusItems_ListChanged(object sender, ListChangedEventArgs e)
        {
            int newIndex = e.NewIndex;

            // The flag stops re-entry if updating items raises ListChanged again; events with a
            // negative index are ignored.
            if (this.isRunningListUpdate || this.IsLoadingRowsAsync || newIndex < 0)
            {
                return;
            }

            this.isRunningListUpdate = true;

            if (newIndex == 0)
            {
                this.sourceRows[0].InitializeFirstItemValues();
            }

            // Example: with six rows and a change at index 3, rows 3 to 5 are recomputed; a change
            // at 0 reinitializes row 0 and then recomputes rows 1 to 5.
            for (int i = System.Math.Max(newIndex, 1); i < this.sourceRows.Count; i++)
            {
                this.sourceRows[i].UpdateItemValues(this.sourceRows[i - 1]);
            }

            this.isRunningListUpdate = false;
        }

        private readonly CollectionViewSource groupedRows = new CollectionViewSource();
        private List<Item> ungroupedRows;
        private ExtendedBindingList<Item> sourceRows;
        private bool isRunningListUpdate;
    }
}
