using System;
using System.Collections.Generic;
using System.Linq;
using OEMFDTContainer.Runtime;
using OEMFDTContainer.Runtime.Callbacks;
using OEMFDTContainer.Runtime.Callbacks.Exceptions;

namespace SydaRio.FdtContainer.DbAdapter
{
    /// <summary>
    /// Tracks one project's records and its place in the state table; every operation checks the
    /// current state first and throws where the table marks an error.
    /// </summary>
    internal class ProjectItem
    {
        private readonly ProjectIdentity _projectIdentity;
        private readonly List<ProjectRecord2> _records;
        private readonly object _recordsLock;
        private readonly string _bulkDataPath;

        /// <summary>
        /// State of the project item is described as follow:
        /// State    WaitToCreate MemoryOnly DbOnly DbAndMemory Deleted
        /// Create             -          M      -          -       -
        /// Delete             -          -      D          -       -
        /// Load         -          -      -      -          M       M
        /// Save         M          D      D      D          E       M
        /// SaveAs       E          M      E      D          D       M
        /// OnDisconn    -          -      -      M          E       -
        ///
        /// (- means normal, E means Error, M means Switch to MemoryOnly, D means Switch to DbAndMemory)
        /// 
        /// Note, "Load" is a kind of operations that require Opening some memory record project.
        /// 1. AccessModeRead is used while loading all the data of a project, including engineering , topology.
        /// 2. AccessModeWirte is used by OpenProject, Saving Project, Co-work.
        /// Note, it is a dirty state to save a MemoryOnly project
        /// </summary>
        private States _state;
        private enum States
        {
            WaitToCreate,
            MemoryOnly,
            DbOnly,
            DbAndMemory,
            Deleted
        }


        /// <summary>
        /// For Project existed in Db
        /// </summary>
        /// <param name="projectIdentity"></param>
        public ProjectItem(ProjectIdentity projectIdentity, string bulkDataPath)
        {
            _projectIdentity = projectIdentity;
            _bulkDataPath = bulkDataPath;
            _state = States.DbOnly;
            _records = new List<ProjectRecord2>();
            _recordsLock = new object();
        }


        /// <summary>
        /// For the new project wait to saved
        /// </summary>
        /// <param name="name"></param>
        public ProjectItem(string name, string bulkDataPath)
        {
            // A new item has no database row yet, so it starts in WaitToCreate until Create is
            // invoked.
            _projectIdentity = new ProjectIdentity(name);
            _bulkDataPath = bulkDataPath;
            _state = States.WaitToCreate;
            _records = new List<ProjectRecord2>();
            _recordsLock = new object();
        }


        /// <summary>
        /// Name of this project
        /// </summary>
        public string Name
        {
            get { return _projectIdentity.Name; }
        }


        /// <summary>
        /// True for opened; Otherwise false
        /// </summary>
        public bool Opened
        {
            get
            {
                lock(_recordsLock)
                {
                    // A record whose user was detached or never set (temporary save-as records)
                    // does not count as an open project.
                    return _records.Any(r => r.User != null);
                }
            }
        }


        /// <summary>
        /// True for the project has already been saved or created in database
        /// False for the project is wait to be created in namager.
        /// </summary>
        public bool InDatabase
        {
            // MemoryOnly and WaitToCreate count as not in the database even though a record may
            // exist in memory.
            get { return _state == States.DbOnly || _state == States.DbAndMemory; }
        }


        /// <summary>
        /// After being created, the project is at Memory-only state, the project can be opened, edited
        /// unless saved. Here what should really happen is, we write a new record to database.
        /// </summary>
        /// <returns></returns>
        public ProjectRecord2 Create(OEMFDTContainer.Runtime.UserInformation userInformation)
        {
            // Create may only run once; after it the state is MemoryOnly and further Create calls
            // throw.
            if (_state != States.WaitToCreate)
            {
                throw new InvalidOperationException("Cannot perform Create on an exist project.");
            }

            ProjectRecord2 record = CreateNewRecord(userInformation, DataAccessModeEnum.AccessModeWrite);  // CreateRecord will lead us to MemoryOnly state
            return record;
        }


        /// <summary>
        /// Open a project. Here what should really happen is, we load from database to memory.
        /// The state may be securely changed to DbAndMemory
        /// 1. Project to be opened in AccessModeRead
        /// 2. During OpenProject, in AccessModeWrite
        /// </summary>
        /// <param name="dataManager"></param>
        /// <param name="userInformation"></param>
        /// <param name="competitiveUser"></param>
        /// <returns></returns>
        public ProjectRecord2 Open(IDataManager dataManager, UserInformation userInformation, DataAccessModeEnum dataAccessMode, out UserInformation[] competitiveUser)
        {
            // When access is refused, competitiveUser holds the users currently holding records so
            // the caller can report them.
            if (!OpenAccessValid(userInformation, dataAccessMode, out competitiveUser))
            {
                return null;  // directly return null
            }

            // The record is added and the state is moved before loading, so a failed load must
            // undo the add below.
            ProjectRecord2 record = CreateNewRecord(userInformation, dataAccessMode);  // CreateRecord will lead us to state DbAndMemory
            try
            {
                dataManager.LoadProject(record, false);
                return record;
            }
            catch (DbAdapter2Exception)
            {
                lock(_recordsLock)
                {
                    // The failed record is removed under the lock before Dispose, so the disposing
                    // handler finds no record to remove; the state stays DbAndMemory even when
                    // this was the only record.
                    _records.Remove(record);
                }
                record.Dispose();
                return null;
            }
        }


        /// <summary>
        /// Do something to load project for save as. Including creating a temporary record to read
        /// project engineering data.
        /// </summary>
        /// <param name="dataManager"></param>
        public void LoadForSaveAs(IDataManager dataManager)
        {
            switch (_state)
            {
                case States.WaitToCreate:
                // WaitToCreate and DbOnly have no loaded engineering data, so a read-mode record
                // with no user is created and filled from the database.
                case States.DbOnly:  // Have not get into memory, so here we must create a temporary use
                    CreateTemporaryRecordForSaveAs(dataManager);
                    break;
                case States.MemoryOnly:
                    // Memory has all the data, do not need to load
                    break;
                case States.DbAndMemory:
                    // In DbAndMemory the one existing record is reused when present; otherwise a
                    // temporary record is loaded just as in DbOnly.
                    ProjectRecord2 record = GetTheSaveRecord();
                    if (record == null)
                    {
                        CreateTemporaryRecordForSaveAs(dataManager);
                    }
                    else
                    {
                        dataManager.LoadAllProjectData(record);
                    }
                    break;
                case States.Deleted:
                    throw new InvalidOperationException("Cannot operate deleted project.");
            }
        }


        /// <summary>
        /// State Related Func on ProjectSave
        /// </summary>
        /// <param name="dataManager"></param>
        public void Save(IDataManager dataManager)
        {
            switch (_state)
            {
                case States.WaitToCreate:
                    throw new InvalidOperationException("Please invoke Create first.");
                case States.DbOnly:
                    // Do nothing in coworking purpose.
                    break;
                case States.MemoryOnly:
                    // The database row is created before the engineering data is written, because
                    // SaveProject writes into an existing project.
                    dataManager.CreateProject(_projectIdentity);
                    SaveProject(dataManager, true);
                    // Temporary records have no user; removing them first means only records still
                    // opened by users decide the new state.
                    CleanUpTemporaryRecords();
                    // In coworking case, some others are editing this project in memory.
                    // That means, we are in a state of DbAndMemory
                    _state = _records.Count == 0 ? States.DbOnly : States.DbAndMemory;
                    break;
                case States.DbAndMemory:
                    SaveProject(dataManager, false);
                    break;
                case States.Deleted:
                    throw new InvalidOperationException("Cannot operate deleted project.");
            }
        }


        /// <summary>
        /// State Related Func on ProjectSaveAs
        /// </summary>
        /// <param name="dataManager"></param>
        public void SaveAs(IDataManager dataManager)
        {
            switch (_state)
            {
                case States.WaitToCreate:
                    throw new InvalidOperationException("Please invoke Create first.");
                case States.MemoryOnly:
                    // Save-as writes into a new database, so the project row must be created there
                    // even for a project that was already in the old one.
                    dataManager.CreateProject(_projectIdentity);
                    SaveProject(dataManager, true);
                    CleanUpTemporaryRecords();
                    _state = _records.Count == 0 ? States.DbOnly : States.DbAndMemory;
                    break;
                case States.DbOnly:
                    // A DbOnly project has nothing in memory for the new database; LoadForSaveAs
                    // must run first so it leaves DbOnly.
                    throw new InvalidOperationException("Please invoke Load For Save As first.");
                case States.DbAndMemory:
                    dataManager.CreateProject(_projectIdentity);
                    SaveProject(dataManager, true);
                    CleanUpTemporaryRecords();

                    _state = _records.Count == 0 ? States.DbOnly : States.DbAndMemory;
                    break;
                case States.Deleted:
                    throw new InvalidOperationException("Cannot operate deleted project.");
            }
        }


        /// <summary>
        /// Delete a project. When a project is in DbOnly state, we directly delete it from database
        /// When the project is in memory, we just clear the memory immediately
        /// </summary>
        /// <param name="dataManager"></param>
        public void Delete(IDataManager dataManager)
        {
            switch (_state)
            {
                case States.WaitToCreate:
                    throw new InvalidOperationException("Cannot delete a not created project.");
                case States.DbOnly:
                    dataManager.DeleteProject(_projectIdentity);
                    _state = States.Deleted;
                    break;
                case States.MemoryOnly:
                    // A MemoryOnly project holds exactly one record, so index 0 is its only
                    // record; it must have been closed (user detached) first.
                    if (_records[0].User != null)
                    {
                        throw new InvalidOperationException("Cannot delete a not closed project.");
                    }
                    _records.Clear();
                    _state = States.Deleted;
                    break;
                case States.DbAndMemory:
                    throw new InvalidOperationException("Cannot delete a not closed project.");
                case States.Deleted:
                    throw new InvalidOperationException("Cannot operate deleted project.");
            }
        }


        /// <summary>
        /// After the connection closes, projects with records are treated as unsaved memory data;
        /// DbOnly items are left as they are.
        /// </summary>
        public void OnDbConnectionClosed()
        {
            // For the project which is not saved_as, we set it for memory only;
            // for the project which is not saved_as, our caller could get error here;
            if (_state == States.DbAndMemory)
            {
                _state = States.MemoryOnly;
            }
        }


        private void HandleProjectRecord2Disposing(ProjectRecord2 record)
        {
            // Unsubscribing first keeps a second Dispose of the same record from running the state
            // transfer twice.
            record.Disposing -= HandleProjectRecord2Disposing;
            DisposeRecord(record);
        }


        private bool OpenAccessValid(UserInformation userInformation, DataAccessModeEnum accessMode, out UserInformation[] competitiveUsers)
        {
            // If the project is not opened, any user or in any mode is OK
            if (!Opened)
            {
                competitiveUsers = null;
                return true;
            }

            lock (_recordsLock)
            {
                // Users who's opening this project
                competitiveUsers = _records.Select(r => r.User).ToArray();
                var writeableRecords = _records.Where(r => r.AccessMode == DataAccessModeEnum.AccessModeWrite)
                                               .ToList();
                if (writeableRecords.Count != 0)   // If a project is opened with AccessModeWrite, nothing can.
                {                                  // be added to it.
                    // Reference comparison: only the very same UserInformation object that holds
                    // the write record may open again.
                    if (writeableRecords[0].User != userInformation)
                    {
                        return false;
                    }
                }

                // AccessModeWrite can not coexist with others.
                if (accessMode == DataAccessModeEnum.AccessModeWrite
                    && _records.Count != 0)
                {
                    // A write request is refused whenever any record exists, so write access is
                    // exclusive even for its owner.
                    return false;
                }
            }

            return true;
        }


        private ProjectRecord2 CreateNewRecord(UserInformation userInformation, DataAccessModeEnum accessMode)
        {
            // State transfer for this project
            switch (_state)
            {
                case States.WaitToCreate:
                    _state = States.MemoryOnly;
                    break;
                case States.MemoryOnly:
                    throw new InvalidOperationException("The project has not saved yet.");
                case States.DbOnly:
                    _state = States.DbAndMemory;
                    break;
                case States.DbAndMemory:
                    // When in l DbAndMemory state, nothing changed. Just create another record
                    break;
                case States.Deleted:
                    throw new InvalidOperationException("Cannot operate deleted project.");
            }

            ProjectRecord2 record = new ProjectRecord2(_projectIdentity, userInformation, accessMode, _bulkDataPath);
            try
            {
                record.Disposing += HandleProjectRecord2Disposing;
                lock (_recordsLock)
                {
                    _records.Add(record);
                }
                ProjectRecord2 result = record;
                // Clearing the local marks success; the finally block disposes the record only if
                // subscribing or adding threw.
                record = null;
                return result;
            }
            finally
            {
                if (record != null)
                {
                    record.Dispose();
                }
            }
        }


        private void DisposeRecord(ProjectRecord2 record)
        {
            // State transfer for this file
            switch (_state)
            {
                case States.WaitToCreate:
                    throw new InvalidOperationException("Dispose a not created record");
                case States.MemoryOnly:
                    // Close a project in memory, need to clear its data-manager from record
                    record.DetachUser();
                    break;
                case States.DbOnly:
                    throw new InvalidOperationException("Dispose a not loaded record");
                case States.DbAndMemory:
                    lock (_recordsLock)
                    {
                        _records.Remove(record);
                        if (_records.Count == 0)
                        {
                            // When the last record goes, the project falls back to DbOnly and will
                            // be read again from the database next time.
                            _state = States.DbOnly;
                        }
                    }
                    break;
            }
        }


        /// <summary>
        /// When the project is opened in WRITE, save it.
        /// </summary>
        private void SaveProject(IDataManager dataManager, bool saveAs)
        {
            // Save the engineering of the project, find the exactly record in write mode
            var record = GetTheSaveRecord();
            // Save-as needs data to copy; a plain save with no record has nothing to write and
            // does nothing.
            if (saveAs && record == null)
            {
                throw new InvalidOperationException("Save as a not loaded project.");
            }

            // Save as create a temporary record
            if (record != null)
            {
                dataManager.SaveProject(record, saveAs);
            }
        }


        /// <summary>
        /// Exactly there will only be one record with AccessModeWrite
        /// </summary>
        /// <returns></returns>
        private ProjectRecord2 GetTheSaveRecord()
        {
            lock (_recordsLock)
            {
                // The filter keeps write records and userless temporary save-as records; more than
                // one is treated as an error.
                var records = _records.Where(r => r.AccessMode == DataAccessModeEnum.AccessModeWrite || r.User == null).ToList();
                switch (records.Count)
                {
                    case 0:
                        return null;
                    case 1:
                        return records[0];
                    default:
                        throw new DbAdapter2Exception("We do NOT support multi-read-record at current version, here should never reach.");
                }
            }
        }


        private void CreateTemporaryRecordForSaveAs(IDataManager dataManager)
        {
            // Here we must create a temporary to read some data, because this time, the project engineering
            // must be get from database.
            var newRecord = CreateNewRecord(null, DataAccessModeEnum.AccessModeRead);
            dataManager.LoadProject(newRecord, true);
        }


        private void CleanUpTemporaryRecords()
        {
            lock (_recordsLock)
            {
                // Removes every userless record, which includes temporary save-as records and
                // closed MemoryOnly records.
                _records.RemoveAll(r => r.User == null);
            }
        }
    }
}
