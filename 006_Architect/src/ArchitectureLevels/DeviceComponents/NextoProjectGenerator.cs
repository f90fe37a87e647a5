/*
 * Creates or updates a controller's project in an external engineering tool. NextoApplication
 * finds the tool's executable through a version value in the registry and checks that the tool's
 * integration library has the same file version as the copy next to this program.
 * NextoProjectGenerator.Execute runs the license, save, network and installation checks, locks the
 * device and starts a background task. That task asks the device project for process start
 * information, runs the tool and waits for it to exit. It then moves generated files if the
 * project path changed, validates the result, and either saves the project or reports the error.
 */
using System;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using Architect.BaseObjects;
using Architect.Dialogs;
using Architect.LogMessages;
using Architect.Properties;
using Architect.ArchitectureLevels;
using Licensing;
using System.IO;

namespace Architect.ArchitectureLevels.DeviceComponents
{
    internal static class NextoApplication
    {
        internal const string Name = "MasterTool IEC XE";
        /// <summary>
        /// In this file the value only fills in the not-installed message.
        /// </summary>
        internal const string MinimumVersion = "3.24";
        private const string VersionParameterName = "Version";
        private const string IntegrationLibraryName = "IntegrationTools.dll";

        /// <summary>
        /// The executable path is looked up from the version stored in the registry. When no
        /// version is found the result is an empty string, and File.Exists then returns false, so
        /// IsInstalled is false.
        /// </summary>
        internal static string InstalledPath
        {
            get
            {
                var nextoVersion = VersionConfiguration;
                if (!string.IsNullOrEmpty(nextoVersion))
                {
                    return ApplicationRegistries.GetInstalledApplicationPath(nextoVersion);
                }

                return string.Empty;
            }
        }

        internal static bool IsInstalled
        {
            get
            {
                return File.Exists(InstalledPath);
            }
        }

        /// <summary>
        /// Compatible means the tool's integration library has a file version equal, ignoring case,
        /// to the copy next to the executing assembly. The directory comes from InstalledPath, so
        /// Validate reads this only after IsInstalled has succeeded.
        /// </summary>
        internal static bool IsApplicationCompatible
        {
            get
            {
                var nextoNetPath = Path.Combine(Path.GetDirectoryName(InstalledPath), IntegrationLibraryName);
                if (!File.Exists(nextoNetPath))
                {
                    return false;
                }

                var nextoNetVersion = FileVersionInfo.GetVersionInfo(nextoNetPath);
                var nextoArchitectVersion = FileVersionInfo.GetVersionInfo(Path.Combine(Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().Location), IntegrationLibraryName));
                // If the tool's copy has no file version, the result is incompatible, even when
                // the local copy also has none.
                return nextoNetVersion.FileVersion != null && string.Equals(nextoArchitectVersion.FileVersion, nextoNetVersion.FileVersion, StringComparison.OrdinalIgnoreCase);
            }
        }

        /// <summary>
        /// Reads the Version value under the tool's configuration key in the local-machine hive. A
        /// missing key or value gives an empty string. A SecurityException first shows a prompt to
        /// run as administrator and then also gives an empty string.
        /// </summary>
        private static string VersionConfiguration
        {
            get
            {
                try
                {
                    var subKey = ApplicationRegistries.GetConfigurationRegistryPath(Name);
                    using (var key = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(subKey))
                    {
                        var value = key?.GetValue(VersionParameterName);
                        if (value != null)
                        {
                            return (string)value;
                        }
                    }
                }
                catch (System.Security.SecurityException)
                {
                    CustomMessageBox.Show(string.Format(Resources.ArchitectApplication_RunAsAdministrator, ArchitectApplication.Instance.ApplicationName), ArchitectApplication.Instance.ApplicationName);
                }

                return string.Empty;
            }
        }

        /// <summary>
        /// Installation is checked before compatibility. Each failure shows its own message and
        /// stops the checks.
        /// </summary>
        internal static bool Validate()
        {
            if (!IsInstalled)
            {
                CustomMessageBox.Show(string.Format(Resources.CreateOrUpdateProject_ApplicationNotInstalled, Name, MinimumVersion), ArchitectApplication.Instance.ApplicationName, System.Windows.MessageBoxImage.Asterisk);
                return false;
            }

            if (!IsApplicationCompatible)
            {
                CustomMessageBox.Show(string.Format(Resources.CreateOrUpdateProject_ApplicationNotCompatible, ArchitectApplication.Instance.ApplicationName, Name), ArchitectApplication.Instance.ApplicationName, System.Windows.MessageBoxImage.Asterisk);
                return false;
            }

            return true;
        }
    }

    public class NextoProjectGenerator : PresentationObject, ILicensedFeature
    {
        /// <summary>
        /// The licensing feature identifier. The parameterless constructor assigns it, so every
        /// instance checks the same license.
        /// </summary>
        public const int Id = 240;

        public NextoProjectGenerator()
        {
            FeatureId = Id;
        }

        /// <summary>
        /// The license state is read and LicenseUpdated is subscribed only when the device is a
        /// Controller. For any other device, Device is null and IsAvailable stays false.
        /// </summary>
        public NextoProjectGenerator(ArchitectureLevelDevice device) : this()
        {
            Device = device as Controller;
            if (Device != null)
            {
                IsAvailable = LicensingContext.Service.IsFeatureEnabled(FeatureId);
                LicensingContext.Service.LicenseUpdated += Service_LicenseUpdated;
            }
        }

        public Controller Device { get; }

        public bool IsAvailable { get; set; }

        public int FeatureId { get; private set; }

        public string Message
        {
            get
            {
                return LicensingContext.FormatMessage(FeatureId);
            }
        }

        /// <summary>
        /// Stops at the first failure, in this order: license, saving the current project, the
        /// device's network errors, then the tool installation and compatibility. The license is
        /// queried again here rather than taken from IsAvailable, and a failed save aborts the run.
        /// </summary>
        public bool Validate()
        {
            IsAvailable = LicensingContext.Service.IsFeatureEnabled(FeatureId);

            if (!IsAvailable)
            {
                var title = LicensingContext.FormatFeatureLicenseType(FeatureId);
                CustomMessageBox.Show(Message, title, System.Windows.MessageBoxImage.Asterisk);
                return false;
            }

            if (!AsyncProjectManager.SaveCurrentProject())
            {
                CustomMessageBox.Show(string.Format(Resources.CreateOrUpdateProject_CannotBeExecutedWithoutSave, ArchitectApplication.Instance.ApplicationName), ArchitectApplication.Instance.ApplicationName, System.Windows.MessageBoxImage.Warning);
                return false;
            }

            if (Device.HasNetworkErrors)
            {
                CustomMessageBox.Show(Device.NetworkErrorsMessage, ArchitectApplication.Instance.ApplicationName, System.Windows.MessageBoxImage.Warning);
                return false;
            }

            return NextoApplication.Validate();
        }

        /// <summary>
        /// Only validation, locking and choosing create or update happen on the caller's thread.
        /// The tool runs on a background task, so Execute returns before the tool exits.
        /// </summary>
        public void Execute()
        {
            if (!Validate())
            {
                return;
            }

            // The device stays locked until the tool process exits, or until no process can be
            // started; StartProcess unlocks it on the UI thread.
            Device.IsLocked = true;
            Device.IsUpdateRunning = true;

            // A device without a project gets a new one built from the device's name and Id.
            if (Device.Project == null)
            {
                Device.Project = new NextoDeviceProject(Device.Name, Device.Id);
            }

            // An update needs an existing project file and a last create attempt that did not
            // fail. In every other case the project is created again, which retries a failed
            // creation.
            if (Device.Project.FileExists && !Device.Project.ErrorOnLastCreateAttempt)
            {
                StartUpdating();
            }
            else
            {
                StartCreating();
            }
        }

        /// <summary>
        /// IsCreating stays true for the whole run so StartProcess and ValidateResult can tell a
        /// create from an update and set ErrorOnLastCreateAttempt. It is reset after StartProcess
        /// returns, including when StartProcess has caught an exception.
        /// </summary>
        private void StartCreating()
        {
            AsyncProvider.Run(() =>
            {
                Device.Project.IsCreating = true;
                StartProcess(Device.Project.CreateProject);
                Device.Project.IsCreating = false;
            });
        }

        private void StartUpdating()
        {
            AsyncProvider.Run(() =>
            {
                StartProcess(Device.Project.UpdateProject);
            });
        }

        [SuppressMessage("Design", "CA1031:Do not catch general exception types", Justification = "This method is handling a process which can generate all kind of exceptions. We don't want this to ever break the application because if MasterTool crashes the user can simply restart the process, so the generic exception here is adequate.")]
        private void StartProcess(Func<Controller, System.Diagnostics.ProcessStartInfo> projectMethod)
        {
            try
            {
                // The segment keeps track of running tool processes. This process is registered
                // only while it runs.
                var env = ArchitectApplication.Instance.ActiveProject.ArchitectureLevelsSegment;
                var startInfo = projectMethod.Invoke(Device);
                // Without start information (the tool is missing or the files failed) nothing runs.
                if (startInfo == null)
                {
                    UnlockDevice();
                    return;
                }

                using (var process = System.Diagnostics.Process.Start(startInfo))
                {
                    // The path is captured before waiting for the exit so it can be compared with
                    // the project path afterward. If they differ, CheckAndMoveRequiredFiles moves
                    // the generated files.
                    string oldPath = Device.Project.ProjectPath;

                    env.AddDeviceProcess(process);
                    process.WaitForExit();
                    env.RemoveDeviceProcess(process);

                    // Unlocking is queued before files are moved and the result is validated, so
                    // the device becomes editable while those steps run.
                    UnlockDevice();

                    CheckAndMoveRequiredFiles(oldPath);

                    ValidateResult(process.ExitCode);

                    // Not reached when validation or the copy throws; the catch below then logs.
                    Device.Project.DeleteIntegrationFiles();
                }
            }
            catch (Exception e)
            {
                if (Device.Project.IsCreating)
                {
                    Device.Project.ErrorOnLastCreateAttempt = true;
                }

                UnlockDevice();

                LogManager.Instance.AddLog(e, "UpdateProject");
            }
        }

        /// <summary>
        /// Both flags are written on the UI thread because StartProcess calls this from a
        /// background task.
        /// </summary>
        private void UnlockDevice()
        {
            AsyncProvider.RunInUIThread(() =>
            {
                Device.IsLocked = false;
                Device.IsUpdateRunning = false;
            });
        }

        /// <summary>
        /// Acts only when the project path changed during the run and the old folder still exists.
        /// After ValidateDirectory runs, each file directly in the old folder (not subfolders) is
        /// copied into the new project folder, overwriting same-named files. The old folder is then
        /// deleted recursively; an IOException from the delete is only logged and does not fail the
        /// run.
        /// </summary>
        private void CheckAndMoveRequiredFiles(string oldPath)
        {
            if (!oldPath.Equals(Device.Project.ProjectPath, StringComparison.Ordinal) && Directory.Exists(oldPath))
            {
                Device.Project.ValidateDirectory();

                var generatedFilesPath = Directory.GetFiles(oldPath);
                foreach (string generatedFile in generatedFilesPath)
                {
                    string fileName = Path.GetFileName(generatedFile);
                    string newFileDestination = Path.Combine(Device.Project.ProjectPath, fileName);
                    File.Copy(generatedFile, newFileDestination, overwrite: true);
                }

                try
                {
                    Directory.Delete(oldPath, true);
                }
                catch (System.IO.IOException ex)
                {
                    LogManager.Instance.AddLog(ex, "UpdateProject");
                }
            }
        }

        /// <summary>
        /// A valid project clears the device's integration change flags and saves the Architect
        /// project on the UI thread. Otherwise a failed create sets ErrorOnLastCreateAttempt so the
        /// next Execute creates again. The error message names the operation as created or updated
        /// and adds details for the exit code, or generic text when GetErrorDetails returns null.
        /// </summary>
        private void ValidateResult(int processExitCode)
        {
            if (Device.Project.ValidateProject(Device))
            {
                Device.ResetChanges();

                AsyncProvider.RunInUIThread(() =>
                {
                    AsyncProjectManager.SaveCurrentProject();
                });
            }
            else
            {
                if (Device.Project.IsCreating)
                {
                    Device.Project.ErrorOnLastCreateAttempt = true;
                }

                var statusText = Device.Project.IsCreating ? Resources.CreateOrUpdateProject_Created : Resources.CreateOrUpdateProject_Updated;
                var message = string.Format(Resources.CreateOrUpdateProject_NotExecutedCorrectly, string.Format(statusText, Device.Name));
                var detailMessage = Device.Project.GetErrorDetails(processExitCode) ?? Resources.CreateOrUpdateProject_DetailGenericError;
                CustomMessageBox.Show($"{message}{Environment.NewLine}{detailMessage}", ArchitectApplication.Instance.ApplicationName, System.Windows.MessageBoxImage.Error);
            }
        }

        /// <summary>
        /// Raised by the licensing service. It reads the license again and raises property change
        /// for IsAvailable so bindings refresh.
        /// </summary>
        private void Service_LicenseUpdated(object sender, EventArgs e)
        {
            IsAvailable = LicensingContext.Service.IsFeatureEnabled(FeatureId);
            OnPropertyChanged(nameof(IsAvailable));
        }
    }
}
