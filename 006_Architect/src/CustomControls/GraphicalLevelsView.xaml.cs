/*
 * Hosts the graphical architecture-levels view. It hands the levels grid and its physical and
 * logical network elements to NetworkPlanner, and repeats that whenever the active project is
 * replaced. It keeps the network drawing step and trails in step with the grid's layout. Side
 * panels are toggled through the internal methods, and opening the library or the options panel
 * closes the other one first.
 */
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using Architect.ArchitectureLevels;
using Architect.Enums;
using Architect.Networks;

namespace Architect.CustomControls
{
    /// <summary>
    /// Interaction logic for GraphicalLevelsView.xaml
    /// </summary>
    public partial class GraphicalLevelsView : UserControl, ICollapsibleControl
    {
        public GraphicalLevelsView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// The subscription is made before the first network setup, so any later project switch
        /// rebuilds the network; base.EndInit runs last.
        /// </summary>
        public override void EndInit()
        {
            ArchitectApplication.Instance.PropertyChanged += ActiveProject_Modified;
            InitializeNetwork();
            base.EndInit();
        }

        #region ICollapsibleControl Members

        public void Show()
        {
            Visibility = Visibility.Visible;
        }

        public void Hide()
        {
            Visibility = Visibility.Collapsed;
            // Closing every side panel on hide means the view reopens with none of them showing.
            ResetControls();
        }

        #endregion

        internal void ResetControls()
        {
            LibraryControl.Hide();
            OptionControl.Hide();
            PropertiesControl.Hide();
        }

        internal void InvertLibraryState()
        {
            OptionControl.Hide();
            LibraryControl.ShowOrHide();
        }

        internal void InvertOptionsState()
        {
            LibraryControl.Hide();
            OptionControl.ShowOrHide();
        }

        internal void InvertPropertiesState()
        {
            PropertiesControl.ShowOrHide();
        }

        internal void CloseProperties()
        {
            PropertiesControl.Hide();
        }

        private void ActiveProject_Modified(object sender, PropertyChangedEventArgs e)
        {
            // Only a replacement of ActiveProject rebuilds the network; every other property
            // change on the application is ignored.
            if (e.PropertyName == $"{nameof(ArchitectApplication.Instance.ActiveProject)}")
            {
                InitializeNetwork();
            }
        }

        private void InitializeNetwork()
        {
            NetworkPlanner.Initialize(GridLevels, PhysicalNetwork, LogicalNetwork);
        }

        private void Device_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Returns early while a selection change is already being applied, including any
            // SelectionChanged that clearing the other lists below raises back into this handler.
            if (ArchitectApplication.Instance.ActiveProject.ArchitectureLevelsSegment.IsChangingSelectedDevice)
            {
                return;
            }

            // A pure deselection with no added items changes nothing, and only the first added
            // item decides which lists are cleared.
            if (e.AddedItems.Count > 0)
            {
                ArchitectApplication.Instance.ActiveProject.ArchitectureLevelsSegment.IsChangingSelectedDevice = true;
                ArchitectureLevelDevice alDevice = e.AddedItems[0] as ArchitectureLevelDevice;
                if (alDevice != null)
                {
                    // Clearing the lists of the other two levels leaves at most one selected
                    // device across all three; a level outside these cases clears nothing, and the
                    // flag is still reset afterwards.
                    switch (alDevice.Level)
                    {
                        case LevelType.Control:
                            IODevices.SelectedIndex = -1;
                            SupervisionDevices.SelectedIndex = -1;
                            break;
                        case LevelType.IOLevel:
                            ControlDevices.SelectedIndex = -1;
                            SupervisionDevices.SelectedIndex = -1;
                            break;
                        case LevelType.Supervision:
                            ControlDevices.SelectedIndex = -1;
                            IODevices.SelectedIndex = -1;
                            break;
                    }
                }

                ArchitectApplication.Instance.ActiveProject.ArchitectureLevelsSegment.IsChangingSelectedDevice = false;
            }
        }

        private void GridLevels_LayoutUpdated(object sender, System.EventArgs e)
        {
            // The step scales with the grid: a height of 400 gives 400 × 0.0255 = 10.2. It is
            // recomputed on every layout pass, before the trails are updated.
            NetworkDrawing.DefaultStep = GridLevels.ActualHeight * 0.0255;
            CommonNetworkBuilder.UpdateNetworksTrails();
        }

        private void GridLevels_Loaded(object sender, RoutedEventArgs e)
        {
            CommonNetworkBuilder.RefreshNetworks();
        }
    }
}
