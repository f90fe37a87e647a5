#region Using Directives

using DataManagement.CommandDescription;
using System;
using System.Collections.Generic;

#endregion

namespace DataManagement.Server.AutomationJson
{
  /// <summary>
  /// Defines a class implementing the architecture objects repository.
  /// </summary>
  internal class AutomationJsonRepository : IDataRepository<string>, IInitializableRepository
  {
    /// <summary>
    /// Every call is forwarded unchanged to this adapter.
    /// </summary>
    private readonly ISingleDataCommands<string> commandsAdapter;

    /// <summary>
    ///  Initializes an instance of the architecture objects repository.
    /// </summary>
    /// <param name="context">The database context to use.</param>
    internal AutomationJsonRepository(IDatabaseContext context)
    {
      // The adapter is always the PostgreSQL one and shares the given context, so its ErrorDetails
      // are visible through that context.
      this.commandsAdapter = new AutomationJsonPostgreAdapter(context);
    }

    #region Interface Methods Implementation

    /// <summary>
    /// Saves the item with the specified Id.
    /// </summary>
    /// <param name="projectId">The project id.</param>
    /// <param name="content">The content to save.</param>
    /// <returns>True, if save was successful; false, otherwise.</returns>
    public bool Save(Guid projectId, string content)
    {
      return this.commandsAdapter.ExecuteSave(projectId, content);
    }

    /// <summary>
    /// Gets the item with the specified id.
    /// </summary>
    /// <param name="itemId">The project id.</param>
    /// <returns>The stored content or an empty string, if it does not exist.</returns>
    public string Get(Guid itemId)
    {
      // An empty string covers both a missing row and a database error. Only the shared context's
      // ErrorDetails tells them apart.
      return this.commandsAdapter.ExecuteGet(itemId);
    }

    /// <summary>
    /// Requests the database preparation for the command execution.
    /// </summary>
    /// <returns>True, if command is executed successfully, false otherwise.</returns>
    public bool InitializeDatabase()
    {
      // False if the table step or either replace command fails.
      return this.commandsAdapter.Initialize();
    }

    /// <summary>
    /// Gets all requested items.
    /// </summary>
    /// <param name="projectId">The project id the item belongs to.</param>
    /// <returns>The list of items.</returns>
    public List<string> GetAll(Guid projectId)
    {
      throw new NotImplementedException("Not required by this application at the moment.");
    }

    #endregion
  }
}
