/*
 * Keeps FDT container projects in a SQL Server Compact database file through a LINQ to SQL
 * context. A new file is made by copying an embedded template database. OpenConnection must then
 * succeed before any other call, because it opens the file in a mode chosen from the access mode
 * and builds the ProjectDatabase context. Loading fills project, DTM, instance-data and topology
 * records from the tables. Engineering data and custom-attribute XML are stored as ordered chunks
 * keyed by a Guid, and during a load whole-table snapshots of both chunk tables serve the reads
 * and are dropped afterwards. Saving upserts rows, deletes rows whose ids are gone from the
 * in-memory tables, rewrites chunks of dirty records (or of all records for save-as) and commits
 * once; every database access is serialized on one reentrant lock.
 */
using System;
using System.Collections.Generic;
using System.Data.Linq;
using System.Data.SqlServerCe;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using SydaRio.FdtContainer.DbAdapter.Database.DataCache;
using SydaRio.FdtContainer.DbAdapter.Exceptions;
using OEMFDTContainer.Runtime;
using OEMFDTContainer.Runtime.Callbacks;
using OEMFDTContainer.Runtime.Callbacks.Exceptions;
using OEMFDTContainer.Runtime.RecordData;

namespace SydaRio.FdtContainer.DbAdapter.Database
{
    /// <summary>
    /// Implements IDataManager over a single project database file; one instance holds at most one
    /// connection and one context at a time.
    /// </summary>
    [SuppressMessage("Microsoft.StyleCop.CSharp.NamingRules", "SA1300:ElementMustBeginWithUpperCaseLetter",
        Justification = "Keep the same as the project's name.")]
    internal class DataManager : IDataManager
    {
        #region Fields
        /// <summary>
        /// Connection created by OpenConnection; null before that, after a failed open and after
        /// disposal.
        /// </summary>
        private SqlCeConnection _connection;

        /// <summary>
        /// LINQ to SQL context over the open connection; null before a successful OpenConnection
        /// and after CloseConnection or disposal, in which case Projects returns null.
        /// </summary>
        private ProjectDatabase _projectDatabase;

        /// <summary>
        /// Guards the context and both caches; C# lock is reentrant, so private helpers that lock
        /// again while a public method already holds it do not deadlock.
        /// </summary>
        private readonly object _dbLock;

        /// <summary>
        /// Snapshot of the whole BinaryData table, present only inside LoadProject or
        /// LoadAllProjectData and reset to null in their finally blocks; LoadBinaryData uses it
        /// when set and queries the database otherwise.
        /// </summary>
        private BinaryDataCache _binaryDataCache;

        /// <summary>
        /// Snapshot of the whole XmlData table with the same lifetime as the binary cache;
        /// LoadXmlData reads only from it, so XML is loaded only while a load call is running.
        /// </summary>
        private XmlDataCache _xmlDataCache;
        #endregion

        #region Constructor, Destructor, dispose methods
        /// <summary>
        /// Stores the settings only; no file or connection is touched until CreateNewProjectFile or
        /// OpenConnection runs.
        /// </summary>
        public DataManager(string projectFileName, DataAccessModeEnum accessMode)
        {
            ProjectFileName = projectFileName;
            AccessMode = accessMode;
            _dbLock = new object();
        }

        /// <summary>
        /// Releases the context and connection when Dispose was never called; Dispose suppresses
        /// this finalizer.
        /// </summary>
        ~DataManager()
        {
            DisposeResource();
        }
        #endregion

        #region Public Properties
        public DataAccessModeEnum AccessMode { get; private set; }

        public string ProjectFileName { get; private set; }

        /// <summary>
        /// Returns null while no connection is open; the Select builds a deferred query, so it
        /// executes when the caller enumerates it, after the lock has been released.
        /// </summary>
        public IEnumerable<ProjectIdentity> Projects
        {
            get
            {
                if (_projectDatabase == null)
                {
                    return null;
                }
                else
                {
                    lock (_dbLock)
                    {
                        return _projectDatabase.Projects.Select(p => new ProjectIdentity(p.ProjectName, p.ProjectId));
                    }
                }
            }
        }

        /// <summary>
        /// Create a new project file by writing the template database embedded in the assembly to the project file name.
        /// </summary>
        public void CreateNewProjectFile()
        {
            // Need to get a copy of the template project database and insert one record in the project table.
            FileInfo dbFileInfo = new FileInfo(ProjectFileName);
            // Needed because File.Create below does not create missing parent folders.
            dbFileInfo.Directory.Create(); // If the directory already exists, this method does nothing.

            // The stream is null when no resource with this exact name is embedded in the
            // assembly; that case is turned into an exception below.
            Stream dbStream = Assembly.GetExecutingAssembly().GetManifestResourceStream(@"SydaRio.FdtContainer.DbAdapter.Database.Database.sdf");

            // Double check
            if (dbStream == null)
            {
                throw new CreateProjectRecordException(DbAdapterResource.CreateProjectRecordExceptionCannotLoadDatabaseFileFromAssembly);
            }

            // The whole template is read with a single Read call; a short read is reported as an
            // error rather than read again in a loop.
            byte[] data = new byte[dbStream.Length];
            int readCount = dbStream.Read(data, 0, (int)dbStream.Length);
            if (readCount != dbStream.Length)
            {
                throw new CreateProjectRecordException(DbAdapterResource.CreateProjectRecordExceptionLoadedDataLengthDoesNotMatchActualValue);
            }

            try
            {
                // File.Create overwrites any existing file at this path; any failure while writing
                // becomes CreateProjectRecordException and the original exception is not kept.
                using (FileStream stream = File.Create(ProjectFileName))
                {
                    stream.Write(data, 0, readCount);
                }
            }
            catch (Exception)
            {
                throw new CreateProjectRecordException(DbAdapterResource.CreateProjectRecordExceptionCreateNewProjectFileFailed);
            }
        }

        /// <summary>
        /// This method will open the connection to the database.
        /// </summary>
        /// <returns>True if the connection has been opened, or false.</returns>
        public bool OpenConnection()
        {
            string fileMode;
            // Read-only maps to "Read Only", shared read-write maps to "Shared Read", and every
            // other access mode gets "Read Write".
            switch (AccessMode)
            {
                case DataAccessModeEnum.DAM_READ_ONLY:
                    fileMode = "Read Only";
                    break;
                case DataAccessModeEnum.DAM_READ_WRITE_SHARED:
                    fileMode = "Shared Read";
                    break;
                default:
                    fileMode = "Read Write";
                    break;
            }

            // For example, a project at C:\p.sdf opened read-only starts as Data
            // Source='C:\p.sdf';File Mode='Read Only';Encrypt=FALSE;LCID=1033; the invariant
            // culture keeps the formatting fixed.
            StringBuilder connectionString = new StringBuilder(string.Format(
                CultureInfo.InvariantCulture,
                "Data Source='{0}';File Mode='{1}';Encrypt=FALSE;LCID=1033", ProjectFileName, fileMode));

            // Only read-only opens get a temp file directory, placed under the common data folder;
            // GetAbsolutePath creates that folder when it is missing.
            if (AccessMode == DataAccessModeEnum.DAM_READ_ONLY)
            {
                connectionString.Append(string.Format(
                    CultureInfo.InvariantCulture,
                    ";Temp File Directory='{0}'",
                    GetAbsolutePath("Fdt2TestFrame", "Temp")));
            }

            try
            {
                // A SqlCeException from the constructor is reported as SQL Server Compact not
                // being installed.
                _connection = new SqlCeConnection(connectionString.ToString());
            }
            catch (SqlCeException ex)
            {
                throw new SqlCeNotInstalledException(DbAdapterResource.EnsureSqlCeInstalled, ex);
            }

            try
            {
                // Any SqlCeException on open (missing file, file locked, bad mode) makes the
                // method return false; the connection is disposed and cleared so a later call
                // starts fresh, and the context is left as it was.
                _connection.Open();
            }
            catch (SqlCeException)
            {
                _connection.Dispose();
                _connection = null;
                return false;
            }

            lock (_dbLock)
            {
                // The context is created only after the open has succeeded, so a failed open
                // leaves no context built over a closed connection.
                _projectDatabase = new ProjectDatabase(_connection);
            }

            return true;
        }

        /// <summary>
        /// Create a new project instance in the tables.
        /// </summary>
        /// <param name="projectIdentity">The identity of the project.</param>
        public void CreateProject(ProjectIdentity projectIdentity)
        {
            // A project is rejected with ArgumentException when either its name or its id matches
            // an existing row; otherwise the row is inserted and committed at once, independently
            // of SaveProject.
            lock (_dbLock)
            {
                // First check if the identity already exist
                bool exist = _projectDatabase.Projects.Any(p => p.ProjectName == projectIdentity.Name || p.ProjectId == projectIdentity.Id);
                if (exist)
                {
                    throw new ArgumentException(DbAdapterResource.ProjectAlreadyExistExceptionProjectWithGivenNameAlreadyExist, "projectIdentity");
                }

                // Otherwise, we add the project to the db
                Project project = new Project()
                {
                    ProjectId = projectIdentity.Id,
                    ProjectName = projectIdentity.Name
                };
                _projectDatabase.Projects.InsertOnSubmit(project);
                // The immediate commit matters: SaveProject and LoadProject look the row up by its
                // Guid and throw when it is absent.
                _projectDatabase.SubmitChanges();
            }
        }

        /// <summary>
        /// Fills the record in the order project data, DTMs, topology, using cache snapshots that
        /// exist only for this call; loadForSaveAs makes instance data be read eagerly. Throws if
        /// no row has the record's project id; the finally block clears the caches either way.
        /// </summary>
        public void LoadProject(IProjectRecord2 projectRecord2, bool loadForSaveAs)
        {
            try
            {
                lock (_dbLock)
                {
                    // ToArray pulls each whole chunk table into memory once, so the many
                    // per-record lookups below hit the caches instead of issuing one query each.
                    _binaryDataCache = new BinaryDataCache(_projectDatabase.BinaryData.ToArray());
                    _xmlDataCache = new XmlDataCache(_projectDatabase.XmlData.ToArray());

                    var project = GetProjectByProjectId(projectRecord2.ProjectID);
                    LoadProjectData(projectRecord2 as ProjectRecord2);
                    // project.Id is the integer key that DTM and topology rows refer to; it is
                    // distinct from the Guid ProjectId that keys the project's own chunks.
                    LoadDtms(project.Id, projectRecord2.DTMTable, loadForSaveAs);
                    LoadTopologyNodes(project.Id, projectRecord2.TopologyTable);
                }
            }
            finally
            {
                // With the caches cleared, later reads (for example the lazy instance-data readers
                // set during the load) query the database and see committed data.
                lock (_dbLock)
                {
                    _binaryDataCache = null;
                    _xmlDataCache = null;
                }
            }
        }

        /// <summary>
        /// Load all of the data needed by save as.
        /// </summary>
        /// <param name="projectRecord2">The project record to be loaded.</param>
        public void LoadAllProjectData(IProjectRecord2 projectRecord2)
        {
            // Walks only DTM records already in the record table and asks their instance records
            // to load their data, all inside the cache window, so any lazy reads triggered here
            // are served from the snapshot.
            try
            {
                lock (_dbLock)
                {
                    _binaryDataCache = new BinaryDataCache(_projectDatabase.BinaryData.ToArray());
                    _xmlDataCache = new XmlDataCache(_projectDatabase.XmlData.ToArray());

                    var project = GetProjectByProjectId(projectRecord2.ProjectID);
                    LoadAllDtmData(project.Id, projectRecord2.DTMTable);
                }
            }
            finally
            {
                lock (_dbLock)
                {
                    _binaryDataCache = null;
                    _xmlDataCache = null;
                }
            }
        }

        /// <summary>
        /// With saveAs the stored rows are ignored when looking up, so every record is inserted
        /// anew and all of its data is written. The helpers only queue changes; the single
        /// SubmitChanges at the end commits them, and it is not reached when a helper throws.
        /// </summary>
        public void SaveProject(IProjectRecord2 projectRecord2, bool saveAs)
        {
            lock (_dbLock)
            {
                var project = GetProjectByProjectId(projectRecord2.ProjectID);
                // Order: project row and chunks first, then DTMs with their instance data, then
                // topology nodes.
                SaveProjectData(project.Id, projectRecord2, saveAs);
                SaveDtms(project.Id, projectRecord2.DTMTable, saveAs);
                SaveTopologyNodes(project.Id, projectRecord2.TopologyTable, saveAs);

                _projectDatabase.SubmitChanges();
            }
        }

        #region Deletes
        /// <summary>
        /// Queues removal of the project's DTMs (with instance data and all their chunks), its
        /// topology nodes and their chunks, and the project's own chunks, then the row itself, and
        /// commits everything in one submit.
        /// </summary>
        public void DeleteProject(ProjectIdentity projectIdentity)
        {
            lock (_dbLock)
            {
                // Find the project
                Project project = GetProjectByProjectId(projectIdentity.Id.ToString());

                // Remove the dtm
                RemoveDtms(project);

                // Remove the topology
                RemoveTopologyNodes(project);

                // Remove the project
                RemoveProjectData(project);
                _projectDatabase.Projects.DeleteOnSubmit(project);

                // This should be the last step
                _projectDatabase.SubmitChanges();
            }
        }
        #endregion Deletes

        /// <summary>
        /// Close the connection.
        /// </summary>
        public void CloseConnection()
        {
            // Closes through the context's connection and disposes the context; a second call does
            // nothing because the context is then null. The _connection field keeps referring to
            // the closed connection until Dispose.
            lock (_dbLock)
            {
                if (_projectDatabase != null)
                {
                    _projectDatabase.Connection.Close();
                    _projectDatabase.Dispose();
                    _projectDatabase = null;
                }
            }
        }
        #endregion

        #region Dispose
        public void Dispose()
        {
            DisposeResource();
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Shared by Dispose and the finalizer; it takes no lock and disposes the context before
        /// the connection.
        /// </summary>
        protected void DisposeResource()
        {
            if (_projectDatabase != null)
            {
                _projectDatabase.Dispose();
                _projectDatabase = null;
            }

            if (_connection != null)
            {
                _connection.Dispose();
                _connection = null;
            }
        }
        #endregion

        /// <summary>
        /// Get a portion of the data.
        /// </summary>
        /// <param name="data">The source data.</param>
        /// <param name="indexInSourceArray">The index of start of the data to be read.</param>
        /// <param name="newData">The segmented data array.</param>
        /// <returns>The index in sourceArray after reading.</returns>
        private static int GetBinaryDataSegment(byte[] data, int indexInSourceArray, out byte[] newData)
        {
            // Copies at most 8000 bytes starting at the index and returns the index after them.
            // For example, 20000 bytes are split as 8000, 8000 and 4000, returning 8000, 16000 and
            // 20000; at the end newData is null and the index comes back unchanged.
            int length = data.Length - indexInSourceArray;
            if (length <= 0)
            {
                newData = null;
                return indexInSourceArray;
            }

            length = length > 8000 ? 8000 : length;
            newData = new byte[length];
            Array.Copy(data, indexInSourceArray, newData, 0, length);
            indexInSourceArray += length;
            return indexInSourceArray;
        }

        /// <summary>
        /// String counterpart with 4000-character chunks; for example, 9000 characters come back as
        /// 4000, 4000 and 1000, with returned indexes 4000, 8000 and 9000.
        /// </summary>
        private static int GetStringDataSegment(string data, int indexInSource, out string newData)
        {
            int length = data.Length - indexInSource;
            if (length <= 0)
            {
                newData = null;
                return indexInSource;
            }

            length = length > 4000 ? 4000 : length;
            newData = data.Substring(indexInSource, length);
            indexInSource += length;
            return indexInSource;
        }

        /// <summary>
        /// Get the absolute path from a relative path.
        /// A leading "./", ".\" or path separator is removed, and the path is combined with
        /// the common data folder and SydaRio/[applicationName]/. The directory is created if missing.
        /// </summary>
        /// <param name="applicationName">The application name.</param>
        /// <param name="path">The relative path.</param>
        /// <returns>An absolute path.</returns>
        private static string GetAbsolutePath(string applicationName, string path)
        {
            // Strips exactly one leading prefix, so ".\Temp" and "/Temp" both become "Temp".
            // Without this, Path.Combine would treat "\Temp" as rooted and drop the base folder.
            if (path.StartsWith(@".\", StringComparison.OrdinalIgnoreCase) ||
                path.StartsWith("./", StringComparison.OrdinalIgnoreCase))
            {
                path = path.Substring(2);
            }
            else if (path.StartsWith(@"\", StringComparison.OrdinalIgnoreCase) ||
                path.StartsWith("/", StringComparison.OrdinalIgnoreCase))
            {
                path = path.Substring(1);
            }

            // With the application name passed in this file the result, SydaRio\Fdt2TestFrame, is
            // relative, so the branch below runs.
            string basePath = Path.Combine("SydaRio", applicationName);
            if (!Path.IsPathRooted(basePath))
            {
                string localPath = null;

                // If the path is not rooted, this will mean to find the path in the CommonAppDataFolder
                // In the settings file, you might give this setting only the structural folder, like SydaRio/Fdt2TestFrame
                // Under Windows7, this will actually return you C:\ProgramData\SydaRio\Fdt2TestFrame
                // As FDT2 must run on XP (ApplicationData), Vista(CommonApplicationData)
                // and Windows7(LocalLowApplicationData), we define that common application data means 
                // XP: C:\Documents and Settings\All Users\Application Data
                // vista: C:\ProgramData
                // Windows 7: C:\Users\Public
                var is64BitOs = Environment.OSVersion.Version.Major >= 6;
                // The test is OS major version 6 or higher, not bitness; on such systems the base
                // is the system drive root of the local application data folder plus Users\Public,
                // for example C:\Users\Public.
                if (is64BitOs)
                {
                    string localAppDataPath = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData);
                    string systemDrive = Path.GetPathRoot(localAppDataPath);
                    if (systemDrive != null)
                    {
                        localPath = Path.Combine(systemDrive, Path.Combine(@"Users", @"Public"));
                    }
                }

                // Falls back to the common application data folder on older systems, or when no
                // drive root could be taken from the path.
                if (localPath == null)
                {
                    localPath = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData);                    
                }

                basePath = Path.Combine(localPath, basePath);
            }

            // For example, this gives C:\Users\Public\SydaRio\Fdt2TestFrame\Temp; CreateDirectory
            // also creates any missing parent folders.
            string fullPath = Path.Combine(basePath, path);
            if (!Directory.Exists(fullPath))
            {
                Directory.CreateDirectory(fullPath);
            }

            return fullPath;
        }

        /// <summary>
        /// Get the project whose unique id in the "ProjectId" field matches the given id.
        /// An exception is thrown if no such project exists.
        /// </summary>
        private Project GetProjectByProjectId(string projectId)
        {
            lock (_dbLock)
            {
                // new Guid throws FormatException for a malformed string, and First throws
                // InvalidOperationException when no project row matches.
                var id = new Guid(projectId);
                return _projectDatabase.Projects.First(p => p.ProjectId == id);
            }
        }

        #region Saving 
        /// <summary>
        /// First queues deletion of the stored DTMs of this project whose id is absent from the
        /// record table, together with their instance data and chunks, and then upserts every
        /// record. This delete pass runs for save-as too, working on a copied list rather than a
        /// live query.
        /// </summary>
        private void SaveDtms(int projectId, IDTMTable2 dtmTable2, bool saveAs)
        {
            // The DTMId in DB but not in dtmTable2 must be deleted
            List<DTM> dtmListInDb = CloneDtmListInProject(projectId);
            foreach (var dtm in dtmListInDb)
            {
                bool exist = ((DTMTable2)dtmTable2).DoesDtmIdExist(dtm.DTMId.ToString());
                if (!exist)
                {
                    RemoveSingleDtm(dtm);
                }
            }

            for (int i = 0; i < dtmTable2.Count(); i++)
            {
                IDTMRecord2 dtm = dtmTable2[i];
                SaveSingleDtm(projectId, dtm, saveAs);
            }
        }

        private void SaveSingleDtm(int projectId, IDTMRecord2 dtm, bool saveAs)
        {
            lock (_dbLock)
            {
                var dtmId = new Guid(dtm.DTMID);
                Table<DTM> dtmTable = _projectDatabase.DTMs;
                // For save-as the lookup is skipped, so the empty list forces a new DTM row.
                List<DTM> list = saveAs ? new List<DTM>(0) : dtmTable.Where(d => d.DTMId == dtmId).Where(d => d.ProjectId == projectId).ToList();
                if (list.Count == 0)
                {
                    var newDtm = new DTM()
                    {
                        DTMId = dtmId,
                        FormatId = dtm.InstanceData.FormatId,
                        ProjectId = projectId
                    };
                    dtmTable.InsertOnSubmit(newDtm);
                }
                else
                {
                    // An existing row only has its FormatId updated; its ids are left alone.
                    list[0].FormatId = dtm.InstanceData.FormatId;
                }

                var record = (DTMRecord2)dtm;
                // The DTM's own engineering data and XML are keyed by the DTM Guid and rewritten
                // only when the record is dirty or for save-as.
                if (saveAs || record.IsDirty())
                {
                    var engineeringData = record.GetEnigneeringDataForSave();
                    SaveBinaryData(dtmId, engineeringData, saveAs);

                    var xmlData = record.GetCustomAttributesForSave();
                    SaveXmlData(dtmId, xmlData, saveAs);
                }

                // Stored instance-data rows of this DTM whose key is no longer in the in-memory
                // record are queued for deletion together with the chunks under their DataIndex.
                IQueryable<DTMInstanceData> dtmInstanceDataTable = _projectDatabase.DTMInstanceData.Where(data => data.Id == dtmId);
                foreach (var data in dtmInstanceDataTable)
                {
                    var exist = ((SydaRio.FdtContainer.DbAdapter.DTMInstanceData) dtm.InstanceData).DoesInstanceDataExist(data.Key);
                    if (!exist)
                    {
                        // The binary data will be lost when remove here
                        RemoveBinaryDataAndXmlData(data.DataIndex);
                        _projectDatabase.DTMInstanceData.DeleteOnSubmit(data);
                    }
                }
                // Runs after the deletion pass, so only keys still present are upserted.
                SaveDtmInstanceData(dtm, saveAs);
            }
        }

        /// <summary>
        /// Each key either gets a new row with a fresh DataIndex Guid, which keys its binary
        /// chunks, or, when a row exists, has its Descriptor updated and its DataIndex reused.
        /// </summary>
        private void SaveDtmInstanceData(IDTMRecord2 dtm, bool saveAs)
        {
            lock (_dbLock)
            {
                var dtmId = new Guid(dtm.DTMID);
                IDTMInstanceData dtmInstanceData = dtm.InstanceData;
                Table<DTMInstanceData> dtmInstanceDataTable = _projectDatabase.DTMInstanceData;

                for (int index = 0; index < dtmInstanceData.Count(); index++)
                {
                    var dataRecord = dtmInstanceData[index];
                    List<DTMInstanceData> list = 
                        saveAs ? new List<DTMInstanceData>(0) : dtmInstanceDataTable.Where(r => r.Id == dtmId).Where(r => r.Key == dataRecord.Key).ToList();
                    Guid dataId;
                    if (list.Count == 0)
                    {
                        // Generate a new index for the binary data
                        dataId = Guid.NewGuid();
                        var newData = new DTMInstanceData()
                        {
                            Id = dtmId,
                            Key = dataRecord.Key,
                            Descriptor = dataRecord.Descriptor,
                            DataIndex = dataId,
                        };
                        dtmInstanceDataTable.InsertOnSubmit(newData);
                    }
                    else
                    {
                        list[0].Descriptor = dataRecord.Descriptor;
                        dataId = list[0].DataIndex;
                    }

                    // Save the binary data
                    var instanceDataRecord = (DTMInstanceDataRecord)dataRecord;
                    // After the optional write, the record's reader is replaced by a lazy one that
                    // queries the database when invoked, so it sees rows inserted here only after
                    // SaveProject has submitted them.
                    if (saveAs || instanceDataRecord.IsDirty())
                    {
                        // Do not set the data reader here to avoid loading data at once.
                        var engineeringData = instanceDataRecord.InternalReadDataToSave();
                        SaveBinaryData(dataId, engineeringData, saveAs);
                    }

                    // As the data is now saved into db, we read out the data when reading record.
                    // This can save memory usage.
                    instanceDataRecord.InternalSetDataReader(new DtmInstanceDataReader(() => LoadDtmInstanceData(dtmId, dataRecord.Key)));
                }
            }
        }

        /// <summary>
        /// Requires the project row that CreateProject made and refuses a changed unique id. The
        /// name is always updated; engineering data and XML are keyed by the project Guid and
        /// written only when dirty or for save-as.
        /// </summary>
        private void SaveProjectData(int projectId, IProjectRecord2 projectRecord2, bool saveAs)
        {
            lock (_dbLock)
            {
                List<Project> list = _projectDatabase.Projects.Where(p => p.Id == projectId).ToList();
                if (list.Count == 0)
                {
                    throw new InvalidOperationException("Must create the project first.");
                }

                Project project = list[0];
                // The comparison is on Guid.ToString() text, which is lowercase with hyphens, so
                // the same id written in uppercase or in braces would also be refused.
                if (project.ProjectId.ToString() != projectRecord2.ProjectID)
                {
                    throw new ArgumentException("The project unique id changed.");
                }

                // Save the Name
                project.ProjectName = projectRecord2.ProjectName;

                // Save the data
                if (saveAs || ((ProjectRecord2)projectRecord2).IsDirty())
                {
                    var projectId1 = new Guid(projectRecord2.ProjectID);
                    SaveBinaryData(projectId1, projectRecord2.LoadEngineeringData(), saveAs);
                    SaveXmlData(projectId1, projectRecord2.LoadCustomAttributes(), saveAs);
                }
            }
        }

        /// <summary>
        /// Same pattern as DTMs: removes stored nodes missing from the table, then upserts each
        /// record. Each node keeps its chunks under a separate DataIndex Guid generated on insert.
        /// </summary>
        private void SaveTopologyNodes(int projectId, ITopologyTable2 topologyTable2, bool saveAs)
        {
            lock (_dbLock)
            {
                Table<Topology> topologyTable = _projectDatabase.TopologyNodes;
                // For save-as the list is empty, so the removal pass deletes nothing.
                List<Topology> nodes = saveAs ? new List<Topology>(0) : topologyTable.Where(t => t.ProjectId == projectId).ToList();

                // Remove the first if not exist
                foreach (var node in nodes)
                {
                    var exist = ((TopologyTable2)topologyTable2).DoesNodeIdExist(node.NodeId.ToString());
                    if (!exist)
                    {
                        RemoveBinaryDataAndXmlData(node.DataIndex);
                        topologyTable.DeleteOnSubmit(node);
                    }
                }

                for (int i = 0; i < topologyTable2.Count(); i++)
                {
                    ITopologyRecord2 record = topologyTable2[i];
                    var nodeId = new Guid(record.NodeID);
                    // For save-as no lookup is made, so every node is inserted with a new
                    // DataIndex.
                    var firstNodeWithId = saveAs ? null : topologyTable.Where(t => t.NodeId == nodeId).Where(t => t.ProjectId == projectId).FirstOrDefault();
                    Topology node;
                    if (firstNodeWithId == null)
                    {
                        node = new Topology()
                        {
                            NodeId = new Guid(record.NodeID),
                            DataIndex = Guid.NewGuid(),
                            ProjectId = projectId,
                        };
                        topologyTable.InsertOnSubmit(node);
                    }
                    else
                    {
                        node = firstNodeWithId;
                    }

                    // Save the binary data if the record has changed
                    if (saveAs || ((TopologyRecord2)record).IsDirty())
                    {
                        var engineeringData = record.LoadEngineeringData();
                        SaveBinaryData(node.DataIndex, engineeringData, saveAs);

                        var xmlData = record.LoadCustomAttributes();
                        SaveXmlData(node.DataIndex, xmlData, saveAs);
                    }
                }
            }
        }

        /// <summary>
        /// Stored chunks are reused in Index order and overwritten, surplus chunks are deleted and
        /// further chunks are inserted. For example, three stored chunks and 10000 new bytes give
        /// 8000 bytes and 2000 bytes in chunks 0 and 1, with chunk 2 deleted.
        /// </summary>
        private void SaveBinaryData(Guid id, byte[] data, bool saveAs)
        {
            Table<BinaryData> table = _projectDatabase.BinaryData;
            List<BinaryData> list = 
                saveAs ? new List<BinaryData>(0) : table.Where(binData => binData.Id == id).OrderBy(binData => binData.Index).ToList();
            // Null removes every chunk. An empty array ends the same way: every existing chunk is
            // deleted in the loop below and nothing is inserted.
            if (data == null)
            {
                // Just remove all of the records in the list
                table.DeleteAllOnSubmit(list);
                return;
            }

            int index = 0;
            int sourceIndex = 0;

            foreach (var binaryData in list)
            {
                if (data.Length - sourceIndex > 0)
                {
                    // There has more data to save
                    byte[] newData;
                    sourceIndex = GetBinaryDataSegment(data, sourceIndex, out newData);
                    binaryData.Data = newData;
                    // Insertion continues at the last reused chunk's Index plus one. For example,
                    // one stored chunk 0 and 20000 bytes give chunk 0 with 8000 bytes, then new
                    // chunks 1 and 2 with 8000 and 4000 bytes.
                    index = (binaryData.Index + 1);
                }
                else
                {
                    // No more data to save. Just remove the extra record
                    table.DeleteOnSubmit(binaryData);
                }
            }

            while (data.Length - sourceIndex > 0)
            {
                // There are outstnading data to be saved, we need to insert several new objects
                byte[] newData;
                sourceIndex = GetBinaryDataSegment(data, sourceIndex, out newData);
                var binaryData = new BinaryData()
                {
                    Id = id,
                    Index = index,
                    Data = newData,
                    PrimaryKey = Guid.NewGuid(),
                };
                table.InsertOnSubmit(binaryData);
                index++;
            }
        }

        /// <summary>
        /// Same reuse, delete and insert scheme as SaveBinaryData, using 4000-character string
        /// chunks in the XmlData table.
        /// </summary>
        private void SaveXmlData(Guid id, string data, bool saveAs)
        {
            Table<XmlData> table = _projectDatabase.XmlData;
            List<XmlData> list = saveAs ? new List<XmlData>(0) : table.Where(d => d.Id == id).OrderBy(d => d.Index).ToList();
            if (data == null)
            {
                // Just remove all of the records in the list
                table.DeleteAllOnSubmit(list);
                return;
            }

            int index = 0;
            int sourceIndex = 0;

            foreach (var xmlData in list)
            {
                if (data.Length - sourceIndex > 0)
                {
                    // There has more data to save
                    string newData;
                    sourceIndex = GetStringDataSegment(data, sourceIndex, out newData);
                    xmlData.Data = newData;
                    index = (xmlData.Index + 1);
                }
                else
                {
                    // No more data to save. Just remove the extra record
                    table.DeleteOnSubmit(xmlData);
                }
            }

            while (data.Length - sourceIndex > 0)
            {
                // There are outstnading data to be saved, we need to insert several new objects
                string newData;
                sourceIndex = GetStringDataSegment(data, sourceIndex, out newData);
                var xmlData = new XmlData()
                {
                    Id = id,
                    Index = index,
                    Data = newData,
                    PrimaryKey = Guid.NewGuid(),
                };
                table.InsertOnSubmit(xmlData);
                index++;
            }
        }
        #endregion Saving

        #region Loading
        /// <summary>
        /// Project engineering data and custom attributes are keyed by the project Guid and read
        /// through the caches set up by the calling load.
        /// </summary>
        private void LoadProjectData(ProjectRecord2 projectRecord2)
        {
            lock (_dbLock)
            {
                var id = new Guid(projectRecord2.ProjectID);
                var data = LoadBinaryData(id);
                projectRecord2.InternalSetEnigneeringData(data);
                var xmlData = LoadXmlData(id);
                projectRecord2.InternalSetCustomAttributes(xmlData);
            }
        }

        /// <summary>
        /// Adds one record per stored DTM of the project and sets its engineering data, attributes
        /// and format id. It then adds an instance record for each stored key, holding only its
        /// descriptor and a lazy reader rather than the data.
        /// </summary>
        private void LoadDtms(int projectId, IDTMTable2 dtmTable2, bool loadForSaveAs)
        {
            lock (_dbLock)
            {
                IQueryable<DTM> dtmQueryResult = _projectDatabase.DTMs.Where(dtm => dtm.ProjectId == projectId);
                foreach (DTM dtm in dtmQueryResult)
                {
                    Guid dtmId = dtm.DTMId;
                    IDTMRecord2 dtmRecord = dtmTable2.Add(dtmId.ToString());
                    var engineeringData = LoadBinaryData(dtmId);
                    var recordImpl = (DTMRecord2)dtmRecord;
                    recordImpl.SetEnigneeringDataOnLoad(engineeringData);
                    var xmlData = LoadXmlData(dtmId);
                    recordImpl.SetCustomAttributesOnLoad(xmlData);
                    var dtmInstanceData = (SydaRio.FdtContainer.DbAdapter.DTMInstanceData)dtmRecord.InstanceData;
                    dtmInstanceData.InternalSetFormatId(dtm.FormatId);
                    IQueryable<DTMInstanceData> dtmInstanceDataQueryResult = 
                        _projectDatabase.DTMInstanceData.Where(data => data.Id == dtmId);
                    foreach (var instanceData in dtmInstanceDataQueryResult)
                    {
                        var instanceDataRecord = 
                            (DTMInstanceDataRecord)dtmInstanceData.InternalAddRecord(instanceData.Key);
                        // Do not load the binary data out.
                        instanceDataRecord.InternalSetDescriptor(instanceData.Descriptor);
                        // The delegate captures dtmId and the record, so each later read looks the
                        // row up again by DTM id and key under the lock; once LoadProject has
                        // returned the cache is null and the read goes to the database.
                        instanceDataRecord.InternalSetDataReader(new DtmInstanceDataReader(() => LoadDtmInstanceData(dtmId, instanceDataRecord.Key)));

                        // For save-as the data is read now, while the caches are still live, and
                        // written into the record.
                        if (loadForSaveAs)
                        {
                            var data = LoadDtmInstanceData(dtmId, instanceDataRecord.Key);
                            instanceDataRecord.WriteData(data);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Records whose DTM id is not stored for this project are skipped; for the others each
        /// instance record is asked to load its data for save-as.
        /// </summary>
        private void LoadAllDtmData(int projectId, IDTMTable2 dtmTable2)
        {
            lock (_dbLock)
            {
                var dtmIdList = _projectDatabase.DTMs.Where(dtm => dtm.ProjectId == projectId).Select(dtm => dtm.DTMId).ToList();

                for (int i = 0; i < dtmTable2.Count(); i++)
                {
                    IDTMRecord2 dtmRecord = dtmTable2[i];
                    var dtmId = new Guid(dtmRecord.DTMID);
                    if (!dtmIdList.Contains(dtmId))
                    {
                        continue;
                    }

                    for (int j = 0; j < dtmRecord.InstanceData.Count(); j++)
                    {
                        var instanceDataRecord = (DTMInstanceDataRecord)dtmRecord.InstanceData[j];
                        instanceDataRecord.InternalLoadDataForSaveAs();
                    }
                }
            }
        }

        /// <summary>
        /// Adds one record per stored topology node of the project and fills it from the chunks
        /// under the node's DataIndex.
        /// </summary>
        private void LoadTopologyNodes(int projectId, ITopologyTable2 topologyTable2)
        {
            lock (_dbLock)
            {
                IQueryable<Topology> topologyEntries = _projectDatabase.TopologyNodes.Where(t => t.ProjectId == projectId);

                foreach (Topology node in topologyEntries)
                {
                    var record = (TopologyRecord2)topologyTable2.Add(node.NodeId.ToString());
                    var engineeringData = LoadBinaryData(node.DataIndex);
                    record.InternalSetEnigneeringData(engineeringData);
                    var xmlData = LoadXmlData(node.DataIndex);
                    record.InternalSetCustomAttributes(xmlData);
                }
            }
        }

        /// <summary>
        /// Uses the cache snapshot while a load is running and queries the database otherwise.
        /// </summary>
        private byte[] LoadBinaryData(Guid id)
        {
            return _binaryDataCache != null ? _binaryDataCache[id] : LoadBinaryDataFromDb(id);
        }

        /// <summary>
        /// Concatenates the chunks in Index order; for example, chunks of 8000 and 500 bytes give
        /// one 8500-byte array. No chunks, or only empty ones, give null rather than an empty
        /// array.
        /// </summary>
        private byte[] LoadBinaryDataFromDb(Guid id)
        {
            // Query the data length
            List<BinaryData> list = _projectDatabase.BinaryData.Where(d => d.Id == id).OrderBy(d => d.Index).ToList();
            int totalLength = 0;
            foreach (var record in list)
            {
                totalLength += record.Data.Length;
            }

            if (totalLength == 0)
            {
                return null;
            }

            var data = new byte[totalLength];
            int topBound = 0;
            foreach (var record in list)
            {
                // Data is a LINQ Binary value, so ToArray is needed to get bytes that CopyTo can
                // place at the running offset.
                record.Data.ToArray().CopyTo(data, topBound);
                topBound += record.Data.Length;
            }

            return data;
        }

        /// <summary>
        /// Reads only from the XML cache, with no database fallback.
        /// </summary>
        private string LoadXmlData(Guid id)
        {
            return _xmlDataCache[id];
        }

        /// <summary>
        /// Finds the row by DTM Guid and key and throws DbAdapter2Exception when none matches; the
        /// bytes come from the chunks under that row's DataIndex.
        /// </summary>
        private byte[] LoadDtmInstanceData(Guid dtmId, string key)
        {
            lock (_dbLock)
            {
                List<DTMInstanceData> list = _projectDatabase.DTMInstanceData.Where(r => r.Id == dtmId).Where(r => r.Key == key).ToList();
                if (list.Count == 0)
                {
                    throw new DbAdapter2Exception("DTM instance data not found.");
                }

                var instanceDataId = list[0].DataIndex;
                return LoadBinaryData(instanceDataId);
            }
        }
        #endregion Loading

        #region Remove resources
        /// <summary>
        /// The project's chunks use its Guid ProjectId, not the integer key.
        /// </summary>
        private void RemoveProjectData(Project project)
        {
            lock (_dbLock)
            {
                // The project id is the binary data id, too
                RemoveBinaryDataAndXmlData(project.ProjectId);
            }
        }

        /// <summary>
        /// Takes no lock itself, but the helpers it calls do, and DeleteProject already holds the
        /// lock when calling it.
        /// </summary>
        private void RemoveDtms(Project project)
        {
            // Convert to a list so that the query result will be real list
            List<DTM> list = CloneDtmListInProject(project.Id);
            foreach (var dtm in list)
            {
                RemoveSingleDtm(dtm);
            }
        }

        /// <summary>
        /// ToList materialises the rows, so callers can queue deletions while looping without
        /// enumerating a live query.
        /// </summary>
        private List<DTM> CloneDtmListInProject(int projectId)
        {
            lock (_dbLock)
            {
                IQueryable<DTM> queryResult = _projectDatabase.DTMs.Where(dtm => dtm.ProjectId == projectId);
                return queryResult.ToList();
            }
        }
        
        /// <summary>
        /// Queues deletion of each instance-data row with its chunks, then the DTM's own chunks,
        /// then the DTM row; nothing is committed here.
        /// </summary>
        private void RemoveSingleDtm(DTM dtm)
        {
            lock (_dbLock)
            {
                var dtmId = dtm.DTMId;
                // Remove data first
                IQueryable<DTMInstanceData> dataList = _projectDatabase.DTMInstanceData.Where(r => r.Id == dtmId);
                foreach (var data in dataList)
                {
                    RemoveBinaryDataAndXmlData(data.DataIndex);
                    _projectDatabase.DTMInstanceData.DeleteOnSubmit(data);
                }

                // Remove the DTM data and custom attribute
                RemoveBinaryDataAndXmlData(dtmId);

                // Remove the DTM
                _projectDatabase.DTMs.DeleteOnSubmit(dtm);
            }
        }

        /// <summary>
        /// Queues deletion of each node of the project together with the chunks under its
        /// DataIndex.
        /// </summary>
        private void RemoveTopologyNodes(Project project)
        {
            lock (_dbLock)
            {
                IQueryable<Topology> queryTopologies = _projectDatabase.TopologyNodes.Where(t => t.ProjectId == project.Id);
                foreach (var topology in queryTopologies)
                {
                    RemoveBinaryDataAndXmlData(topology.DataIndex);
                    _projectDatabase.TopologyNodes.DeleteOnSubmit(topology);
                }
            }
        }

        /// <summary>
        /// Queues deletion of every chunk in both tables that carries this Guid, without
        /// committing. It takes no lock, and every caller in this class already holds it.
        /// </summary>
        private void RemoveBinaryDataAndXmlData(Guid id)
        {
            var binaryDataList = _projectDatabase.BinaryData.Where(r => r.Id == id).ToList();
            _projectDatabase.BinaryData.DeleteAllOnSubmit(binaryDataList);
            var xmlList = _projectDatabase.XmlData.Where(r => r.Id == id).ToList();
            _projectDatabase.XmlData.DeleteAllOnSubmit(xmlList);
        }
        #endregion Remove resources
    }
}
