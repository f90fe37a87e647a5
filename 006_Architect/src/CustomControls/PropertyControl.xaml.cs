using System.Windows;
using Architect.Dialogs;

namespace Architect.CustomControls
{
    /// <summary>
    /// The properties of the selected device: name, rack, network addresses and its protocols.
    /// </summary>
    public partial class PropertyControl : SideControl
    {
        public PropertyControl()
        {
            InitializeComponent();
        }

        public override void Show()
        {
            ArchitectApplication.Instance.ShowProperties = true;
            base.Show();
        }

        public override void Hide()
        {
            base.Hide();
            ArchitectApplication.Instance.ShowProperties = false;
        }

        private void Protocols_Click(object sender, RoutedEventArgs e)
        {
            ProtocolsDialog.Show();
        }
    }
}
