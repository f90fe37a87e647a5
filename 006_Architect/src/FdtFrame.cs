using System;
using System.Globalization;
using System.IO;

using Architect.CustomControls;
using Architect.Dialogs;
using Architect.LogMessages;
using Architect.Properties;

using FdtCore;
using FdtCore.LogEvents;
using FdtCore.Project;
using FdtCore.ScanTopology;

using Microsoft.Win32;

using static FdtCore.FileProvider;
using static FdtCore.LongOperationProvider;
using static FdtCore.MessageProvider;
using static FdtCore.Project.NetworkItem;

namespace Architect
{
    /// <summary> The FDT frame responsible for holding the current FDT references. </summary>
    public static class FdtFrame
    {
        #region Properties

        /// <summary> Gets the current FDT environment. </summary>
        public static FdtEnvironment FdtEnvironment { get; private set; }

        /// <summary> Gets the current FDT's Dtm catalog. </summary>
        public static FdtCore.Catalog.DtmsCatalog Catalog => FdtEnvironment?.Catalog;

        /// <summary> Gets the current FDT's projects management. </summary>
        public static ProjectsManager ProjectsManager => FdtEnvironment?.ProjectsManager;

        /// <summary> Gets the current FDT's working project environment. </summary>
        public static ProjectEnvironment ProjectEnvironment => ProjectsManager?.CurrentProjectEnvironment;

        /// <summary> Gets the current FDT's scan management. </summary>
        public static ScanManager ScanManager => FdtEnvironment?.ScanManager;

        /// <summary>
        /// The catalog file is resolved as PublicDirectoryPath\Catalog\DtmRepository.catarch.
        /// </summary>
        private const string DtmCatalogFileName = "DtmRepository.catarch";
        private const string DtmCatalogFolderName = "Catalog";
        private const string XmlSchemasFolderName = "FDT XML Schemas";

        /// <summary>
        /// Origin label stamped on every log entry forwarded from the FDT layer.
        /// </summary>
        private const string AssetManagentOrigin = "AssetManagement";
        #endregion

        #region Behaviors

        /// <summary> Starts the FDT frame and its base components. </summary>
        public static void Startup()
        {
            // Register the handlers for FDT's messages
            ReportMessage += MessageProvider_ReportMessage;
            // The handlers are attached before the environment is created, so messages, logs,
            // progress and file requests raised during creation already reach them.
            LogProvider.ReportLog += LogProvider_ReportLog;
            ReportProgress += LongOperationProvider_ReportProgress;
            FileRequired += FileProvider_FileRequired;

            ChannelSelectionRequested += NetworkItem_ChannelSelectionRequested;

            FdtTags.Startup();

            // Create the FDT environment based on the current directory, catalog and projects
            ApplicationConfiguration configuration = ApplicationConfiguration.Instance;
            FdtEnvironment = FdtEnvironment.Create(frameworkConfigXmlPath: AppDomain.CurrentDomain.BaseDirectory, fdtSchemaPath: Path.Combine(configuration.PublicDirectoryPath, XmlSchemasFolderName), dtmCatalogFilePath: Path.Combine(configuration.PublicDirectoryPath, DtmCatalogFolderName, DtmCatalogFileName));

            // ProjectsManager comes from FdtEnvironment, so this subscription has to follow its
            // creation.
            ProjectsManager.LoadFinished += ProjectsManager_LoadFinished;
        }

        /// <summary> Shuts down the FDT frame and its base components. </summary>
        public static void Shutdown()
        {
            // Shutdown does nothing if Startup never ran, and repeat calls return here once the
            // environment has been cleared.
            if (FdtEnvironment is null)
            {
                return;
            }

            ProjectsManager.LoadFinished -= ProjectsManager_LoadFinished;
            // The project is closed before the environment it belongs to is finalized; its lock
            // is released once the close has succeeded.
            ProjectsManager.CloseProject(unlockProject: false, runningAsync: false);


            // Finalize current FDT environment
            if (!FdtEnvironment.Finalize(force: false))
            {
                // Forced finalization is attempted only when the non-forced attempt reports
                // failure.
                FdtEnvironment.Finalize(force: true);
            }

            // Clearing the environment makes every derived property return null and makes later
            // Shutdown calls no-ops.
            FdtEnvironment = null;
        }

        /// <summary> Starts creating a new project and selects it as the current project. </summary>
        /// <param name="projectId"><see cref="Guid"/> The project identifier. </param>
        public static void StartCreateProject(Guid projectId)
        {
            // ProjectsManager stays null until Startup has run, so the request is dropped.
            if (ProjectsManager is null)
            {
                return;
            }

            ProjectsManager.StartCreateProject(projectId, configurationContainer: ActiveProjectWindow.Instance.ViewsContainer.AssetManagementView.ConfigurationContainer);
        }

        /// <summary> Starts opening an existing project and selects it as the current project. </summary>
        /// <param name="projectId"><see cref="Guid"/> The project identifier. </param>
        public static void StartOpenProject(Guid projectId)
        {
            if (ProjectsManager is null)
            {
                return;
            }

            ProjectsManager.StartOpenProject(projectId, configurationContainer: ActiveProjectWindow.Instance.ViewsContainer.AssetManagementView.ConfigurationContainer);
        }

        /// <summary> Synchronizes the current project data from then network to its local files. </summary>
        public static void SynchronizeProject()
        {
            ProjectsManager?.SynchronizeProject(runningAsync: false);
        }

        /// <summary> Saves the current project to its respective working directory. </summary>
        public static void SaveProject()
        {
            ProjectsManager?.SaveProject(runningAsync: false);
        }

        /// <summary> Closes the current project, prompting to save if desired. </summary>
        public static void CloseProject()
        {
            // Releases the project's lock before closing, unlike Shutdown, which leaves that to
            // the close.
            ProjectsManager?.CloseProject(unlockProject: true, runningAsync: false);
        }

        /// <summary> Locks operations. </summary>
        public static void LockOperations()
        {
            // This is a single shared flag, not a counter, so one UnlockOperations clears any
            // number of locks.
            FdtCore.LongOperation.IsRunning = true;
        }

        /// <summary> Unlocks operations. </summary>
        public static void UnlockOperations()
        {
            FdtCore.LongOperation.IsRunning = false;
        }

        /// <summary> Validates whether the FDT's device's updates are available and advises the user. </summary>
        public static void ValidateCatalogUpdates()
        {
            // Catalog is read without a null check, so this requires Startup to have run. The
            // update starts only when the box returns OK.
            if (Catalog.IsUpdateRequired && CustomMessageBox.Show(messageBoxText: Properties.FdtFrame.DtmCatalog_OutOfDate, ArchitectApplication.Instance.ApplicationName, messageBoxDetail: string.Empty, Resources.DialogButton_Yes, System.Windows.Visibility.Visible, cancelButtonText: Resources.DialogButton_No, icon: System.Windows.MessageBoxImage.Question) == System.Windows.MessageBoxResult.OK)
            {
                Catalog.StartUpdate();
                // The update runs while this progress dialog is open, and its stop action calls
                // Catalog.StopUpdate.
                LongOperationProgress.ShowDialog(title: Properties.FdtFrame.DtmCatalog_Name, stopOperationText: Properties.FdtFrame.DtmCatalog_StopUpdate, () => Catalog.StopUpdate());
            }
        }

        private static void ProjectsManager_LoadFinished(object sender, EventArgs e)
        {
            // Links the active project to the environment of the project that just finished
            // loading.
            ArchitectApplication.Instance.ActiveProject.FdtDtmSegment = ProjectEnvironment;
            // Subscribed once, even when a load finishes again with the same scan manager.
            ScanManager.ResultsAvailable -= ScanManager_ResultsAvailable;
            ScanManager.ResultsAvailable += ScanManager_ResultsAvailable;
        }

        private static void LongOperationProvider_ReportProgress(object sender, LongOperationEventArgs e)
        {
            LongOperation.Instance.Update(e.IsRunning, e.OperationId, e.OperationRunning, e.EventsProgress);

            // The window status is refreshed only for forced reports; other reports update the
            // shared state alone.
            if (e.IsForced)
            {
                ActiveProjectWindow.Instance.UpdateLongOperationStatus();
            }
        }

        private static bool FileProvider_FileRequired(object sender, FileEventArgs e)
        {
            FileDialog CreateFileDialog()
            {
                // Every operation other than Save, including unknown values, gets an open dialog.
                switch (e.Operation)
                {
                    case FileOperation.Save:
                        return new SaveFileDialog();

                    case FileOperation.Open:
                    default:
                        return new OpenFileDialog();
                }
            }

            FileDialog fileDialog = CreateFileDialog();
            fileDialog.Title = e.Title;
            fileDialog.Filter = e.Filter;

            // A null dialog result counts as cancel, and e.Path is set only on confirmation.
            if (fileDialog.ShowDialog().GetValueOrDefault())
            {
                e.Path = fileDialog.FileName;
                return true;
            }

            return false;
        }

        private static void NetworkItem_ChannelSelectionRequested(object sender, ChannelSelectionEventArgs e)
        {
            // The dialog lists the channels of the item asking for one.
            DtmChannelSelection channelSelection = new DtmChannelSelection { DataContext = sender };

            if (channelSelection.ShowDialog().GetValueOrDefault())
            {
                // If nothing is selected, or the selection is not a DtmChannel, the selected
                // channel is set to null.
                e.SelectedChannel = channelSelection.ChannelsToSelect.SelectedItem as DtmChannel;
            }
        }

        private static void LogProvider_ReportLog(object sender, LogEventArgs e)
        {
            LogEntry logEntry = new LogEntry(severity: e.Severity, timestamp: e.Timestamp, origin: AssetManagentOrigin, device: e.Device, text: e.Text);
            LogManager.Instance.AddLog(logEntry);
        }

        private static System.Windows.MessageBoxResult MessageProvider_ReportMessage(object sender, ReportMessageEventArgs e)
        {
            string FormatError()
            {
                // The detail is followed by a blank line only when an item block comes after it.
                return string.Format(provider: CultureInfo.CurrentCulture, "{0}{1}{1}", e.Detail, e.Item == null ? string.Empty : Environment.NewLine);
            }

            string FormatItem()
            {
                // Produces three lines: tag label and name, type label and type name, vendor label
                // and vendor.
                return string.Format(provider: CultureInfo.CurrentCulture, "{0}{1}{6}{2}{3}{6}{4}{5}", Properties.FdtFrame.Shared_Tag, e.Item.Name, Properties.FdtFrame.Shared_Type, e.Item.TypeName, Properties.FdtFrame.Shared_Vendor, e.Item.Vendor, Environment.NewLine);
            }

            string error = string.IsNullOrEmpty(e.Detail) ? string.Empty : FormatError();
            string item = e.Item is null ? string.Empty : FormatItem();
            string details = error + item;

            return CustomMessageBox.Show(messageBoxText: e.Text, windowTitle: e.Title, messageBoxDetail: details, icon: e.Icon, button: e.Button);
        }

        private static void ScanManager_ResultsAvailable(object sender, ScanResultsEventArgs e)
        {
            e.ApplySelection = DtmScanResultsSelection.Open();
        }
        #endregion
    }
}
