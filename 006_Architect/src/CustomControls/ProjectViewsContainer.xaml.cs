/*
 * Switches the project area between the graphical network, table, bill of materials and asset
 * management views, and toggles the log and server-option side panels. SelectView takes one flag
 * per view and shows or hides each child through SetControlState. It also tells the network
 * planner which network is selected. ResetControls hides the side panels and resets the graphical
 * and asset views, but leaves the main view selection as it is. When the log panel's visibility
 * changes, its grid row is resized.
 */
using Architect.Properties;
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using System.Windows.Controls;

namespace Architect.CustomControls
{
    /// <summary>
    /// Interaction logic for ProjectViewsContainer.xaml
    /// </summary>
    public partial class ProjectViewsContainer : UserControl
    {
        #region Constructor

        /// <summary>
        /// Init instance, initializing control ready to be used.
        /// </summary>
        public ProjectViewsContainer()
        {
            this.InitializeComponent();
        }

        #endregion Constructor

        internal void SelectView(
            bool selectPhysicalNetwork = false, bool selectLogicalNetwork = false,
            bool selectTable = false, bool selectMaterials = false,
            bool selectAssetTopology = false, bool selectAssetTags = false)
        {
            // Physical and logical networks share the graphical view, and topology and tags share
            // the asset view. For example, selectAssetTags alone shows AssetManagementView and
            // DtmTagManagement and hides DtmsNetwork and all other views.
            var showGraphicalView = selectPhysicalNetwork || selectLogicalNetwork;
            var showAssetManagement = selectAssetTopology || selectAssetTags;

            SetControlState(showGraphicalView, this.GraphicalView);
            SetControlState(selectTable, this.TabularView);
            SetControlState(selectMaterials, this.BillOfMaterials);
            SetControlState(showAssetManagement, this.AssetManagementView);
            SetControlState(selectAssetTopology, this.AssetManagementView.DtmsNetwork);
            SetControlState(selectAssetTags, this.AssetManagementView.DtmTagManagement);

            // The asset view is reset whenever topology is not chosen, including when tags are
            // shown.
            if (!selectAssetTopology)
                AssetManagementView.ResetControls();

            // Both flags are false when a view other than a network view is selected.
            ArchitectApplication.Instance.ActiveProject.ArchitectureLevelsSegment.NetworkPlanner.SelectNetwork(selectPhysicalNetwork, selectLogicalNetwork);
        }

        internal void InvertLogState()
        {
            LogControl.ShowOrHide();
        }

        internal void InvertServerOptionState()
        {
            ConnectionOptionsControl.ShowOrHide();
        }

        internal void CloseServerOption()
        {
            ConnectionOptionsControl.Hide();
        }


        internal void ResetControls()
        {
            LogControl.Hide();
            GraphicalView.ResetControls();
            AssetManagementView.ResetControls();
            ConnectionOptionsControl.Hide();
        }

        private static void SetControlState(bool showControl, ICollapsibleControl control)
        {
            if (showControl)
                control.Show();
            else
                control.Hide();
        }

        [SuppressMessage(
            "Microsoft.Performance",
            "CA1801:ReviewUnusedParameters",
            Justification = "This is a false positive. " +
            "The method is an event handler, so we cannot change the signature of the method " +
            "otherwise the event cannot be associated with it.")]
        private void LogControl_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // NewValue is boxed; the pattern match skips the resize if it is not a bool.
            if (e.NewValue is bool visibility)
            {
                // When the log is shown, the row gets a fixed height of half the current
                // ActualHeight (800 gives 400) with a minimum of 300. When it is hidden, the row
                // becomes 0 star with a minimum of 0, so it takes no space.
                LogControlRow.Height = visibility
                    ? new GridLength(ActualHeight * 0.5)
                    : new GridLength(0, GridUnitType.Star);

                LogControlRow.MinHeight = visibility
                    ? 300
                    : 0;
            }
        }
    }
}
