namespace Architect.ArchitectureLevels.DeviceComponents
{
    using System;
    using System.Collections.Generic;
    using System.Diagnostics;
    using System.Diagnostics.CodeAnalysis;
    using System.Globalization;
    using System.IO;
    using System.Linq;
    using System.Runtime.Serialization;
    using Architect.BaseObjects;
    using Architect.Dialogs;
    using Architect.Enums;
    using Architect.FrameworkExtensions;
    using Architect.IECLanguageManager;
    using Architect.LogMessages;
    using Architect.Properties;
    using Architect.ZENRIMEX;
    using IntegrationTools.CyreniaToMasterTool;
    using Newtonsoft.Json;
    using Newtonsoft.Json.Linq;

    /// <summary>
    /// Defines a project of Nexto and PROFIBUS devices.
    /// </summary>
    [DataContract(Name = "NextoProject")]
    public class NextoDeviceProject : IProject
    {
        /// <summary>
        /// Constant that defines the default project extension.
        /// </summary>
        private const string DefaultProjectExtension = ".project";

        /// <summary>
        /// Constant that defines the integration file pattern to search.
        /// </summary>
        private const string IntegrationFilePattern = "*.json";

        /// <summary>
        /// List of known errors.
        /// </summary>
        private IEnumerable<int> knownErrorValues = Enum.GetValues(typeof(NextoDeviceProjectErrorCode)).Cast<int>();

        /// <summary>
        /// List of profibus remotes to integration.
        /// </summary>
        private List<RemoteIntegration> profibusRemotes = new List<RemoteIntegration>();

        /// <summary>
        /// List of profibus modules to integration.
        /// </summary>
        private List<ModuleOfRemoteIntegration> profibusModules = new List<ModuleOfRemoteIntegration>();

        /// <summary>
        /// Initializes a new instance of the <see cref="NextoDeviceProject"/> class.
        /// </summary>
        /// <param name="projectName">The project name.</param>
        /// <param name="projectId">The project unique identifier.</param>
        public NextoDeviceProject(string projectName, Guid projectId)
        {
            // ProjectName always carries the ".project" extension, while ProjectPath uses the name
            // without it as the folder name.
            this.ProjectName = projectName + DefaultProjectExtension;
            this.ProjectId = projectId;
        }

        /// <summary>
        /// Gets or sets the project name, which is the folder name.
        /// </summary>
        [DataMember(Name = "ProjectName")]
        public string ProjectName { get; set; }

        /// <summary>
        /// Gets the complete path where the file is supposed to be within the local file system. Usually composing
        /// <see cref="IProject.ProjectPath"/>, a specific folder name and the individual file name.
        /// </summary>
        /// <remarks>In this case, the project file is inside its own folder, named without the file extension, inside <see cref="IProject.ProjectPath"/>.</remarks>
        public string ProjectPath => Path.Combine(ArchitectApplication.Instance.ActiveProject.ProjectPath, this.ProjectNameWithoutExtension);

        /// <summary>
        /// Gets the project name without it's file exention.
        /// </summary>
        public string ProjectNameWithoutExtension => Path.GetFileNameWithoutExtension(this.ProjectName);

        /// <summary>
        /// Gets the complete path of the project, within the local file system, including the file name and extension.
        /// </summary>
        public string ProjectPathAndName => Path.Combine(this.ProjectPath, this.ProjectName);

        /// <summary>
        /// Gets a value indicating whether the file actually exists in the expected location.
        /// </summary>
        public bool FileExists => File.Exists(this.ProjectPathAndName);

        /// <summary>
        /// Gets or sets the project unique identifier.
        /// </summary>
        [DataMember(Name = "ProjectId")]
        public Guid ProjectId { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether an error occurred within the last creation attempt. This should be used by the first project
        /// to avoid menu entries based on non existing/corrupted projects that cannot be created.
        /// </summary>
        [DataMember(Name = "ErrorOnLastCreateAttempt")]
        public bool ErrorOnLastCreateAttempt { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether the project is being created. This must prevent the user from executing other commands while this operation is in progress.
        /// </summary>
        public bool IsCreating { get; set; }

        /// <summary>
        /// Validate the directory where the project will be done.
        /// </summary>
        public void ValidateDirectory()
        {
            if (!Directory.Exists(this.ProjectPath))
            {
                // CreateDirectory also creates any missing parent folders.
                Directory.CreateDirectory(this.ProjectPath).Refresh();
            }
        }

        /// <summary>
        /// Creates the project.
        /// </summary>
        /// <param name="controller">The controller.</param>
        [SuppressMessage("Design", "CA1031:Do not catch general exception types", Justification = "File operations define a lot of specific exceptions and there is no value writing a catch for each of them, so we keep generic exception in this case.")]
        public ProcessStartInfo CreateProject(Controller controller)
        {
            try
            {
                string masterToolIecIntegrationFilePath = NextoApplication.InstalledPath;
                if (File.Exists(masterToolIecIntegrationFilePath))
                {
                    this.ValidateDirectory();

                    // GenerateProjectIntegration must run first. It writes the ProjectInfo file
                    // and sets the file paths that the later steps write to. The module step also
                    // fills the PROFIBUS remote lists before its files are written.
                    ProjectIntegration integration = this.GenerateProjectIntegration(controller);
                    this.GenerateModulesIntegration(controller, integration);
                    this.GenerateNetsIntegration(controller, integration);
                    // This runs after the module and network files because it updates allocations
                    // and channels on the controller before generating code.
                    GenerateZENRIMEXIntegration(controller, integration);

                    // change space for character % because when normal space is passed by argument, it is converted to other things
                    string languageProgram = controller.LanguageProgram.Replace(" ", "%");

                    // Every argument is quoted, and the order is fixed. The script receives rack
                    // type, profile, language, project folder, project file name and the
                    // ProjectInfo path.
                    string args = string.Format(
                        CultureInfo.CurrentCulture,
                        @"""{0}"" ""{1}"" ""{2}"" ""{3}"" ""{4}"" ""{5}""",
                        controller.RackInfo.RackType,
                        controller.Profile,
                        languageProgram,
                        this.ProjectPath,
                        this.ProjectName,
                        integration.ProjectFilePath);

                    string executablePath = Path.Combine(ArchitectApplication.GetPathScripts, "CreateProject.py");
                    // The script arguments go inside single quotes, so a value that contains a
                    // single quote would break the argument string.
                    string scriptParam = string.Format(
                        CultureInfo.CurrentCulture,
                        @" --runscript='{0}' --scriptargs:'{1}' --noUI --culture='en' --profile=""{2}""",
                        executablePath,
                        args,
                        "MasterTool IEC XE");

                    // Removing the file name leaves the tool's folder with a trailing separator.
                    // For example, "C:\Tools\App.exe" becomes "C:\Tools\".
                    ProcessStartInfo processStartInfo = new ProcessStartInfo(masterToolIecIntegrationFilePath, scriptParam)
                    {
                        WorkingDirectory = masterToolIecIntegrationFilePath.Replace(Path.GetFileName(masterToolIecIntegrationFilePath), string.Empty),
                        UseShellExecute = false,
                        CreateNoWindow = true,
                        WindowStyle = ProcessWindowStyle.Hidden,
                    };

                    return processStartInfo;
                }

                // Null is returned when the tool is not installed at the expected path. Callers
                // must check for null before starting a process.
                return null;
            }
            catch (Exception ex)
            {
                // On any failure, the message is shown and logged, and null is returned as in the
                // not-installed case. Integration files written before the failure stay on disk.
                CustomMessageBox.Show(ex.Message, ArchitectApplication.Instance.ApplicationName);
                LogManager.Instance.AddLog(ex, "UpdateProject");
                return null;
            }
        }

        /// <summary>
        /// Updates the project.
        /// </summary>
        /// <param name="controller">The controller.</param>
        [SuppressMessage("Design", "CA1031:Do not catch general exception types", Justification = "File operations define a lot of specific exceptions and there is no value writing a catch for each of them, so we keep generic exception in this case.")]
        public ProcessStartInfo UpdateProject(Controller controller)
        {
            try
            {
                string masterToolIecIntegrationFilePath = NextoApplication.InstalledPath;
                if (File.Exists(masterToolIecIntegrationFilePath))
                {
                    this.ValidateDirectory();
                    ProjectIntegration integration = this.GenerateProjectIntegration(controller);
                    this.GenerateModulesIntegration(controller, integration);
                    this.GenerateNetsIntegration(controller, integration);
                    GenerateZENRIMEXIntegration(controller, integration);

                    // These are the same arguments as for creation, but without the language
                    // program. That makes five quoted values instead of six.
                    string args = string.Format(
                        CultureInfo.CurrentCulture,
                        @"""{0}"" ""{1}"" ""{2}"" ""{3}"" ""{4}""",
                        controller.RackInfo.RackType,
                        controller.Profile,
                        this.ProjectPath,
                        this.ProjectName,
                        integration.ProjectFilePath);

                    string executablePath = Path.Combine(ArchitectApplication.GetPathScripts, "UpdateProject.py");
                    string scriptParam = string.Format(
                        CultureInfo.CurrentCulture,
                        @" --runscript='{0}' --scriptargs:'{1}' --noUI --culture='en' --profile=""{2}""",
                        executablePath,
                        args,
                        "MasterTool IEC XE");

                    ProcessStartInfo processStartInfo = new ProcessStartInfo(masterToolIecIntegrationFilePath, scriptParam)
                    {
                        WorkingDirectory = masterToolIecIntegrationFilePath.Replace(Path.GetFileName(masterToolIecIntegrationFilePath), string.Empty),
                        UseShellExecute = false,
                        CreateNoWindow = true,
                        WindowStyle = ProcessWindowStyle.Hidden,
                    };

                    return processStartInfo;
                }

                return null;
            }
            catch (Exception ex)
            {
                CustomMessageBox.Show(ex.Message, ArchitectApplication.Instance.ApplicationName);
                LogManager.Instance.AddLog(ex, "UpdateProject");
                return null;
            }
        }

        /// <summary>
        /// Opens the project.
        /// </summary>
        [SuppressMessage("Design", "CA1031:Do not catch general exception types", Justification = "File operations define a lot of specific exceptions and there is no value writing a catch for each of them, so we keep generic exception in this case.")]
        public ProcessStartInfo OpenProject()
        {
            try
            {
                string masterToolIecIntegrationFilePath = NextoApplication.InstalledPath;
                if (File.Exists(masterToolIecIntegrationFilePath))
                {
                    string executablePath = Path.Combine(ArchitectApplication.GetPathScripts, "OpenProject.py");
                    // Spaces in the path are replaced with "%", as the language program is during
                    // creation. Unlike creation and update, no --noUI or culture switch is passed
                    // here.
                    string scriptParam = " --runscript='" + executablePath + "' --scriptargs:'" + this.ProjectPathAndName.Replace(" ", "%") + "'";

                    ProcessStartInfo processStartInfo = new ProcessStartInfo(masterToolIecIntegrationFilePath, scriptParam)
                    {
                        WorkingDirectory = masterToolIecIntegrationFilePath.Replace(Path.GetFileName(masterToolIecIntegrationFilePath), string.Empty),
                        UseShellExecute = false,
                        CreateNoWindow = true,
                        WindowStyle = ProcessWindowStyle.Hidden,
                    };

                    return processStartInfo;
                }

                return null;
            }
            catch (Exception ex)
            {
                CustomMessageBox.Show(ex.Message, ArchitectApplication.Instance.ApplicationName);
                LogManager.Instance.AddLog(ex, "UpdateProject");
                return null;
            }
        }

        /// <summary>
        /// Renames the folder and the project.
        /// </summary>
        /// <param name="newName">The new name.</param>
        [SuppressMessage("Design", "CA1031:Do not catch general exception types", Justification = "File operations define a lot of specific exceptions and there is no value writing a catch for each of them, so we keep generic exception in this case.")]
        public void RenameFolderAndProject(string newName)
        {
            // Nothing is renamed when the project file does not exist yet. ProjectName keeps its
            // old value in that case.
            if (!this.FileExists)
            {
                // Without integration file we don't know anything about this project yet
                return;
            }

            DirectoryInfo parent = new DirectoryInfo(this.ProjectPath);
            // The new folder sits beside the current one, in the active project's folder.
            string newPath = Path.Combine(parent.Parent.FullName, newName);
            // Directory.Move throws when source and destination are the same, so a rename to the
            // same name skips the move.
            if (!string.Equals(this.ProjectPath, newPath, StringComparison.InvariantCulture))
            {
                Directory.Move(this.ProjectPath, newPath);
            }

            DirectoryInfo projectDir = new DirectoryInfo(newPath);
            foreach (FileInfo dirInfo in projectDir.GetFiles())
            {
                try
                {
                    // check if equal to prevent an error occurring when trying to rename a project and select the same name
                    string fileName = dirInfo.Name.Replace(this.ProjectNameWithoutExtension, newName);
                    string newFilePath = Path.Combine(dirInfo.Directory.FullName, fileName);
                    if (!string.Equals(dirInfo.FullName, newFilePath, StringComparison.InvariantCulture))
                    {
                        File.Move(dirInfo.FullName, newFilePath);
                    }
                }
                catch (Exception ex)
                {
                    // A failure on one file is reported and logged, and the loop goes on with the
                    // remaining files.
                    CustomMessageBox.Show(string.Format(CultureInfo.CurrentCulture, Resources.NextoDevice_CannotRenameProject), ArchitectApplication.Instance.ApplicationName);
                    LogManager.Instance.AddLog(ex, "UpdateProject");
                }
            }

            // The name is updated even if some file moves failed above.
            this.ProjectName = newName + DefaultProjectExtension;
        }

        /// <summary>
        /// Validate project ids.
        /// </summary>
        /// <param name="controller">The controller.</param>
        /// <returns>True if valid; otherwise it returns false.</returns>
        public bool ValidateProject(Controller controller)
        {
            if (!this.FileExists)
            {
                // Without integration file we don't know anything about this project yet
                return false;
            }

            string projectPathAndNameWithoutExtension = Path.Combine(this.ProjectPath, this.ProjectNameWithoutExtension);
            // The && short-circuits, so the networks and remotes files are not read once the
            // modules check fails, and their GUIDs stay unassigned. The modules and NETs files
            // must exist, or File.ReadAllText throws; the remotes files are optional.
            return ReadModulesGuids(controller, projectPathAndNameWithoutExtension) && ReadNetsGuids(controller, projectPathAndNameWithoutExtension) && ReadProfibusRemotesGuids(controller, projectPathAndNameWithoutExtension);
        }

        /// <summary>
        /// Gets the error details.
        /// </summary>
        /// <param name="processExitCode">Process exit code.</param>
        /// <returns>A string containing the message of the error details.</returns>
        public string GetErrorDetails(int processExitCode)
        {
            // Only exit codes defined in NextoDeviceProjectErrorCode produce a message. Any other
            // code, including ones the tool may return that are not in the enum, gives null.
            if (!this.knownErrorValues.Contains(processExitCode))
            {
                return null;
            }

            NextoDeviceProjectErrorCode exitCode = (NextoDeviceProjectErrorCode)processExitCode;

            // Descriptions may use {0} for the tool name, {1} for the half-cluster redundancy text
            // and {2} for the profile, the three a project's license is checked on.
            return string.Format(CultureInfo.CurrentCulture, exitCode.Description(), "MasterTool IEC XE", Resources.Shared_HalfClusterRedundancy, Resources.Properties_Profile);
        }

        /// <summary>
        /// Deserialisation runs no field initialisers, so a reopened project sets them here.
        /// </summary>
        [OnDeserialized]
        private void OnDeserialized(StreamingContext context)
        {
            this.knownErrorValues = Enum.GetValues(typeof(NextoDeviceProjectErrorCode)).Cast<int>();
            this.profibusRemotes = new List<RemoteIntegration>();
            this.profibusModules = new List<ModuleOfRemoteIntegration>();
        }

        /// <summary>
        /// Deletes the integration files.
        /// </summary>
        public void DeleteIntegrationFiles()
        {
            DirectoryInfo projectDir = new DirectoryInfo(this.ProjectPath);
            // Only the .json integration files are deleted. The project file and any exported .txt
            // files stay.
            foreach (FileInfo dirInfo in projectDir.GetFiles(IntegrationFilePattern))
            {
                try
                {
                    dirInfo.Delete();
                }
                catch (UnauthorizedAccessException ex)
                {
                    // For now, only log it.
                    LogManager.Instance.AddLog(ex, "UpdateProject");
                }
                catch (IOException ex)
                {
                    // For now, only log it. Although an exception will also occur when the integration is executed
                    LogManager.Instance.AddLog(ex, "UpdateProject");
                }
            }
        }

        /// <summary>
        /// Reads the modules GUIDs.
        /// </summary>
        /// <param name="controller">The controller.</param>
        /// <param name="integrationFilesPath">The integration files path.</param>
        /// <returns>A value indicating whether all devices have a valid guid.</returns>
        private static bool ReadModulesGuids(Controller controller, string integrationFilesPath)
        {
            bool allGuidsValid = true;
            // Entries are matched to modules by ordinal name, and the first match wins. Entries
            // with no matching module are ignored. An empty GUID marks the result invalid, but
            // reading continues.
            JArray moduleIntegrations = JArray.Parse(File.ReadAllText(integrationFilesPath + "_Modules.json"));
            foreach (JToken token in moduleIntegrations)
            {
                JObject moduleIntegration = (JObject)token;
                string deviceName = (string)moduleIntegration["Name"];
                foreach (PlcModule plcModule in controller.Modules)
                {
                    if (deviceName.Equals(plcModule.Name, StringComparison.Ordinal))
                    {
                        // The JToken cast parses the stored GUID text.
                        Guid moduleIntegrationGuid = (Guid)moduleIntegration["IntegrationGuid"];
                        if (moduleIntegrationGuid != Guid.Empty)
                        {
                            plcModule.IntegrationGuid = moduleIntegrationGuid;
                        }
                        else
                        {
                            allGuidsValid = false;
                        }

                        break;
                    }
                }
            }

            return allGuidsValid;
        }

        /// <summary>
        /// Reads the networks GUIDs.
        /// </summary>
        /// <param name="controller">The controller.</param>
        /// <param name="integrationFilesPath">The integration files path.</param>
        /// <returns>A value indicating whether all networks have a valid guid.</returns>
        private static bool ReadNetsGuids(Controller controller, string integrationFilesPath)
        {
            bool allGuidsValid = true;
            JArray moduleIntegrations = JArray.Parse(File.ReadAllText(integrationFilesPath + "_NETs.json"));
            foreach (JToken token in moduleIntegrations)
            {
                JObject moduleIntegration = (JObject)token;
                string deviceName = (string)moduleIntegration["DeviceName"];
                string interfaceName = (string)moduleIntegration["InterfaceName"];
                // This rebuilds the name that GenerateNetsIntegration split in two. For example,
                // DeviceName "CPU" and InterfaceName "NET1" become "CPU_NET1", compared ordinally
                // with network.Name.
                string networkName = string.IsNullOrEmpty(deviceName) ? interfaceName : string.Join("_", deviceName, interfaceName);
                foreach (Network network in controller.Nets)
                {
                    if (networkName.Equals(network.Name, StringComparison.Ordinal))
                    {
                        Guid moduleIntegrationGuid = (Guid)moduleIntegration["IntegrationGuid"];
                        if (moduleIntegrationGuid != Guid.Empty)
                        {
                            network.IntegrationGuid = moduleIntegrationGuid;
                        }
                        else
                        {
                            allGuidsValid = false;
                        }

                        break;
                    }
                }
            }

            return allGuidsValid;
        }

        /// <summary>
        /// Reads the profibus remotes GUIDs.
        /// </summary>
        /// <param name="controller">The controller.</param>
        /// <param name="integrationFilesPath">The integration files path.</param>
        /// <returns>A value indicating whether all PROFIBUS remotes have a valid guid.</returns>
        private static bool ReadProfibusRemotesGuids(Controller controller, string integrationFilesPath)
        {
            bool allGuidsValid = true;

            // Read remotes
            string remotesFilePath = integrationFilesPath + "_Remotes.json";
            // A missing remotes file is not an error, and the result stays true.
            if (File.Exists(remotesFilePath))
            {
                JArray remoteIntegrations = JArray.Parse(File.ReadAllText(remotesFilePath));
                // This filter must stay equal to the one in GenerateModulesIntegration, or remotes
                // written to the file will not be found here. The query is lazy and runs again for
                // every token in the loop below.
                IEnumerable<ArchitectureLevelDevice> existingRemotes = controller.Modules
                    .SelectMany(plcModule => plcModule.GetConnectedDevices(), (plcModule, device) => new { plcModule, device })
                    .Where(c => c.plcModule.HardwareCategories.Contains((int)HardwareCategory.ProfibusBackplane) && !c.plcModule.IsRedundancyModule && c.device is Remote).Select(c => c.device);

                foreach (JToken token in remoteIntegrations)
                {
                    JObject remoteIntegration = (JObject)token;
                    string deviceName = (string)remoteIntegration["Name"];
                    foreach (Remote remote in existingRemotes)
                    {
                        if (deviceName.Equals(remote.Name, StringComparison.Ordinal))
                        {
                            // The previous ID is stored before the GUID check, so it is kept even
                            // when the GUID is empty. GenerateProfibusRemote uses it to detect a
                            // changed head device.
                            remote.PreviousDeviceIdentificationId = (string)remoteIntegration["DeviceIdentificationId"];
                            Guid remoteIntegrationGuid = (Guid)remoteIntegration["IntegrationGuid"];
                            if (remoteIntegrationGuid != Guid.Empty)
                            {
                                remote.HeadModule.IntegrationGuid = remoteIntegrationGuid;
                                // The call sits before "&& allGuidsValid" so this remote's modules
                                // are always read, even after an earlier remote already failed.
                                allGuidsValid = ReadRemoteModulesGuids(remote, integrationFilesPath) && allGuidsValid;
                            }
                            else
                            {
                                allGuidsValid = false;
                            }

                            break;
                        }
                    }
                }
            }

            return allGuidsValid;
        }

        /// <summary>
        /// Reads the remote modules GUIDs.
        /// </summary>
        /// <param name="remote">The remote.</param>
        /// <param name="integrationFilesPath">The integration files path.</param>
        /// <returns>
        /// A value indicating whether all PROFIBUS remote modules have a valid guid.
        /// </returns>
        private static bool ReadRemoteModulesGuids(Remote remote, string integrationFilesPath)
        {
            bool allGuidsValid = true;
            string remoteModulesFilePath = integrationFilesPath + "_RemotesModules.json";
            if (File.Exists(remoteModulesFilePath))
            {
                // The whole remote-modules file is read again for each remote. Entries are matched
                // by the remote-prefixed name, so entries of other remotes do not match this
                // remote's modules.
                JArray moduleIntegrations = JArray.Parse(File.ReadAllText(remoteModulesFilePath));
                foreach (JToken token in moduleIntegrations)
                {
                    JObject moduleIntegration = (JObject)token;
                    string deviceName = (string)moduleIntegration["Name"];
                    // This loops over all modules, the head module included. Generation skips the
                    // head module, so the head normally has no entry here.
                    foreach (PlcModule module in remote.Modules)
                    {
                        // Skip the redundancy module.
                        if (!module.IsRedundancyModule)
                        {
                            // Virtual modules are written under the virtual-name format, so both
                            // formats are tried. This comparison uses the current culture, while
                            // the plain name uses ordinal.
                            bool isVirtualAndIsNameEqual = module.IsVirtual && deviceName.Equals(GetVirtualProfibusModuleName(remote, remote.HeadModule, module), StringComparison.CurrentCulture);
                            bool isNameEqual = deviceName.Equals(GetProfibusModuleName(remote, module), StringComparison.Ordinal);

                            if (isVirtualAndIsNameEqual || isNameEqual)
                            {
                                Guid moduleIntegrationGuid = (Guid)moduleIntegration["IntegrationGuid"];
                                if (moduleIntegrationGuid != Guid.Empty)
                                {
                                    module.IntegrationGuid = moduleIntegrationGuid;
                                }
                                else
                                {
                                    allGuidsValid = false;
                                }

                                break;
                            }
                        }
                    }
                }
            }

            return allGuidsValid;
        }

        /// <summary>
        /// Gets the profibus module name for MasterTool integration.
        /// </summary>
        /// <param name="remote">The remote.</param>
        /// <param name="module">The module.</param>
        /// <returns>The profibus module name.</returns>
        private static string GetProfibusModuleName(Remote remote, PlcModule module)
        {
            // For example, remote "R1" and module "M2" give "R1_M2". ReadRemoteModulesGuids
            // depends on this exact format when matching.
            return remote.Name + "_" + module.Name;
        }

        /// <summary>
        /// Gets the virtual profibus module name for MasterTool integration.
        /// </summary>
        /// <param name="remote">The remote.</param>
        /// <param name="headModule">The head module.</param>
        /// <param name="virtualModule">The virtual module.</param>
        /// <returns>The virtual profibus module name.</returns>
        private static string GetVirtualProfibusModuleName(Remote remote, PlcModule headModule, PlcModule virtualModule)
        {
            // For example, remote "R1", virtual module "M2" and a head model P give "R1_M2_P".
            // Generation and read-back must use the same format.
            return string.Join("_", remote.Name, virtualModule.Name, headModule.ProductModel.ToString());
        }

        /// <summary>
        /// Generates the ZENRIMEX integration.
        /// </summary>
        /// <param name="controller">The controller.</param>
        /// <param name="projectIntegration">The project integration.</param>
        private static void GenerateZENRIMEXIntegration(Controller controller, ProjectIntegration projectIntegration)
        {
            // Call this methods to guarantee that all values will be available
            controller.UpdateFieldbusesAllocations();
            controller.UpdateConnectedDevicesChannels();
            controller.FillVariablesAdresses();

            // Generates the fields in the Gvl and Pou
            CodeBuilder.GenerateGvlsAndPous(controller);

            // Generates the integration files
            List<GvlIntegration> listGVLIntegration = new List<GvlIntegration>();
            // CodeBuilder keeps the generated GVLs and POUs after GenerateGvlsAndPous, and they
            // are read from there.
            foreach (var gvl in CodeBuilder.GVLs)
            {
                GvlIntegration gvlIntegration = new GvlIntegration
                {
                    Folder = "ZENRIMEX_GVLs",
                    Name = gvl.Key,
                    VarDeclarationContent = gvl.Value.GetVariablesContent(),
                };
                listGVLIntegration.Add(gvlIntegration);
            }

            List<PouIntegration> listPOUIntegration = new List<PouIntegration>();
            foreach (var pou in CodeBuilder.POUs)
            {
                PouIntegration pouIntegration = new PouIntegration
                {
                    Folder = "ZENRIMEX_POUs",
                    Name = pou.Key,
                    VarDeclarationContent = pou.Value.GetVariablesContent(),
                    CodeContent = pou.Value.GetCodeContent(),
                };
                listPOUIntegration.Add(pouIntegration);
            }

            File.WriteAllText(projectIntegration.GVLsFilePath, JsonConvert.SerializeObject(listGVLIntegration));
            File.WriteAllText(projectIntegration.POUsFilePath, JsonConvert.SerializeObject(listPOUIntegration));
        }

        /// <summary>
        /// Export the ZENRIMEX to some files for troubleshooting situations.
        /// </summary>
        /// <param name="controller">The controller.</param>
        private void ExportZENRIMEXToFiles(Controller controller)
        {
            // Call this methods to guarantee that all values will be available
            controller.UpdateFieldbusesAllocations();
            controller.UpdateConnectedDevicesChannels();
            controller.FillVariablesAdresses();

            // Generates the fields in the Gvl and Pou
            CodeBuilder.GenerateGvlsAndPous(controller);
            // The .txt files go next to the project. DeleteIntegrationFiles does not remove them,
            // because its pattern only matches .json.
            foreach (var gvl in CodeBuilder.GVLs)
            {
                string gvlFilePath = gvl.Key + ".txt";
                string gvlContent = gvl.Value.GetVariablesContent();
                File.WriteAllText(Path.Combine(this.ProjectPath, gvlFilePath), gvlContent);
            }

            foreach (var pou in CodeBuilder.POUs)
            {
                string pouVarsPath = pou.Key + "_VAR.txt";
                string pouVarsContent = pou.Value.GetVariablesContent();
                string pouCodePath = pou.Key + "_CODE.txt";
                string pouCodeContent = pou.Value.GetCodeContent();
                File.WriteAllText(Path.Combine(this.ProjectPath, pouVarsPath), pouVarsContent);
                File.WriteAllText(Path.Combine(this.ProjectPath, pouCodePath), pouCodeContent);
            }
        }

        /// <summary>
        /// Generates the project integration.
        /// </summary>
        /// <param name="controller">The controller.</param>
        /// <returns>The project integration.</returns>
        private ProjectIntegration GenerateProjectIntegration(Controller controller)
        {
            string projectPathAndNameWithoutExtension = Path.Combine(this.ProjectPath, this.ProjectNameWithoutExtension);
            ProjectIntegration projectIntegration = new ProjectIntegration
            {
                Profile = controller.Profile.ToString(),
            };
            // Only the controller's own rack is listed.
            projectIntegration.Racks = new List<string>() { controller.RackInfo.RackType.ToString() };
            // Both half-cluster redundancy types set IsHalfCluster. Only the panel variant also
            // sets IsUsePanel.
            projectIntegration.IsHalfCluster = controller.RedundancyType.Equals(RedundancyType.HalfClusterRedundant) || controller.RedundancyType.Equals(RedundancyType.HalfClusterRedundantWithPanel);
            projectIntegration.IsUsePanel = controller.RedundancyType.Equals(RedundancyType.HalfClusterRedundantWithPanel);
            // All integration files share the project name as a prefix. ValidateProject and
            // RenameFolderAndProject depend on these suffixes.
            projectIntegration.ProjectFilePath = projectPathAndNameWithoutExtension + "_ProjectInfo.json";
            projectIntegration.ModulesFilePath = projectPathAndNameWithoutExtension + "_Modules.json";
            projectIntegration.NetsFilePath = projectPathAndNameWithoutExtension + "_NETs.json";
            projectIntegration.RemotesFilePath = projectPathAndNameWithoutExtension + "_Remotes.json";
            projectIntegration.ModulesOfRemotesFilePath = projectPathAndNameWithoutExtension + "_RemotesModules.json";
            projectIntegration.GVLsFilePath = projectPathAndNameWithoutExtension + "_GVLs.json";
            projectIntegration.POUsFilePath = projectPathAndNameWithoutExtension + "_POUs.json";

            // The ProjectInfo file is written here, before any other integration file.
            File.WriteAllText(projectIntegration.ProjectFilePath, JsonConvert.SerializeObject(projectIntegration));
            return projectIntegration;
        }

        /// <summary>
        /// Generates the modules integration.
        /// </summary>
        /// <param name="controller">The controller.</param>
        /// <param name="projectIntegration">The project integration.</param>
        private void GenerateModulesIntegration(Controller controller, ProjectIntegration projectIntegration)
        {
            List<DeviceIntegration> listDeviceIntegration = new List<DeviceIntegration>();
            // The lists are replaced on every call so that repeated create or update runs do not
            // accumulate remotes from earlier runs. GenerateRemotesIntegration fills them during
            // the loop below.
            this.profibusRemotes = new List<RemoteIntegration>();
            this.profibusModules = new List<ModuleOfRemoteIntegration>();
            foreach (PlcModule plcModule in controller.Modules)
            {
                DeviceIntegration deviceIntegration = new DeviceIntegration
                {
                    IntegrationGuid = this.IsCreating ? Guid.Empty : plcModule.IntegrationGuid,
                    Modified = plcModule.ModifiedForIntegration,
                    DeviceIdentificationId = plcModule.DeviceIdentificationId,
                    Name = plcModule.Name,
                    Rack = 0,
                    RackSlot = plcModule.RackSlot,
                    IsRedundant = plcModule.IsRedundant,
                    IsCPU = DeviceHelper.IsCpu(plcModule),
                };
                listDeviceIntegration.Add(deviceIntegration);

                // Save Profibus Remotes and their modules because these items appear on Nexto Modules file as well.
                if (plcModule.HardwareCategories.Contains((int)HardwareCategory.ProfibusBackplane) && !plcModule.IsRedundancyModule)
                {
                    this.GenerateRemotesIntegration(plcModule);
                }
            }

            // The two remotes files are always written, as an empty JSON array when there are no
            // PROFIBUS remotes.
            File.WriteAllText(projectIntegration.ModulesFilePath, JsonConvert.SerializeObject(listDeviceIntegration));

            // Since MasterTool 3.20 it's necessary to run a project first in order to integrate the modules inside Profibus Remotes. So we need to generate separated integration files for them
            File.WriteAllText(projectIntegration.RemotesFilePath, JsonConvert.SerializeObject(this.profibusRemotes));
            File.WriteAllText(projectIntegration.ModulesOfRemotesFilePath, JsonConvert.SerializeObject(this.profibusModules));
        }

        /// <summary>
        /// Generates the networks integration.
        /// </summary>
        /// <param name="controller">The controller.</param>
        /// <param name="projectIntegration">The project integration.</param>
        private void GenerateNetsIntegration(Controller controller, ProjectIntegration projectIntegration)
        {
            List<NetworkIntegration> listNetworkIntegration = new List<NetworkIntegration>();
            foreach (Network network in controller.Nets)
            {
                NetworkIntegration networkIntegration = new NetworkIntegration
                {
                    IntegrationGuid = this.IsCreating ? Guid.Empty : network.IntegrationGuid,
                    Modified = network.ModifiedForIntegration,
                    // A name without '_' is the interface name alone.
                    DeviceName = network.Name.Substring(0, Math.Max(0, network.Name.LastIndexOf('_'))),
                    InterfaceName = network.Name.Split('_').Last(),
                    ConnectorModuleType = network.HardwareCategories.FirstOrDefault(),
                    ObtainIpAddressAutomatically = network.Dhcp,
                    IPAddress = network.IPAddress.Value,
                    SubnetworkMask = network.SubnetworkMask.Value,
                    GatewayAddress = network.GatewayAddress.Value,
                };

                // Only half-cluster networks get the redundancy fields. Other networks leave them
                // at their defaults.
                HalfClusterNetwork halfClusterNetwork = network as HalfClusterNetwork;
                if (halfClusterNetwork != null)
                {
                    networkIntegration.IsRedundant = true;
                    networkIntegration.IpMethod = halfClusterNetwork.IPAddressingMethod.Value;
                    networkIntegration.NonActivePlcAIPAddress = halfClusterNetwork.NonActivePlcAIPAddress.Value;
                    networkIntegration.ActivePlcBIPAddress = halfClusterNetwork.ActivePlcBIPAddress.Value;
                    networkIntegration.NonActivePlcBIPAddress = halfClusterNetwork.NonActivePlcBIPAddress.Value;
                }

                listNetworkIntegration.Add(networkIntegration);
            }

            File.WriteAllText(projectIntegration.NetsFilePath, JsonConvert.SerializeObject(listNetworkIntegration));
        }

        /// <summary>
        /// Generates the remotes integration.
        /// </summary>
        /// <param name="master">The process bus master.</param>
        private void GenerateRemotesIntegration(PlcModule master)
        {
            foreach (Remote remote in master.GetConnectedDevices())
            {
                PlcModule headModule = remote.HeadModule;
                this.GenerateProfibusRemote(master, remote, headModule);

                // Skip(1) relies on the head module being first in remote.Modules. The head is
                // written separately, as the remote itself.
                foreach (PlcModule module in remote.Modules.Skip(1)) // First module is the head module
                {
                    // Exclude possible redundant module
                    if (!module.IsRedundancyModule)
                    {
                        string profibusModuleName = module.IsVirtual ? GetVirtualProfibusModuleName(remote, headModule, module) : GetProfibusModuleName(remote, module);

                        // Verify if it's a virtual module and it has a residence area configured
                        string profibusModuleId = module.IsVirtual ? DeviceHelper.GetRedundantProfibusModuleIdentifier(remote) : module.ProductModel.ToString();

                        string headModuleType;
                        // The same variable receives the TryGetValue result. When the ID has no
                        // entry in ModuleNameAndId, an empty string is written instead.
                        headModuleType = remote.ModuleNameAndId.TryGetValue(profibusModuleId, out headModuleType) ? headModuleType : string.Empty;

                        this.GenerateProfibusModule(remote, module, profibusModuleName, headModuleType);
                    }
                }
            }
        }

        /// <summary>
        /// Generates the remote profibus.
        /// </summary>
        /// <param name="profibusMaster">The process bus master.</param>
        /// <param name="remote">The remote module profibus.</param>
        /// <param name="headModule">The head module.</param>
        private void GenerateProfibusRemote(PlcModule profibusMaster, Remote remote, PlcModule headModule)
        {
            // Nexto Jet IO has its anatel with NJ suffix for this reason we need to check device id remote always generated with NJ
            remote.DeviceIdentificationId = DeviceHelper.RemoteHasNextoJetIO(remote) ? headModule.DeviceIdentificationId + "NJ" : headModule.DeviceIdentificationId;

            // The comparison ignores case. When the ID differs from the one read back by
            // ReadProfibusRemotesGuids, or none was read yet (Equals on null is false), the remote
            // counts as modified and gets an empty GUID, as if it were being created.
            bool isModifiedDevice = !remote.DeviceIdentificationId.Equals(remote.PreviousDeviceIdentificationId, StringComparison.InvariantCultureIgnoreCase);

            RemoteIntegration integration = new RemoteIntegration
            {
                IntegrationGuid = this.IsCreating || isModifiedDevice ? Guid.Empty : headModule.IntegrationGuid,
                Modified = remote.ModifiedForIntegration,
                DeviceIdentificationId = remote.DeviceIdentificationId,
                MasterName = profibusMaster.Name,
                MasterIntegrationGuid = profibusMaster.IntegrationGuid,
                Name = remote.Name,
                IsNexto = DeviceHelper.IsNexto(remote),
                IsPonto = DeviceHelper.IsPonto(remote),
                SlaveAddress = remote.PrimarySlave.SlaveAddress,
                NextoRack = (byte)remote.RackInfo.RackType,
            };

            this.profibusRemotes.Add(integration);
        }

        /// <summary>
        /// Generates the remote module profibus.
        /// </summary>
        /// <param name="remote">The remote device.</param>
        /// <param name="module">The module.</param>
        /// <param name="moduleName">Name of the module.</param>
        /// <param name="moduleId">The module id.</param>
        private void GenerateProfibusModule(Remote remote, PlcModule module, string moduleName, string moduleId)
        {
            ModuleOfRemoteIntegration integration = new ModuleOfRemoteIntegration
            {
                IntegrationGuid = this.IsCreating ? Guid.Empty : module.IntegrationGuid,
                Modified = module.ModifiedForIntegration,
                HeadName = remote.Name,
                Name = moduleName,
                ModuleId = moduleId,
                PontoModuleBase = DeviceHelper.IsPontoIO(module) ? (module as PontoPlcModule).SelectedBase.Value : null,
            };

            this.profibusModules.Add(integration);
        }
    }
}
