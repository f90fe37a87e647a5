/*
 * Command interfaces for four shapes of stored data: many items under a parent, parent-level data,
 * per-project records with an unfiltered listing, and single items by id. Each adds its operations
 * to the shared Initialize.
 */
using System;
using System.Collections.Generic;

namespace DataManagement.CommandDescription
{
  internal interface IDataCommands
  {
    bool Initialize();
  }

  internal interface IMultiDataCommands<T> : IDataCommands
  {
    List<T> ExecuteGetAll(Guid parentId);
    bool ExecuteDeleteAll(Guid parentId);
    /// <summary>
    /// ExecuteDelete takes an item id, while the bulk operations take the parent id.
    /// </summary>
    bool ExecuteDelete(Guid itemId);
    bool ExecuteSave(Guid parentId, T item);
  }

  internal interface IParentDataCommands<T1> : IDataCommands
  {
    bool ExecuteExistsProject(Guid projectId);
    List<T1> ExecuteGetAll(Guid parentId);
    bool ExecuteDeleteAll(Guid parentId);
    bool ExecuteDelete(Guid itemId);
    bool ExecuteSave<T2>(Guid parentId, T1 item);
  }

  internal interface IProjectDataCommands<T1,T2> : IDataCommands
  {
    bool ExecuteExists(Guid projectId);
    T1 ExecuteGet(Guid projectId);
    bool ExecuteSave(Guid projectId, T1 item);
    List<T2> ExecuteGetAll();
  }

  internal interface ISingleDataCommands<T> : IDataCommands
  { 
    T ExecuteGet(Guid itemId);
    bool ExecuteSave(Guid itemId, T item);
  }
}
