/*
 * Persistence backend for projects. It connects, opens or relocates a project, archives, lists
 * projects, and loads or saves objects through IPersistData adapters. Callers such as
 * ArchitectureAdapter read its error text after a call.
 */
using DataManagement.Server;

using System;
using System.Collections.Generic;

namespace DataManagement.PersistencyContexts
{
  internal interface ISavingContext
  {
    string ErrorMessage { get; }
    string ErrorDetails { get; }

    bool Connect();
    bool Open(Guid projectId, string projectLocation);
    void SetLocation(Guid projectId, string projectLocation);

    bool Archive(string projectLocation);

    /// <summary>
    /// T1 is the adapter for data type T2, so the context works through the adapter and returns its
    /// T2 data.
    /// </summary>
    T2 LoadObject<T1, T2>(Guid projectId, T1 persistencyAdapter) where T1 : IPersistData<T2>;
    bool SaveObject<T1, T2>(Guid projectId, T1 persistencyAdapter) where T1 : IPersistData<T2>;
    bool ObjectExists<T1, T2>(Guid projectId) where T1 : IPersistData<T2>;
    void UpdateDirectory(Guid projectId, string currentDirectoryName, string newDirectoryName);
    List<ProjectSummary> GetProjects();
  }
}
