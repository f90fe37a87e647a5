/*
 * Keeps the remote I/O devices of the I/O level in a serializable observable collection. Adding a
 * remote only marks the project as changed. Removing one first clears its protocols and then
 * rebuilds the networks.
 */
using System.Collections.ObjectModel;
using System.Runtime.Serialization;
using Architect.Networks;

namespace Architect.ArchitectureLevels
{
    [DataContract]
    public class IOLevel
    {
        [DataMember]
        private ObservableCollection<Remote> devices = new ObservableCollection<Remote>();

        public ObservableCollection<Remote> Devices
        {
            get
            {
                return this.devices;
            }
        }

        public void AddToDevices(Remote device)
        {
            this.devices.Add(device);
            ArchitectApplication.Instance.ActiveProject.HasChanges = true;
        }

        public void RemoveToDevices(Remote device)
        {
            // Protocols are cleared while the remote is still in the collection, so its slave
            // links are gone before the networks are refreshed.
            device.ClearProtocols();
            this.devices.Remove(device);

            CommonNetworkBuilder.RefreshNetworks();

            ArchitectApplication.Instance.ActiveProject.HasChanges = true;
        }
    }
}
