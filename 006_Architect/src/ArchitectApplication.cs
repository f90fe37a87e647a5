using Architect.ArchitectureLevels;
using Architect.BaseObjects;
using Architect.BaseObjects.Library;
using Architect.Dialogs;
using Architect.Properties;
using Architect.Windows;
using DataManagement;
using FdtCore.Catalog;
using FdtCore.Project;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Security.Principal;
using System.Threading;
using System.Windows;

namespace Architect
{
    /// <summary>
    /// Container for all application's business operations.
    /// </summary>
    public class ArchitectApplication : INotifyPropertyChanged
    {
        /// <summary>
        /// Resolved against the current working directory, not the executable's folder, so the
        /// result changes if the working directory changes.
        /// </summary>
        private const string ScriptsFolderName = "Scripts";

        private const string HelpFolderName = "Help";

        /// <summary>
        /// Created lazily on first read of Instance and kept for the life of the process.
        /// </summary>
        private static ArchitectApplication instance;

        private readonly ApplicationIdentification applicationIdentification = new ApplicationIdentification();

        private BaseSplashScreen customSplashScreen;

        private ObservableCollection<ProjectSummary> allProjects;

        private string applicationLoadingTaskDescription;

        private bool isLoadingAllProjects;

        private bool showTables;
        private bool showMaterials;
        private bool showAssetManagement;
        private bool showNetworkTopology;
        private bool showTagManagement;
        private bool showDtmCatalog;
        private bool showLibrary;
        private bool showOptions;
        private bool showServerOptions;
        private bool showProperties;
        private bool showLog;
        private ArchitectProject activeProject;

        /// <summary>
        /// Occurs when a property value changes.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Occurs when the application Startup is completed.
        /// </summary>
        public event EventHandler ApplicationLoaded;

        /// <summary>
        /// Occurs when Shutdown is completed.
        /// </summary>
        public event EventHandler ShutdownCompleted;

        /// <summary>
        /// Gets the one and only instance of this class.
        /// </summary>
        /// <value>
        /// The <see cref="ArchitectApplication"/> instance.
        /// </value>
        public static ArchitectApplication Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new ArchitectApplication();
                    // The field is assigned before this call, so any read of Instance made while
                    // the environment is set up returns this object instead of creating a second
                    // one.
                    AsyncProjectManager.SetEnvironment(instance, ConnectionManager.Instance);
                }

                return instance;
            }
        }

        /// <summary>
        /// Gets a value indicating whether App is running as administrator or not.
        /// </summary>
        public static bool IsRunningAsAdmin
        {
            get
            {
                bool isElevated = false;
                // The identity wraps a Windows token, so it is disposed as soon as the role check
                // is done.
                using (WindowsIdentity identity = WindowsIdentity.GetCurrent())
                {
                    WindowsPrincipal principal = new WindowsPrincipal(identity);
                    isElevated = principal.IsInRole(WindowsBuiltInRole.Administrator);
                }

                return isElevated;
            }
        }

        /// <summary>
        /// Gets the current application directory name.
        /// </summary>
        public static string GetPathScripts
        {
            get
            {
                return Path.Combine(Directory.GetCurrentDirectory(), ScriptsFolderName);
            }
        }

        /// <summary>
        /// Gets the current application directory path for Help.
        /// </summary>
        public static string HelpPath
        {
            get
            {
                return Path.Combine(Directory.GetCurrentDirectory(), HelpFolderName);
            }
        }

        /// <summary>
        /// Gets a value indicating whether display the Tables.
        /// </summary>
        public bool ShowTables
        {
            get
            {
                return showTables;
            }

            set
            {
                showTables = value;
                OnPropertyChanged("ShowTables");
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether [show materials].
        /// </summary>
        public bool ShowMaterials
        {
            get
            {
                return showMaterials;
            }

            set
            {
                showMaterials = value;
                OnPropertyChanged("ShowMaterials");
            }
        }

        /// <summary>
        /// Gets a value indicating whether [show log].
        /// </summary>
        public bool ShowLog
        {
            get
            {
                return showLog;
            }

            set
            {
                showLog = value;
                OnPropertyChanged("ShowLog");
            }
        }

        /// <summary>
        /// Gets a value indicating whether display the Asset Editor.
        /// </summary>
        public bool ShowAssetManagement
        {
            get
            {
                return showAssetManagement;
            }

            set
            {
                showAssetManagement = value;
                OnPropertyChanged("ShowAssetManagement");
            }
        }

        /// <summary>
        /// Gets a value indicating whether display the Network Topology.
        /// </summary>
        public bool ShowNetworkTopology
        {
            get
            {
                return showNetworkTopology;
            }

            set
            {
                showNetworkTopology = value;
                OnPropertyChanged("ShowNetworkTopology");
            }
        }

        /// <summary>
        /// Gets a value indicating whether display the Tag Editor.
        /// </summary>
        public bool ShowTagManagement
        {
            get
            {
                return showTagManagement;
            }

            set
            {
                showTagManagement = value;
                OnPropertyChanged("ShowTagManagement");
            }
        }

        /// <summary>
        /// Gets a value indicating whether display the DTM Catalog.
        /// </summary>
        public bool ShowDtmCatalog
        {
            get
            {
                return showDtmCatalog;
            }

            set
            {
                showDtmCatalog = value;
                OnPropertyChanged("ShowDtmCatalog");
            }
        }

        /// <summary>
        /// Gets a value indicating whether display the Library.
        /// </summary>
        public bool ShowLibrary
        {
            get
            {
                return showLibrary;
            }

            set
            {
                showLibrary = value;
                OnPropertyChanged("ShowLibrary");
            }
        }

        /// <summary>
        /// Gets a value indicating whether display the Options.
        /// </summary>
        public bool ShowOptions
        {
            get
            {
                return showOptions;
            }

            set
            {
                showOptions = value;
                OnPropertyChanged("ShowOptions");
            }
        }

        /// <summary>
        /// Gets a value indicating whether display the Server Options.
        /// </summary>
        public bool ShowServerOptions
        {
            get
            {
                return showServerOptions;
            }

            set
            {
                showServerOptions = value;
                OnPropertyChanged("ShowServerOptions");
            }
        }

        /// <summary>
        /// Gets a value indicating whether display the Properties.
        /// </summary>
        public bool ShowProperties
        {
            get
            {
                return showProperties;
            }

            set
            {
                showProperties = value;
                OnPropertyChanged("ShowProperties");
            }
        }

        /// <summary>
        /// Gets or sets the startup task description.
        /// </summary>
        public string ApplicationLoadingTaskDescription
        {
            get
            {
                return applicationLoadingTaskDescription;
            }

            set
            {
                applicationLoadingTaskDescription = value;
                OnPropertyChanged("ApplicationLoadingTaskDescription");
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether [is loading all projects].
        /// </summary>
        /// <value>
        ///   <c>true</c> if [is loading all projects]; otherwise, <c>false</c>.
        /// </value>
        public bool IsLoadingAllProjects
        {
            get
            {
                return isLoadingAllProjects;
            }

            set
            {
                isLoadingAllProjects = value;
                OnPropertyChanged("IsLoadingAllProjects");
            }
        }

        /// <summary>
        /// Gets a value indicating whether [is loading project].
        /// </summary>
        /// <value>
        /// <c>true</c> if [is loading project]; otherwise, <c>false</c>.
        /// </value>
        [SuppressMessage("Microsoft.Performance", "CA1822:MarkMembersAsStatic", Justification = "We keep this property as non-static for possible binding usage.")]
        public bool IsLoadingProject
        {
            get
            {
                return ConnectionManager.Instance.IsLoadingProject;
            }
        }

        public bool ShutdownStarted { get; set; }

        public bool ShutdownSuccessful { get; set; }

        public ObservableCollection<LibraryDevicesGroup> LibraryDevicesFiltered { get; private set; }

        public IList<Filter> LibraryFilters { get; private set; }

        public ArchitectProject ActiveProject
        {
            get
            {
                // Never returns null: reading it with no project set creates and keeps an empty
                // project.
                if (activeProject == null)
                {
                    activeProject = new ArchitectProject();
                }

                return activeProject;
            }

            set
            {
                activeProject = value;
                OnPropertyChanged("ActiveProject");
            }
        }

        /// <summary>
        /// Gets the application name.
        /// </summary>
        /// <value>
        /// The application name.
        /// </value>
        public string ApplicationName
        {
            get
            {
                return ApplicationIdentification.Name;
            }
        }

        /// <summary>
        /// Gets the application version.
        /// </summary>
        /// <value>
        /// The application version.
        /// </value>
        public ApplicationVersion ApplicationVersion
        {
            get
            {
                return ApplicationIdentification.ApplicationVersion;
            }
        }

        /// <summary>
        /// Gets the application identification.
        /// </summary>
        /// <value>
        /// The application identification.
        /// </value>
        public ApplicationIdentification ApplicationIdentification
        {
            get
            {
                return applicationIdentification;
            }
        }

        public string DevicesPath
        {
            get
            {
                // Shared by all users of the machine, for example
                // ProgramData\<ApplicationName>\Devices.
                return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), ApplicationName, "Devices");
            }
        }

        public ObservableCollection<ProjectSummary> AllProjects
        {
            get
            {
                // Every read made while no load is running clears the list and starts a reload.
                // Reads made during a load return the partly filled collection.
                if (allProjects == null)
                {
                    allProjects = new ObservableCollection<ProjectSummary>();
                }

                if (!IsLoadingAllProjects)
                {
                    // The flag is raised before clearing so that the worker's own reads of
                    // AllProjects do not start another load.
                    IsLoadingAllProjects = true;
                    allProjects.Clear();
                    LoadProjectsAsync();
                }

                return allProjects;
            }
        }

        public void SetLibraryDevices(IList<LibraryDevicesGroup> devicesGroups)
        {
            // The first call fills the collection one group at a time in the background so the
            // view fills in gradually. Later calls replace the whole collection at once.
            if (LibraryDevicesFiltered == null)
            {
                LibraryDevicesFiltered = new ObservableCollection<LibraryDevicesGroup>();
                SetDevicesAsync(devicesGroups);
            }
            else
            {
                LibraryDevicesFiltered = new ObservableCollection<LibraryDevicesGroup>(devicesGroups);
                OnPropertyChanged("LibraryDevicesFiltered");
            }
        }

        public void SetLibraryFilters(IList<Filter> filters)
        {
            LibraryFilters = filters;
            OnPropertyChanged("LibraryFilters");
        }

        /// <summary>
        /// Startup openning the splash screen.
        /// </summary>
        public void Startup()
        {
            // Formatting is aligned with the UI language. This assignment affects only the current
            // thread.
            CultureInfo.CurrentCulture = CultureInfo.CurrentUICulture;
            ApplicationLoadingTaskDescription = Resources.StartupTasks_FrameworkLibraries;

            // The splash is shown before the background work starts, so it stays visible during
            // the whole load.
            customSplashScreen = new CustomSplashScreen();
            customSplashScreen.Show();

            StartupTasksAsync();
        }

        /// <summary>
        /// Shutdowns the application.
        /// </summary>
        public void StartShutdown()
        {
            // A close request made while shutdown is running, or after it has succeeded, is
            // ignored.
            if (ShutdownSuccessful || ShutdownStarted)
            {
                return;
            }

            ShutdownStarted = true;

            // Runs off the UI thread so device processes can be stopped without blocking the
            // window.
            AsyncProvider.Run(() =>
            {
                try
                {
                    // Completion is raised whether or not shutdown succeeded; the window decides
                    // what to do based on ShutdownSuccessful.
                    ShutdownSuccessful = Shutdown();
                    OnShutdownCompleted();
                }
                finally { ShutdownStarted = false; }
            });
        }

        /// <summary>
        /// Executes the crash shutdown. Forces the application finalize in case of a crash or kill the app via task manager.
        /// This method is expected to has no confirmation, as the application will close.
        /// </summary>
        public void CrashShutdown()
        {
            // Runs synchronously, with no save and no confirmation. Both calls tolerate parts that
            // were never started.
            ActiveProject?.ArchitectureLevelsSegment.CrashShutdownDevicesProcesses();
            FdtFrame.FdtEnvironment?.Finalize(true);
            ShutdownSuccessful = true;
            OnShutdownCompleted();
        }

        internal void InitializeEnvironment()
        {
            ApplicationConfiguration.Instance.Initialize();
            ArchitectLicensing.Instance.Initialize();

            ApplicationLoadingTaskDescription = Properties.FdtFrame.StartupTasks_FdtDtmComponents;
            // The worker yields briefly after each description change so the splash can show the
            // new text before the next step.
            Thread.Sleep(1);
            // Order matters: the FDT frame starts first, then the device library, then the
            // connection. Both startup steps are marshalled to the UI thread.
            AsyncProvider.RunInUIThread(FdtFrame.Startup);

            ApplicationLoadingTaskDescription = Resources.StartupTasks_DevicesRepository;
            Thread.Sleep(1);
            AsyncProvider.RunInUIThread(() => { LibraryWorker.LoadDevicesForLibrary(); });

            void StartupConnect()
            {
                ConnectionStrategy connectionStrategy = ConnectionContext.GetCurrent().Connection;
                if (connectionStrategy == ConnectionStrategy.Server)
                {
                    ApplicationLoadingTaskDescription = Resources.StartupTasks_ConnectingServer;
                    Thread.Sleep(1);
                    ConnectionManager.Instance.ConnectServer();
                }

                // Also covers a failed server connection: when the server strategy leaves the
                // manager disconnected, local storage is used instead.
                if (connectionStrategy == ConnectionStrategy.Local || !ConnectionManager.Instance.IsConnected)
                {
                    ConnectionManager.Instance.ConnectLocal();
                }
            }

            StartupConnect();

            ApplicationLoadingTaskDescription = Resources.StartupTasks_Completed;
        }

        protected void OnPropertyChanged(string name)
        {
            // Always raised on the UI thread, so setters may be called from background workers.
            AsyncProvider.RunInUIThread(() =>
            {
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
            });
        }

        protected void OnApplicationLoaded()
        {
            AsyncProvider.RunInUIThread(() => { ApplicationLoaded?.Invoke(this, new EventArgs()); });
        }

        protected void OnShutdownCompleted()
        {
            AsyncProvider.RunInUIThread(() => { ShutdownCompleted?.Invoke(this, new EventArgs()); });
        }

        private bool Shutdown()
        {
            bool success = true;
            // The catalog update is stopped first so it does not run while devices are shutting
            // down.
            FdtFrame.Catalog.StopUpdate();
            // The project is saved only while connected. When disconnected, the user is informed
            // and success stays true, so the FDT frame is still shut down without saving.
            if (activeProject != null && ConnectionManager.Instance.IsConnected)
            {
                success = ActiveProject.ArchitectureLevelsSegment.ShutdownDevicesProcesses();

                AsyncProjectManager.SaveCurrentProject();
            }
            else
            {
                CustomMessageBox.Show(string.Format(CultureInfo.CurrentCulture, Resources.Shared_ApplicationIsDisconnected, ApplicationName), ApplicationName);
            }

            //// By now any processes except the FDT processes must be shutdown already (so it is safe to shutdown the FDT-Frame)
            if (success)
            {
                FdtFrame.Shutdown();
            }

            return success;
        }

        private void StartupTasksAsync()
        {
            AsyncProvider.Run(() =>
            {
                InitializeEnvironment();
                Thread.Sleep(1);

                // Both calls are dispatched to the UI thread: the fade starts before listeners
                // learn that loading finished.
                customSplashScreen.CloseFaded();
                OnApplicationLoaded();
            });
        }

        private void SetDevicesAsync(IList<LibraryDevicesGroup> devicesGroups)
        {
            AsyncProvider.Run(() =>
            {
                foreach (LibraryDevicesGroup group in devicesGroups)
                {
                    // Each group is added on the UI thread because the bound collection must
                    // change on its dispatcher thread. The pause spaces the additions out.
                    AsyncProvider.RunInUIThread(() => { LibraryDevicesFiltered.Add(group); OnPropertyChanged("LibraryDevicesFiltered"); });
                    Thread.Sleep(1);
                }
            });
        }

        private void LoadProjectsAsync()
        {
            AsyncProvider.Run(() =>
            {
                try
                {
                    List<ProjectSummary> projects = new List<ProjectSummary>();
                    projects.AddRange(ConnectionManager.Instance.AllLocalProjects);
                    projects.AddRange(ConnectionManager.Instance.AllServerProjects);
                    // Local and server projects are merged into one list, most recently accessed
                    // first.
                    foreach (ProjectSummary project in projects.OrderByDescending(e => e.LastAccessTime))
                    {
                        AsyncProvider.RunInUIThread(() =>
                        {
                            // Goes through the getter while the loading flag is still set, so it
                            // adds to the list without starting another reload.
                            AllProjects.Add(project);
                        });

                        Thread.Sleep(1);
                    }
                }
                finally
                {
                    // Cleared even if reading a project list throws, so the next read of
                    // AllProjects retries.
                    IsLoadingAllProjects = false;
                }
            });
        }
    }
}
