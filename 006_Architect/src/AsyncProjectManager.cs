/*
 * Runs project operations (create empty, open, save, synchronize) against the application's active
 * project and a connection manager, both stored in static fields by SetEnvironment, which must run
 * before any other member. The Async variants hand work to AsyncProvider.Run, so they return at
 * once and their callbacks run on a thread-pool thread. A successful create or open closes the
 * frame's current project, replaces ActiveProject, then starts the frame on the new id.
 */
using System;
using System.Globalization;
using System.Linq;
using Architect.BaseObjects.Library;
using Architect.Dialogs;
using Architect.Enums;
using Architect.Properties;
using DataManagement;

namespace Architect
{
    internal static class AsyncProjectManager
    {
        #region Fields
        private static ArchitectApplication currentApplication;
        private static ConnectionManager currentConnection;
        #endregion Fields

        #region Methods
        internal static void SetEnvironment(ArchitectApplication application, ConnectionManager connectionManager)
        {
            currentApplication = application;
            currentConnection = connectionManager;
            // From here on, connection changes and asynchronous server connections reach the
            // active project through the two handlers below.
            currentConnection.ConnectionChanged += CurrentConnection_ConnectionChanged;
            currentConnection.AsyncServerConnectionSuccessful += CurrentConnection_AsyncServerConnectionSuccessful;
        }

        internal static void CreateEmptyAsync(Action completedCallback)
        {
            // Only one long operation runs at a time: a request made while any is running is
            // dropped, not queued.
            if (LongOperation.Instance.IsRunning)
            {
                return;
            }

            LongOperation.Instance.Update(true, LongOperationWaiter.CreateEmptyProjectGuid, string.Empty);

            AsyncProvider.Run(() =>
            {
                var emptyProject = new ArchitectProject(NewProjectType.NewEmptyProject);

                // The running flag is cleared as soon as construction ends, before the frame
                // switch below.
                LongOperation.Instance.Update(false, LongOperationWaiter.CreateEmptyProjectGuid, string.Empty);

                if (emptyProject is null)
                {
                    return;
                }

                // The callback runs before the previous project is closed, on the worker thread.
                completedCallback?.Invoke();

                FdtFrame.CloseProject();
                currentApplication.ActiveProject = emptyProject;
                FdtFrame.StartCreateProject(emptyProject.ProjectId);
            });
        }

        internal static void OpenAsync(object selectedProject, Action successCallback)
        {
            // Opening is skipped silently unless the selection is a ProjectSummary and the device,
            // rack and power supply libraries each hold at least one entry.
            if (!(selectedProject is ProjectSummary project) ||
                !LibraryWorker.AllDevicesOrdered.Any() ||
                !LibraryWorker.RacksRepository.Any() ||
                !LibraryWorker.PowerSuppliesRepository.Any())
            {
                return;
            }

            AsyncProvider.Run(() =>
            {
                Open(project, successCallback);
            });
        }

        internal static void SynchronizeAsync(Action completedCallback = null)
        {
            AsyncProvider.Run(() =>
            {
                SynchronizeCurrentProject();
                completedCallback?.Invoke();
            });
        }

        internal static void SaveAsync(Action completedCallback = null)
        {
            AsyncProvider.Run(() =>
            {
                SaveCurrentProject();
                completedCallback?.Invoke();
            });
        }

        internal static void SynchronizeCurrentProject()
        {
            var current = currentApplication.ActiveProject;

            if (current is null)
            {
                return;
            }

            if (!currentConnection.IsConnected)
            {
                NotifyApplicationIsDisconnected();
                return;
            }

            currentConnection.Synchronize(current);
        }

        internal static bool SaveCurrentProject()
        {
            var current = currentApplication.ActiveProject;

            if (current is null)
            {
                return false;
            }

            // Without pending changes this counts as a successful save and the server is never
            // contacted, even when disconnected.
            if (!current.HasChanges)
            {
                return true;
            }

            if (!currentConnection.IsConnected)
            {
                NotifyApplicationIsDisconnected();
                return false;
            }

            return currentConnection.Save(current);
        }

        internal static void Open(ProjectSummary recentProject, Action successCallback)
        {
            // A null result means the open failed; the current project then stays active and
            // nothing is recorded.
            var opened = currentConnection.Open(recentProject);

            if (opened is null)
            {
                return;
            }

            if (successCallback != null)
            {
                successCallback();
            }

            FdtFrame.CloseProject();
            currentApplication.ActiveProject = opened;

            // Recording the project in the recent list also writes the configuration files, before
            // the frame starts on the new project.
            ApplicationConfiguration.Instance.AddToRecentProjects(opened.ProjectId, opened.ProjectName, opened.ProjectPathAndName);
            FdtFrame.StartOpenProject(opened.ProjectId);
        }

        internal static void UpdateContext()
        {
            var context = ConnectionContext.GetCurrent();
            // Assumes an active project; the context is pointed at its id and its segment
            // synchronization is stopped.
            context.UpdateProjectContext(currentApplication.ActiveProject.ProjectId);

            currentApplication.ActiveProject.FdtDtmSegment.StopSynchronization();
        }

        private static void CurrentConnection_ConnectionChanged(object sender, EventArgs e)
        {
            // A connection change outside project loading marks the active project as changed, so
            // SaveCurrentProject will then write it instead of returning early.
            if (!currentApplication.IsLoadingProject)
            {
                currentApplication.ActiveProject.HasChanges = true;
            }
        }

        private static void CurrentConnection_AsyncServerConnectionSuccessful(object sender, EventArgs e)
        {
            UpdateContext();
        }

        private static void NotifyApplicationIsDisconnected()
        {
            var application = new ApplicationIdentification();
            CustomMessageBox.Show(string.Format(CultureInfo.CurrentCulture, Resources.Shared_ApplicationIsDisconnected, application.Name), application.Name);
        }
        #endregion Methods
    }
}
