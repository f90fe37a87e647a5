using Architect.ArchitectureLevels.DeviceComponents;
using Architect.BaseObjects;
using Architect.Dialogs;
using Architect.Enums;
using Architect.FrameworkExtensions.Objects;
using Architect.LogMessages;
using Architect.Networks;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Runtime.Serialization;
using System.Windows;

namespace Architect.ArchitectureLevels
{
    /// <summary>
    /// An abstract class for architecture level devices, such as Control devices or Remote devices.
    /// </summary>
    [DataContract]
    [KnownType(typeof(Network))]
    [KnownType(typeof(HalfClusterNetwork))]
    public class ArchitectureLevelDevice: Device, INotifyPropertyChanged
    {
        #region constants
        internal const string UpdateProjectOrigin = "UpdateProject";
        #endregion

        #region data members

        // Don't name the member "empty", it would conflict with the
        // generated public property "Empty" that is found in base class Device.
        private static ArchitectureLevelDevice emptyDevice;

        /// <summary>
        /// Nexto project generator supporting this device.
        /// </summary>
        private NextoProjectGenerator projectGenerator;

        /// <summary>
        /// True if the control project should be recreated because a property of its device has changed.
        /// </summary>
        private bool needCreateOrUpdateProject;

        private bool isUpdateRunning;

        #endregion

        #region properties

        /// <summary>
        /// The shared empty device.
        /// </summary>
        public static ArchitectureLevelDevice Empty
        {
            get
            {
                // The shared empty device is created lazily on first access without locking, so it
                // assumes single-threaded use from the UI.
                if (emptyDevice == null)
                {
                    // Guid.Empty as Id makes the uniqueness check in IsValidName treat this
                    // instance as distinct from every real device.
                    emptyDevice = new ArchitectureLevelDevice()
                    {
                        Id = Guid.Empty,
                        Name = string.Empty,
                        Description = new LocalizedString(),
                        HardwareCategories = new List<int>(),
                        LibraryCategory = string.Empty,
                        Level = LevelType.None
                    };
                }

                return emptyDevice;
            }
        }

        /// <summary>
        /// The description of the network connected to this device, if any, otherwise null.
        /// </summary>
        private ExtendedBindingList<Network> nets;

        /// <summary>
        /// The description of the network connected to this device, if any, otherwise null.
        /// </summary>
        [DataMember]
        [SuppressMessage("Microsoft.Usage", "CA2227:CollectionPropertiesShouldBeReadOnly", Justification = "The setter is required to correctly save/load of the property by the serializer.")]
        public ExtendedBindingList<Network> Nets
        {
            get
            {
                return nets;
            }

            set
            {
                // The handler goes on the incoming list before it is stored. A null value throws
                // here and leaves the old list in place. The old list keeps its subscription, so
                // replacing the list never detaches the earlier handler.
                value.ListChanged += Value_ListChanged;
                nets = value;
            }
        }

        /// <summary>
        /// The place of this device in the system redundancy.
        /// </summary>
        [DataMember]
        public RedundancyType RedundancyType { get; set; }

        /// <summary>
        ///  Gets or sets the project for this local instance.
        /// </summary>
        [DataMember]
        public NextoDeviceProject Project { get; set; }

        public NextoProjectGenerator ProjectGenerator
        {
            get
            {
                if (projectGenerator == null)
                {
                    projectGenerator = new NextoProjectGenerator(this);
                }

                return projectGenerator;
            }

            private set
            {
                projectGenerator = value;
            }
        }

        /// <summary>
        /// True if the project is being updated
        /// </summary>
        public bool IsUpdateRunning
        {
            get
            {
                return isUpdateRunning;
            }

            set
            {
                isUpdateRunning = value;
                OnPropertyChanged("IsUpdateRunning");
            }
        }

        /// <summary>
        /// True if the instance has a description of its connections to a network, otherwise false.
        /// </summary>
        public bool HasNetworksConfiguration
        {
            get
            {
                // Null and empty lists both count as no configuration. A device built by the
                // constructor always starts with an empty list, never null.
                return Nets != null && Nets.Any();
            }
        }

        /// <summary>
        /// True if there are any ethernet connectors with incorrect settings.
        /// </summary>
        public bool HasNetworkErrors
        {
            get
            {
                return NetworkErrors != null && NetworkErrors.Any();
            }
        }

        /// <summary>
        /// The list of all network related issues.
        /// </summary>
        public IEnumerable<string> NetworkErrors
        {
            get
            {
                // Each IP field with a non-empty ErrorMessage gives one "- "-prefixed line. Nets
                // must not be null here, or the enumeration throws when it runs.
                return Nets.SelectMany(net => net.VerifiableIPAddresses, (net, ipField) => new { net, ipField }).
                        Where(c => !string.IsNullOrEmpty(c.ipField.ErrorMessage)).Select(c => "- " + c.ipField.ErrorMessage);
            }
        }

        /// <summary>
        /// Gets the network errors message that is presented to the user if HasNetworkErrors is true.
        /// </summary>
        public string NetworkErrorsMessage
        {
            get
            {
                return string.Format(CultureInfo.CurrentCulture, Properties.Resources.LevelDevice_UpdateProjectNetworkIssues + "{0}{1}", Environment.NewLine, Environment.NewLine) + string.Join(Environment.NewLine, NetworkErrors);
            }
        }

        /// <summary>
        /// True if the device has a project in its folder, false otherwise.
        /// </summary>
        public bool HasProject
        {
            get
            {
                return Level.Equals(LevelType.Control) && Project != null && Project.FileExists;
            }
        }

        #endregion

        /// <summary>
        /// True if a control project should be recreated because a property of its device has changed.
        /// </summary>
        [DataMember]
        public bool NeedCreateOrUpdateProject
        {
            get
            {
                if (Level.Equals(LevelType.Control))
                {
                    // A control device without an existing project file always reports that it
                    // needs a create or update, whatever the stored flag says. Non-control devices
                    // always report false.
                    if (Project == null || !HasProject)
                    {
                        return true;
                    }

                    return needCreateOrUpdateProject;
                }

                return false;
            }

            set
            {
                needCreateOrUpdateProject = value;
                OnPropertyChanged(nameof(NeedCreateOrUpdateProject));
                // HasProject is raised as well because it is computed rather than stored, and
                // bindings that show it need to refresh alongside this flag.
                OnPropertyChanged(nameof(HasProject));
            }
        }

        #region constructor

        /// <summary>
        /// Initializes a new instance of this class.
        /// </summary>
        public ArchitectureLevelDevice()
        {
            Nets = new ExtendedBindingList<Network>();
        }

        #endregion
      
        /// <summary>
        /// Mark that this device has changes. This method is virtual to enable subclasses to
        /// override the behavior.
        /// </summary>
        public virtual void SetChanges()
        {
        }

        /// <summary>
        /// Let this device know that it now should ignore past changes. This method is virtual to enable subclasses to
        /// override the behavior.
        /// </summary>
        public virtual void ResetChanges()
        {
        }

        #region network

        /// <summary>
        /// Adds a new network stack to this instance.
        /// </summary>
        public void AddNetwork(Network network)
        {
            // Remote devices never get DHCP support.
            if (this is Remote)
            {
                // This is forced at the moment of adding, so a Remote device's networks lose DHCP
                // support even if the caller set it.
                network.HasDhcpSupport = false;
            }

            Nets.Add(network);
        }

        /// <summary>
        /// Finds all the networks on this device with a certain connectionId.
        /// </summary>
        /// <param name="networksIds">Guids contained in the connectionIds.</param>
        public IEnumerable<Network> FindNetworks(IEnumerable<Guid> networksIds)
        {
            // ToList never returns null, so the fallback list is never used. An empty id set
            // yields an empty list.
            return Nets.Where(netController => networksIds.Contains(netController.ConnectionId)).ToList() ?? new List<Network>();
        }

        /// <summary>
        /// Removes a range of networks from this device's data, and cleans up their incoming connections.
        /// </summary>
        /// <param name="networksIds">Guids contained in the connectionIds.</param>
        public void RemoveNetworks(IEnumerable<Guid> networksIds)
        {
            // The matches are copied to a list first, so removing from Nets inside the loop does
            // not change the sequence being enumerated.
            var cleanedNetworks = Nets.Where(netController => networksIds.Contains(netController.ConnectionId)).ToList();
            if (cleanedNetworks != null)
            {
                foreach (var network in cleanedNetworks)
                {
                    // Protocols are cleared before removal, so incoming connections are cleaned up
                    // while the network is still in the list.
                    network.ClearProtocols();
                    Nets.Remove(network);
                }
            }
        }
        #endregion

        #region Updating projects

        /// <summary>
        /// Creates or updates the project, if that is necessary. If no project exists, it is created,
        /// otherwise updated.
        /// This method is virtual to enable subclasses to implement additional code and/or customize the method's behaviors.
        /// </summary>
        public virtual void CreateOrUpdateProject()
        {
        }

        /// <summary>
        /// Opens the Nexto console associated to this device.
        /// </summary>
        [SuppressMessage("Reliability", "CA2000:DisposeObjectsBeforeLosingScope", Justification = "TODO: The execution of this process should be controlled like it is in the Create/Update process. Implementing this sould fix the warning.")]
        public virtual void OpenProject()
        {
            // Project must be non-null here. A Process is then started from the returned start
            // info, with no wait and no error handling.
            var processInfo = Project.OpenProject();

            new Process { StartInfo = processInfo }.Start();
        }

        /// <summary>
        /// Delete a folder and it's files.
        /// </summary>
        public void DeleteProject()
        {
            if (Project == null)
            {
                return;
            }

            if (Directory.Exists(Project.ProjectPath))
            {
                try
                {
                    var folder = new DirectoryInfo(Project.ProjectPath);
                    // Only top-level files are deleted. Directory.Delete without recursion throws
                    // IOException when subfolders remain. That exception is logged, not rethrown,
                    // so the folder may survive.
                    foreach (var file in folder.GetFiles())
                    {
                        file.Delete();
                    }

                    folder.Delete();
                }
                catch (UnauthorizedAccessException unauthorizedEx)
                {
                    LogManager.Instance.AddLog(unauthorizedEx, UpdateProjectOrigin);
                }
                catch (IOException ioEx)
                {
                    LogManager.Instance.AddLog(ioEx, UpdateProjectOrigin);
                }
            }
        }

        #endregion

        #region data members functions

        /// <summary>
        /// If the rules for valid name are changed:
        ///  => TemplateInstanceFix.FixName must be updated too!
        /// </summary>
        protected override bool IsValidName(string name)
        {
            if (!base.IsValidName(name))
            {
                return false;
            }

            // Uniqueness is skipped while a project loads, because the device list is still
            // incomplete and stored names are accepted as they are.
            if (ArchitectApplication.Instance.IsLoadingProject)
            {
                return true;
            }

            // Names are compared ignoring case under the invariant culture, so "Plc1" and "PLC1"
            // collide. The device itself is excluded by Id, so re-entering its own name is
            // allowed.
            if (ArchitectApplication.Instance.ActiveProject.ArchitectureLevelsSegment.AllDevices.Any(d => d.Name.Equals(name, StringComparison.InvariantCultureIgnoreCase) && d.Id != this.Id))
            {
                var title = string.Format(CultureInfo.CurrentCulture, ArchitectApplication.Instance.ApplicationName);
                CustomMessageBox.Show(Properties.Resources.LevelDevice_UniqueName, title, MessageBoxImage.Warning);
                return false;
            }

            return true;
        }

        /// <summary>
        /// Overrides a change in a data member.
        /// </summary>
        protected override void OnPropertyChanged(string name)
        {
            // Toggling IsLocked is not treated as an edit of the active project. Every other
            // property change marks it changed.
            if (name != nameof(IsLocked))
            {
                ArchitectApplication.Instance.ActiveProject.HasChanges = true;
            }

            base.OnPropertyChanged(name);
        }

        /// <summary>
        /// Overrides a change in a nett list member.
        /// </summary>
        private void Value_ListChanged(object sender, ListChangedEventArgs e)
        {
            // Add, remove and reset notifications carry no PropertyDescriptor and are ignored
            // here, so only item property edits reach the checks below.
            if (e.PropertyDescriptor == null)
            {
                return;
            }

            if (e.PropertyDescriptor.Name != nameof(IsLocked))
            {
                SetChanges();
            }

            if (e.PropertyDescriptor.Name == nameof(Network.IPAddress) || e.PropertyDescriptor.Name == nameof(Network.GatewayAddress) || e.PropertyDescriptor.Name == nameof(Network.SubnetworkMask) || e.PropertyDescriptor.Name == nameof(HalfClusterNetwork.NonActivePlcAIPAddress) || e.PropertyDescriptor.Name == nameof(HalfClusterNetwork.NonActivePlcBIPAddress) || e.PropertyDescriptor.Name == nameof(HalfClusterNetwork.ActivePlcBIPAddress) || e.PropertyDescriptor.Name == nameof(HalfClusterNetwork.IPAddressingMethod))
            {
                // Only addressing fields trigger revalidation, and then only for the edited
                // network, found by e.NewIndex in the sending list.
                NetworkHelper.ValidateEthernetConnectors(this, ((BindingList<Network>)sender)[e.NewIndex]);
            }
        }

        #endregion
    }
}
