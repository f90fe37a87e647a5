using System.Windows;
using Architect.TableSources.DtmCatalog;

namespace Architect.CustomControls
{
    /// <summary>
    /// The DTM catalogue beside the network topology: its groups, the sub-group filters and the
    /// entries, each with its add-to-project command.
    /// </summary>
    public partial class DtmCatalogControl : SideControl
    {
        public DtmCatalogControl()
        {
            InitializeComponent();
        }

        /// <summary>
        /// The flag is set first: the catalogue tabs load their rows only while it is set.
        /// </summary>
        public override void Show()
        {
            ArchitectApplication.Instance.ShowDtmCatalog = true;
            base.Show();
            CatalogView.Instance.ResetView();
        }

        public override void Hide()
        {
            base.Hide();
            ArchitectApplication.Instance.ShowDtmCatalog = false;
        }

        private void GroupFilter_Click(object sender, RoutedEventArgs e)
        {
            CatalogView.Instance.SelectedView.FilterGroups();
        }
    }
}
