/*
 * Builds the Profibus alarm rows for the selected controller and feeds them to a grouped view in
 * the background. UngroupedRows rebuilds the list from the controller's Profibus networks unless a
 * load is in progress. GroupedRows starts a load that copies that list into SourceRows one item at
 * a time on the UI dispatcher. It returns an empty list when it starts a load and the live view
 * while a load runs.
 */
using Architect.ArchitectureLevels;
using Architect.ArchitectureLevels.DeviceComponents;
using Architect.Enums;
using Architect.FrameworkExtensions.DataAnnotations;
using Architect.Properties;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Data;

namespace Architect.TableSources.ProfibusAlarms
{
	public class Tab : TabBase
	{
		private readonly CollectionViewSource groupedRows = new CollectionViewSource();
		private List<Item> ungroupedRows;
		private ObservableCollection<Item> sourceRows;

		public List<Item> UngroupedRows {
			get {
				if (!(ArchitectApplication.Instance.ActiveProject.ArchitectureLevelsSegment.SelectedDevice is Controller selectedController)) {
					return new List<Item>();
				}

				// While a load is running, the cached list is returned unchanged, so LoadRowsAsync
				// never iterates a list that is being replaced.
				if (!IsLoadingRowsAsync) {
					selectedController.UpdateConnectedDevicesChannels();
					selectedController.FillVariablesAdresses();
					var items =
						from module in selectedController.ProfibusNetworks
						from connectedDevice in module.GetConnectedDevices()
						where connectedDevice is Remote
						let remote = (Remote) connectedDevice
						from remoteModule in remote.Modules
						where !remoteModule.IsRedundancyModule
						from channel in remoteModule.VirtualChannels
						where channel.ChannelType == IOChannelType.ProfibusAlarm
						select new Item {
							VirtualChannel = channel
						};
					ungroupedRows = new List<Item>(items);
					ProcessItemsIdsAndProperties(ungroupedRows.ToList<ItemBase>());
				}

				return ungroupedRows;
			}
		}

		public ObservableCollection<Item> SourceRows {
			get {
				if (sourceRows == null) {
					sourceRows = new ObservableCollection<Item>();
				}

				return sourceRows;
			}
		}

		public object GroupedRows {
			get {
				if (UngroupedRows.Any()) {
					if (IsLoadingRowsAsync) {
						return groupedRows.View;
					}

					if (groupedRows.Source == null) {
						groupedRows.Source = SourceRows;
					}

					// The flag is set before the background load starts, so reads of GroupedRows
					// raised by the load itself return the view instead of starting another load.
					IsLoadingRowsAsync = true;
					AsyncProvider.Run(LoadRowsAsync);
					return new List<Item>();
				}

				return new List<Item>();
			}
		}

		private void LoadRowsAsync()
		{
			Application.Current.Dispatcher.Invoke(() => {
				SourceRows.Clear();
			});

			foreach (Item item in ungroupedRows) {
				Application.Current.Dispatcher.Invoke(() => {
					SourceRows.Add(item);
				});

				Application.Current.Dispatcher.Invoke(() => {
					OnPropertyChanged(nameof(GroupedRows));
				});

				Thread.Sleep(1);
			}

			IsLoadingRowsAsync = false;
		}
	}
}
