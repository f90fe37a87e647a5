/*
 * Shows the device library panel and adds a double-clicked library entry to the active project.
 * Show sets the application's ShowLibrary flag before making the panel visible and reloading the
 * list; Hide does the same steps in the opposite order. Loading, both on Show and on every filter
 * change, applies the application's library filters and the current search text. Adding chooses a
 * level from the device type; any other type becomes a module of the selected modular device.
 */
using System.Windows;
using System.Windows.Input;
using Architect.ArchitectureLevels;
using Architect.BaseObjects.Library;
using Architect.Enums;

namespace Architect.CustomControls
{
    /// <summary>
    /// The device library beside the architecture levels, filtered by category and search text. A
    /// double click adds the device: a CPU, remote head or supervisory station to its level, a
    /// module to the selected device's rack.
    /// </summary>
    public partial class LibraryControl : SideControl
    {
        public LibraryControl()
        {
            InitializeComponent();
        }

        public override void Show()
        {
            ArchitectApplication.Instance.ShowLibrary = true;
            base.Show();
            ReloadLibrary();
        }

        public override void Hide()
        {
            base.Hide();
            ArchitectApplication.Instance.ShowLibrary = false;
        }

        private static void AddToArchitecture(LibraryDevice device)
        {
            ArchitectureEnvironment architecture = ArchitectApplication.Instance.ActiveProject.ArchitectureLevelsSegment;
            string name = DeviceHelper.FindUniqueDeviceName(device.Id, device.Name);

            // Both CPU types become controllers on the control level, both remote head types
            // become remotes on the I/O level, and the generic station goes to supervision.
            switch (device.DeviceType)
            {
                case LibraryDeviceType.NextoCpu:
                case LibraryDeviceType.NextoCpuWithPowerSupply:
                    architecture.ControlLevel.AddToDevices(new Controller(device, name));
                    break;
                case LibraryDeviceType.NextoRemoteHead:
                case LibraryDeviceType.PontoRemoteHead:
                    architecture.IOLevel.AddToDevices(new Remote(device, name));
                    break;
                case LibraryDeviceType.BluePlantGenericStation:
                    architecture.SupervisionLevel.AddToDevices(new Supervisory(device, name));
                    break;
                default:
                    // With no modular device selected, the double click adds nothing; otherwise
                    // the module goes to the selected device's NextAvailableSlot.
                    ModularDevice selected = architecture.SelectedModularDevice;
                    selected?.AddModule(device, 0, selected.NextAvailableSlot);
                    break;
            }
        }

        private void ReloadLibrary()
        {
            LibraryWorker.ReloadLibrary(ArchitectApplication.Instance.LibraryFilters, SearchText.Text);
        }

        private void Filter_Changed(object sender, RoutedEventArgs e)
        {
            ReloadLibrary();
        }

        private void Devices_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            // Only a LibraryDevice selection is added; with nothing selected, the double click is
            // ignored.
            if (Devices.SelectedItem is LibraryDevice device)
            {
                AddToArchitecture(device);
            }
        }
    }
}
