#region Using Directives

using DataManagement.CommandDescription;
using Npgsql;
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;

#endregion

namespace DataManagement.Server.Project
{
  /// <summary>
  /// Implements a Project command adapter which uses a PostgreSQL database.
  /// </summary>
  internal class ProjectPostgreAdapter : IProjectDataCommands<ProjectItem, ProjectSummary>
  {
    /// <summary>
    /// This table lives in the "public" schema, as used by Initialize.
    /// </summary>
    private const string TableName = "project";

    private readonly IDatabaseContext context;
    private readonly PostgreConnectionFactory connectionFactory;

    #region Interface Methods Implementation

    /// <summary>
    /// Initializes an instance of the Project PostgreSQL adapter.
    /// </summary>
    /// <param name="context">The database context to use.</param>
    public ProjectPostgreAdapter(IDatabaseContext context)
    {
      this.context = context;
      this.connectionFactory = new PostgreConnectionFactory(this.context.Environment);
    }

    /// <summary>
    /// Initializes the database table.
    /// </summary>
    /// <returns>True, if command is executed successfully, false otherwise.</returns>
    public bool Initialize()
    {
      // A null result counts as "not found".
      bool? tableExists = this.context.ExecuteTableExists("public", ProjectPostgreAdapter.TableName);

      // An existing table gets the update script and a missing or unknown one gets the create
      // script, so a table step always runs.
      var tableSql = tableExists.HasValue && tableExists.Value ? Initialization.TableUpdate : Initialization.TableCreate;

      // The replace commands run only after the table step succeeds. The first failure stops the
      // chain.
      return this.context.ExecuteCommand(tableSql) &&
             this.context.ExecuteCommand(Initialization.SaveReplace) &&
             this.context.ExecuteCommand(Initialization.OpenReplace);
    }

    /// <summary>
    /// Executes the exists command for the PostgreSQL database.
    /// </summary>
    /// <param name="projectId">The requested project id.</param>
    /// <returns>True, if the project file exists; false otherwise.</returns>
    [SuppressMessage("Security", "CA2100:ReviewSQLQueriesForSecurityVulnerabilities", Justification = "The command text does not contain any user input")]
    public bool ExecuteExists(Guid projectId)
    {
      // Cleared so that a message from an earlier call is not taken for this one.
      this.context.ErrorDetails = string.Empty;

      using (NpgsqlConnection connection = this.connectionFactory.Create())
      {
        try
        {
          connection.Open();

          if (connection.State == System.Data.ConnectionState.Open)
          {
            using (NpgsqlCommand command = connection.CreateCommand())
            {
              command.CommandText = string.Format(CultureInfo.CurrentCulture, Operation.Exists, projectId);
              using (NpgsqlDataReader reader = command.ExecuteReader())
              {
                while (reader.Read())
                {
                  // Only the first row is read. bool.Parse accepts only "True" or "False" in any
                  // case, and otherwise throws a FormatException, which is not caught here.
                  return bool.Parse(reader[Columns.ExistsProject].ToString());
                }
              }
            }
          }
        }
        catch (NpgsqlException exception)
        {
          this.context.ErrorDetails = exception.Message;
        }
      }

      // False covers a missing project, an empty result and a database error alike.
      return false;
    }

    /// <summary>
    /// Executes the get command for the PostgreSQL database.
    /// </summary>
    /// <param name="projectId">The requested project id.</param>
    /// <returns>The project item or null, if the requested project does not exist.</returns>
    [SuppressMessage("Security", "CA2100:ReviewSQLQueriesForSecurityVulnerabilities", Justification = "The command text does not contain any user input")]
    public ProjectItem ExecuteGet(Guid projectId)
    {
      this.context.ErrorDetails = string.Empty;

      using (NpgsqlConnection connection = this.connectionFactory.Create())
      {
        try
        {
          connection.Open();

          if (connection.State == System.Data.ConnectionState.Open)
          {
            using (NpgsqlCommand command = connection.CreateCommand())
            {
              // The open command returns underscore-prefixed columns, which is why
              // OpenExecuteColumns is used rather than Columns.
              command.CommandText = string.Format(CultureInfo.CurrentCulture, Operation.OpenExecute, projectId);
              using (NpgsqlDataReader reader = command.ExecuteReader())
              {
                while (reader.Read())
                {
                  Guid uniqueId = (Guid)reader[OpenExecuteColumns.Id];

                  // Only the id and name are read; one row yields one item.
                  return new ProjectItem(uniqueId, reader[OpenExecuteColumns.Name].ToString());
                }
              }
            }
          }
        }
        catch (NpgsqlException exception)
        {
          this.context.ErrorDetails = exception.Message;
        }
      }

      // Null covers both a missing project and a database error.
      return null;
    }

    /// <summary>
    /// Executes the save command for the PostgreSQL database.
    /// </summary>
    /// <param name="projectId">The project id.</param>
    /// <param name="item">The project item to save.</param>
    /// <returns>True, if command is executed successfully, false otherwise.</returns>
    public bool ExecuteSave(Guid projectId, ProjectItem item)
    {
      // The project id comes first, then the name with single quotes doubled, e.g. it's becomes
      // it''s. A null name formats as an empty value.
      string command = string.Format(CultureInfo.CurrentCulture, Operation.SaveExecute, projectId, item.Name?.Replace("'", "''"));

      return this.context.ExecuteCommand(command);
    }

    /// <summary>
    /// Executes the get all command for the PostgreSQL database.
    /// </summary>
    /// <returns>The list of existing projects.</returns>
    [SuppressMessage("Security", "CA2100:ReviewSQLQueriesForSecurityVulnerabilities", Justification = "The command text does not contain any user input")]
    public List<ProjectSummary> ExecuteGetAll()
    {
      this.context.ErrorDetails = string.Empty;

      List<ProjectSummary> projects = new List<ProjectSummary>();

      using (NpgsqlConnection connection = this.connectionFactory.Create())
      {
        try
        {
          connection.Open();

          if (connection.State == System.Data.ConnectionState.Open)
          {
            using (NpgsqlCommand command = connection.CreateCommand())
            {
              // The placeholders are the id, name and access-time columns, then the sort column
              // and direction, so the newest access comes first. This uses invariant culture,
              // unlike the other commands.
              command.CommandText = string.Format(CultureInfo.InvariantCulture, Operation.RetrieveAll, Columns.Id, Columns.Name, Columns.LastAccessTime, Columns.LastAccessTime, "DESC");

              using (NpgsqlDataReader reader = command.ExecuteReader())
              {
                while (reader.Read())
                {
                  // The summary is built by the environment. The Guid and DateTime casts throw on
                  // NULL values, and that exception is not caught.
                  projects.Add(this.context.Environment.CreateSummary((Guid)reader[Columns.Id], reader[Columns.Name].ToString(), (DateTime)reader[Columns.LastAccessTime]));
                }
              }
            }
          }

        }
        catch (NpgsqlException exception)
        {
          this.context.ErrorDetails = exception.Message;
        }
      }

      // On an NpgsqlException the rows read before the failure are returned, possibly none.
      return projects;
    }

    #endregion

    /// <summary>
    /// Contains all database project column names.
    /// </summary>
    private static class Columns
    {
      internal const string Id = "project_id";
      internal const string Name = "name";
      internal const string LastAccessTime = "last_access_time";
      /// <summary>
      /// The result column of the exists command.
      /// </summary>
      internal const string ExistsProject = "exists";
    }

    /// <summary>
    /// Contains the column names returned by the open command.
    /// </summary>
    private static class OpenExecuteColumns
    {
      /// <summary>
      /// These names must match the columns returned by the open command.
      /// </summary>
      internal const string Id = "_project_id";
      internal const string Name = "_name";
    }
  }
}
