/*
 * Builds the alarm rows for the analog-input grid of the selected controller and feeds them to the
 * view one at a time. UngroupedRows rebuilds the row list from the project's device tree.
 * GroupedRows starts a load that copies those rows into SourceRows, and LoadRowsAsync does the
 * copying through the dispatcher. IsLoadingRowsAsync is shared by all three: while it is set, the
 * row list is not rebuilt and GroupedRows hands back the live view instead of starting another
 * load.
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

namespace Architect.TableSources.AnalogInputsAlarms
{
    public class Tab : TabBase
    {
        private List<Item> ungroupedRows;

        private readonly CollectionViewSource groupedRows                     = new CollectionViewSource();

        private ObservableCollection<Item>     sourceRows;

        public List<Item> UngroupedRows
        {
            get
            {
                // Any selection that is not a Controller, including no selection, yields an empty
                // list so the grid shows nothing.
                if (!(ArchitectApplication.Instance.ActiveProject.ArchitectureLevelsSegment.SelectedDevice is Controller controller))
                {
                    return new List<Item>();
                }

                // During a load the cached list is returned unchanged, because LoadRowsAsync is
                // still enumerating it.
                if (!IsLoadingRowsAsync)
                {
                    // Channels and addresses are refreshed first so the query reads current alarm
                    // channels.
                    controller.UpdateConnectedDevicesChannels();
                    controller.FillVariablesAdresses();
                    // Walks the Profibus networks, their connected Remote devices, the
                    // non-redundancy modules, the analog-input channels and their enabled alarm
                    // channels, giving one Item per alarm channel; a remote with two analog
                    // channels of three enabled alarms each gives six rows.
                    var source = from module in controller.ProfibusNetworks
                                 from connectedDevice in module.GetConnectedDevices()
                                 where connectedDevice is Remote
                                 let remote = connectedDevice as Remote
                                 from remoteModule in remote.Modules
                                 where !remoteModule.IsRedundancyModule
                                 from channel in remoteModule.Channels
                                 where channel.ChannelType == IOChannelType.AnalogInput
                                 let analogChannel = channel as IOChannelAnalog
                                 from alarmChannel in analogChannel.AlarmChannels
                                 where alarmChannel.IsEnabled
                                 select new Item
                                        {
                                            VirtualChannel = alarmChannel
                                        };
                    ungroupedRows = new List<Item>(source);
                    ProcessItemsIdsAndProperties(ungroupedRows.ToList<ItemBase>());
                }

                return ungroupedRows;
            }
        }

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

                    IsLoadingRowsAsync = true;
                    // Only the first read that finds rows binds the view source; later loads
                    // refill the same SourceRows collection.
                    AsyncProvider.Run(LoadRowsAsync);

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
	        Application.Current.Dispatcher.Invoke(delegate
	        {
		        SourceRows.Clear();
	        });

	        foreach (Item item in ungroupedRows)
	        {
		        Application.Current.Dispatcher.Invoke(delegate
		        {
			        SourceRows.Add(item);
		        });

		        Application.Current.Dispatcher.Invoke(delegate { OnPropertyChanged(nameof(GroupedRows)); });

		        Thread.Sleep(1);
	        }

	        IsLoadingRowsAsync = false;
        }
    }
}
