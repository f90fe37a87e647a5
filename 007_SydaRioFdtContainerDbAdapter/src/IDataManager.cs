/*
 * Declares a disposable store of projects in one file: creating or opening it, listing projects,
 * and creating, loading, saving or deleting them.
 */
using System;
using System.Collections.Generic;
using OEMFDTContainer.Runtime;
using OEMFDTContainer.Runtime.Callbacks;

namespace SydaRio.FdtContainer.DbAdapter
{
    internal interface IDataManager : IDisposable
    {
        DataAccessModeEnum AccessMode { get;  }
        string ProjectFileName { get; }
        IEnumerable<ProjectIdentity> Projects { get; }
        void CreateNewProjectFile();
        /// <summary>
        /// Unlike CloseConnection, this reports success as a bool.
        /// </summary>
        bool OpenConnection();
        void CloseConnection();
        void CreateProject(ProjectIdentity projectIdentity);
        void LoadProject(IProjectRecord2 projectRecord2, bool loadForSaveAs);
        void LoadAllProjectData(IProjectRecord2 projectRecord2);
        void SaveProject(IProjectRecord2 projectRecord2, bool saveAs);
        void DeleteProject(ProjectIdentity projectIdentity);
    }
}
