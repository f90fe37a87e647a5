#region Using Directives

using DataManagement.CommandDescription;
using Npgsql;
using System;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;

#endregion

namespace DataManagement.Server.AutomationJson
{
  /// <summary>
  /// Implements an architecture objects command adapter which uses a PostgreSQL database.
  /// </summary>
  internal class AutomationJsonPostgreAdapter : ISingleDataCommands<string>
  {
    private const string TableName = "architecture";

    private readonly IDatabaseContext context;
    private readonly PostgreConnectionFactory connectionFactory;

    #region Interface Methods Implementation

    /// <summary>
    /// Initializes an instance of the architecture objects PostgreSQL adapter.
    /// </summary>
    /// <param name="context">The database context to use.</param>
    public AutomationJsonPostgreAdapter(IDatabaseContext context)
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
      // The lookup uses the "automation" schema. A null result counts as "not found", so the table
      // creation below is attempted.
      bool? tableExists = this.context.ExecuteTableExists("automation", AutomationJsonPostgreAdapter.TableName);

      // Table creation runs only when the table is not confirmed to exist. The two replace
      // commands run only after the table step succeeds, and the first failing command stops the
      // chain and returns false.
      return (tableExists.HasValue && tableExists.Value || this.context.ExecuteCommand(Initialization.TableCreate)) &&
             this.context.ExecuteCommand(Initialization.SaveReplace) &&
             this.context.ExecuteCommand(Initialization.OpenReplace);
    }

    /// <summary>
    /// Executes the get command for the PostgreSQL database.
    /// </summary>
    /// <param name="projectId">The requested project id.</param>
    /// <returns>The architecture objects content or an empty string, if requested architecture does not exist.</returns>
    [SuppressMessage("Security", "CA2100:ReviewSQLQueriesForSecurityVulnerabilities", Justification = "The command text does not contain any user input")]
    public string ExecuteGet(Guid projectId)
    {
      // Clears any message left by an earlier call. Only a caught NpgsqlException sets it again
      // below.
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
              command.CommandText = string.Format(CultureInfo.CurrentCulture, Operation.OpenExecute, projectId);

              using (NpgsqlDataReader reader = command.ExecuteReader())
              {
                // Returns on the first row and ignores any others. With no rows, execution falls
                // through to the empty-string result.
                while (reader.Read())
                {
                  return reader[Columns.ObjectsJson].ToString();
                }
              }
            }
          }
        }
        catch (NpgsqlException exception)
        {
          // Only NpgsqlException is caught; other exceptions reach the caller. After an error the
          // method still returns an empty string, so ErrorDetails is the only way to tell an error
          // from a missing row.
          this.context.ErrorDetails = exception.Message;
        }
      }

      return string.Empty;
    }

    /// <summary>
    /// Executes the save command for the PostgreSQL database.
    /// </summary>
    /// <param name="projectId">The project id.</param>
    /// <param name="content">The architecture objects content to save.</param>
    /// <returns>True, if command is executed successfully, false otherwise.</returns>
    public bool ExecuteSave(Guid projectId, string content)
    {
      // Single quotes are doubled before the content is formatted into the command text, e.g. it's
      // becomes it''s. A null content formats as an empty value.
      string command = string.Format(CultureInfo.CurrentCulture, Operation.SaveExecute, projectId, content?.Replace("'", "''"));

      return this.context.ExecuteCommand(command);
    }

    #endregion

    /// <summary>
    /// Contains all database architecture column names.
    /// </summary>
    internal static class Columns
    {
      /// <summary>
      /// This name must match the column returned by the open command.
      /// </summary>
      internal const string ObjectsJson = "_architecture_objects";
    }
  }
}
