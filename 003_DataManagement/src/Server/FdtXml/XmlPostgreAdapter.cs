/*
 * Stores and reads text chunks of the fdt_xml table as XmlItem objects keyed by a parent id,
 * turning Operation and Initialization templates into SQL with string.Format. Queries that return
 * rows open a connection of their own through a factory built from the context's Environment,
 * while every other command is handed to the context as text and its boolean result returned.
 * Reads clear ErrorDetails on the context at the start and put any NpgsqlException message there.
 * XmlRepository splits long text into chunks of at most TextColumnMaxLength characters before
 * calling ExecuteSave and joins the chunks that ExecuteGetAll returns.
 */
namespace DataManagement.Server.FdtXml
{
    using DataManagement.CommandDescription;
    using Npgsql;
    using System;
    using System.Collections.Generic;
    using System.Diagnostics.CodeAnalysis;
    using System.Globalization;
    using System.Net.Sockets;

    /// <summary>
    /// Implements <see cref="IParentDataCommands{XmlItem}"/> for database of type Postgre SQL.
    /// </summary>
    internal class XmlPostgreAdapter : IParentDataCommands<XmlItem>
    {
        #region Constants

        /// <summary>
        /// Defines the Xml maximum text length field data type (100 million).
        /// </summary>
        /// <remarks>_data text type</remarks>
        /// <example>
        /// Example of max lenght = 100mi: "012345..."
        /// </example>
        internal const int TextColumnMaxLength = 100000000;

        /// <summary>
        /// Defines the table that the data will be stored and retrieved from.
        /// </summary>
        private const string TableName = "fdt_xml";

        #endregion

        #region Fields

        /// <summary>
        /// Provides ExecuteCommand and ExecuteTableExists, and receives error messages from the
        /// read methods.
        /// </summary>
        private readonly IDatabaseContext context;
        private readonly PostgreConnectionFactory connectionFactory;
        /// <summary>
        /// Only three types are mapped here, so ExecuteSave with any other type argument throws
        /// KeyNotFoundException.
        /// </summary>
        private readonly Dictionary<Type, string> saveCommandByType = new Dictionary<Type, string>()
        {
            { typeof(ProjectItem), Operation.SaveProjectExecute },
            { typeof(DtmItem),     Operation.SaveDtmExecute },
            { typeof(TopologyItem),Operation.SaveNodeExecute },
        };

        #endregion

        #region Constructor 

        /// <summary>
        /// Initializes a new instance of the <see cref="XmlPostgreAdapter"/> class.
        /// </summary>
        /// <param name="context">Database context to be used.</param>
        public XmlPostgreAdapter(IDatabaseContext context)
        {
            this.context = context;
            // The factory is created once and reused for each read, and each call gets a new
            // connection from it.
            this.connectionFactory = new PostgreConnectionFactory(this.context.Environment);
        }

        #endregion

        #region Data Operations

        /// <inheritdoc cref="IParentDataCommands.Initialize" />
        public bool Initialize()
        {
            // Checks schema fdt: a null or false result leads to the create template, and true
            // leads to the update template.
            bool? tableExists = this.context.ExecuteTableExists("fdt", TableName);
            string command = tableExists.HasValue && tableExists.Value ? Initialization.TableUpdate : Initialization.TableCreate;

            // Short-circuits, so once one command returns false the rest are skipped and false is
            // returned.
            return
                this.context.ExecuteCommand(command) &&
                this.context.ExecuteCommand(Initialization.SaveReplace) &&
                this.context.ExecuteCommand(Initialization.LoadReplace) &&
                this.context.ExecuteCommand(Initialization.DeleteReplace) &&
                this.context.ExecuteCommand(Initialization.DeleteAllReplace);
        }

        /// <inheritdoc cref="IParentDataCommands{XmlItem}.ExecuteExistsProject" />
        [SuppressMessage("Security", "CA2100:ReviewSQLQueriesForSecurityVulnerabilities", Justification = "The command text does not contain any user input")]
        public bool ExecuteExistsProject(Guid projectId)
        {
            // Reset so that ErrorDetails describes only this call.
            this.context.ErrorDetails = string.Empty;

            using (NpgsqlConnection connection = this.connectionFactory.Create())
            {
                try
                {
                    connection.Open();

                    // A connection that is not open leaves ErrorDetails empty and ends in return
                    // false.
                    if (connection.State == System.Data.ConnectionState.Open)
                    {
                        using (NpgsqlCommand command = connection.CreateCommand())
                        {
                            command.CommandText = string.Format(CultureInfo.CurrentCulture, Operation.ExistsProjectData, projectId);

                            using (NpgsqlDataReader reader = command.ExecuteReader())
                            {
                                // The loop body returns at once, so at most one row is read and
                                // parsed.
                                while (reader.Read())
                                {
                                    return bool.Parse(reader[Columns.ExistsProject].ToString());
                                }
                            }
                        }
                    }
                }
                catch (NpgsqlException exception)
                {
                    // Catches only Npgsql errors, so a parse failure or any other exception
                    // propagates.
                    this.context.ErrorDetails = exception.Message;
                }
            }

            return false;
        }

        /// <inheritdoc cref="IParentDataCommands{XmlItem}.ExecuteGetAll" />
        [SuppressMessage("Security", "CA2100:ReviewSQLQueriesForSecurityVulnerabilities", Justification = "The command text does not contain any user input")]
        public List<XmlItem> ExecuteGetAll(Guid parentId)
        {
            // Built before the connection so that a failed read still returns the rows gathered
            // until then, possibly none.
            List<XmlItem> items = new List<XmlItem>();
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
                            command.CommandText = string.Format(CultureInfo.CurrentCulture, Operation.LoadExecute, parentId);

                            using (NpgsqlDataReader reader = command.ExecuteReader())
                            {
                                while (reader.Read())
                                {
                                    // Data is taken with ToString, so a DBNull value becomes an
                                    // empty string rather than null; order follows the reader, and
                                    // XmlRepository.Get joins the chunks in this order.
                                    items.Add(new XmlItem((Guid)reader[Columns.Id], Convert.ToInt32(reader[Columns.Index], CultureInfo.InvariantCulture), reader[Columns.Data].ToString()));
                                }
                            }
                        }
                    }
                }
                catch (NpgsqlException exception)
                {
                    // A failed read shows only through ErrorDetails, since the list is still
                    // returned.
                    this.context.ErrorDetails = exception.Message;
                }
            }

            return items;
        }

        /// <inheritdoc cref="IParentDataCommands.ExecuteDeleteAll" />
        public bool ExecuteDeleteAll(Guid parentId)
        {
            // Deletes all chunk rows of the parent in one command.
            string command = string.Format(CultureInfo.CurrentCulture, Operation.DeleteAllExecute, parentId);
            return this.context.ExecuteCommand(command);
        }

        /// <inheritdoc cref="IParentDataCommands{XmlItem}.ExecuteDelete" />
        public bool ExecuteDelete(Guid xmlId)
        {
            // Deletes one chunk row by its xml id.
            string command = string.Format(CultureInfo.CurrentCulture, Operation.DeleteExecute, xmlId);
            return this.context.ExecuteCommand(command);
        }

        /// <inheritdoc cref="IParentDataCommands{XmlItem}.ExecuteSave" />
        public bool ExecuteSave<T>(Guid parentId, XmlItem item)
        {
            // Placeholders 0 to 3 get the id, the index, the text as it stands and the parent id;
            // unlike the binary adapter, no encoding is applied to the data.
            string command = string.Format(CultureInfo.CurrentCulture, this.saveCommandByType[typeof(T)], item.Id, item.Index, item.Data, parentId);
            return this.context.ExecuteCommand(command);
        }

        #endregion

        #region Nested types

        /// <summary>
        /// This class defines the table columns names that are retrieved from the generic database into business objects.
        /// It is internal because is not to be used anywhere else than from within <see cref="XmlPostgreAdapter" /> class.
        /// </summary>
        private static class Columns
        {
            /// <summary>
            /// Defines the identifiers column.
            /// </summary>
            /// <remarks>_xml_id virtual column</remarks>
            internal const string Id = "_xml_id";

            /// <summary>
            /// Defines the index column.
            /// </summary>
            /// <remarks>_index virtual column</remarks>
            internal const string Index = "_index";

            /// <summary>
            /// Defines the data column.
            /// </summary>
            /// <remarks>_data text type</remarks>
            internal const string Data = "_data";

            /// <summary>
            /// Defines the is query.
            /// </summary>
            internal const string ExistsProject = "exists";
        }

        #endregion
    }
}
