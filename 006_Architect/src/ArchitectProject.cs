using Architect.ArchitectureLevels;
using Architect.Enums;
using DataManagement;
using FdtCore.Catalog;
using FdtCore.Project;
using System;
using System.ComponentModel;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;

namespace Architect
{
    /// <summary>
    /// Current active ARCHITECT project containing and managing all infomation about the project.
    /// This project information is then saved in the project file after the save command is invoked.
    /// </summary>
    /// <seealso cref="System.ComponentModel.INotifyPropertyChanged" />
    /// <seealso cref="Architect.IProject" />
    public class ArchitectProject : IProject, INotifyPropertyChanged
    {
        private bool hasChanges;

        private ArchitectureEnvironment architectureLevelsSegment;

        private ProjectEnvironment fdtDtmSegment;

        /// <summary>Initializes a new instance of the <see cref="ArchitectProject" /> class with a empty project.</summary>
        public ArchitectProject()
        {
            // The segment is always null on a fresh instance, so a new empty environment is always
            // created here.
            ArchitectureLevelsSegment = ArchitectureLevelsSegment ?? new ArchitectureEnvironment();
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ArchitectProject"/> class.
        /// </summary>
        /// <param name="newProjectType">Type of the new project action.</param>
        public ArchitectProject(NewProjectType newProjectType)
        {
            // Only NewEmptyProject fills in the name, id and segment. Other types leave them unset
            // and only mark the project as never saved.
            New(newProjectType);
            IsNeverSaved = true;
        }

        /// <summary>Initializes a new instance of the <see cref="ArchitectProject" /> class.</summary>
        /// <param name="projectId">The project unique identifier.</param>
        /// <param name="projectName">Name of the project.</param>
        public ArchitectProject(Guid projectId, string projectName)
        {
            // Leaves ArchitectureLevelsSegment null.
            ProjectId = projectId;
            ProjectName = projectName;
        }

        /// <summary>
        /// Occurs when a property value changes.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>Gets the project identifier.</summary>
        public Guid ProjectId
        {
            get;
            set;
        }

        /// <summary>Gets the project name.</summary>
        public string ProjectName
        {
            get;
            set;
        }

        /// <summary>The path to the project file.</summary>
        public string ProjectPath
        {
            get
            {
                // Recomputed on every read from the current connection context's local storage, so
                // it follows connection changes.
                return ConnectionContext.GetCurrent().LatestLocal.GetProjectPath(ProjectName);
            }
        }

        /// <summary>
        /// The project name without extension.
        /// </summary>
        public string ProjectNameWithoutExtension
        {
            get
            {
                // For example, "Project3" plus the storage extension gives "Project3".
                return Path.GetFileNameWithoutExtension(ProjectName);
            }
        }

        /// <summary>
        /// The complete path to the project file, includes file name.
        /// </summary>
        public string ProjectPathAndName
        {
            get
            {
                return ConnectionContext.GetCurrent().LatestLocal.GetPathAndName(ProjectName);
            }
        }

        /// <summary>
        /// Project path or empty string if the project name is null or empty.
        /// </summary>
        public string ProjectPathOrEmpty
        {
            get
            {
                if (!string.IsNullOrEmpty(ProjectName))
                {
                    return ProjectPath;
                }

                return string.Empty;
            }
        }

        /// <summary>Gets a value indicating whether the project file exists.</summary>
        public bool FileExists
        {
            get
            {
                return File.Exists(ProjectPathAndName);
            }
        }

        /// <summary>Gets a value indicating whether this project has unsaved data.</summary>
        public bool HasChanges
        {
            get
            {
                return hasChanges;
            }

            set
            {
                // Ignored while a project is being loaded, so loading alone never marks the
                // project as changed.
                if (!ArchitectApplication.Instance.IsLoadingProject)
                {
                    hasChanges = value;
                    OnPropertyChanged("HasChanges");
                }
            }
        }

        /// <summary>Gets a value indicating whether the project never has been saved (even to new file).</summary>
        public bool IsNeverSaved
        {
            get;
            set;
        }

        /// <summary>Gets the architecture levels segment of the project.</summary>
        public ArchitectureEnvironment ArchitectureLevelsSegment
        {
            get
            {
                return architectureLevelsSegment;
            }

            set
            {
                architectureLevelsSegment = value;
                OnPropertyChanged("ArchitectureLevelsSegment");
            }
        }

        /// <summary>Gets the FDT DTM segment for this project.</summary>
        public ProjectEnvironment FdtDtmSegment
        {
            get
            {
                return fdtDtmSegment;
            }

            set
            {
                fdtDtmSegment = value;
                // The value must not be null. Topology changes then flag the project as changed.
                fdtDtmSegment.NetworkTopology.ItemsChanged += NetworkTopology_ItemsChanged;
                OnPropertyChanged("FdtDtmSegment");
            }
        }

        /// <summary>
        /// Sets the name for the project.
        /// </summary>
        /// <param name="newName">The new name.</param>
        public void SetName(string newName)
        {
            // newName is given without an extension. The storage's project extension is appended
            // here.
            ProjectName = newName + ConnectionContext.GetCurrent().LatestLocal.ProjectExtension;
            OnPropertyChanged("ProjectName");
            OnPropertyChanged("ProjectPathOrEmpty");
        }

        /// <summary>
        /// Formats the name for new project — the default name + next project number.
        /// </summary>
        /// <returns>The formatted name.</returns>
        internal static string FormatNewName()
        {
            // For example, the default name, then 5, then the storage extension.
            return string.Concat(Properties.Resources.ArchitectProject_DefaultName, GetNextProjectNumber(Properties.Resources.ArchitectProject_DefaultName), ConnectionContext.GetCurrent().LatestLocal.ProjectExtension);
        }

        /// <summary>
        /// Gets the next project number based on other saved projects.
        /// </summary>
        /// <param name="defaultProjectName">Default name of the project.</param>
        /// <returns>Next available project number. If no other projects are found - 1 is the next available number.</returns>
        internal static int GetNextProjectNumber(string defaultProjectName)
        {
            // The pattern is not anchored, so the default name followed by digits matches anywhere
            // in a project name.
            string pattern = string.Concat(defaultProjectName, "(?<numbers>\\d+)");
            var defaultNameRegex = new Regex(pattern);
            ConnectionManager connectionManagement = ConnectionManager.Instance;
            // Local and server names are both counted, so the number is unique across both stores.
            // A digit run beyond the int range makes int.Parse throw OverflowException.
            var numbersSequence = connectionManagement.AllLocalProjects
                .Concat(connectionManagement.AllServerProjects)
                .Select(project => new { project, match = defaultNameRegex.Match(project.ProjectName) })
                .Where(c => c.match.Success)
                .Select(c => int.Parse(c.match.Groups["numbers"].Value, CultureInfo.InvariantCulture));

            // The sequence is enumerated twice, once by Any and once by Max. If matches end in 1
            // and 4, this returns 5. With no match it returns 1.
            int next = numbersSequence.Any() ? numbersSequence.Max() : 0;
            return next + 1;
        }

        /// <summary>
        /// Occurs the specified <see cref="PropertyChangedEventArgs" />.
        /// </summary>
        /// <param name="name">The event name to raise.</param>
        protected void OnPropertyChanged(string name)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
        }

        private void New(NewProjectType newProjectType)
        {
            //// New project from scratch:
            if (newProjectType.Equals(NewProjectType.NewEmptyProject))
            {
                ProjectName = FormatNewName();
                ProjectId = Guid.NewGuid();
                HasChanges = true;
                ArchitectureLevelsSegment = ArchitectureEnvironment.CreateEmpty();
            }
        }

        private void NetworkTopology_ItemsChanged(object sender, EventArgs e)
        {
            // This only ever sets the flag. Clearing it is left to whoever saves the project.
            if (fdtDtmSegment.NetworkTopology.HasChanged)
            {
                HasChanges = true;
            }
        }
    }
}
