using System.Windows;

namespace Architect.Windows
{
    /// <summary>
    /// Creates a new empty project; the dialog closes with true once the project is created.
    /// </summary>
    public partial class CreateProjectWindow : Window
    {
        public CreateProjectWindow(Window owner)
        {
            Owner = owner;
            InitializeComponent();
        }

        private void NewEmptyProject_Click(object sender, RoutedEventArgs e)
        {
            AsyncProjectManager.CreateEmptyAsync(() => AsyncProvider.RunInUIThread(() =>
            {
                DialogResult = true;
                Close();
            }));
        }
    }
}
