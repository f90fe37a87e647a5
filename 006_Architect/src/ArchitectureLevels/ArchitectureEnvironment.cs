using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Diagnostics;
using System.Linq;
using System.Runtime.Serialization;
using Architect.ArchitectureLevels.DeviceComponents;
using Architect.BaseObjects.Verifications;
using Architect.Enums;
using Architect.FrameworkExtensions;
using Architect.Networks;

namespace Architect.ArchitectureLevels
{
    /// <summary>
    /// The architecture of a project: the supervision, control and I/O levels with their devices,
    /// and the network planner with the links between them. It is saved and opened as JSON through
    /// the data contract; the references between devices, connections and links, which are not
    /// saved, are set again once it is read. It also holds the selection of the views and the
    /// processes of the programming tool started for its controllers.
    /// </summary>
    [DataContract]
    public class ArchitectureEnvironment : INotifyPropertyChanged
    {
        /// <summary>
        /// How long a programming tool is given to close when the application shuts down.
        /// </summary>
        private const int ProcessShutdownTimeout = 10000;

        private ArchitectureLevelDevice selectedDevice;

        private List<Process> devicesProcesses;

        public ArchitectureEnvironment()
        {
            SupervisionLevel = new SupervisionLevel();
            ControlLevel = new ControlLevel();
            IOLevel = new IOLevel();
            NetworkPlanner = new NetworkPlanner(this);
            FollowDevices();
        }

        public event PropertyChangedEventHandler PropertyChanged;

        [DataMember]
        public SupervisionLevel SupervisionLevel { get; private set; }

        [DataMember]
        public ControlLevel ControlLevel { get; private set; }

        [DataMember]
        public IOLevel IOLevel { get; private set; }

        [DataMember]
        public NetworkPlanner NetworkPlanner { get; private set; }

        /// <summary>
        /// The devices of the three levels.
        /// </summary>
        public IEnumerable<ArchitectureLevelDevice> AllDevices =>
            SupervisionLevel.Devices.Cast<ArchitectureLevelDevice>().Concat(ControlLevel.Devices).Concat(IOLevel.Devices).ToList();

        /// <summary>
        /// The device selected in the levels view, or ArchitectureLevelDevice.Empty.
        /// </summary>
        public ArchitectureLevelDevice SelectedDevice
        {
            get
            {
                return selectedDevice ?? ArchitectureLevelDevice.Empty;
            }

            set
            {
                selectedDevice = value;
                OnPropertyChanged(nameof(SelectedDevice));
                OnPropertyChanged(nameof(SelectedModularDevice));
                OnPropertyChanged(nameof(HasDeviceSelected));
            }
        }

        public ModularDevice SelectedModularDevice => SelectedDevice as ModularDevice;

        /// <summary>
        /// True when a device is selected. False while a project is being opened, so that the
        /// values read from the file do not count as changes of the devices.
        /// </summary>
        public bool HasDeviceSelected => !ArchitectApplication.Instance.IsLoadingProject && SelectedDevice != ArchitectureLevelDevice.Empty;

        /// <summary>
        /// True while the levels view moves the selection from one level's list to another.
        /// </summary>
        public bool IsChangingSelectedDevice { get; set; }

        private List<Process> DevicesProcesses => devicesProcesses ?? (devicesProcesses = new List<Process>());

        public static ArchitectureEnvironment CreateEmpty()
        {
            return new ArchitectureEnvironment();
        }

        /// <summary>
        /// Adds a Modbus protocol (a TypeModbus) to each Ethernet interface of the selected device,
        /// under one number, with its links to the opposite protocols of the other devices.
        /// </summary>
        public void AddProtocol(object protocol)
        {
            ArchitectureLevelDevice device = SelectedDevice;
            if (!(protocol is TypeModbus typeModbus) || device == ArchitectureLevelDevice.Empty)
            {
                return;
            }

            int id = device.Nets.SelectMany(network => network.Protocols).Select(connection => connection.Id).DefaultIfEmpty().Max() + 1;
            foreach (Network network in device.Nets)
            {
                ModbusConnection connection = HalfClusterRedundancyHelper.IsRedundantDevice(device)
                    ? new RedundantModbusConnection(typeModbus.DisplayName(), device, network, typeModbus, id)
                    : new ModbusConnection(typeModbus.DisplayName(), device, network, typeModbus, id);
                connection.SetReferences(device, network);
                network.Protocols.Add(connection);
                NetworkPlanner.CreateLinks(connection);
            }

            device.SetChanges();
            ArchitectApplication.Instance.ActiveProject.HasChanges = true;
        }

        /// <summary>
        /// Removes a Modbus protocol from each Ethernet interface of its device, with its links.
        /// </summary>
        public void RemoveProtocol(object protocol)
        {
            if (protocol is ModbusConnection removed)
            {
                foreach (Network network in removed.ParentDevice.Nets)
                {
                    foreach (ModbusConnection connection in network.Protocols.Where(connection => connection.Id == removed.Id).ToList())
                    {
                        network.Protocols.Remove(connection);
                        NetworkPlanner.RemoveLinks(connection);
                    }
                }

                removed.ParentDevice.SetChanges();
                ArchitectApplication.Instance.ActiveProject.HasChanges = true;
                CommonNetworkBuilder.RefreshNetworks();
            }
        }

        /// <summary>
        /// Removes the selected device from its level, unless it is locked.
        /// </summary>
        /// <returns>True if a device was removed.</returns>
        public bool RemoveSelectedDevice()
        {
            ArchitectureLevelDevice device = SelectedDevice;
            if (device.IsLocked)
            {
                VerificationError.ShowMessage(VerificationErrorType.LockedDevice, null, false);
                return false;
            }

            switch (device)
            {
                case Controller controller:
                    ControlLevel.RemoveDevice(controller);
                    break;
                case Remote remote:
                    IOLevel.RemoveToDevices(remote);
                    break;
                case Supervisory supervisory:
                    SupervisionLevel.RemoveToDevices(supervisory);
                    break;
                default:
                    return false;
            }

            SelectedDevice = ArchitectureLevelDevice.Empty;
            return true;
        }

        /// <summary>
        /// Keeps a running programming tool, to be closed when the application shuts down.
        /// </summary>
        public void AddDeviceProcess(Process process)
        {
            lock (DevicesProcesses)
            {
                DevicesProcesses.Add(process);
            }
        }

        public void RemoveDeviceProcess(Process process)
        {
            lock (DevicesProcesses)
            {
                DevicesProcesses.Remove(process);
            }
        }

        /// <summary>
        /// Asks the running programming tools to close and waits for them.
        /// </summary>
        /// <returns>True if none is still running.</returns>
        public bool ShutdownDevicesProcesses()
        {
            List<Process> processes;
            lock (DevicesProcesses)
            {
                processes = DevicesProcesses.ToList();
            }

            foreach (Process process in processes.Where(process => !process.HasExited))
            {
                process.CloseMainWindow();
            }

            return processes.All(process => process.WaitForExit(ProcessShutdownTimeout));
        }

        /// <summary>
        /// Ends the running programming tools at once, as the application is ending.
        /// </summary>
        public void CrashShutdownDevicesProcesses()
        {
            lock (DevicesProcesses)
            {
                foreach (Process process in DevicesProcesses.Where(process => !process.HasExited))
                {
                    process.Kill();
                }
            }
        }

        protected void OnPropertyChanged(string name)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
        }

        /// <summary>
        /// Sets again what is not saved: the planner's environment and the references of the
        /// connections to their devices.
        /// </summary>
        [OnDeserialized]
        private void OnDeserialized(StreamingContext context)
        {
            NetworkPlanner = NetworkPlanner ?? new NetworkPlanner(this);
            NetworkPlanner.Environment = this;
            CommonNetworkBuilder.SetReferences(this);
            FollowDevices();
        }

        /// <summary>
        /// Rebuilds the networks when a level's devices, a device's modules or interfaces, or the
        /// address or mask of an interface change, so that the drawn networks follow the model.
        /// </summary>
        private void FollowDevices()
        {
            SupervisionLevel.Devices.CollectionChanged += Devices_CollectionChanged;
            ControlLevel.Devices.CollectionChanged += Devices_CollectionChanged;
            IOLevel.Devices.CollectionChanged += Devices_CollectionChanged;
            foreach (ArchitectureLevelDevice device in AllDevices)
            {
                FollowDevice(device);
            }
        }

        private static void FollowDevice(ArchitectureLevelDevice device)
        {
            device.Nets.ListChanged += DeviceParts_ListChanged;
            if (device is ModularDevice modularDevice)
            {
                modularDevice.Modules.ListChanged += DeviceParts_ListChanged;
            }
        }

        private static void Devices_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            foreach (ArchitectureLevelDevice device in e.NewItems ?? Array.Empty<object>())
            {
                FollowDevice(device);
            }

            CommonNetworkBuilder.RefreshNetworks();
        }

        private static void DeviceParts_ListChanged(object sender, ListChangedEventArgs e)
        {
            // An item added, removed or reset, or an address that decides the interface's subnet.
            if (e.ListChangedType != ListChangedType.ItemChanged || e.PropertyDescriptor?.Name == nameof(Network.IPAddress) || e.PropertyDescriptor?.Name == nameof(Network.SubnetworkMask))
            {
                CommonNetworkBuilder.RefreshNetworks();
            }
        }
    }
}
