/*
 * Lists the modules of the selected controller as grid rows, one Item per module, and fills the
 * bound collection gradually. UngroupedRows rebuilds the list when no load is running. GroupedRows
 * binds SourceRows to the view source and starts LoadRowsAsync, which clears and refills
 * SourceRows on the dispatcher and raises a GroupedRows change after each row. IsLoadingRowsAsync
 * stops the list being rebuilt mid-load and makes GroupedRows return the live view while rows
 * arrive.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Data;
using Architect.ArchitectureLevels;
using Architect.ArchitectureLevels.DeviceComponents;
using Architect.Enums;
using Architect.FrameworkExtensions.DataAnnotations;

namespace Architect.TableSources.ClusterArc
{
    public class Tab : TabBase
    {
        private List<Item> ungroupedRows;

        private readonly CollectionViewSource groupedRows = new CollectionViewSource();

        private ObservableCollection<Item> sourceRows;

        public List<Item> UngroupedRows
        {
            get
            {
                if (!(ArchitectApplication.Instance.ActiveProject.ArchitectureLevelsSegment.SelectedDevice
                                  is Controller controller))
                {
                    return new List<Item>();
                }

                if (!IsLoadingRowsAsync)
                {
                    var source = from module in controller.Modules
                                 select new Item
                                        {
                                            Module = module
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
                // Each read while no load is running rebuilds the rows and starts a new load; the
                // empty list returned below is what the grid sees until the first change
                // notification arrives.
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
                    AsyncProvider.Run(LoadRowsAsync);
                }

                return new List<Item>();
            }
        }

        private void LoadRowsAsync()
        {
            // Clearing and adding go through Dispatcher.Invoke, so every change to the bound
            // SourceRows runs on the dispatcher thread.
            Application.Current.Dispatcher.Invoke(delegate
                                                  {
                                                      SourceRows.Clear();
                                                  });

            foreach (var item in ungroupedRows)
            {
                Application.Current.Dispatcher.Invoke(delegate
                                                      {
                                                          SourceRows.Add(item);
                                                      });

                // This notification makes the binding re-read GroupedRows, which now returns
                // groupedRows.View because the load flag is set.
                Application.Current.Dispatcher.Invoke(delegate { OnPropertyChanged(nameof(GroupedRows)); });

                // Pauses the loading loop for about a millisecond between rows so the additions
                // reach the view gradually.
                Thread.Sleep(1);
            }

            IsLoadingRowsAsync = false;
        }
    }

    /// <summary>
    /// A grid row wrapping one PlcModule; the visible columns are read-only values derived from it,
    /// and a missing module gives Slot -1, ProductModel.None and an empty Name.
    /// </summary>
    public class Item : ItemBase
    {
        [DataGridColumn(IsVisible = false)]
        public PlcModule Module { get; set; }

        [Display(Name = nameof(Properties.TabularView.Shared_Slot), ResourceType = typeof(Properties.TabularView))]
        public int Slot => Module == null ? -1 : Module.RackSlot;

        [Display(Name = nameof(Properties.TabularView.Shared_Module), ResourceType = typeof(Properties.TabularView))]
        [DataGridColumn(IsReadOnly = true)]
        public ProductModel ProductModel => Module == null ? ProductModel.None : Module.ProductModel;

        [Display(Name = nameof(Properties.TabularView.ClusterArc_ModuleName), ResourceType = typeof(Properties.TabularView))]
        [DataGridColumn(IsReadOnly = true)]
        public string Name => Module == null ? string.Empty : Module.Name;
    }
}
