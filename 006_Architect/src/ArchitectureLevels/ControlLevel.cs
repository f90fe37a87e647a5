/*
 * Keeps the controllers of the control level in a serializable observable collection. Adding or
 * removing a controller marks the active project as changed, and the networks are rebuilt whenever
 * the change can affect them.
 */
using System.Collections.ObjectModel;
using System.Runtime.Serialization;
using Architect.Networks;

namespace Architect.ArchitectureLevels
{
    [DataContract]
    public class ControlLevel
    {
        [DataMember]
        private ObservableCollection<Controller> devices = new ObservableCollection<Controller>();

        public ObservableCollection<Controller> Devices
        {
            get
            {
                return this.devices;
            }
        }

        public void AddToDevices(Controller device)
        {
            this.devices.Add(device);
            // Adding a controller triggers a network refresh only when it is redundant.
            // Non-redundant controllers are added without rebuilding the networks.
            if (device.RedundancyType != Enums.RedundancyType.NonRedundant)
            {
                CommonNetworkBuilder.RefreshNetworks();
            }

            ArchitectApplication.Instance.ActiveProject.HasChanges = true;
        }

        public void RemoveDevice(Controller device)
        {
            // The controller's protocols and device project are cleared while it is still in the
            // collection. The network refresh below then runs after it has been removed.
            device.ClearProtocols();
            device.DeleteProject();
            this.devices.Remove(device);

            CommonNetworkBuilder.RefreshNetworks();

            ArchitectApplication.Instance.ActiveProject.HasChanges = true;
        }
    }
}
