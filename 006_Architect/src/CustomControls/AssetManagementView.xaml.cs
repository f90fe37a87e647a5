using System.Diagnostics.CodeAnalysis;
using System.Windows;
using System.Windows.Controls;

namespace Architect.CustomControls
{
    /// <summary>
    /// Interaction logic for AssetManagementView.xaml
    /// </summary>
    public partial class AssetManagementView : UserControl, ICollapsibleControl
    {
        public AssetManagementView()
        {
            this.InitializeComponent();
        }

        public void Show()
        {
            Visibility = Visibility.Visible;
            ArchitectApplication.Instance.ShowAssetManagement = true;
        }

        /// <summary>
        /// Clears the shared flag before collapsing, then closes the catalog and options panels and
        /// drops the network selection, so the next Show starts with both side panels closed.
        /// </summary>
        public void Hide()
        {
            ArchitectApplication.Instance.ShowAssetManagement = false;
            Visibility = Visibility.Collapsed;
            ResetControls();
            DtmsNetwork.ResetSelectedItem();
        }

        internal void InvertDtmCatalogState()
        {
            DtmCatalogControl.ShowOrHide();
        }

        internal void ResetControls()
        {
            DtmCatalogControl.Hide();
            OptionControl.Hide();
        }

        internal void InvertOptionsState()
        {
            OptionControl.ShowOrHide();
        }

        [SuppressMessage("Microsoft.Performance", "CA1801:ReviewUnusedParameters", Justification = "This is a false positive. The method is an event handler, so we cannot change the signature of the method otherwise the event cannot be associated with it.")]
        private void DtmCatalogControl_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // NewValue arrives boxed, so anything other than a bool is ignored.
            if (!(e.NewValue is bool state))
            {
                return;
            }

            // The catalog gets half the view's width at the moment it appears, e.g. 1200 px gives
            // 600 px, and is not resized later; zero star on hide gives the space back.
            DtmCatalogColumn.Width = state ? new GridLength(ActualWidth * 0.5) : new GridLength(0, GridUnitType.Star);
            // MinWidth must drop to 0 on hide, or the 400 px floor would keep the column open.
            DtmCatalogColumn.MinWidth = state ? 400 : 0;
        }
    }
}
