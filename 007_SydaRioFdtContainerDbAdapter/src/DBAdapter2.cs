/*
 * Gives callers one project database file at a time, and keeps the project records for that file
 * in the `ProjectManager` held in `_projects`. `_databaseFile` is the one piece of state that
 * tells whether a file is connected. Open, Save, FlushProject and GetProjectRecord depend on it.
 * `CloseDbConnection` disposes it, sets it to null and tells the manager the connection is gone.
 * `Open` checks its arguments, then replaces any current file and gives the new connection to the
 * manager only when opening succeeds. `SaveAs` first pulls all projects into the manager from the
 * current file, then closes that file, creates the target file and writes the projects into its
 * connection. The DTM catalog record is built on first request and reused after that.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.IO;
using SydaRio.FdtContainer.DbAdapter.Exceptions;
using SydaRio.FdtContainer.DbAdapter.FileOperation;
using OEMFDTContainer.Runtime;
using OEMFDTContainer.Runtime.Callbacks;
using OEMFDTContainer.Runtime.Callbacks.Exceptions;

namespace SydaRio.FdtContainer.DbAdapter
{
    public sealed class DBAdapter2 : IDBAdapter2, IDisposable
    {
        #region Private Fields

        /// <summary>
        /// Kept only so the DTM catalog record can be built from it on first request.
        /// </summary>
        private readonly string _dtmCatalogLocation;
        private readonly ProjectManager _projects;
        /// <summary>
        /// Null until `GetDtmCatalogRecord` runs for the first time; after that the same instance
        /// is returned on every call.
        /// </summary>
        private IDTMCatalogRecord2 _dtmCatalogRecord2;
        /// <summary>
        /// Null whenever no file is connected. Methods that need a file check this first, and only
        /// `CloseDbConnection` sets it back to null.
        /// </summary>
        private IDbFile _databaseFile;

        #endregion

        #region Constructor

        public DBAdapter2(string dtmCatalogLocation)
        {
            _dtmCatalogLocation = dtmCatalogLocation;
            _projects = new ProjectManager();
        }

        #endregion

        #region Public Properties

        /// <summary>
        /// Set before the file is opened or created, and never cleared on close, so after `Close`
        /// it still holds the last path.
        /// </summary>
        public string FileName { get; private set; }

        public ReadOnlyCollection<string> ProjectNames
        {
            get
            {
                return _projects.ProjectNames.AsReadOnly();
            }
        }

        public string BulkDataPath
        {
            get 
            { 
                return _projects.BulkDataPath;    
            }

            set
            { 
                // Null or empty clears the path. Anything else must be rooted, so "C:\Data" is
                // accepted while "Data" throws.
                if (string.IsNullOrEmpty(value))
                {
                    _projects.BulkDataPath = null;
                }
                else
                {
                    if (!Path.IsPathRooted(value))
                    {
                        throw new ArgumentException("The bulk data path should be a absolute path.");
                    }

                    _projects.BulkDataPath = value;
                }
            }
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Static and independent of any adapter instance: it makes a short-lived file object just
        /// to read the state, then disposes it.
        /// </summary>
        public static ProjectFileState CheckProjectFile(string databaseFile)
        {
            using (var dbFile = DbFileFactory.CreateDbFileOperation(databaseFile))
            {
                return dbFile.GetProjectFileState();
            }
        }

        public bool Open(string databaseFile, DataAccessModeEnum dataAccessMode)
        {
            // Null raises `ArgumentNullException` and "" raises `ArgumentException`, so callers
            // can tell the two apart.
            if (string.IsNullOrEmpty(databaseFile))
            {
                if (databaseFile == null)
                {
                    throw new ArgumentNullException("databaseFile");
                }

                throw new ArgumentException(DbAdapterResource.ArgumentExceptionProjectFileNameShouldNotBeEmpty, "databaseFile");
            }

            // Only `ReadWrite` is turned away here; every other mode goes on to the file-existence
            // check.
            if (dataAccessMode == DataAccessModeEnum.ReadWrite)
            {
                throw new ArgumentException(DbAdapterResource.ArgumentExceptionReadWriteModeNotSupported, "dataAccessMode");
            }

            if (!File.Exists(databaseFile))
            {           
                throw new ProjectFileNotFoundException(string.Format(CultureInfo.InvariantCulture, "Cannot find the specified project file '{0}'.", databaseFile));
            }

            // Passes back the result of `OpenFile`. On false, the manager never receives the
            // connection.
            return OpenDbFile(databaseFile, dataAccessMode);
        }

        public void LoadAllDataAndDisconnectDb()
        {
            // With no connected file there is nothing to load, and the close that follows does
            // nothing.
            if (_databaseFile != null)
            {
                _projects.LoadProjectsForSaveAs();
            }

            CloseDbConnection();
        }

        public void Save()
        {
            if (_databaseFile == null)
            {
                throw new ProjectFileNotOpenedException(DbAdapterResource.ProjectFileNotOpenedExceptionProjectFileNotOpened);
            }

            // The manager writes first and the file is saved second, so the saved file contains
            // the manager's changes.
            _projects.SaveProjects();
            _databaseFile.SaveFile();
        }

        public void FlushProject(string projectName)
        {
            if (_databaseFile == null)
            {
                throw new ProjectFileNotOpenedException(DbAdapterResource.ProjectFileNotOpenedExceptionProjectFileNotOpened);
            }

            // Same order as `Save`, but only the named project is written before the file is
            // saved.
            _projects.FlushSingleProject(projectName);

            _databaseFile.SaveFile();
        }

        public void SaveAs(string databaseFile)
        {
            if (string.IsNullOrEmpty(databaseFile))
            {
                if (databaseFile == null)
                {
                    throw new ArgumentNullException("databaseFile");
                }

                throw new ArgumentException(DbAdapterResource.ArgumentExceptionProjectFileNameShouldNotBeEmpty, "databaseFile");
            }

            // Projects must be loaded from the old connection before it is closed; after
            // `CloseDbConnection` that connection is gone.
            if (_databaseFile != null)
            {
                _projects.LoadProjectsForSaveAs();
                CloseDbConnection();
            }

            // Replaces `FileName` and `_databaseFile`, so from here on the adapter refers to the
            // new file rather than the one it had open.
            CreateNewDbFile(databaseFile);

            _projects.SaveProjectsAs(_databaseFile.DbConnection);

            _databaseFile.SaveFile();
        }

        public void Close()
        {
            // Closing is refused while any project is still open; `Dispose` below closes the
            // connection without this check.
            if (_projects.HasOpenedProject)
            {
                throw new ProjectNotClosedException(DbAdapterResource.ProjectNotClosedExceptionCannotCloseAdapterWhenProjectOpened);
            }

            _projects.Close();
            CloseDbConnection();
        }

        public void Dispose()
        {
            CloseDbConnection();
        }

        #endregion

        #region IDBAdapter2 Members

        IDTMCatalogRecord2 IDBAdapter2.GetDtmCatalogRecord()
        {
            // Builds the record on the first call and caches it in the field.
            return _dtmCatalogRecord2 ?? (_dtmCatalogRecord2 = new DTMCatalogRecord(_dtmCatalogLocation));
        }

        IProjectRecord2 IDBAdapter2.CreateNewProjectRecord(string projectName, UserInformation userInformation)
        {
            if (string.IsNullOrEmpty(projectName))
            {
                if (projectName == null)
                {
                    throw new ArgumentNullException("projectName");
                }

                throw new ArgumentException(DbAdapterResource.ArgumentExceptionProjectNameShouldNotBeEmpty, "projectName");
            }

            if (userInformation == null)
            {
                throw new ArgumentNullException("userInformation");
            }

            // A duplicate name is rejected before the manager is asked to create anything.
            if (_projects.ProjectExists(projectName))
            {
                throw new ProjectAlreadyExistException(DbAdapterResource.ProjectAlreadyExistExceptionProjectWithGivenNameAlreadyExist);
            }

            var newProject = _projects.CreateProject(projectName, userInformation);
            return newProject;
        }

        IProjectRecord2 IDBAdapter2.GetProjectRecord(string projectName, UserInformation userInformation, DataAccessModeEnum dataAccessMode, out UserInformation[] competitiveUser)
        {
            if (string.IsNullOrEmpty(projectName))
            {
                if (projectName == null)
                {
                    throw new ArgumentNullException("projectName");
                }

                throw new ArgumentException(DbAdapterResource.ArgumentExceptionProjectNameShouldNotBeEmpty, "projectName");
            }

            if (userInformation == null)
            {
                throw new ArgumentNullException("userInformation");
            }

            // With no file open, the caller gets a `ProjectNotExistException` whose inner
            // exception is a `ProjectFileNotOpenedException`.
            if (_databaseFile == null)
            {
                throw new ProjectNotExistException(DbAdapterResource.ProjectFileNotOpenedExceptionProjectFileNotOpened, new ProjectFileNotOpenedException(DbAdapterResource.ProjectFileNotOpenedExceptionProjectFileNotOpened));
            }

            if (!_projects.ProjectExists(projectName))
            {
                throw new ProjectNotExistException(DbAdapterResource.ProjectNotExistExceptionProjectWithGivenNameNotExist);
            }

            // Compares the underlying enum values. A requested mode numerically above the
            // connection's mode returns null with `competitiveUser` null, instead of throwing.
            if (dataAccessMode > _databaseFile.DbConnection.AccessMode)
            {
                competitiveUser = null;
                return null;
            }

            // `competitiveUser` is filled in by the manager.
            var r = _projects.OpenProject(projectName, userInformation, dataAccessMode, out competitiveUser);
            return r;
        }

        void IDBAdapter2.DeleteProjectRecord(string projectName)
        {
            if (string.IsNullOrEmpty(projectName))
            {
                if (projectName == null)
                {
                    throw new ArgumentNullException("projectName");
                }

                throw new ArgumentException(DbAdapterResource.ArgumentExceptionProjectNameShouldNotBeEmpty, "projectName");
            }

            if (!_projects.ProjectExists(projectName))
            {
                throw new ProjectNotExistException(DbAdapterResource.ProjectNotExistExceptionProjectWithGivenNameNotExist);
            }

            // A project that is still open cannot be deleted; it has to be closed first.
            if (_projects.ProjectOpened(projectName))
            {
                throw new ProjectNotClosedException(DbAdapterResource.ProjectNotClosedExceptionCannotDeleteOpenedProject);
            }

            _projects.DeleteProject(projectName);
        }

        #endregion

        #region Private Methods

        private void CreateNewDbFile(string databaseFile)
        {
            FileName = databaseFile;
            _databaseFile = DbFileFactory.CreateDbFileOperation(databaseFile);
            _databaseFile.CreateNew();
        }

        private bool OpenDbFile(string databaseFile, DataAccessModeEnum dataAccessMode)
        {
            // Any current connection is released first, so opening a second file does not leave
            // the first one connected.
            CloseDbConnection();

            FileName = databaseFile;
            _databaseFile = DbFileFactory.CreateDbFileOperation(databaseFile);
            var r = _databaseFile.OpenFile(dataAccessMode);
            if (r)
            {
                _projects.Open(_databaseFile.DbConnection);
            }

            return r;
        }

        private void CloseDbConnection()
        {
            if (_databaseFile != null)
            {
                // Dispose, then null the field, then notify the manager, so the manager is told
                // only once no connection remains.
                _databaseFile.Dispose();
                _databaseFile = null;
                _projects.OnDbConnectionClosed();
            }
        }

        #endregion
    }
}
