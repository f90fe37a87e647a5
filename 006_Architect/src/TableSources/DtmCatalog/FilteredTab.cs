/*
 * Builds the rows of a catalog tab that lists only those entries of the selected group that appear
 * in a filter set. UpdateSupported picks the filter from the current network selection. The
 * UngroupedRows getter matches the group's entries against that filter by name and version.
 * LoadRowsAsync then copies the cached rows into SourceRows one at a time on the UI thread.
 */
using Architect.Interfaces;
using Architect.Properties;
using FdtCore.Catalog;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;

namespace Architect.TableSources.DtmCatalog
{
    public class FilteredTab : Tab
    {
        /// <summary>
        /// Cache built by the UngroupedRows getter and the list LoadRowsAsync walks, so the getter
        /// must run before loading starts; while loading it is returned as is and never reassigned.
        /// </summary>
        private List<Item> ungroupedRows;

        public override List<Item> UngroupedRows
        {
            get
            {
                if (ArchitectApplication.Instance.ActiveProject == null || !ArchitectApplication.Instance.ShowDtmCatalog || SelectedGroup == null)
                {
                    return new List<Item>();
                }

                if (!IsLoadingRowsAsync)
                {
                    // Pairs every entry of every subgroup with every filter entry and keeps pairs
                    // whose Name and Version match exactly and case-sensitively; an entry matching
                    // two filter entries yields two rows.
                    var items = SelectedGroup.SubGroups.SelectMany(
                            subGroup => subGroup.Items,
                            (subGroup, device) => new { subGroup, device })
                            .SelectMany(c => FilteredItems, (c, supported) => new { c, supported  })
                            .Where(c => c.c.device.Name.Equals(c.supported.Name, StringComparison.InvariantCulture) && c.c.device.Version.Equals(c.supported.Version, StringComparison.InvariantCulture))
                            .Select(c => new Item { SubGroup = c.c.subGroup, CatalogEntry = c.c.device });

                    ungroupedRows = new List<Item>(items);

                    // Process the Type Identifiers to display them in the Name instead of the Internal Name
                    ProcessItemsIdsAndProperties(ungroupedRows.ToList<ItemBase>());
                }

                return ungroupedRows;
            }
        }

        private IEnumerable<CatalogEntry> FilteredItems { get; set; }

        public void UpdateSupported()
        {
            // With no catalog or the catalog hidden, the previous filter stays in place.
            if ( FdtFrame.Catalog == null || !ArchitectApplication.Instance.ShowDtmCatalog )
            {
                return;
            }

            FdtCore.Project.NetworkItem selectedNetworkItem = FdtFrame.ProjectEnvironment?.NetworkTopology?.SelectedItem;

            // No selection gives the communication DTMs, an instrument gives none, an environment
            // node gives what the frame project supports, and any other node gives what its list
            // item supports.
            if ( selectedNetworkItem == null )
            {
                FilteredItems = FdtFrame.Catalog.CommunicationDtms;
                return;
            }
            else if ( selectedNetworkItem.IsInstrument )
            {
                FilteredItems = Enumerable.Empty<CatalogEntry>();
                return;
            }

            if ( selectedNetworkItem.IsEnvironmentNode )
            {
                FilteredItems = FdtFrame.Catalog.GetSupportedByEnvironment( FdtFrame.ProjectEnvironment.FrameProject );
                return;
            }

            FilteredItems = FdtFrame.Catalog.GetSupportedDtms( selectedNetworkItem.ListItem );
        }

        protected override void LoadRowsAsync()
        {
            // Wait for the rest of the tables to finish and the selection changed to propagate before cleaning
            WaitToStartLoading();

            AsyncProvider.RunInUIThread(() => { SourceRows.Clear(); });

            foreach (Item item in ungroupedRows)
            {
                // Each row gets its own UI-thread add and GroupedRows notification, with a 1 ms
                // pause between rows, so the table fills step by step.
                AsyncProvider.RunInUIThread(() => { SourceRows.Add(item); });

                AsyncProvider.RunInUIThread(() => { OnPropertyChanged("GroupedRows"); });

                System.Threading.Thread.Sleep(1);
            }

            FinishLoading();
        }
    }
}
