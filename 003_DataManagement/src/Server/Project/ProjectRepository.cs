#region Using Directives

using DataManagement.CommandDescription;
using System;
using System.Collections.Generic;

#endregion

namespace DataManagement.Server.Project
{
  /// <summary>
  /// Defines a class implementing the Project repository.
  /// </summary>
  internal class ProjectRepository : IProjectRepository<ProjectItem, ProjectSummary>, IInitializableRepository
  {
    /// <summary>
    /// Every call is forwarded unchanged to this adapter.
    /// </summary>
    private readonly IProjectDataCommands<ProjectItem, ProjectSummary> commandsAdapter;

    /// <summary>
    ///  Initializes an instance of the project repository.
    /// </summary>
    /// <param name="context">The database context to use.</param>
    internal ProjectRepository(IDatabaseContext context)
    {
      // The adapter is always the PostgreSQL one and shares the given context, so its ErrorDetails
      // are visible through that context.
      this.commandsAdapter = new ProjectPostgreAdapter(context);
    }

    #region Interface Methods Implementation

    /// <summary>
    /// Checks if the project already exists.
    /// </summary>
    /// <param name="projectId">The project id to check.</param>
    /// <returns>True, if project file exists; false otherwise.</returns>
    public bool Exists(Guid projectId)
    {
      // False also when the lookup itself fails.
      return this.commandsAdapter.ExecuteExists(projectId);
    }

    /// <summary>
    /// Gets the project with the specified Id.
    /// </summary>
    /// <param name="projectId">The project id.</param>
    /// <returns>The project item or null, if project file does not exist.</returns>
    public ProjectItem Get(Guid projectId)
    {
      // Null means either a missing project or a database error.
      return this.commandsAdapter.ExecuteGet(projectId);
    }

    /// <summary>
    /// Saves the project using the specified Id.
    /// </summary>
    /// <param name="projectId">The project item id.</param>
    /// <param name="item">The project item to save.</param>
    /// <returns>True, if project upload was successful; false, otherwise.</returns>
    public bool Save(Guid projectId, ProjectItem item)
    {
      // The result comes only from the command execution; success is not checked by reading the
      // row back.
      return this.commandsAdapter.ExecuteSave(projectId, item);
    }

    /// <summary>
    /// Gets details for all projects in the database.
    /// </summary>
    /// <returns> The list of projects.</returns>
    public List<ProjectSummary> GetAll()
    {
      // Ordered by last access time, newest first. The list is empty or partial after a database
      // error.
      return this.commandsAdapter.ExecuteGetAll();
    }

    #endregion

    public bool InitializeDatabase()
    {
      // False if the table step or either replace command fails.
      return this.commandsAdapter.Initialize();
    }
  }
}
