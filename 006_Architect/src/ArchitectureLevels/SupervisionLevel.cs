/*
 * Keeps the supervisory devices of the supervision level in a serializable observable collection.
 * Adding one only marks the project as changed. Removing one first clears the protocols on its
 * networks and then rebuilds the networks.
 */
using System.Collections.ObjectModel;
using System.Runtime.Serialization;
using Architect.Networks;

namespace Architect.ArchitectureLevels
{
    [DataContract]
    public class SupervisionLevel
    {
        [DataMember]
        private ObservableCollection<Supervisory> devices = new ObservableCollection<Supervisory>();

        public ObservableCollection<Supervisory> Devices
        {
            get
            {
                return this.devices;
            }
        }

        public void AddToDevices(Supervisory device)
        {
            this.devices.Add(device);
            ArchitectApplication.Instance.ActiveProject.HasChanges = true;
        }

        public void RemoveToDevices(Supervisory device)
        {
            // Protocols are cleared before removal and before the network refresh, so the rebuilt
            // networks no longer carry this device's protocols.
            device.ClearProtocols();
            this.devices.Remove(device);

            CommonNetworkBuilder.RefreshNetworks();

            ArchitectApplication.Instance.ActiveProject.HasChanges = true;
        }
    }
}
