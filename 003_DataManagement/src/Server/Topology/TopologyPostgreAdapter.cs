/*
 * Stores the topology nodes of a project in a PostgreSQL table, each node a pair of node id and
 * data id. Initialize creates the table in schema fdt if it is missing and then runs four setup
 * commands. Saving and deleting format ids into command templates and go through
 * IDatabaseContext.ExecuteCommand, while loading opens its own connection to read rows. Failures
 * are reported through the shared context's ErrorDetails.
 */
using DataManagement.CommandDescription;
using DataManagement.Server.Application;
using Npgsql;
using System;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;

namespace DataManagement.Server.Topology
{
    internal class TopologyPostgreAdapter : IMultiDataCommands<TopologyItem>, IDataCommands
    {
        private const string TableName = "topology_node";

        private readonly IDatabaseContext context;
        private readonly PostgreConnectionFactory connectionFactory;

        public TopologyPostgreAdapter(IDatabaseContext context)
        {
            this.context = context;
            this.connectionFactory = new PostgreConnectionFactory(this.context.Environment);
        }

        public bool Initialize()
        {
            var tableExists = context.ExecuteTableExists("fdt", TableName);
            // && binds tighter than ||, so table creation runs only when the existence check gave
            // false or null. The four setup commands then run in order and stop at the first
            // failure. Example: a null check result caused by an error leads to TableCreate, and
            // if that fails none of the rest run.
            return (tableExists.HasValue && tableExists.Value || context.ExecuteCommand(Initialization.TableCreate)) &&
                    context.ExecuteCommand(Initialization.SaveReplace) &&
                    context.ExecuteCommand(Initialization.LoadReplace) &&
                    context.ExecuteCommand(Initialization.DeleteReplace) &&
                    context.ExecuteCommand(Initialization.DeleteAllReplace);
        }

        [SuppressMessage("Security", "CA2100:ReviewSQLQueriesForSecurityVulnerabilities", Justification = "The command text does not contain any user input")]
        public List<TopologyItem> ExecuteGetAll(Guid projectId)
        {
            var items = new List<TopologyItem>();
            context.ErrorDetails = string.Empty;
            var connection = connectionFactory.Create();

            try
            {
                connection.Open();
                if (connection.State == ConnectionState.Open)
                {
                    using (var command = connection.CreateCommand())
                    {
                        // The project id is formatted into the LoadExecute template as its default
                        // Guid text.
                        command.CommandText = string.Format(CultureInfo.CurrentCulture, Operation.LoadExecute, projectId);
                        using (var reader = command.ExecuteReader())
                        {
                            while (reader.Read())
                            {
                                // A null column value fails the Guid cast, and that exception is
                                // not caught here.
                                items.Add(new TopologyItem(
                                    (Guid)reader[Columns.Id],
                                    (Guid)reader[Columns.DataId]));
                            }
                        }
                    }
                }
            }
            catch (NpgsqlException e)
            {
                // Rows read before the failure are still returned, so an empty or short list alone
                // does not signal an error; check ErrorDetails.
                context.ErrorDetails = e.Message;
            }
            finally
            {
                connection?.Dispose();
            }

            return items;
        }

        public bool ExecuteDeleteAll(Guid projectId)
        {
            var commandText = string.Format(
                CultureInfo.CurrentCulture,
                Operation.DeleteAllExecute,
                projectId);

            return context.ExecuteCommand(commandText);
        }

        public bool ExecuteDelete(Guid nodeId)
        {
            var commandText = string.Format(
                    CultureInfo.CurrentCulture,
                    Operation.DeleteExecute,
                    nodeId);

            return context.ExecuteCommand(commandText);
        }

        public bool ExecuteSave(Guid projectId, TopologyItem item)
        {
            // The template placeholders must follow this order: {0} node id, {1} data id, {2}
            // project id.
            var commandText = string.Format(
                    CultureInfo.CurrentCulture,
                    Operation.SaveExecute,
                    item.Id,
                    item.DataId,
                    projectId);

            return context.ExecuteCommand(commandText);
        }

        private static class Columns
        {
            internal const string Id = "_node_id";
            internal const string DataId = "_node_data_id";
        }
    }
}
