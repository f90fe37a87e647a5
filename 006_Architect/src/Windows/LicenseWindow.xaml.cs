using System.Windows;

namespace Architect.Windows
{
    /// <summary>
    /// Hosts the licence control in a modal window; the control closes it.
    /// </summary>
    public partial class LicenseWindow : Window
    {
        public LicenseWindow()
        {
            InitializeComponent();
        }

        public static void Open()
        {
            new LicenseWindow().ShowDialog();
        }
    }
}
