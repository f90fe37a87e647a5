#region Using Directives

using DataManagement.CommandDescription;
using Npgsql;
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;

#endregion

namespace DataManagement.Server.Dtm
{
  /// <summary>
  /// Implements a DTM command adapter which uses a PostgreSQL database.
  /// </summary>
  internal class DtmPostgreAdapter : IMultiDataCommands<DtmItem>
  {
    /// <summary>
    /// This table lives in the "fdt" schema, as used by Initialize.
    /// </summary>
    private const string TableName = "dtm";
    
    private readonly IDatabaseContext context;
    private readonly PostgreConnectionFactory connectionFactory;

    #region Interface Methods Implementation

    /// <summary>
    /// Initializes an instance of the DTM PostgreSQL adapter.
    /// </summary>
    /// <param name="context">The database context to use.</param>
    public DtmPostgreAdapter(IDatabaseContext context)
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
      // A null result counts as "not found", so table creation is attempted.
      bool? tableExists = this.context.ExecuteTableExists("fdt", DtmPostgreAdapter.TableName);

      // The table is created only when it is not confirmed to exist. The four replace commands
      // then run in this order, and the first failure skips the rest and returns false.
      return (tableExists.HasValue && tableExists.Value || this.context.ExecuteCommand(Initialization.TableCreate)) &&
             this.context.ExecuteCommand(Initialization.SaveReplace) &&
             this.context.ExecuteCommand(Initialization.LoadReplace) &&
             this.context.ExecuteCommand(Initialization.DeleteReplace) &&
             this.context.ExecuteCommand(Initialization.DeleteAllReplace);
    }

    /// <summary>
    /// Executes the get all command for the PostgreSQL database.
    /// </summary>
    /// <param name="projectId">The project id the items belong to.</param>
    /// <returns>The list of requested items; empty, if requested items do not exist.</returns>
    [SuppressMessage("Security", "CA2100:ReviewSQLQueriesForSecurityVulnerabilities", Justification = "The command text does not contain any user input")]
    public List<DtmItem> ExecuteGetAll(Guid projectId)
    {
      // The list is created before the try block. On an NpgsqlException the rows read before the
      // failure are still returned, so the result may be partial or empty.
      List<DtmItem> projects = new List<DtmItem>();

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
              command.CommandText = string.Format(CultureInfo.CurrentCulture, Operation.LoadExecute, projectId);
              using (NpgsqlDataReader reader = command.ExecuteReader())
              {
                while (reader.Read())
                {
                  // The direct Guid casts throw InvalidCastException on a NULL column. That
                  // exception is not caught here.
                  projects.Add(new DtmItem((Guid)reader[Columns.Id], (Guid)reader[Columns.FormatId]));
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

      return projects;
    }

    /// <summary>
    /// Executes the delete all command for the PostgreSQL database.
    /// </summary>
    /// <param name="projectId">The project id owning the items to delete.</param>
    /// <returns>True, if command is executed successfully, false otherwise.</returns>
    public bool ExecuteDeleteAll(Guid projectId)
    {
      string command = string.Format(CultureInfo.CurrentCulture, Operation.DeleteAllExecute, projectId);

      return this.context.ExecuteCommand(command);
    }

    /// <summary>
    /// Executes the delete command for the PostgreSQL database.
    /// </summary>
    /// <param name="dtmId">The Dtm item id to delete.</param>
    /// <returns>True, if command is executed successfully, false otherwise.</returns>
    public bool ExecuteDelete(Guid dtmId)
    {
      string command = string.Format(CultureInfo.CurrentCulture, Operation.DeleteExecute, dtmId);

      return this.context.ExecuteCommand(command);
    }

    /// <summary>
    /// Executes the save command for the PostgreSQL database.
    /// </summary>
    /// <param name="projectId">The project id.</param>
    /// <param name="item">The Dtm item to save.</param>
    /// <returns>True, if command is executed successfully, false otherwise.</returns>
    public bool ExecuteSave(Guid projectId, DtmItem item)
    {
      // The argument order is item id, format id, then project id. It must match the placeholders
      // of SaveExecute, and it differs from the other adapters, which pass the project id first.
      string command = string.Format(CultureInfo.CurrentCulture, Operation.SaveExecute, item.Id, item.FormatId, projectId);

      return this.context.ExecuteCommand(command);
    }

    #endregion

    /// <summary>
    /// Contains all database DTM column names.
    /// </summary>
    private static class Columns
    {
      /// <summary>
      /// These names must match the columns returned by LoadExecute.
      /// </summary>
      internal const string Id = "_dtm_id";
      internal const string FormatId = "_format_id";
    }
  }
}
