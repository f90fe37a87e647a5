using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using FdtCore.Project;

namespace Architect.TableSources.TagManagement
{
    /// <summary>
    /// The DTMs of the open FDT project's topology. They are loaded in the background, and
    /// IsLoadingRowsAsync turns false once all rows are in.
    /// </summary>
    public class Tab : TabBase
    {
        /// <summary>
        /// Rows bound to the grid; changed on the UI thread only.
        /// </summary>
        public ObservableCollection<Item> Rows { get; } = new ObservableCollection<Item>();

        /// <summary>
        /// Reads the topology's DTMs again; a load already running is left to finish.
        /// </summary>
        public void LoadRows()
        {
            if (IsLoadingRowsAsync)
            {
                return;
            }

            NetworkTopology topology = FdtFrame.ProjectEnvironment?.NetworkTopology;
            List<Item> items = topology == null
                ? new List<Item>()
                : topology.Parents.Values.Select(networkItem => new Item { NetworkItem = networkItem }).ToList();
            ProcessItemsIdsAndProperties(items.ToList<ItemBase>());

            IsLoadingRowsAsync = true;
            AsyncProvider.Run(() =>
            {
                AsyncProvider.RunInUIThread(() =>
                {
                    Rows.Clear();
                    items.ForEach(Rows.Add);
                });

                IsLoadingRowsAsync = false;
            });
        }
    }
}
