using System.IO;
using SydaRio.FdtContainer.DbAdapter.Database;
using SydaRio.FdtContainer.DbAdapter.Exceptions;
using OEMFDTContainer.Runtime;
using OEMFDTContainer.Runtime.Callbacks.Exceptions;

namespace SydaRio.FdtContainer.DbAdapter.FileOperation
{
    internal static class DbFileFactory
    {
        public static IDbFile CreateDbFileOperation(string databaseFile)
        {
            return new DbFile(databaseFile);
        }
    }

    /// <summary>
    /// A project database file worked on in place through one DataManager: the data manager
    /// commits into the file, and SaveFile closes and reopens its connection so that all committed
    /// data is written out to the file.
    /// </summary>
    internal sealed class DbFile : IDbFile
    {
        private readonly string _databaseFile;
        private DataManager _dataManager;

        public DbFile(string databaseFile)
        {
            _databaseFile = databaseFile;
        }

        public IDataManager DbConnection
        {
            get { return _dataManager; }
        }

        /// <summary>
        /// Writes the template database to the file and opens it for writing.
        /// </summary>
        public void CreateNew()
        {
            _dataManager = new DataManager(_databaseFile, DataAccessModeEnum.AccessModeWrite);
            _dataManager.CreateNewProjectFile();
            if (!_dataManager.OpenConnection())
            {
                throw new CreateProjectRecordException(DbAdapterResource.CreateProjectRecordExceptionCreateNewProjectFileFailed);
            }
        }

        public bool OpenFile(DataAccessModeEnum dataAccessMode)
        {
            _dataManager = new DataManager(_databaseFile, dataAccessMode);
            return _dataManager.OpenConnection();
        }

        public void SaveFile()
        {
            _dataManager.CloseConnection();
            if (!_dataManager.OpenConnection())
            {
                throw new DbAdapter2Exception(DbAdapterResource.DbAdapter2ExceptionCurrentlyNoConnectionToDatabase);
            }
        }

        /// <summary>
        /// Invalid when the file is missing or the engine cannot open it; ReadOnly when the file is
        /// marked read-only; else Valid.
        /// </summary>
        public ProjectFileState GetProjectFileState()
        {
            if (!File.Exists(_databaseFile))
            {
                return ProjectFileState.Invalid;
            }

            bool readOnly = new FileInfo(_databaseFile).IsReadOnly;
            using (var probe = new DataManager(_databaseFile, readOnly ? DataAccessModeEnum.DAM_READ_ONLY : DataAccessModeEnum.AccessModeWrite))
            {
                if (!probe.OpenConnection())
                {
                    return ProjectFileState.Invalid;
                }

                probe.CloseConnection();
            }

            return readOnly ? ProjectFileState.ReadOnly : ProjectFileState.Valid;
        }

        public void Dispose()
        {
            if (_dataManager != null)
            {
                _dataManager.CloseConnection();
                _dataManager.Dispose();
                _dataManager = null;
            }
        }
    }
}
