namespace Architect.TableSources.DigitalInputs
{
    using Architect.ArchitectureLevels;
    using Architect.Enums;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Linq;
    using System.Threading;
    using System.Windows;
    using System.Windows.Data;

    /// <summary>
    /// Digital input channels of the remote stations on the selected controller's Profibus
    /// networks, grouped by network and handed to the grid row by row in the background.
    /// </summary>
    public class Tab : TabBase
    {
        private readonly CollectionViewSource groupedRows = new CollectionViewSource();

        private List<Item> ungroupedRows;

        private ObservableCollection<Item> sourceRows;

        public List<Item> UngroupedRows
        {
            get
            {
                // Only a selected controller has rows.
                if (!(ArchitectApplication.Instance.ActiveProject.ArchitectureLevelsSegment.SelectedDevice is Controller controller))
                {
                    return new List<Item>();
                }

                // While a background load runs, the list it enumerates is kept.
                if (!IsLoadingRowsAsync)
                {
                    controller.UpdateConnectedDevicesChannels();
                    controller.FillVariablesAdresses();

                    // Redundancy and virtual modules are skipped: virtual modules get no ZENRIMEX
                    // structure, which the address columns read.
                    var items = from module in controller.ProfibusNetworks
                                from connectedDevice in module.GetConnectedDevices()
                                where connectedDevice is Remote
                                let remote = connectedDevice as Remote
                                from remoteModule in remote.Modules
                                where !remoteModule.IsRedundancyModule && !remoteModule.IsVirtual
                                from channel in remoteModule.Channels
                                where channel.ChannelType == IOChannelType.DigitalInput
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

                return ungroupedRows;
            }
        }

        public ObservableCollection<Item> SourceRows => sourceRows ?? (sourceRows = new ObservableCollection<Item>());

        /// <summary>
        /// The first read starts the background load and returns an empty list; the reads raised
        /// while it loads return the grouped view.
        /// </summary>
        public object GroupedRows
        {
            get
            {
                if (UngroupedRows.Any())
                {
                    if (IsLoadingRowsAsync)
                    {
                        return groupedRows.View;
                    }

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

                return new List<Item>();
            }
        }

        private void LoadRowsAsync()
        {
            // The bound collection is changed on the UI thread only.
            Application.Current.Dispatcher.Invoke(() => SourceRows.Clear());

            foreach (var item in ungroupedRows)
            {
                Application.Current.Dispatcher.Invoke(() => SourceRows.Add(item));
                Application.Current.Dispatcher.Invoke(() => OnPropertyChanged(nameof(GroupedRows)));

                // Lets the UI thread draw the rows as they arrive.
                Thread.Sleep(1);
            }

            IsLoadingRowsAsync = false;
        }
    }
}
