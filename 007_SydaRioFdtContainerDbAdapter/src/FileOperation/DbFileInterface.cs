/*
 * Declares a disposable project file that is created, opened in an access mode, and saved.
 */
using System;
using OEMFDTContainer.Runtime;

namespace SydaRio.FdtContainer.DbAdapter.FileOperation
{
    interface IDbFile : IDisposable
    {
        IDataManager DbConnection { get; }
        void CreateNew();
        bool OpenFile(DataAccessModeEnum dataAccessMode);
        void SaveFile();
        ProjectFileState GetProjectFileState();
    }
}

namespace SydaRio.FdtContainer.DbAdapter
{
    /// <summary>
    /// State reported by GetProjectFileState.
    /// </summary>
    public enum ProjectFileState
    {
        Valid,
        ReadOnly,
        Invalid
    }
}
