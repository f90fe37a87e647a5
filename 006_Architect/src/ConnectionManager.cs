using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Windows;

using Architect.ArchitectureLevels;
using Architect.BaseObjects;
using Architect.BaseObjects.Verifications;
using Architect.Dialogs;
using Architect.LogMessages;

using DataManagement;
using DataManagement.AutomationData;
using DataManagement.CommonData;

namespace Architect
{
	/// <summary>
	/// Process-wide connection state holder, reached through Instance. Every state setter raises a
	/// property change notification so bound views follow it.
	/// </summary>
	public class ConnectionManager : PresentationObject
    {
        internal const string ServerConnectionOrigin = "ServerConnection";
        internal const string LocalConnectionOrigin = "LocalConnection";

        private static ConnectionManager instance;

        private bool isConnectedToLocal;
        private bool isConnectedToServer;
        private bool isConnected;
        private bool isConnectingServer;

        private string serverAddress;
        private int serverPort;

        public static ConnectionManager Instance
        {
            get
            {
                // Created lazily on first access. Later accesses return the same object.
                if (instance == null)
                {
                    instance = new ConnectionManager();
                }
                return instance;
            }
        }

        public bool IsLoadingProject { get; set; } = false;

        public bool IsConnectedToLocal
        {
            get
            {
                return isConnectedToLocal;
            }
            set
            {
                // The local and server flags are always opposite. Setting one to false sets the
                // other to true, even when nothing is connected. IsConnected is the separate flag
                // that says whether any connection is up.
                isConnectedToLocal = value;
                isConnectedToServer = !value;
                OnPropertyChanged(nameof(IsConnectedToLocal));
                OnPropertyChanged(nameof(IsConnectedToServer));
            }
        }
        public bool IsConnectedToServer
        {
            get
            {
                return isConnectedToServer;
            }
            set
            {
                isConnectedToServer = value;
                isConnectedToLocal = !value;
                OnPropertyChanged(nameof(IsConnectedToServer));
                OnPropertyChanged(nameof(IsConnectedToLocal));
            }
        }
        public bool IsConnected
        {
            get
            {
                return isConnected;
            }
            set
            {
                isConnected = value;
                OnPropertyChanged(nameof(IsConnected));
            }
        }

        public bool IsConnectingServer
        {
            get
            {
                return isConnectingServer;
            }
            set
            {
                isConnectingServer = value;
                OnPropertyChanged(nameof(IsConnectingServer));
            }
        }

        public string ServerAddress
        {
            get
            {
                return serverAddress;
            }
            set
            {
                serverAddress = value;
                OnPropertyChanged(nameof(ServerAddress));
            }
        }
        public int ServerPort
        {
            get
            {
                return serverPort;
            }
            set
            {
                serverPort = value;
                OnPropertyChanged(nameof(ServerPort));
            }
        }

        [SuppressMessage("Microsoft.Performance", "CA1822:MarkMembersAsStatic", Justification = "We keep this property as non-static to retain similarity with AllServerProjects property.")]
        internal IEnumerable<ProjectSummary> AllLocalProjects
        {
            get
            {
                var result = new List<ProjectSummary>();

                try
                {
                    // This is an iterator, so the adapter call runs only when the sequence is
                    // enumerated. A missing directory is logged and yields an empty sequence.
                    // Other exceptions propagate to the enumerating caller.
                    result = new ConnectionAdapter(ConnectionStrategy.Local, ConnectionContext.GetCurrent().LatestLocal.EnvironmentId).GetProjects();
                }
                catch (DirectoryNotFoundException exception)
                {
                    LogManager.Instance.AddLog(exception, LocalConnectionOrigin);
                }

                foreach (var localProject in result)
                {
                    yield return localProject;
                }
            }
        }        
        internal IEnumerable<ProjectSummary> AllServerProjects
        {
            get
            {
                // An existing server connection is reused as is. Connect is called only when on
                // local storage or disconnected, and that call does not change the connection
                // flags.
                var result = IsConnectedToServer;

                var serverConnection = new ConnectionAdapter(ConnectionStrategy.Server, ConnectionContext.GetCurrent().LatestServer.EnvironmentId);

                if (IsConnectedToLocal || !IsConnected)
                {
                    result = serverConnection.Connect();
                }

                if (result == true)
                {
                    // The error handler is attached only after a successful connect. Errors raised
                    // by Connect itself here are not shown or logged by this handler.
                    serverConnection.DataHandlingError += ServerConnection_DataHandlingError;

                    var list = serverConnection.GetProjects();

                    foreach (var serverProject in list)
                    {
                        yield return serverProject;
                    }
                }
            }
        }

        internal void TryConnectLocal()
        {
            // Skipped while a server attempt is running, because that attempt falls back to local
            // on its own when it fails.
            if ((IsConnected && IsConnectedToLocal) || IsConnectingServer)
            {
                return;
            }

            ConnectLocal();
        }
        internal void TryConnectServer()
        {
            // IsConnectedToServer stays set when no connection is up, so IsConnected is tested too.
            if ((IsConnected && IsConnectedToServer) || IsConnectingServer)
            {
                return;
            }

            ConnectServerAsync();
        }

        /// <summary>
        /// Order matters. The flags and the current connection are recorded, the configuration is
        /// saved and ConnectionChanged is raised before the failure check. Listeners and the saved
        /// configuration therefore see a failed state before the exception ends the application.
        /// </summary>
        internal void ConnectLocal()
        {
            var localConnection = new ConnectionAdapter(ConnectionStrategy.Local, ConnectionContext.GetCurrent().LatestLocal.EnvironmentId);
            var connected = localConnection.Connect();

            //Set properties
            IsConnectedToLocal = connected;
            IsConnected = connected;            

            //Notify connection
            localConnection.UpdateCurrentConnection();

            //Do not use try catch, because we can't do anything about it. After this, the application will shut down.
            ApplicationConfiguration.Instance.Save();
            // Raised on both success and failure.
            OnConnectionChanged();

            if (!connected)
                throw new ArgumentException("The application does not have enough file access permitions to continue operating and will now shutdown.");
        }
        /// <summary>
        /// The handler is attached before Connect, so errors during the connection attempt are
        /// shown and logged.
        /// </summary>
        internal void ConnectServer()
        {
            var serverEnv = ConnectionContext.GetCurrent().LatestServer;

            //Defines new server connection 
            var serverConnection = new ConnectionAdapter(ConnectionStrategy.Server, serverEnv.EnvironmentId);
            serverConnection.DataHandlingError += ServerConnection_DataHandlingError;

            //Connection
            var connected = serverConnection.Connect();

            //Set properties
            IsConnected = connected;
            // On failure this flips IsConnectedToLocal to true while IsConnected stays false. No
            // ConnectionChanged is raised in that case.
            IsConnectedToServer = connected;

            //Connection successful
            if (connected)
            {
                //Notify connection
                serverConnection.UpdateCurrentConnection();
                serverConnection.UpdateRemoteId();

                ApplicationConfiguration.Instance.Save();

                ServerAddress = serverEnv.IPAddressServer.ToString();
                ServerPort = serverEnv.Port;

                OnConnectionChanged();
            }
        }

        /// <summary>
        /// Marks the given strategy as the active connection without calling Connect.
        /// </summary>
        internal void SetConnected(ConnectionStrategy connection, string connectionId)
        {
            IsConnected = true;
            IsConnectedToLocal = connection == ConnectionStrategy.Local;
            IsConnectedToServer = connection == ConnectionStrategy.Server;

            ConnectionAdapter connectionAdapter = new ConnectionAdapter(connection, connectionId);
            connectionAdapter.UpdateCurrentConnection();
            if (IsConnectedToServer)
            {
                connectionAdapter.UpdateRemoteId();
                // Address and port come from the remote environment matching connectionId.
                var remoteEnvironment = ConnectionContext.GetCurrent().GetRemoteEnvironment(connectionId);
                ServerAddress = remoteEnvironment.IPAddressServer.ToString();
                ServerPort = remoteEnvironment.Port;
            }
        }

        internal void Synchronize(ArchitectProject project)
        {
            // Projects that were never saved, and projects on local storage, are not synchronized.
            if(project.IsNeverSaved || !IsConnectedToServer)
                return;

            FdtFrame.SynchronizeProject();
        }
        internal bool Save(ArchitectProject project)
        {
            bool savingAgreed = false;
            // Captured before any rename. The adapter receives this old name next to the name
            // chosen in the dialog.
            var projectName = project.ProjectNameWithoutExtension;
            if (project.IsNeverSaved)
            {
                bool SaveConfirmation(string currentName)
                {
                    bool mustSave = false;
                    string newProjectName = string.Empty;
                    AsyncProvider.RunInUIThread(() =>
                    {
                        // Cancelling the dialog returns false before anything is written.
                        InputDialog inputDialog = new InputDialog(Properties.Resources.SaveProject_EnterProjectName, Properties.Resources.ArchitectProject_SaveProject, Validations.IsValidText, currentName, null);
                        mustSave = inputDialog.ShowDialog().GetValueOrDefault();
                        newProjectName = inputDialog.Answer;
                    });
                    if (mustSave)
                    {
                        project.SetName(newProjectName);
                        // Cleared as soon as a name is accepted, before the save itself succeeds.
                        project.IsNeverSaved = false;
                    }
                    return mustSave;
                }
                savingAgreed = SaveConfirmation(projectName);
                if (!savingAgreed)
                    return false;
            }

            // Guards against an empty name left after the dialog.
            if (string.IsNullOrEmpty(project.ProjectNameWithoutExtension))
                return false;

            var successSavingProject = false;

            var commonProjectAdapter = new CommonProjectAdapter();
            commonProjectAdapter.DataHandlingError += Saving_DataHandlingError;
            // The non-short-circuit &= runs every step even after a failure. For example, a failed
            // common save still saves the architecture levels, and the result stays false.
            successSavingProject = commonProjectAdapter.Save(project.ProjectId, project.ProjectPathAndName, project.ProjectName, projectName, project.ProjectNameWithoutExtension);

            var architectureLevelsAdapter = new ArchitectureAdapter<ArchitectureEnvironment>();
            architectureLevelsAdapter.DataHandlingError += Saving_DataHandlingError;
            successSavingProject &= architectureLevelsAdapter.SaveObject(project.ProjectId, project.ArchitectureLevelsSegment);

            // The result of this step does not affect successSavingProject.
            FdtFrame.SaveProject();

            // Finalize runs after all parts have been written.
            successSavingProject &= commonProjectAdapter.Finalize();

            // A failed save leaves the project marked as changed.
            project.HasChanges = !successSavingProject;

            if (successSavingProject)
            {
                // Only successful saves enter the recent projects list.
                ApplicationConfiguration.Instance.AddToRecentProjects(project.ProjectId, project.ProjectName, project.ProjectPathAndName);
            }

            return successSavingProject;
        }

        internal ArchitectProject Open(ProjectSummary recentProject)
        {
            // Stays null when the adapter cannot open the project.
            ArchitectProject result = null;

            var commonProjectAdapter = new CommonProjectAdapter();
            commonProjectAdapter.DataHandlingError += Loading_DataHandlingError;

            // Reset in finally, so an exception during loading does not leave the flag set.
            IsLoadingProject = true;

            try
            {
                if (commonProjectAdapter.Open(recentProject))
                {
                    // The remote environment takes precedence. The local one is used only when
                    // RemoteEnvironment is null.
                    var environmentId = recentProject.RemoteEnvironment?.EnvironmentId ?? recentProject.LocalEnvironment.EnvironmentId;
                    // The connection is switched before the architecture levels are loaded, so the
                    // load runs against the project's storage.
                    SetConnected(recentProject.Connection, environmentId);

                    result = new ArchitectProject(commonProjectAdapter.GetId(), commonProjectAdapter.GetName());

                    var architectureLevelsAdapter = new ArchitectureAdapter<ArchitectureEnvironment>();
                    architectureLevelsAdapter.DataHandlingError += Loading_DataHandlingError;
                    result.ArchitectureLevelsSegment = architectureLevelsAdapter.LoadObject(result.ProjectId, recentProject.Connection);
                }
            }
            finally
            {
                IsLoadingProject = false;
            }

            return result;
        }

        /// <summary>
        /// A strategy missing from this map makes the error handlers throw KeyNotFoundException.
        /// </summary>
        private readonly Dictionary<ConnectionStrategy, string> logOrigins = new Dictionary<ConnectionStrategy, string> { { ConnectionStrategy.Server, ServerConnectionOrigin }, { ConnectionStrategy.Local, LocalConnectionOrigin } };
        private readonly ApplicationIdentification applicationIdentification = new ApplicationIdentification();

        private void ConnectServerAsync()
        {
            AsyncProvider.Run(() =>
            {
                // Set inside the background work, so TryConnectLocal and TryConnectServer skip
                // while the attempt runs.
                IsConnectingServer = true;
                try
                {
                    ConnectServer();
                    // Raised only when the server connection is up; ConnectServer sets IsConnected.
                    if (IsConnected)
                    {
                        OnAsyncServerConnectionSuccessful();
                    }
                }
                finally
                {
                    IsConnectingServer = false;
                }

                // Falls back to local storage when the server attempt did not connect. This is
                // skipped when ConnectServer throws. ConnectLocal throws here too if local storage
                // also fails.
                if (!IsConnected)
                {
                    ConnectLocal();
                }
            });
        }

        private void ServerConnection_DataHandlingError(object sender, DataHandlingErrorEventArgs e)
        {
            CustomMessageBox.Show(e.Message, applicationIdentification.Name, e.Details, MessageBoxImage.Warning, MessageBoxButton.OK);
            // Server errors are always logged under the server origin, whatever the event's
            // connection value.
            LogManager.Instance.AddLog(e.Details, ServerConnectionOrigin);
        }
        private void Saving_DataHandlingError(object sender, DataHandlingErrorEventArgs e)
        {
            CustomMessageBox.Show(e.Message, applicationIdentification.Name, e.Details, MessageBoxImage.Warning, MessageBoxButton.OK);
            LogManager.Instance.AddLog(e.Details, logOrigins[e.Connection]);
        }
        private void Loading_DataHandlingError(object sender, DataHandlingErrorEventArgs e)
        {
            CustomMessageBox.Show(e.Message, applicationIdentification.Name, e.Details, MessageBoxImage.Warning, MessageBoxButton.OK);
            LogManager.Instance.AddLog(e.Details, logOrigins[e.Connection]);
            // Any loading error marks the manager as disconnected.
            IsConnected = false;
        }

        internal event EventHandler ConnectionChanged;
        private void OnConnectionChanged() => ConnectionChanged?.Invoke(this, EventArgs.Empty);

        internal event EventHandler AsyncServerConnectionSuccessful;
        private void OnAsyncServerConnectionSuccessful() => AsyncServerConnectionSuccessful?.Invoke(this, EventArgs.Empty);
    }
}
