/*
 * Holds the state of one open FDT project and serves as the IEnvironment that the runtime frame
 * receives. Create builds an empty instance, and SetFrameProject then fills in the project, its
 * access rights and the topology, GUI, multi-user, event and import helpers that depend on it.
 * Saving can synchronize with the latest saved copy first, then saves through the frame project
 * and raises ProjectSaved. Closing disposes the project, raises ProjectClosed and drops the
 * references. Adding a device adds the DTM to the project, places it in the topology and removes
 * it again if that placement fails.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.Linq;
using System.Windows;
using FdtCore.Catalog;
using FdtCore.ImportExport;
using FdtCore.Synchronization;
using OEMFDTContainer.Runtime;
using OEMFDTContainer.Runtime.Callbacks;
using OEMFDTContainer.Runtime.Exceptions;

namespace FdtCore.Project
{
    public class ProjectEnvironment : BaseObject, IEnvironment
    {
        /// <summary>
        /// Project name, set from FrameProject.ProjectName in SetFrameProject. ProjectsManager uses
        /// it as the key to save and release the project in the frame adapter.
        /// </summary>
        private string identifier;
        private bool canSave;
        /// <summary>
        /// Created on first read of CallbackInterceptor and reused after that.
        /// </summary>
        private IDTMCallbackInterceptor callbackInterceptor;

        /// <summary>
        /// Composite format whose single placeholder takes the mode name from GetAccessModeName.
        /// </summary>
        private const string AccessModeResourcePrefix = "DataAccessModeEnum_{0}";

        public event EventHandler ProjectSaved;
        public event EventHandler ProjectClosed;

        /// <summary>
        /// Private, so instances come only from Create, which sets the project-less starting
        /// values.
        /// </summary>
        private ProjectEnvironment()
        {
        }

        public string Identifier
        {
            get => identifier;
            set
            {
                identifier = value;
                OnPropertyChanged(nameof(Identifier));
            }
        }

        public string AccessModeIdentifier { get; set; }

        /// <summary>
        /// Looks up the resource named by AccessModeIdentifier for the current culture. GetString
        /// returns null for a missing key, and then the enum name of the project's DataAccessMode
        /// is used instead. The result is null when neither a resource nor a project exists. The
        /// property has no setter, so SetFrameProject raises its change notification by hand.
        /// </summary>
        public string AccessMode
        {
            get
            {
                string accessMode = AccessModeIdentifier == null ? null : Properties.Resources.ResourceManager.GetString(AccessModeIdentifier, CultureInfo.CurrentCulture);

                if (accessMode == null)
                {
                    accessMode = FrameProject?.DataAccessMode.ToString();
                }

                return accessMode;
            }
        }

        /// <summary>
        /// Gates both SynchronizeProject and TrySaveProject. It is false until a project that is
        /// not read-only is set.
        /// </summary>
        public bool CanSave
        {
            get => canSave;
            set
            {
                canSave = value;
                OnPropertyChanged(nameof(CanSave));
            }
        }

        /// <summary>
        /// Makes SaveProject synchronize before saving. StopSynchronization clears it, and every
        /// successful save sets it again.
        /// </summary>
        public bool EnableSynchronization { get; private set; }
        public NetworkTopology NetworkTopology { get; private set; }
        public NetworkEvents NetworkEvents { get; private set; }
        public DeviceStatusEvents DeviceEvents { get; private set; }
        public ImportTopology ImportTopology { get; private set; }

        /// <summary>
        /// Null before SetFrameProject and again after a successful close. CanAddDtm,
        /// TrySaveProject and TryCloseProject dereference it without a check, so they need an open
        /// project.
        /// </summary>
        public IFrameProject FrameProject { get; private set; }
        public IDBAdapter2 Database { get; private set; }
        public IEnvironmentGui EnvironmentGui { get; private set; }
        public IEnvironmentCommChannels EnvironmentCommChannels { get; private set; }
        public IMultiUserEnvironment MultiUserEnvironment { get; private set; }

        public IDTMCallbackInterceptor CallbackInterceptor
        {
            get
            {
                if (callbackInterceptor == null)
                {
                    callbackInterceptor = new LogEvents.DtmCallbackInterceptor(this);
                }

                return callbackInterceptor;
            }
        }

        /// <summary>
        /// This environment supplies neither a CLR extension manager nor a custom bus address
        /// provider, so both properties return null.
        /// </summary>
        public IClrExtensionManager ClrExtensionManager => null;
        public ICustomBusAddressProvider CustomBusAddressProvider => null;

        /// <summary>
        /// Builds an environment with a database and communication channels but no project. CanSave
        /// and EnableSynchronization start false, and the project-bound helpers stay null until
        /// SetFrameProject runs.
        /// </summary>
        public static ProjectEnvironment Create(IDBAdapter2 database, IEnvironmentCommChannels environmentCommChannels)
        {
            return new ProjectEnvironment
            {
                Database                = database,
                EnvironmentCommChannels = environmentCommChannels,
                FrameProject            = null,
                CanSave                 = false,
                EnableSynchronization   = false,
            };
        }

        /// <summary>
        /// FrameProject is assigned first because the identifier, the access flags and the
        /// factories below all read it. NetworkTopology is built before the GUI and multi-user
        /// helpers because they take it as an argument. A read-only project gets false for both
        /// CanSave and EnableSynchronization, and every other mode gets true for both.
        /// </summary>
        public void SetFrameProject(IFrameProject project, IConfigurationContainer configurationContainer)
        {
            FrameProject = project;

            Identifier            = FrameProject.ProjectName;
            // With the mode name "X" this gives the resource key "DataAccessModeEnum_X", which the
            // AccessMode property looks up: read, readwrite or exclusive.
            AccessModeIdentifier  = string.Format(CultureInfo.InvariantCulture, AccessModeResourcePrefix, GetAccessModeName(FrameProject.DataAccessMode));
            CanSave               = FrameProject.DataAccessMode != DataAccessModeEnum.DataAccessMode_ReadOnly;
            EnableSynchronization = FrameProject.DataAccessMode != DataAccessModeEnum.DataAccessMode_ReadOnly;

            // Forwards project progress to the long-operation display. TryCloseProject removes
            // this handler again.
            RegisterForProjectEvents();

            NetworkTopology     = NetworkTopology.Create(EnvironmentCommChannels, FrameProject);
            EnvironmentGui      = ProjectEnvironmentGui.Create(NetworkTopology, configurationContainer);
            MultiUserEnvironment = ProjectMultiUser.Create(NetworkTopology);
            DeviceEvents        = DeviceStatusEvents.Create(this);
            NetworkEvents       = NetworkEvents.Create(this);
            ImportTopology      = ImportTopology.Create(this);

            AddFingerprint(FrameProject);

            // AccessMode is computed from AccessModeIdentifier and FrameProject, both set above,
            // so its change is announced once at the end.
            OnPropertyChanged(nameof(AccessMode));

            // Adds the marker attribute only when the project lacks it, so reopening and resaving
            // a project does not add it twice.
            void AddFingerprint(IFrameProject projectToMark)
            {
                if (!projectToMark.CustomAttributes.Exists("VeltebexFdtCore"))
                {
                    projectToMark.CustomAttributes.Add("VeltebexFdtCore", "Created with technology from Veltebex Sistemas de Automação S.A.", true);
                }
            }
        }

        public void StopSynchronization()
        {
            EnableSynchronization = false;
        }

        /// <summary>
        /// Merges the latest saved copy into this project through TopologySynchronization while the
        /// synchronize indicator is shown. Does nothing when the project cannot be saved.
        /// </summary>
        public void SynchronizeProject(IFrameProject latestSavedProject)
        {
            if (!CanSave) return;

            LongOperationProvider.Update(this, true, LongOperationWaiter.SynchronizeGuid, Properties.Resources.LongOperation_SynchronizingProject);

            try
            {
                TopologySynchronization topologySynchronization = new TopologySynchronization(latestSavedProject, this);
                topologySynchronization.Synchronize();
            }
            finally
            {
                // Hides the indicator even when synchronization throws.
                LongOperationProvider.Update(this, false, LongOperationWaiter.SynchronizeGuid, "");
            }
        }

        /// <summary>
        /// Only a successful save clears the topology's changed flags, raises ProjectSaved and
        /// re-enables synchronization. A refused or failed save leaves all three as they were.
        /// </summary>
        public void SaveProject(IFrameProject latestSavedProject)
        {
            if (EnableSynchronization)
            {
                SynchronizeProject(latestSavedProject);
            }

            if (TrySaveProject())
            {
                NetworkTopology.ClearChangedState();
                OnProjectSaved();
                EnableSynchronization = true;
            }
        }

        /// <summary>
        /// Device status events are unregistered before the dispose attempt. On success,
        /// ProjectClosed is raised while NetworkTopology and FrameProject are still set, and only
        /// afterwards are they cleared. On failure the project stays open, so device status events
        /// are created anew for it.
        /// </summary>
        public void CloseProject()
        {
            DeviceEvents.Unregister();

            if (TryCloseProject())
            {
                OnProjectClosed();
                ClearEnvironmentReferences();
            }
            else
            {
                DeviceEvents = DeviceStatusEvents.Create(this);
            }
        }

        /// <summary>
        /// With a node selected, the node decides, checked against the catalog entries the project
        /// supports. With nothing selected, only a communication DTM qualifies, since it would be
        /// added as a root.
        /// </summary>
        public bool CanAddDtm(CatalogEntry catalogEntry, DtmsCatalog catalog)
        {
            NetworkItem selectedItem = NetworkTopology.SelectedItem;

            return selectedItem != null ?
                       selectedItem.CanAddChild(catalogEntry, catalog.GetSupportedByEnvironment(FrameProject)) :
                       catalogEntry.IsCommunicationDtm;
        }

        /// <summary>
        /// Does nothing when the selected node fails its catalog check or another long operation is
        /// running. The selection is read once before the background task starts. No selection or
        /// the environment node leads to a root DTM, and any other node becomes the parent. The
        /// progress shown here is cleared in the finally blocks of AddDtmRoot and
        /// AddDtm(NetworkItem, CatalogEntry).
        /// </summary>
        public void AddDtm(CatalogEntry catalogEntry)
        {
            NetworkItem selectedItem = NetworkTopology.SelectedItem;

            if ((selectedItem != null && !selectedItem.ValidateItemInCatalog()) || LongOperation.IsRunning)
                return;

            LongOperationProvider.Update(this, true, LongOperationWaiter.AddDtmGuid, Properties.Resources.LongOperation_AddingDtm);

            AsyncProvider.Run(() =>
            {
                if (selectedItem == null || selectedItem?.IsEnvironmentNode == true)
                {
                    AddDtmRoot(catalogEntry);
                }
                else
                {
                    AddDtm(selectedItem, catalogEntry);
                }
            });
        }

        /// <summary>
        /// Returns an empty string when the id is null or empty, no topology exists, or the id is
        /// not among the topology's parents.
        /// </summary>
        internal string GetDeviceName(string deviceId)
        {
            if (string.IsNullOrEmpty(deviceId) || !(NetworkTopology?.Parents.ContainsKey(deviceId) ?? false))
            {
                return string.Empty;
            }
            return NetworkTopology?.Parents[deviceId].Name;
        }

        /// <summary>
        /// A null result and a DTMNotInstalledException are reported to the user with different
        /// detail messages. Other exceptions propagate, but the add progress is cleared in every
        /// case.
        /// </summary>
        internal void AddDtmRoot(CatalogEntry catalogEntry)
        {
            try
            {
                TypeInfoProvider typeInfoProvider = TypeInfoProvider.Create(catalogEntry.OriginalData);

                if (AddDtm(typeInfoProvider, null, null) == null)
                {
                    MessageProvider.Report(this, null,
                        Properties.Resources.ProjectEnvironment_AddDtmError,
                        Properties.Resources.ProjectEnvironment_NotPossibleToInsertDevice);
                }
            }
            catch (DTMNotInstalledException)
            {
                MessageProvider.Report(this, null,
                    Properties.Resources.ProjectEnvironment_AddDtmError,
                    Properties.Resources.Shared_ExecutionFailedInternalDeviceError);
            }
            finally
            {
                LongOperationProvider.Update(this, false, LongOperationWaiter.AddDtmGuid, "");
            }
        }

        /// <summary>
        /// The parent chooses a channel for the new DTM's type. When it returns none, the method
        /// exits without a message, but the finally still clears the add progress.
        /// </summary>
        internal void AddDtm(NetworkItem parentItem, CatalogEntry catalogEntry)
        {
            try
            {
                TypeInfoProvider typeInfoProvider = TypeInfoProvider.Create(catalogEntry.OriginalData);
                string           channelId        = parentItem.GetChannelId(typeInfoProvider);

                if (string.IsNullOrEmpty(channelId)) return;

                if (AddDtm(typeInfoProvider, channelId, parentItem) == null)
                {
                    MessageProvider.Report(this, parentItem,
                        Properties.Resources.ProjectEnvironment_AddDtmError,
                        Properties.Resources.ProjectEnvironment_NotPossibleToInsertDevice);
                }
            }
            catch (DTMNotInstalledException)
            {
                MessageProvider.Report(this, null,
                    Properties.Resources.ProjectEnvironment_AddDtmError,
                    Properties.Resources.Shared_ExecutionFailedInternalDeviceError);
            }
            finally
            {
                LongOperationProvider.Update(this, false, LongOperationWaiter.AddDtmGuid, "");
            }
        }

        /// <summary>
        /// Returns the topology node of the new DTM, or null when the add failed or the DTM is not
        /// installed; only the not-installed case is reported. This variant starts and clears no
        /// progress indicator.
        /// </summary>
        internal NetworkItem AddDtm(NetworkItem parentItem, string parentItemChannel, CatalogEntry catalogEntry)
        {
            try
            {
                TypeInfoProvider typeInfoProvider = TypeInfoProvider.Create(catalogEntry.OriginalData);

                IDTMListItem newDevice = AddDtm(typeInfoProvider, parentItemChannel, parentItem);

                if (newDevice != null)
                {
                    return NetworkTopology.Parents[newDevice.DTMID];
                }
            }
            catch (DTMNotInstalledException)
            {
                MessageProvider.Report(this, null,
                    Properties.Resources.ProjectEnvironment_AddDtmError,
                    Properties.Resources.Shared_ExecutionFailedInternalDeviceError);

                return null;
            }

            return null;
        }

        /// <summary>
        /// Maps a mode to the suffix of its resource key, so ReadWrite yields the key for
        /// "readwrite". An unlisted mode falls back to its enum name.
        /// </summary>
        private static string GetAccessModeName(DataAccessModeEnum accessMode)
        {
            switch (accessMode)
            {
                case DataAccessModeEnum.ReadOnly:
                    return "read";
                case DataAccessModeEnum.ReadWrite:
                    return "readwrite";
                case DataAccessModeEnum.DataAccessMode_Exclusive:
                    return "exclusive";
                default:
                    return accessMode.ToString();
            }
        }

        /// <summary>
        /// Relays progress under Guid.Empty rather than under one of the waiter keys.
        /// </summary>
        private void Project_Progress(object sender, ProgressEventArgs e)
        {
            LongOperationProvider.Update(this, e.Show, Guid.Empty, e.ProgressingType, e.Progress);
        }

        private void OnProjectSaved()
        {
            ProjectSaved?.Invoke(this, EventArgs.Empty);
        }

        private void OnProjectClosed()
        {
            ProjectClosed?.Invoke(this, EventArgs.Empty);
        }

        private void RegisterForProjectEvents()
        {
            FrameProject.Events.Progress += Project_Progress;
        }

        /// <summary>
        /// Called from TryCloseProject, which runs before ClearEnvironmentReferences, so
        /// FrameProject is still the instance the handler was added to.
        /// </summary>
        private void UnregisterFromProjectEvents()
        {
            FrameProject.Events.Progress -= Project_Progress;
        }

        /// <summary>
        /// Refuses with a message box when saving is not allowed. An InvalidDataAccessModeException
        /// counts as a silent failure, and any other exception reaches the caller.
        /// </summary>
        private bool TrySaveProject()
        {
            if (!CanSave)
            {
                MessageBox.Show(Properties.Resources.ProjectEnvironment_UserUnauthorizedToSave);
                return false;
            }

            try
            {
                FrameProject.SaveProject(false);
            }
            catch (InvalidDataAccessModeException)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// The progress handler is removed only after DisposeRequest returns, so a failed dispose
        /// leaves it attached to the still-open project. A RuntimeFrameException returns false
        /// silently, and any other exception is reported and also returns false.
        /// </summary>
        [SuppressMessage("Design", "CA1031:Do not catch general exception types", Justification = "The dispose request method from the project executes a lot of operations and the documentation does not provide enough details about exceptions. We chose not to trust the documentation in this case and protect against any exceptions, not just the ones listed in the documentation.")]
        private bool TryCloseProject()
        {
            try
            {
                FrameProject.DisposeRequest(false);
                UnregisterFromProjectEvents();
            }
            catch (RuntimeFrameException)
            {
                return false;
            }
            catch
            {
                MessageProvider.Report(this, null,
                    string.Format(CultureInfo.CurrentCulture, Properties.Resources.ProjectEnvironment_ErrorTryingCloseProject),
                    string.Format(CultureInfo.CurrentCulture, Properties.Resources.ProjectEnvironment_NotPossibleToCloseProject));

                return false;
            }

            return true;
        }

        /// <summary>
        /// Adds the DTM as a child of parentItem on channelId, or as a root when both are null. The
        /// parent's DTM is opened for the whole operation, and its proxy is disposed even on
        /// exceptions. The result is set only when the topology placement below succeeds, and is
        /// null otherwise.
        /// </summary>
        private IDTMListItem AddDtm(TypeInfoProvider typeInfoProvider, string channelId, NetworkItem parentItem)
        {
            IDTMListItem addedItem = null;
            IDTMProxy    lockedParentDtmProxy = null;

            try
            {
                if (parentItem != null)
                {
                    lockedParentDtmProxy = parentItem.ListItem.OpenDTM();
                }

                AddDeviceToProject();
            }
            finally
            {
                lockedParentDtmProxy?.Dispose();
            }

            return addedItem;

            void AddDeviceToProject()
            {
                IDTMListItem newDevice = FrameProject.DTMs.AddDtm(typeInfoProvider);

                // An FDT 2 item is given time to reach its running state before the state check
                // below.
                if (newDevice is IFdt2DTMListItem listItem)
                {
                    listItem.WaitForRunningState();
                }

                // A null item, or one still in NotRunning, is not tagged, placed or announced.
                if (newDevice != null && newDevice.DTMState != DTMStateEnum.DTMState_NotRunning)
                {
                    if (newDevice is IFdt2DTMListItem item)
                    {
                        Fdt2Handler.SetUniqueTag(FrameProject.DTMs, item);
                    }

                    // A DTM already in the topology skips placement, so addedItem stays null and
                    // the method returns null.
                    if (!FrameProject.Topology.AllNodes.Contains(newDevice.DTMID))
                    {
                        AddDeviceToTopology(newDevice);
                    }

                    NetworkTopology.UpdateAddedItems(newDevice.DTMID);
                }
            }

            // Places the DTM under the parent's id and channel, with a null parent id for a root.
            // A non-null result from Topology.AddDTM means the placement succeeded.
            void AddDeviceToTopology(IDTMListItem dtmItem)
            {
                try
                {
                    string parentDeviceId = parentItem?.ListItem.DTMID;

                    if (FrameProject.Topology.AddDTM(dtmItem.DTMID, parentDeviceId, channelId, true) != null)
                    {
                        // Only parents at FDT 2 or later are asked to set the child's bus address.
                        if (lockedParentDtmProxy != null && 
                            lockedParentDtmProxy.FdtVersion >= FDTVersion.FdtVersion2)
                        {
                            lockedParentDtmProxy.SetChildBusAddresses(new[] { dtmItem.DTMID });
                        }

                        NetworkTopology.NotifyItemChanged(dtmItem.DTMID);
                        addedItem = dtmItem;
                    }
                }
                finally
                {
                    // When placement failed or threw, addedItem is still null. In that case the
                    // DTM is removed from the project list so it does not stay there without a
                    // topology node.
                    if (!dtmItem.Equals(addedItem) && FrameProject.DTMs.Contains(dtmItem.DTMID))
                    {
                        FrameProject.DTMs.RemoveDTM(dtmItem.DTMID, true);
                    }
                }
            }
        }

        /// <summary>
        /// The topology collections are emptied before the reference is dropped, so other holders
        /// of the same NetworkTopology see empty lists. NetworkEvents is unregistered only while
        /// the project still reports a topology. FrameProject is cleared last because that check
        /// reads it.
        /// </summary>
        private void ClearEnvironmentReferences()
        {
            NetworkTopology.Parents.Clear();
            NetworkTopology.Items.Clear();
            NetworkTopology = null;
            DeviceEvents = null;

            if (FrameProject?.Topology != null)
            {
                NetworkEvents.Unregister();
                NetworkEvents = null;
            }

            FrameProject = null;
        }
    }
}
