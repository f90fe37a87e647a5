using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using FdtCore.Project;
using OEMFDTContainer.Runtime.Callbacks;

namespace Architect.CustomControls
{
    /// <summary>
    /// Hosts the DTMs' windows, one tab each: the FDT project environment creates a
    /// <see cref="ConfigurationTab"/> here when a DTM opens a window, and the tab joins once the DTM
    /// gives it content.
    /// </summary>
    public partial class DtmsConfiguration : UserControl, IConfigurationContainer
    {
        public DtmsConfiguration()
        {
            InitializeComponent();
        }

        public ObservableCollection<ConfigurationTab> Configurations { get; } = new ObservableCollection<ConfigurationTab>();

        public IEnvironmentWindow CreateConfiguration(NetworkItem networkItem, IEnvironmentWindowCallback callback)
        {
            return new ConfigurationTab(networkItem, callback, this);
        }

        public void AddConfiguration(IEnvironmentWindow configuration)
        {
            var tab = (ConfigurationTab)configuration;
            Configurations.Add(tab);
            ConfigurationTabs.SelectedItem = tab;
        }

        public void RemoveConfiguration(IEnvironmentWindow configuration)
        {
            Configurations.Remove((ConfigurationTab)configuration);
        }

        /// <summary>
        /// Asks the DTM to close its window; the tab goes once the DTM has closed it.
        /// </summary>
        private void CloseConfiguration_Click(object sender, RoutedEventArgs e)
        {
            ((sender as FrameworkElement)?.DataContext as ConfigurationTab)?.CloseRequest();
        }
    }
}
