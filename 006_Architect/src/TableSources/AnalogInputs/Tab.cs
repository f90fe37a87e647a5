/*
 * Builds the analog-input rows for the selected controller and feeds them into a grouped view a
 * few at a time. UngroupedRows rebuilds its list from the controller's Profibus networks unless a
 * load is running, in which case it returns the cached list. GroupedRows sets up a
 * CollectionViewSource grouped by "Network" over SourceRows, raises IsLoadingRowsAsync and starts
 * LoadRowsAsync. LoadRowsAsync copies the cached rows into SourceRows one at a time and clears the
 * flag when it finishes.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Data;

namespace Architect.TableSources.AnalogInputs
{
    public class Tab : TabBase
    {
        public List<Item> UngroupedRows
        {
            get
            {
                // Only a Controller selection produces rows; any other selection gets a fresh
                // empty list and leaves the cache untouched.
                if (ArchitectApplication.Instance.ActiveProject.ArchitectureLevelsSegment.SelectedDevice is ArchitectureLevels.Controller controller)
                {
                    // GroupedRows reads this property again on every notification raised during a
                    // load, so the rebuild is skipped while IsLoadingRowsAsync is set and the list
                    // being copied stays the one in use.
                    if (!IsLoadingRowsAsync)
                    {
                        controller.UpdateConnectedDevicesChannels();

                        controller.FillVariablesAdresses();

                        // The as/is pair keeps only connected devices that are Remote, and the
                        // inner from rebinds each one as Remote. Redundancy and virtual modules
                        // are dropped, and one Item is made per analog-input channel. For example,
                        // a remote with a virtual module and a module holding four analog inputs
                        // gives four items.
                        var analogInputsList =
                            from module in controller.ProfibusNetworks
                            from conDevices in module.GetConnectedDevices()
                            where conDevices as ArchitectureLevels.Remote is ArchitectureLevels.Remote
                            from remote in new[] { conDevices as ArchitectureLevels.Remote }
                            from remoteModule in remote.Modules
                            where !remoteModule.IsRedundancyModule && !remoteModule.IsVirtual
                            from channel in remoteModule.Channels
                            where channel.ChannelType == Enums.IOChannelType.AnalogInput
                            select new Item
                            {
                                MasterModule = module,
                                SlaveConnection = remote.PrimarySlave,
                                RemoteModule = remoteModule,
                                IOChannel = channel as ArchitectureLevels.DeviceComponents.IOChannelAnalog
                            };

                        ungroupedRows = new List<Item>(analogInputsList);

                        // Passes a copy of the list typed as ItemBase, so the cached field keeps
                        // its element type.
                        base.ProcessItemsIdsAndProperties(ungroupedRows.ToList<ItemBase>());
                    }

                    // During a load this returns the list built before the load started.
                    return ungroupedRows;
                }
                else
                {
                    return new List<Item>();
                }
            }
        }

        public System.Collections.ObjectModel.ObservableCollection<Item> SourceRows
        {
            get
            {
                // Created once and then reused, because the view's Source is set to this same
                // instance.
                if (sourceRows == null)
                    sourceRows = new System.Collections.ObjectModel.ObservableCollection<Item>();
                return sourceRows;
            }
        }

        public object GroupedRows
        {
            get
            {
                // Reading UngroupedRows here also rebuilds the row list whenever no load is
                // running.
                if (UngroupedRows.Any())
                {
                    // Reads that come from LoadRowsAsync's notifications land here and get the
                    // live view.
                    if (IsLoadingRowsAsync)
                    {
                        return groupedRows.View;
                    }
                        

                    // The source and the grouping are set only once, so later reads do not add a
                    // second "Network" grouping.
                    if (groupedRows.Source == null)
                    {
                        groupedRows.Source = SourceRows;
                    }
                        

                    if (!groupedRows.GroupDescriptions.Any())
                    {
                        groupedRows.GroupDescriptions.Add(new PropertyGroupDescription("Network"));
                    }
                        

                    // The flag is set before the load starts, so re-entrant reads from its
                    // notifications return the view instead of starting another load.
                    IsLoadingRowsAsync = true;
                    AsyncProvider.Run(LoadRowsAsync);

                    // Bindings get an empty list until the first change notification arrives.
                    return new List<Item>();
                }
                else
                {
                    return new List<Item>();
                }
            }
        }

        private readonly CollectionViewSource groupedRows = new CollectionViewSource();
        private List<Item> ungroupedRows;
        private System.Collections.ObjectModel.ObservableCollection<Item> sourceRows;

        /// <summary>
        /// Each change to SourceRows is made synchronously through the UI dispatcher, because the
        /// collection backs the bound view.
        /// </summary>
        private void LoadRowsAsync()
        {
            // prepare
            Application.Current.Dispatcher.Invoke(() =>
            {
                SourceRows.Clear();
            });

            foreach (var item in ungroupedRows)
            {
                // insert item
                Application.Current.Dispatcher.Invoke(() =>
                {
                    SourceRows.Add(item);
                });

                // notify changed
                Application.Current.Dispatcher.Invoke(() =>
                {
                    OnPropertyChanged("GroupedRows");
                });

                // A 1 ms pause between items lets the rows appear gradually.
                System.Threading.Thread.Sleep(1);
            }

            // Once the flag is cleared, the next GroupedRows read rebuilds the rows and starts a
            // new load.
            IsLoadingRowsAsync = false;
        }
    }
}
