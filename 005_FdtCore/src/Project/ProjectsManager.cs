/*
 * Keeps the single current ProjectEnvironment and runs its create, open, synchronize, save and
 * close steps, each under its own LongOperationWaiter key. The Start methods mark an operation and
 * run the matching public method on a background task with runningAsync set, so that method's
 * finally clears the mark. Create and open also show progress and always raise LoadFinished.
 * Opening steps down from exclusive to read-write to read-only with the user's consent. The
 * manager listens to each environment's ProjectSaved and ProjectClosed, saving through the frame
 * adapter on save and releasing and forgetting the environment on close.
 */
using System;
using System.Globalization;
using System.Windows;
using FdtCore.Synchronization;
using OEMFDTContainer.Runtime;

namespace FdtCore.Project
{
    public class ProjectsManager : BaseObject
    {
        private readonly FdtEnvironment       environment;
        /// <summary>
        /// Second environment used only to fetch the latest saved copy of the current project for
        /// synchronize and save. Shutdown finalizes it.
        /// </summary>
        private readonly MinimalFdtEnvironment synchronizationEnvironment;
        private          ProjectEnvironment   currentProjectEnvironment;

        public event EventHandler LoadFinished;

        public ProjectsManager(FdtEnvironment mainEnvironment)
        {
            environment              = mainEnvironment;
            synchronizationEnvironment = MinimalFdtEnvironment.Create(environment);
        }

        public ProjectEnvironment CurrentProjectEnvironment
        {
            get => currentProjectEnvironment;
            set
            {
                currentProjectEnvironment = value;
                OnPropertyChanged(nameof(CurrentProjectEnvironment));
            }
        }

        /// <summary>
        /// Sets the create mark and runs CreateProject on a background task. Because runningAsync
        /// is true there, the mark is cleared in that call's finally.
        /// </summary>
        public void StartCreateProject(Guid projectId, IConfigurationContainer configurationContainer)
        {
            LongOperationWaiter.SetCurrentOperation(true, LongOperationWaiter.CreateGuid);

            AsyncProvider.Run(() =>
            {
                CreateProject(projectId, configurationContainer, true);
            });
        }

        /// <summary>
        /// Same pattern as StartCreateProject, under the open key.
        /// </summary>
        public void StartOpenProject(Guid projectId, IConfigurationContainer configurationContainer)
        {
            LongOperationWaiter.SetCurrentOperation(true, LongOperationWaiter.OpenGuid);

            AsyncProvider.Run(() =>
            {
                OpenProject(projectId, configurationContainer, true);
            });
        }

        /// <summary>
        /// Synchronous callers leave runningAsync false, so this method never clears the create
        /// mark for them. LoadFinished is raised in the finally, so listeners hear of a failed
        /// creation as well.
        /// </summary>
        public void CreateProject(Guid projectId, IConfigurationContainer configurationContainer, bool runningAsync = false)
        {
            LongOperationWaiter.Wait(LongOperationWaiter.CreateGuid);

            try
            {
                LongOperationProvider.Update(this, true, Guid.Empty, Properties.Resources.LongOperation_CreatingProject);

                // The two-argument call binds to the private overload, because C# prefers a
                // candidate that needs no optional parameters filled in.
                CreateProject(projectId, configurationContainer);
            }
            finally
            {
                if (runningAsync)
                {
                    LongOperationWaiter.SetCurrentOperation(false, LongOperationWaiter.CreateGuid);
                }

                LongOperationProvider.Update(this, false, Guid.Empty, "");

                OnLoadFinished();
            }
        }

        public void OpenProject(Guid projectId, IConfigurationContainer configurationContainer, bool runningAsync = false)
        {
            LongOperationWaiter.Wait(LongOperationWaiter.OpenGuid);

            try
            {
                LongOperationProvider.Update(this, true, Guid.Empty, Properties.Resources.LongOperation_OpeningProject);

                // An id the frame adapter does not know is created instead of opened, so the new
                // project gets that id.
                if (environment.FdtFrameAdapter.Exists(projectId.ToString()))
                {
                    OpenProject(projectId, configurationContainer);
                }
                else
                {
                    CreateProject(projectId, configurationContainer);
                }
            }
            finally
            {
                if (runningAsync)
                {
                    LongOperationWaiter.SetCurrentOperation(false, LongOperationWaiter.OpenGuid);
                }

                LongOperationProvider.Update(this, false, Guid.Empty, "");

                OnLoadFinished();
            }
        }

        /// <summary>
        /// Fetches the latest saved copy by project name and passes it to the environment. The
        /// finally closes that copy whether or not one was fetched.
        /// </summary>
        public void SynchronizeProject(bool runningAsync = false)
        {
            LongOperationWaiter.Wait(LongOperationWaiter.SynchronizeGuid);

            try
            {
                // Returning from inside the try still runs the finally, which clears the mark.
                if (CurrentProjectEnvironment == null) return;

                IFrameProject latestProject = synchronizationEnvironment.GetLatestProject(CurrentProjectEnvironment.FrameProject.ProjectName);
                CurrentProjectEnvironment.SynchronizeProject(latestProject);
            }
            finally
            {
                synchronizationEnvironment.CloseLatestProject();

                if (runningAsync)
                {
                    LongOperationWaiter.SetCurrentOperation(false, LongOperationWaiter.SynchronizeGuid);
                }
            }
        }

        /// <summary>
        /// The environment may synchronize with the copy and then saves. On success it raises
        /// ProjectSaved, and Project_Saved answers by saving through the frame adapter.
        /// </summary>
        public void SaveProject(bool runningAsync = false)
        {
            LongOperationWaiter.Wait(LongOperationWaiter.SaveGuid);

            try
            {
                if (CurrentProjectEnvironment == null) return;

                IFrameProject latestProject = synchronizationEnvironment.GetLatestProject(CurrentProjectEnvironment.FrameProject.ProjectName);
                CurrentProjectEnvironment.SaveProject(latestProject);
            }
            finally
            {
                synchronizationEnvironment.CloseLatestProject();

                if (runningAsync)
                {
                    LongOperationWaiter.SetCurrentOperation(false, LongOperationWaiter.SaveGuid);
                }
            }
        }

        /// <summary>
        /// With unlockProject set, the project is released in the frame adapter before closing. A
        /// successful close raises ProjectClosed, whose handler releases the project, unsubscribes
        /// and sets CurrentProjectEnvironment to null. A failed close leaves the environment
        /// current.
        /// </summary>
        public void CloseProject(bool unlockProject = false, bool runningAsync = false)
        {
            LongOperationWaiter.Wait(LongOperationWaiter.CloseGuid);

            try
            {
                if (CurrentProjectEnvironment == null) return;

                if (unlockProject)
                {
                    environment.FdtFrameAdapter.Release(CurrentProjectEnvironment.Identifier);
                }

                CurrentProjectEnvironment.CloseProject();
            }
            finally
            {
                if (runningAsync)
                {
                    LongOperationWaiter.SetCurrentOperation(false, LongOperationWaiter.CloseGuid);
                }
            }
        }

        internal void Shutdown()
        {
            synchronizationEnvironment.Finalize();
        }

        private static void NotifyCannotOpen(UserInformation[] projectUsers)
        {
            MessageBox.Show(
                string.Format(CultureInfo.CurrentCulture, Properties.Resources.ProjectsManager_CannotOpenExclusive) + FormatUsers(projectUsers),
                "FdtCore",
                MessageBoxButton.OK,
                MessageBoxImage.Information
            );
        }

        /// <summary>
        /// No is the default result of the question.
        /// </summary>
        private static MessageBoxResult AskOpenNewMode(UserInformation[] projectUsers, string currentMode, string newMode)
        {
            return MessageBox.Show(
                string.Format(CultureInfo.CurrentCulture, Properties.Resources.ProjectsManager_CannotOpenMode, currentMode) +
                FormatUsers(projectUsers) +
                Environment.NewLine +
                Environment.NewLine +
                string.Format(CultureInfo.CurrentCulture, Properties.Resources.ProjectsManager_TryOpenNewMode, newMode),
                "FdtCore",
                MessageBoxButton.YesNo,
                MessageBoxImage.Question,
                MessageBoxResult.No
            );
        }

        /// <summary>
        /// Builds one line per user, each preceded by a newline. For users A on M1 and B on M2 it
        /// yields newline, A, the working-on text and M1, then newline, B, the working-on text and
        /// M2. An empty array yields an empty string.
        /// </summary>
        private static string FormatUsers(UserInformation[] projectUsers)
        {
            string users = string.Empty;

            foreach (UserInformation userInformation in projectUsers)
                users += string.Format(CultureInfo.CurrentCulture, "{0}{1} {2} {3}", Environment.NewLine, userInformation.UserName, Properties.Resources.ProjectsManager_CannotOpenWorkingOn, userInformation.MachineInfo);

            return users;
        }

        private void OnLoadFinished()
        {
            LoadFinished?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Subscribes before SetFrameProject, so events raised during setup are already handled.
        /// The environment becomes current only after it and the scan manager are set up.
        /// </summary>
        private void InitializeCurrentProject(ProjectEnvironment projectEnvironment, IFrameProject project, IConfigurationContainer configurationContainer)
        {
            projectEnvironment.ProjectSaved  += Project_Saved;
            projectEnvironment.ProjectClosed += Project_Closed;

            projectEnvironment.SetFrameProject(project, configurationContainer);
            environment.InitializeScanManager(projectEnvironment);

            CurrentProjectEnvironment = projectEnvironment;
        }

        /// <summary>
        /// Runs from the ProjectClosed handler. Closing never clears Identifier, so the release
        /// uses the closed project's name.
        /// </summary>
        private void FinalizeCurrentProject()
        {
            environment.FdtFrameAdapter.Release(CurrentProjectEnvironment.Identifier);

            CurrentProjectEnvironment.ProjectSaved  -= Project_Saved;
            CurrentProjectEnvironment.ProjectClosed -= Project_Closed;

            CurrentProjectEnvironment = null;
        }

        /// <summary>
        /// The environment is created first because the runtime frame receives it as the new
        /// project's environment.
        /// </summary>
        private void CreateProject(Guid projectId, IConfigurationContainer configurationContainer)
        {
            ProjectEnvironment projectEnvironment = ProjectEnvironment.Create(environment.FdtFrameAdapter, environment.EnvironmentCommChannels);
            IFrameProject      frameProject       = environment.RuntimeFrame.CreateProject(projectId.ToString(), projectEnvironment, environment);
            InitializeCurrentProject(projectEnvironment, frameProject, configurationContainer);
        }

        /// <summary>
        /// A null from TryOpen, meaning the user declined or read-only access failed, leaves
        /// CurrentProjectEnvironment unchanged and the new environment unused.
        /// </summary>
        private void OpenProject(Guid projectId, IConfigurationContainer configurationContainer)
        {
            ProjectEnvironment projectEnvironment = ProjectEnvironment.Create(environment.FdtFrameAdapter, environment.EnvironmentCommChannels);
            IFrameProject      frameProject       = TryOpen(projectId.ToString(), projectEnvironment, environment.DataAccessMode);

            if (frameProject != null)
            {
                InitializeCurrentProject(projectEnvironment, frameProject, configurationContainer);
            }
        }

        /// <summary>
        /// Any ProjectEnvironment sender finalizes the current project; the sender is not compared
        /// with it.
        /// </summary>
        private void Project_Closed(object sender, EventArgs e)
        {
            if (sender is ProjectEnvironment)
            {
                FinalizeCurrentProject();
            }
        }

        private void Project_Saved(object sender, EventArgs e)
        {
            if (sender is ProjectEnvironment)
            {
                environment.FdtFrameAdapter.Save(CurrentProjectEnvironment.Identifier);
            }
        }

        /// <summary>
        /// On failure, the users returned through projectUsers are passed on so the messages can
        /// name them.
        /// </summary>
        private IFrameProject TryOpen(string projectName, IEnvironment projectEnvironment, DataAccessModeEnum accessMode)
        {
            IFrameProject project = environment.RuntimeFrame.OpenProject(projectName, projectEnvironment, accessMode, out UserInformation[] projectUsers, environment);

            if (project != null) return project;

            return HandleTryOpenFailed(projectName, projectEnvironment, accessMode, projectUsers);
        }

        /// <summary>
        /// Steps down one mode at a time with the user's consent. A failed exclusive open offers
        /// read-write, a failed read-write open offers read-only, and a failed read-only open only
        /// informs the user and returns null. Example: exclusive fails, the user answers Yes,
        /// read-write fails, the user answers Yes, read-only fails, so the user sees two questions
        /// and a final notice. Any other mode throws.
        /// </summary>
        private IFrameProject HandleTryOpenFailed(string projectName, IEnvironment projectEnvironment, DataAccessModeEnum accessMode, UserInformation[] projectUsers)
        {
            switch (accessMode)
            {
                case DataAccessModeEnum.DataAccessMode_ReadOnly:
                    NotifyCannotOpen(projectUsers);
                    return null;
                case DataAccessModeEnum.DataAccessMode_ReadWrite:
                    return TryOpenNewMode(projectName, projectEnvironment, DataAccessModeEnum.DataAccessMode_ReadOnly, projectUsers, Properties.Resources.DataAccessModeEnum_readwrite, Properties.Resources.DataAccessModeEnum_read);
                case DataAccessModeEnum.DataAccessMode_Exclusive:
                    return TryOpenNewMode(projectName, projectEnvironment, DataAccessModeEnum.DataAccessMode_ReadWrite, projectUsers, Properties.Resources.DataAccessModeEnum_exclusive, Properties.Resources.DataAccessModeEnum_readwrite);
                default:
                    throw new ApplicationException("The access mode used to open the project is not currently supported.");
            }
        }

        /// <summary>
        /// Yes re-enters TryOpen with the lower mode, and No returns null. The recursion ends
        /// because a read-only failure asks no further question.
        /// </summary>
        private IFrameProject TryOpenNewMode(string projectName, IEnvironment projectEnvironment, DataAccessModeEnum accessMode, UserInformation[] projectUsers, string currentMode, string newMode)
        {
            if (AskOpenNewMode(projectUsers, currentMode, newMode) == MessageBoxResult.Yes)
            {
                return TryOpen(projectName, projectEnvironment, accessMode);
            }

            return null;
        }
    }
}
