/*
 * Implements ISavingContext on the local file system, where each project is identified by the
 * folder holding its archive. Open or SetLocation records that folder. SaveObject writes one JSON
 * file per persistence adapter into it and remembers the path by adapter type. Archive packs the
 * remembered files into the archive and deletes them, while LoadObject and ObjectExists read the
 * loose files that Open unpacks. Failures are reported through ErrorMessage and ErrorDetails,
 * except an unregistered project id, which throws KeyNotFoundException from the path lookup.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.IO;
using System.Linq;

namespace DataManagement.PersistencyContexts
{
    /// <summary>
    /// Event arguments that carry only the id of the affected project.
    /// </summary>
    public class SavingContextChangedEventArgs : EventArgs
    {
        public SavingContextChangedEventArgs(Guid projectId)
        {
            this.ProjectId = projectId;
        }

        public Guid ProjectId { get; }
    }

    internal class LocalSavingContext : ISavingContext
    {
        private readonly LocalEnvironment environment = null;

        public LocalSavingContext(LocalEnvironment environment)
        {
            this.environment = environment;
        }

        /// <summary>
        /// Project id to the folder containing that project's archive; filled by SetLocation and
        /// read by every object operation.
        /// </summary>
        private Dictionary<Guid, string> ProjectsPaths { get; } = new Dictionary<Guid, string>();

        /// <summary>
        /// Adapter type to the object file last saved for it; Archive packs exactly these files and
        /// then empties the map.
        /// </summary>
        private Dictionary<Type, string> PersistentObjectPaths { get; } = new Dictionary<Type, string>();

        public string ErrorMessage { get; private set; }

        public string ErrorDetails { get; private set; }

        /// <summary>
        /// The local context needs no connection, so this always reports success.
        /// </summary>
        public bool Connect()
        {
            return true;
        }

        /// <summary>
        /// Registers the folder first, so the id is known even when unpacking fails, then unpacks
        /// the archive into the folder that contains it. A failure gives false with the folder and
        /// exception text in ErrorDetails. Only ErrorDetails is cleared on entry, so ErrorMessage
        /// keeps its earlier text.
        /// </summary>
        [SuppressMessage("Design", "CA1031:Do not catch general exception types", Justification = "File operations define a lot of specific exceptions and there is no value writing a catch for each of them, so we keep generic exception in this case.")]
        public bool Open(Guid projectId, string projectLocation)
        {
            this.ErrorDetails = string.Empty;
            this.SetLocation(projectId, projectLocation);

            string projectPath = Directory.GetParent(projectLocation).FullName;
            try
            {
                LocalFilesManager.CreateDecompressedFiles(projectPath, projectLocation);
            }
            catch (Exception exception)
            {
                this.ErrorMessage = Properties.Resources.LocalContext_LocalFileNotFound;
                this.ErrorDetails = string.Format(
                    CultureInfo.CurrentCulture,
                    "{0}{1}{2}",
                    projectPath,
                    Environment.NewLine,
                    exception.Message);
                return false;
            }

            return true;
        }

        /// <summary>
        /// Keeps the archive's parent folder, not the archive path: for D:\p\demo.proj the folder
        /// D:\p is stored, replacing any folder registered earlier for the same id.
        /// </summary>
        public void SetLocation(Guid projectId, string projectLocation)
        {
            string projectPath = Directory.GetParent(projectLocation).FullName;
            if (this.ProjectsPaths.ContainsKey(projectId))
            {
                this.ProjectsPaths[projectId] = projectPath;
                return;
            }

            this.ProjectsPaths.Add(projectId, projectPath);
        }

        /// <summary>
        /// Packs every file saved since the last archive, then deletes the loose copies. The map is
        /// cleared only after both steps succeed, so after a failure the next call packs the same
        /// files again. With nothing saved, an archive with an empty payload is written.
        /// </summary>
        [SuppressMessage("Design", "CA1031:Do not catch general exception types", Justification = "File operations define a lot of specific exceptions and there is no value writing a catch for each of them, so we keep generic exception in this case.")]
        public bool Archive(string projectLocation)
        {
            this.ErrorDetails = string.Empty;
            try
            {
                string[] filesToCompress = this.PersistentObjectPaths.Values.ToArray();
                LocalFilesManager.CreateCompressedFile(filesToCompress, projectLocation);
                LocalFilesManager.DeleteObjectFiles(filesToCompress);
                this.PersistentObjectPaths.Clear();
            }
            catch (Exception exception)
            {
                this.ErrorMessage = Properties.Resources.LocalContext_UnableSaveProject;
                this.ErrorDetails = string.Format(
                    CultureInfo.CurrentCulture,
                    "{0}{1}{2}",
                    projectLocation,
                    Environment.NewLine,
                    exception.Message);
                return false;
            }

            return true;
        }

        /// <summary>
        /// Reads the adapter's object file and passes the result to the adapter. The adapter's data
        /// is returned even when reading fails, in which case it keeps what it held before; callers
        /// tell the cases apart by a non-empty ErrorDetails.
        /// </summary>
        [SuppressMessage("Design", "CA1031:Do not catch general exception types", Justification = "File operations define a lot of specific exceptions and there is no value writing a catch for each of them, so we keep generic exception in this case.")]
        public T2 LoadObject<T1, T2>(Guid projectId, T1 persistencyAdapter)
            where T1 : IPersistData<T2>
        {
            this.ErrorDetails = string.Empty;
            string file = this.environment.GetObjectFileName(persistencyAdapter.ObjectName);
            // Outside the try block, so an unregistered project id throws KeyNotFoundException to
            // the caller.
            string path = Path.Combine(this.ProjectsPaths[projectId], file);

            try
            {
                T2 projectComponent = LocalFilesManager.LoadObject<T2>(path);
                persistencyAdapter.SetData(projectComponent);
            }
            catch (Exception exception)
            {
                this.ErrorMessage = Properties.Resources.LocalContext_UnableOpenProject;
                this.ErrorDetails = string.Format(
                    CultureInfo.CurrentCulture,
                    "{0}{1}{2}",
                    this.ProjectsPaths[projectId],
                    Environment.NewLine,
                    exception.Message);
            }

            return persistencyAdapter.GetData();
        }

        /// <summary>
        /// Records the path under the adapter type before writing, so even a failed write is
        /// included in the next Archive; two saves through the same adapter type keep only the
        /// later path.
        /// </summary>
        [SuppressMessage("Design", "CA1031:Do not catch general exception types", Justification = "File operations define a lot of specific exceptions and there is no value writing a catch for each of them, so we keep generic exception in this case.")]
        public bool SaveObject<T1, T2>(Guid projectId, T1 persistencyAdapter)
            where T1 : IPersistData<T2>
        {
            this.ErrorDetails = string.Empty;
            string file = this.environment.GetObjectFileName(persistencyAdapter.ObjectName);
            string path = Path.Combine(this.ProjectsPaths[projectId], file);
            this.SetPersitentObject(typeof(T1), path);

            try
            {
                LocalFilesManager.CreateObjectFile(persistencyAdapter.GetData(), path);
            }
            catch (Exception exception)
            {
                this.ErrorMessage = Properties.Resources.LocalContext_UnableSaveProject;
                this.ErrorDetails = string.Format(
                    CultureInfo.CurrentCulture,
                    "{0}{1}{2}",
                    this.ProjectsPaths[projectId],
                    Environment.NewLine,
                    exception.Message);
                return false;
            }

            return true;
        }

        /// <summary>
        /// Creates a throwaway adapter only to read its ObjectName, so T1 needs a public
        /// parameterless constructor; the answer reflects the loose object file, not the archive.
        /// </summary>
        public bool ObjectExists<T1, T2>(Guid projectId)
            where T1 : IPersistData<T2>
        {
            if (Activator.CreateInstance(typeof(T1)) is IPersistData<T2> persistenceData)
            {
                string file = this.environment.GetObjectFileName(persistenceData.ObjectName);
                return File.Exists(Path.Combine(this.ProjectsPaths[projectId], file));
            }

            return false;
        }

        /// <summary>
        /// Renames a project folder and every file in it whose name starts with the old name,
        /// compared case-sensitively. When the old folder exists and the names differ it is moved;
        /// otherwise the new folder is created if missing. Example: renaming Alpha to Beta turns
        /// Alpha.proj into Beta.proj, while data.json keeps its name. Failures only set
        /// ErrorMessage and ErrorDetails.
        /// </summary>
        [SuppressMessage("Design", "CA1031:Do not catch general exception types", Justification = "File operations define a lot of specific exceptions and there is no value writing a catch for each of them, so we keep generic exception in this case.")]
        public void UpdateDirectory(Guid projectId, string currentDirectoryName, string newDirectoryName)
        {
            this.ErrorDetails = string.Empty;
            string currentDirectory = this.environment.GetProjectPath(currentDirectoryName);
            string newDirectory = this.environment.GetProjectPath(newDirectoryName);

            try
            {
                if (Directory.Exists(currentDirectory) && !string.Equals(currentDirectory, newDirectory, StringComparison.InvariantCulture))
                {
                    Directory.Move(currentDirectory, newDirectory);
                }
                else if (!Directory.Exists(newDirectory))
                {
                    Directory.CreateDirectory(newDirectory).Refresh();
                }

                DirectoryInfo projectDirectory = new DirectoryInfo(newDirectory);
                foreach (FileInfo file in projectDirectory.GetFiles())
                {
                    string fileName = file.Name.StartsWith(currentDirectoryName, StringComparison.InvariantCulture)
                        ? newDirectoryName + file.Name.Substring(currentDirectoryName.Length)
                        : file.Name;
                    string filePath = Path.Combine(file.DirectoryName, fileName);
                    if (!string.Equals(file.FullName, filePath, StringComparison.InvariantCulture))
                    {
                        File.Move(file.FullName, filePath);
                    }
                }
            }
            catch (Exception exception)
            {
                this.ErrorMessage = Properties.Resources.LocalContext_UnableOpenProject;
                this.ErrorDetails = string.Format(
                    CultureInfo.CurrentCulture,
                    "{0}{3}{1}{3}{2}",
                    currentDirectory,
                    newDirectory,
                    exception.Message,
                    Environment.NewLine);
            }
        }

        /// <summary>
        /// Searches ProjectsPath and all subfolders for the project extension and has the
        /// environment build a summary from each file's name, full path and last access time; a
        /// missing ProjectsPath throws DirectoryNotFoundException.
        /// </summary>
        public List<ProjectSummary> GetProjects()
        {
            DirectoryInfo directory = new DirectoryInfo(this.environment.ProjectsPath);
            string pattern = "*" + this.environment.ProjectExtension;
            return directory.GetFiles(pattern, SearchOption.AllDirectories)
                .Select((file) =>
                {
                    return this.environment.CreateSummary(file.Name, file.FullName, file.LastAccessTime);
                })
                .ToList();
        }

        /// <summary>
        /// Adds or replaces the path for an adapter type.
        /// </summary>
        private void SetPersitentObject(Type type, string objectPathAndName)
        {
            if (this.PersistentObjectPaths.ContainsKey(type))
            {
                this.PersistentObjectPaths[type] = objectPathAndName;
                return;
            }

            this.PersistentObjectPaths.Add(type, objectPathAndName);
        }
    }
}
