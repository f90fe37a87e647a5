/*
 * Repository contracts keyed by Guid. All but IDeleteDataRepository extend
 * IInitializableRepository, so each of those can set up its database. The others add saving and
 * fetching under a parent, removal, keyed lookup, parent-level data and per-project records.
 */
using System;
using System.Collections.Generic;

namespace DataManagement.Server
{
  internal interface IDataRepository<T> : IInitializableRepository
  {
    bool Save(Guid parentId, T item);
    T Get(Guid itemId);
    List<T> GetAll(Guid parentId);
  }

  internal interface IDeleteDataRepository
  {
    bool Remove(Guid itemId);
    bool RemoveAll(Guid parentId);
  }

  internal interface IFilterDataRepository<T> : IDataRepository<T>
  {
    /// <summary>
    /// Overload that takes a string key alongside the item id.
    /// </summary>
    T Get(Guid itemId, string key);
  }

  internal interface IInitializableRepository
  {
    bool InitializeDatabase();
  }

  internal interface IParentDataRepository<T1> : IInitializableRepository
  {
    bool ExistsProject(Guid projectId);
    bool Save<T2>(Guid parentId, T1 data);
    T1 Get(Guid parentId);
  }

  internal interface IProjectRepository<T1,T2> : IInitializableRepository
  {
    bool Exists(Guid projectId);
    T1 Get(Guid projectId);
    bool Save(Guid projectId, T1 item);
    List<T2> GetAll();
  }
}
