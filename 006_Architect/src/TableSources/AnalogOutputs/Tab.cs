/*
 * Builds the analog output table for the controller selected in the active project and feeds it to
 * a grouped grid view. UngroupedRows rebuilds one Item per analog output channel of each remote
 * connected to the controller's Profibus networks. GroupedRows binds a CollectionViewSource over
 * SourceRows, grouped by the Network column. It then sets IsLoadingRowsAsync and starts
 * LoadRowsAsync in the background. LoadRowsAsync copies the rows into SourceRows one at a time on
 * the UI dispatcher. While the flag is set, neither property rebuilds or restarts anything.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Data;
using Architect.ArchitectureLevels;
using Architect.ArchitectureLevels.DeviceComponents;
using Architect.Enums;

namespace Architect.TableSources.AnalogOutputs
{
    public class Tab : TabBase
    {
        /// <summary>
        /// Last built rows; while a load is running, this list is returned unchanged instead of
        /// being rebuilt.
        /// </summary>
        private List<Item> ungroupedRows;
        private ObservableCollection<Item> sourceRows;
        public List<Item> UngroupedRows
        {
            get
            {
                if (ArchitectApplication.Instance.ActiveProject.ArchitectureLevelsSegment.SelectedDevice is Controller controller)
                {
                    if (!IsLoadingRowsAsync)
                    {
                        // Run before the query so the channels and variable addresses it reads are
                        // current.
                        controller.UpdateConnectedDevicesChannels();
                        controller.FillVariablesAdresses();

                        // All channels of one remote are given the remote's PrimarySlave as their
                        // slave connection.
                        var items =
                        from networkModule in controller.ProfibusNetworks
                        from connectedDevice in networkModule.GetConnectedDevices()
                        where connectedDevice is Remote
                        let remote = connectedDevice as Remote
                        from remoteModule in remote.Modules
                        where !remoteModule.IsRedundancyModule && !remoteModule.IsVirtual
                        from channel in remoteModule.Channels
                        where channel.ChannelType == IOChannelType.AnalogOutput
                        select new Item
                        {
                            MasterModule = networkModule,
                            SlaveConnection = remote.PrimarySlave,
                            RemoteModule = remoteModule,
                            IOChannel = channel as IOChannelAnalog
                        };

                        ungroupedRows = new List<Item>(items);

                        ProcessItemsIdsAndProperties(ungroupedRows.ToList<ItemBase>());
                    }

                    return ungroupedRows;
                }
                else
                {
                    return new List<Item>();
                }
            }
        }

        private readonly CollectionViewSource groupedRows = new CollectionViewSource();
        public ObservableCollection<Item> SourceRows
        {
            get
            {
                if (sourceRows == null)
                    sourceRows = new ObservableCollection<Item>();

                return sourceRows;
            }
        }
        public object GroupedRows
        {
            get
            {
                // Reading UngroupedRows here rebuilds the rows whenever no load is in progress.
                if (UngroupedRows.Any())
                {
                    // During a load, each GroupedRows notification raised by LoadRowsAsync lands
                    // here and receives the live view.
                    if (IsLoadingRowsAsync)
                        return groupedRows.View;

                    if (groupedRows.Source == null) groupedRows.Source = SourceRows;

                    if (!groupedRows.GroupDescriptions.Any()) groupedRows.GroupDescriptions.Add(new PropertyGroupDescription("Network"));
                    
                    // Set before the worker starts, so reads of GroupedRows made while the copy
                    // runs do not start a second load.
                    IsLoadingRowsAsync = true;

                    AsyncProvider.Run(LoadRowsAsync);

                    // The first read yields an empty list; the populated view is delivered through
                    // the later notifications.
                    return new List<Item>();
                }
                else
                {
                    return new List<Item>();
                }
            }
        }
        private void LoadRowsAsync()
        {
            // ObservableCollection changes bound to WPF must happen on the UI thread, and Invoke
            // waits until each change is done.
            Application.Current.Dispatcher.Invoke(delegate { SourceRows.Clear(); });
            foreach (var item in ungroupedRows)
            {
                Application.Current.Dispatcher.Invoke(delegate { SourceRows.Add(item); });
                Application.Current.Dispatcher.Invoke(delegate { OnPropertyChanged(nameof(GroupedRows)); });

                Thread.Sleep(1);
            }

            // Clearing the flag lets the next UngroupedRows read rebuild the list.
            IsLoadingRowsAsync = false;
        }
    }
}
