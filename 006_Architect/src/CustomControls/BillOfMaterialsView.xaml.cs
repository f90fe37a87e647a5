using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using Architect.ArchitectureLevels;
using Architect.BaseObjects;

namespace Architect.CustomControls
{
    /// <summary>
    /// The bill of materials: the products of every device of the architecture, listed again each
    /// time the view is shown.
    /// </summary>
    public partial class BillOfMaterialsView : UserControl, ICollapsibleControl
    {
        public BillOfMaterialsView()
        {
            InitializeComponent();
        }

        public void Show()
        {
            var products = new List<Product>();
            foreach (ArchitectureLevelDevice device in ArchitectApplication.Instance.ActiveProject.ArchitectureLevelsSegment.AllDevices)
            {
                device.ProcessListMaterials(products);
            }

            Materials.ItemsSource = products;
            ArchitectApplication.Instance.ShowMaterials = true;
            Visibility = Visibility.Visible;
        }

        public void Hide()
        {
            Visibility = Visibility.Collapsed;
            ArchitectApplication.Instance.ShowMaterials = false;
        }
    }
}
