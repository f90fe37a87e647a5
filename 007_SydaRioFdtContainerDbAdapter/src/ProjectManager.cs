/*
 * Keeps an in-memory catalog of projects keyed by name and passes create, open, save, save-as and
 * delete requests to each ProjectItem, together with the current data manager. Open must be called
 * first: it stores the data manager and rebuilds the catalog from its project list. Deleting a
 * project that is already in the database is deferred: the item leaves _projects, waits in
 * _delayDeleteProjects, and is removed from the database only by SaveProjects or
 * FlushSingleProject. Every read or change of the two collections happens under _projectsLock.
 */
using System.Linq;
using OEMFDTContainer.Runtime;
using System.Collections.Generic;

namespace SydaRio.FdtContainer.DbAdapter
{
    internal class ProjectManager
    {
        /// <summary>
        /// Set by Open and SaveProjectsAs and cleared by Close; this value is handed to every
        /// ProjectItem operation, so after Close those calls receive null.
        /// </summary>
        private IDataManager _dataManager;
        /// <summary>
        /// Dictionary.Add throws on a duplicate name, so CreateProject and LoadProjectList fail
        /// when a name is already present.
        /// </summary>
        private readonly Dictionary<string, ProjectItem> _projects;
        private readonly object _projectsLock;
        /// <summary>
        /// Items already removed from _projects whose database copy still has to be deleted.
        /// </summary>
        private readonly List<ProjectItem> _delayDeleteProjects;


        public ProjectManager()
        {
            _projectsLock = new object();
            _projects = new Dictionary<string, ProjectItem>();
            _delayDeleteProjects = new List<ProjectItem>();
        }


        public List<string> ProjectNames
        {
            get
            {
                lock (_projectsLock)
                {
                    return _projects.Values.Select(item => item.Name).ToList();
                }
            }
        }


        public bool HasOpenedProject
        {
            get
            {
                lock (_projectsLock)
                {
                    return _projects.Values.Any(item => item.Opened);
                }
            }
        }

        /// <summary>
        /// Each ProjectItem stores the value it was built with, so a later change affects only
        /// items created afterwards.
        /// </summary>
        public string BulkDataPath
        {
            get; set;
        }

        public void Open(IDataManager dataManager)
        {
            _dataManager = dataManager;
            // Initialize all projects
            LoadProjectList();
        }


        public void Close()
        {
            _dataManager = null;
            lock (_projectsLock)
            {
                _projects.Clear();
            }
        }


        public void LoadProjectsForSaveAs()
        {
            lock (_projectsLock)
            {
                foreach (var item in _projects.Values)
                {
                    item.LoadForSaveAs(_dataManager);
                }
            }
        }


        public void SaveProjects()
        {
            lock (_projectsLock)
            {
                // fist delete item which was DbOnly
                foreach (var item in _delayDeleteProjects)
                {
                    // Pending deletes run before any save. If one throws, the list is not cleared
                    // and no item is saved.
                    item.Delete(_dataManager);
                }

                _delayDeleteProjects.Clear();

                // save other item
                foreach (var item in _projects.Values)
                {
                    item.Save(_dataManager);
                }
            }
        }


        /// <summary>
        /// The pending-delete list is checked first: a name found there is deleted and nothing is
        /// saved. Otherwise the live item is saved, if there is one; an unknown name does nothing.
        /// </summary>
        public void FlushSingleProject(string name)
        {
            lock(_projectsLock)
            {
                // first delete item from _delayDeleteProjects
                var find = _delayDeleteProjects.Where(it => it.Name == name).FirstOrDefault();
                if (find != null)
                {
                    find.Delete(_dataManager);
                    _delayDeleteProjects.Remove(find);
                }
                else if (_projects.ContainsKey(name))
                {
                    ProjectItem item = _projects[name];
                    item.Save(_dataManager);
                }
            }
        }


        public void SaveProjectsAs(IDataManager dataManager)
        {
            // The target data manager replaces the current one. Pending deletes are dropped, not
            // applied, because those items are no longer in _projects and are never written to the
            // new target.
            _dataManager = dataManager;
            // Save all projects
            lock (_projectsLock)
            {
                // Read datum, save them
                _delayDeleteProjects.Clear();
                foreach (var item in _projects.Values)
                {
                    item.SaveAs(_dataManager);
                }
            }
        }


        public bool ProjectExists(string name)
        {
            lock (_projectsLock)
            {
                return _projects.ContainsKey(name);
            }
        }

        public bool ProjectOpened(string name)
        {
            lock (_projectsLock)
            {
                return _projects.ContainsKey(name)
                       && _projects[name].Opened;
            }
        }


        public ProjectRecord2 CreateProject(string name, UserInformation userInformation)
        {
            ProjectItem item;
            lock (_projectsLock)
            {
                item = new ProjectItem(name, BulkDataPath);
                // A duplicate name throws here, before Create runs; Create itself runs outside the
                // lock.
                _projects.Add(name, item);
            }

            return item.Create(userInformation);
        }


        public ProjectRecord2 OpenProject(string name, UserInformation userInformation, DataAccessModeEnum dataAccessMode, out UserInformation[] competitiveUser)
        {
            ProjectItem item;
            lock(_projectsLock)
            {
                // The indexer throws KeyNotFoundException for an unknown name.
                item = _projects[name];
            }
            // Returns null when access is refused or loading fails; competitiveUser then lists the
            // users who already hold the project.
            return item.Open(_dataManager, userInformation, dataAccessMode, out competitiveUser);
        }


        public void DeleteProject(string name)
        {
            lock(_projectsLock)
            {
                ProjectItem item = _projects[name];
                // Items already in the database are only queued. Others are deleted at once, which
                // throws for a project that was never created. In both cases the name then leaves
                // _projects, freeing it for CreateProject.
                if (item.InDatabase)
                {
                    _delayDeleteProjects.Add(item);
                }
                else
                {
                    item.Delete(_dataManager);
                }
                _projects.Remove(name);
            }
        }


        public void OnDbConnectionClosed()
        {
            lock(_projectsLock)
            {
                foreach (var pair in _projects)
                {
                    // Items in DbAndMemory fall back to MemoryOnly, so a later Save will create
                    // them again.
                    pair.Value.OnDbConnectionClosed();
                }
            }
        }


        private void LoadProjectList()
        {
            lock (_projectsLock)
            {
                // Clearing first means a null project list from the data manager leaves an empty
                // list rather than stale entries; pending deletes belong to the list they were
                // made on, so they go with it.
                _projects.Clear();  // reset
                _delayDeleteProjects.Clear();
                var projects = _dataManager.Projects;
                if (projects == null)
                {
                    return;
                }
                foreach (var projectInformation in projects)
                {
                    // Projects reported by the data manager start out as DbOnly items.
                    _projects.Add(projectInformation.Name, 
                                  new ProjectItem(projectInformation, BulkDataPath));
                }
            }
        }
    }
}
