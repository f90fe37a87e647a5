/*
 * Stores DtmDataItem rows of a DTM in the dtmdata table. Writes and deletes fill Operation
 * templates and run through the shared IDatabaseContext. The two reads open their own Npgsql
 * connection from a factory built on the context's environment and map rows to items. Text values
 * have single quotes doubled before insertion. Errors show up as false, null or a partial list,
 * with the message in the context's ErrorDetails.
 */
using DataManagement.CommandDescription;
using Npgsql;
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.Net.Sockets;
using System.Diagnostics.CodeAnalysis;

namespace DataManagement.Server.DtmData
{
    internal class DtmDataPostgreAdapter : IMultiDataCommands<DtmDataItem>
    {
        private const string TableName = "dtmdata";
        private readonly IDatabaseContext context = null;
        private readonly PostgreConnectionFactory connectionFactory = null;

        public DtmDataPostgreAdapter(IDatabaseContext context)
        {
            this.context = context;
            this.connectionFactory = new PostgreConnectionFactory(this.context.Environment);
        }

        /// <summary>
        /// Creates the table when the existence check says it is missing or cannot answer (null),
        /// then runs the remaining Initialization commands in order; the &amp;&amp; chain stops at
        /// the first failure and returns false.
        /// </summary>
        public bool Initialize()
        {
            bool? exists = this.context.ExecuteTableExists("fdt", DtmDataPostgreAdapter.TableName);
            return
                ((exists.HasValue && exists.Value) || this.context.ExecuteCommand(Initialization.TableCreate)) &&
                this.context.ExecuteCommand(Initialization.SaveReplace) &&
                this.context.ExecuteCommand(Initialization.LoadReplace) &&
                this.context.ExecuteCommand(Initialization.LoadAllReplace) &&
                this.context.ExecuteCommand(Initialization.DeleteReplace) &&
                this.context.ExecuteCommand(Initialization.DeleteAllReplace);
        }

        /// <summary>
        /// Each call opens and disposes its own connection. Only NpgsqlException is caught: it goes
        /// to ErrorDetails and the rows read before it are returned, while other exceptions reach
        /// the caller. A connection not reporting Open yields an empty list.
        /// </summary>
        [SuppressMessage("Security", "CA2100:ReviewSQLQueriesForSecurityVulnerabilities", Justification = "The command text does not contain any user input")]
        public List<DtmDataItem> ExecuteGetAll(Guid dtmId)
        {
            List<DtmDataItem> result = new List<DtmDataItem>();
            this.context.ErrorDetails = string.Empty;

            using (NpgsqlConnection connection = this.connectionFactory.Create())
            {
                try
                {
                    connection.Open();
                    if (connection.State == ConnectionState.Open)
                    {
                        using (NpgsqlCommand command = connection.CreateCommand())
                        {
                            // The id is a Guid in its default format, so it needs no escaping.
                            command.CommandText = string.Format(CultureInfo.CurrentCulture, Operation.LoadAllExecute, dtmId);
                            using (NpgsqlDataReader dataReader = command.ExecuteReader())
                            {
                                while (dataReader.Read())
                                {
                                    result.Add(new DtmDataItem(
                                        (Guid)dataReader[DtmDataPostgreAdapter.Columns.Id],
                                        dataReader[DtmDataPostgreAdapter.Columns.Descriptor].ToString(),
                                        dataReader[DtmDataPostgreAdapter.Columns.Key].ToString()));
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

            return result;
        }

        /// <summary>
        /// Returns the first row for the DTM and key, or null when none matches or a database error
        /// occurs.
        /// </summary>
        [SuppressMessage("Security", "CA2100:ReviewSQLQueriesForSecurityVulnerabilities", Justification = "The command text does not contain any user input")]
        public DtmDataItem ExecuteGet(Guid dtmId, string key)
        {
            this.context.ErrorDetails = string.Empty;

            using (NpgsqlConnection connection = this.connectionFactory.Create())
            {
                try
                {
                    connection.Open();
                    if (connection.State == ConnectionState.Open)
                    {
                        using (NpgsqlCommand command = connection.CreateCommand())
                        {
                            // The key is free text, so it is escaped before formatting.
                            command.CommandText = string.Format(CultureInfo.CurrentCulture, Operation.LoadExecute, dtmId, DtmDataPostgreAdapter.EscapeText(key));
                            using (NpgsqlDataReader dataReader = command.ExecuteReader())
                            {
                                while (dataReader.Read())
                                {
                                    return new DtmDataItem(
                                        (Guid)dataReader[DtmDataPostgreAdapter.Columns.Id],
                                        dataReader[DtmDataPostgreAdapter.Columns.Descriptor].ToString(),
                                        dataReader[DtmDataPostgreAdapter.Columns.Key].ToString());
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

            return null;
        }

        /// <summary>
        /// Deletes one item by its own id; the context's command result is returned.
        /// </summary>
        public bool ExecuteDelete(Guid itemId)
        {
            string command = string.Format(CultureInfo.CurrentCulture, Operation.DeleteExecute, itemId);

            return
                this.context.ExecuteCommand(command);
        }

        /// <summary>
        /// Template arguments are item id, descriptor, key and DTM id, in that order; a null
        /// descriptor or key is rendered as empty text by string.Format.
        /// </summary>
        public bool ExecuteSave(Guid dtmId, DtmDataItem item)
        {
            string command = string.Format(
                CultureInfo.CurrentCulture,
                Operation.SaveExecute,
                item.Id,
                DtmDataPostgreAdapter.EscapeText(item.Descriptor),
                DtmDataPostgreAdapter.EscapeText(item.Key),
                dtmId);

            return
                this.context.ExecuteCommand(command);
        }

        /// <summary>
        /// Deletes every item belonging to the DTM.
        /// </summary>
        public bool ExecuteDeleteAll(Guid dtmId)
        {
            string command = string.Format(CultureInfo.CurrentCulture, Operation.DeleteAllExecute, dtmId);

            return
                this.context.ExecuteCommand(command);
        }

        /// <summary>
        /// Doubles single quotes so a value stays inside its SQL string literal, for example
        /// O'Brien becomes O''Brien; null stays null.
        /// </summary>
        private static string EscapeText(string value)
        {
            return value?.Replace("'", "''");
        }

        /// <summary>
        /// Column names read from rows returned by the load operations.
        /// </summary>
        private static class Columns
        {
            internal const string Id = "_dtm_data_id";
            internal const string Descriptor = "_descriptor";
            internal const string Key = "_key";
        }
    }
}
