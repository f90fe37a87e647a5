#region Using Directives

using DataManagement.CommandDescription;
using System;
using System.Collections.Generic;

#endregion

namespace DataManagement.Server.Dtm
{
  /// <summary>
  /// Defines a class implementing the DTM repository.
  /// </summary>
  internal class DtmRepository : IDataRepository<DtmItem>, IInitializableRepository, IDeleteDataRepository
  {
    /// <summary>
    /// Every call is forwarded unchanged to this adapter.
    /// </summary>
    private readonly IMultiDataCommands<DtmItem> commandsAdapter;

    /// <summary>
    ///  Initializes an instance of the DTM repository.
    /// </summary>
    /// <param name="context">The database context to use.</param>
    internal DtmRepository(IDatabaseContext context)
    {
      // The adapter is always the PostgreSQL one and shares the given context.
      this.commandsAdapter = new DtmPostgreAdapter(context);
    }

    #region Interface Methods Implementation

    /// <summary>
    /// Saves the item with the specified Id.
    /// </summary>
    /// <param name="projectId">The project id.</param>
    /// <param name="item">The item to save.</param>
    /// <returns>True, if save was successful; false, otherwise.</returns>
    public bool Save(Guid projectId, DtmItem item)
    {
      return this.commandsAdapter.ExecuteSave(projectId, item);
    }

    /// <summary>
    /// Gets the item with the specified id.
    /// </summary>
    /// <param name="dtmId">The id of the DTM item.</param>
    /// <returns>The requested item or null, if item does not exist.</returns>
    public DtmItem Get(Guid dtmId)
    {
      throw new NotImplementedException("Implementation is not required for the application at the moment.");
    }

    /// <summary>
    /// Gets all DTM items.
    /// </summary>
    /// <param name="projectId">The project id the item belongs to.</param>
    /// <returns>The list of items.</returns>
    public List<DtmItem> GetAll(Guid projectId)
    {
      // An empty list covers both "no items" and a database error. A list read up to an error may
      // also be partial.
      return this.commandsAdapter.ExecuteGetAll(projectId);
    }

    /// <summary>
    /// Deletes existing item.
    /// </summary>
    /// <param name="itemId">The id of the item to delete.</param>
    /// <returns>True, if deletion was successful; false, otherwise.</returns>
    public bool Remove(Guid itemId)
    {
      // Deletes a single item by its own id, not by project id.
      return this.commandsAdapter.ExecuteDelete(itemId);
    }

    /// <summary>
    /// Deletes existing items.
    /// </summary>
    /// <param name="projectId">The project id owning the items to delete.</param>
    /// <returns>True, if deletion was successful; false, otherwise.</returns>
    public bool RemoveAll(Guid projectId)
    {
      // Deletes every item of the given project in a single command.
      return this.commandsAdapter.ExecuteDeleteAll(projectId);
    }

    #endregion

    /// <summary>
    /// False if the table step or any of the four replace commands fails.
    /// </summary>
    public bool InitializeDatabase()
    {
      return this.commandsAdapter.Initialize();
    }
  }
}
