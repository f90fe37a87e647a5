using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using Architect.ArchitectureLevels;
using Architect.BaseObjects;
using Architect.BaseObjects.Library;
using Architect.Networks;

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

            // Each Ethernet bus of the physical view takes switches and a cable per connector.
            foreach (LinkingPoint[] bus in CommonNetworkBuilder.EthernetBuses(ArchitectApplication.Instance.ActiveProject.ArchitectureLevelsSegment))
            {
                EthernetSwitchInfo.ProcessListMaterials(products, bus.Length);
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
