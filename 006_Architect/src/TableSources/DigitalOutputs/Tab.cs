/*
 * Lists the digital output channels of remote devices on the selected controller's Profibus
 * networks as grid rows, grouped by network, and fills the grid one row at a time. UngroupedRows
 * rebuilds the item list from the controller. GroupedRows configures the view source, sets
 * IsLoadingRowsAsync and passes LoadRowsAsync to AsyncProvider.Run. LoadRowsAsync copies rows into
 * SourceRows on the dispatcher and raises a GroupedRows change after each one. IsLoadingRowsAsync
 * is the shared flag that stops rebuilds and restarts until the copy ends.
 */
namespace Architect.TableSources.DigitalOutputs
{
    using Architect.ArchitectureLevels;
    using Architect.ArchitectureLevels.DeviceComponents;
    using Architect.Enums;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Linq;
    using System.Windows;
    using System.Windows.Data;

    /// <summary>
    /// Represents a grid.
    /// </summary>
    public class Tab : TabBase
    {
        private readonly CollectionViewSource groupedRows = new CollectionViewSource();

        private List<Item> ungroupedRows;

        private ObservableCollection<Item> sourceRows;

        /// <summary>
        /// Gets the ungrouped grid rows.
        /// </summary>
        /// <value>
        /// The ungrouped grid rows.
        /// </value>
        public List<Item> UngroupedRows
        {
            get
            {
                if (ArchitectApplication.Instance.ActiveProject.ArchitectureLevelsSegment.SelectedDevice is Controller controller)
                {
                    if (!IsLoadingRowsAsync)
                    {
                        // Channels and addresses are refreshed first, so the query and the address
                        // columns read current controller data.
                        controller.UpdateConnectedDevicesChannels();
                        controller.FillVariablesAdresses();

                        // Yields one Item per digital output channel of each non-redundancy module
                        // of every connected Remote; for example, two remotes with one 8-channel
                        // output module each give 16 rows.
                        var items = from module in controller.ProfibusNetworks
                                    from connectedDevice in module.GetConnectedDevices()
                                    where connectedDevice is Remote
                                    let remote = connectedDevice as Remote
                                    from remoteModule in remote.Modules
                                    where !remoteModule.IsRedundancyModule
                                    from channel in remoteModule.Channels
                                    where channel.ChannelType == IOChannelType.DigitalOutput
                                    select new Item
                                    {
                                        MasterModule = module,
                                        SlaveConnection = remote.PrimarySlave,
                                        RemoteModule = remoteModule,
                                        IOChannel = channel
                                    };

                        ungroupedRows = new List<Item>(items);
                        ProcessItemsIdsAndProperties(ungroupedRows.ToList<ItemBase>());
                    }

                    // While loading, the cached list is returned without a rebuild, so
                    // LoadRowsAsync keeps iterating the same list.
                    return ungroupedRows;
                }

                // With no controller selected the list is empty, so GroupedRows starts no load.
                return new List<Item>();
            }
        }

        /// <summary>
        /// Gets the source grid rows.
        /// </summary>
        /// <value>
        /// The source grid rows.
        /// </value>
        public ObservableCollection<Item> SourceRows
        {
            get
            {
                if (sourceRows == null)
                {
                    sourceRows = new ObservableCollection<Item>();
                }

                return sourceRows;
            }
        }

        /// <summary>
        /// Gets the grouped grid rows.
        /// </summary>
        /// <value>
        /// The grouped grid rows.
        /// </value>
        public object GroupedRows
        {
            get
            {
                if (UngroupedRows.Any())
                {
                    // Each change raised by LoadRowsAsync re-reads this getter, which then hands
                    // back the view that is being filled.
                    if (IsLoadingRowsAsync)
                    {
                        return groupedRows.View;
                    }

                    // Source and grouping are set only once, so repeated reads do not add
                    // duplicate groupings by Network.
                    if (groupedRows.Source == null)
                    {
                        groupedRows.Source = SourceRows;
                    }

                    if (!groupedRows.GroupDescriptions.Any())
                    {
                        groupedRows.GroupDescriptions.Add(new PropertyGroupDescription(nameof(Item.Network)));
                    }

                    IsLoadingRowsAsync = true;
                    AsyncProvider.Run(LoadRowsAsync);
                }

                // The first read returns an empty list, and rows then arrive through the view as
                // LoadRowsAsync adds them.
                return new List<Item>();
            }
        }

        private void LoadRowsAsync()
        {
            // SourceRows backs the view, so it is only changed through the UI dispatcher.
            Application.Current.Dispatcher.Invoke(() =>
            {
                SourceRows.Clear();
            });

            foreach (var item in ungroupedRows)
            {
                Application.Current.Dispatcher.Invoke(() =>
                {
                    SourceRows.Add(item);
                });

                Application.Current.Dispatcher.Invoke(() =>
                {
                    OnPropertyChanged(nameof(GroupedRows));
                });

                System.Threading.Thread.Sleep(1);
            }

            // Clearing the flag lets the next read of UngroupedRows rebuild the rows and lets
            // GroupedRows start a new load.
            IsLoadingRowsAsync = false;
        }
    }
}
