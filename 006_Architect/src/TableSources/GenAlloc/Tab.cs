/*
 * Builds the general allocation tab for the selected controller. UngroupedRows assembles every row
 * type from the controller memory, and GroupedRows feeds the rows through a CollectionViewSource
 * grouped by parent and then child group name. Reading GroupedRows starts LoadRowsAsync, which
 * copies the built rows one by one into SourceRows on the UI dispatcher while IsLoadingRowsAsync
 * is set. While that flag is set, UngroupedRows returns the list already built and GroupedRows
 * returns the view, so notifications raised during loading neither rebuild nor restart anything.
 */
using Architect.ArchitectureLevels;
using Architect.Enums;
using Architect.FrameworkExtensions;
using Architect.MemoryAllocation;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Data;

namespace Architect.TableSources.GenAlloc
{
    public class Tab : TabBase
    {
        /// <summary>
        /// Created once. Its Source and group descriptions are set on first use and kept
        /// afterwards.
        /// </summary>
        private readonly CollectionViewSource groupedRows = new CollectionViewSource();
        private List<Item> ungroupedRows;
        private ObservableCollection<Item> sourceRows;

        public List<Item> UngroupedRows
        {
            get
            {
                // With no controller selected, an empty list is returned and the cached rows are
                // left as they are.
                if (!(ArchitectApplication.Instance.ActiveProject.ArchitectureLevelsSegment.SelectedDevice is Controller controller))
                {
                    return new List<Item>();
                }

                if (!this.IsLoadingRowsAsync)
                {
                    // These controller calls run before the rows are built, on every read made
                    // outside loading.
                    controller.UpdateConnectedDevicesChannels();
                    controller.FillVariablesAdresses();

                    this.ungroupedRows = new List<Item>();
                    this.ungroupedRows.AddRange(RedundancyIQMAllocationRows(controller));
                    this.ungroupedRows.Add(new PersistencyItem(controller.Memory));
                    this.ungroupedRows.AddRange(IQMAllocationRows(controller));
                    this.ungroupedRows.AddRange(AvailableIQMAllocationRows(controller.Memory));
                    this.ungroupedRows.AddRange(ModbusAllocationRows(controller));
                    this.ungroupedRows.AddRange(MaintenanceOperationOverridesRows(controller));
                    this.ungroupedRows.AddRange(AvailableModbusAllocationRows(controller.Memory));

                    this.ProcessItemsIdsAndProperties(this.ungroupedRows.ToList<ItemBase>());
                }

                return this.ungroupedRows;
            }
        }

        public ObservableCollection<Item> SourceRows
        {
            get
            {
                if (this.sourceRows == null)
                {
                    this.sourceRows = new ObservableCollection<Item>();
                }
                return this.sourceRows;
            }
        }

        public object GroupedRows
        {
            get
            {
                // With no rows, an empty list is returned and no loading starts.
                if (this.UngroupedRows.Any())
                {
                    if (this.IsLoadingRowsAsync)
                    {
                        // During loading the grouped view itself is returned, so the notifications
                        // raised per row bind the grid to the view as it fills.
                        return this.groupedRows.View;
                    }

                    if (this.groupedRows.Source == null)
                    {
                        this.groupedRows.Source = this.SourceRows;
                    }

                    if (!this.groupedRows.GroupDescriptions.Any())
                    {
                        this.groupedRows.GroupDescriptions.Add(new PropertyGroupDescription("ParentGroupName"));
                        this.groupedRows.GroupDescriptions.Add(new PropertyGroupDescription("ChildGroupName"));
                    }

                    // The flag is set before the loader starts. Outside loading, each read
                    // rebuilds the rows and restarts the loader, and returns an empty list for
                    // now.
                    this.IsLoadingRowsAsync = true;
                    AsyncProvider.Run(() => this.LoadRowsAsync());
                    
                    return new List<Item>();
                }

                return new List<Item>();
            }
        }

        private static IEnumerable<Item> RedundancyIQMAllocationRows(Controller controller)
        {
            // The first main memory group is taken separately so the persistency row can follow
            // it. IQMAllocationRows skips that same group.
            var allocGroup = controller.Memory.MainMemoryGrouping.Groups.First();
            return allocGroup.Allocations.Select(
                alloc => new IECAllocationItem(controller)
                {
                    AllocationObject = alloc,
                    ChildGroupName = allocGroup.Name,
                    ParentGroupName = controller.Memory.MainMemoryGrouping.Name
                });
        }

        private static IEnumerable<Item> IQMAllocationRows(Controller controller)
        {
            return controller.Memory.MainMemoryGrouping.Groups.Skip(1).SelectMany(allocGroup => allocGroup.Allocations, (allocGroup, alloc) => new IECAllocationItem(controller)
            {
                AllocationObject = alloc,
                ChildGroupName = allocGroup.Name,
                ParentGroupName = controller.Memory.MainMemoryGrouping.Name
            });
        }

        private static IEnumerable<Item> AvailableIQMAllocationRows(IECMemory memory)
        {
            var registersGroup = memory.MainMemoryGrouping.Groups.First(group => group.GroupType == IECMemoryAllocationGroupType.IQMRedundancy);
            var availableGroupItems = new List<IECAllocationAvailableItem>();

            foreach (var alloc in registersGroup.Allocations)
            {
                if (alloc.MemorySection.SectionType == IECMemorySectionType.I || alloc.MemorySection.SectionType == IECMemorySectionType.Q)
                {
                    availableGroupItems.Add(new IECAllocationAvailableItem(alloc) { ParentGroupName = memory.MainMemoryGrouping.Name });
                }
            }

            return availableGroupItems;
        }

        private static IEnumerable<Item> ModbusAllocationRows(Controller controller)
        {
            return controller.Memory.ModbusGrouping.Groups.SelectMany(allocGroup => allocGroup.Allocations, (allocGroup, alloc) => new IECAllocationItem(controller)
                {
                    AllocationObject = alloc,
                    ChildGroupName = allocGroup.Name,
                    ParentGroupName = controller.Memory.ModbusGrouping.Name
                });
        }

        private static IEnumerable<Item> AvailableModbusAllocationRows(IECMemory memory)
        {
            // Available Modbus rows come from the main memory grouping's Supervisory Modbus TCP
            // group, not from ModbusGrouping. Only allocations of type IECMemoryAllocationModbus
            // qualify.
            var registersGroup = memory.MainMemoryGrouping.Groups.First(group => group.GroupType == IECMemoryAllocationGroupType.SupervisoryServerTCPModbusAllocations);
            var availableGroupItems = new List<ModbusAllocationAvailableItem>();

            foreach (var alloc in registersGroup.Allocations)
            {
                if (alloc is IECMemoryAllocationModbus allocModbus)
                {
                    availableGroupItems.Add(new ModbusAllocationAvailableItem(allocModbus) { ParentGroupName = Properties.TabularView.GenAlloc_SupervisoryModbusServerVarAllocation });
                }
            }

            return availableGroupItems;
        }
        private static IEnumerable<Item> MaintenanceOperationOverridesRows(Controller controller)
        {
            // Both override rows share the Supervisory Modbus server parent group; OverridesItem
            // sets their child group name.
            var items = new List<OverridesItem> {
                new MaintenanceOverridesItem(controller) { ParentGroupName = Properties.TabularView.GenAlloc_SupervisoryModbusServerVarAllocation },
                new OperationalOverridesItem(controller) { ParentGroupName = Properties.TabularView.GenAlloc_SupervisoryModbusServerVarAllocation }
            };

            return items;
        }


        /// <summary>
        /// Reads the ungroupedRows field built by the GroupedRows read that started it. Each
        /// collection change and notification goes through Dispatcher.Invoke, since a collection
        /// bound to the view must be changed on the UI thread when this runs on another one.
        /// </summary>
        private void LoadRowsAsync()
        {
            Application.Current.Dispatcher.Invoke(() => this.SourceRows.Clear());

            foreach (var item in ungroupedRows)
            {
                Application.Current.Dispatcher.Invoke(() =>
                this.SourceRows.Add(item));
                // Raised after every row so the binding re-reads GroupedRows, which still returns
                // the view because the flag stays set until the loop ends.
                Application.Current.Dispatcher.Invoke(() => OnPropertyChanged("GroupedRows"));
                // UI Updates!
                Thread.Sleep(1);
            }

            // Cleared only after the last row, so the next read of GroupedRows rebuilds the rows
            // and starts loading again.
            this.IsLoadingRowsAsync = false;
        }
    }
}
