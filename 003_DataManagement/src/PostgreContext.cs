/*
 * Runs setup and plain commands against the PostgreSQL server of one remote environment, opening
 * and disposing a fresh connection for each call. Initialize first makes sure the environment's
 * database exists, working through the default postgres database because the target may not exist
 * yet, and only then creates schemas. Each public call clears ErrorDetails. On a handled failure
 * it fills ErrorDetails with a resource message or the exception text and returns false or null.
 * Callers should check the result and read ErrorDetails before the next call overwrites it.
 */
using DataManagement.Properties;
using DataManagement.Server.Application;
using Npgsql;
using System;
using System.Data;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.Linq;

namespace DataManagement
{
    internal class PostgreContext : IDatabaseContext
    {
        /// <summary>
        /// Matched as a substring of process names by IsLocalDatabaseRunning.
        /// </summary>
        internal const string DatabaseProcessName = "postgres";
        /// <summary>
        /// Maintenance database used when the environment's own database may be missing or is not
        /// needed.
        /// </summary>
        internal const string DefaultDatabase = "postgres";
        private readonly RemoteEnvironment environment;
        private readonly PostgreConnectionFactory connectionFactory;

        internal PostgreContext(RemoteEnvironment environment)
        {
            this.environment = environment;
            this.connectionFactory = new PostgreConnectionFactory(this.environment);
        }

        public RemoteEnvironment Environment => environment;

        public string ErrorDetails { get; set; }

        public bool Initialize()
        {
            // Short-circuits: schemas are not created when the database check fails, and
            // ErrorDetails then holds that check's message.
            return EnsureDatabaseExists() && CreateSchemas();
        }

        public bool IsLocalDatabaseRunning()
        {
            // Looks only at processes on this machine, whatever address the environment points at;
            // any process name containing postgres counts.
            return Process.GetProcesses().Any(process => process.ProcessName.Contains(DatabaseProcessName));
        }

        [SuppressMessage("Security", "CA2100:ReviewSQLQueriesForSecurityVulnerabilities", Justification = "The command text does not contain any user input")]
        public bool EnsureDatabaseExists()
        {
            ErrorDetails = string.Empty;
            var serverExists = false;

            // Connects to the default database, since the database named by environment.Name may
            // not exist yet.
            var connection = connectionFactory.Create(DefaultDatabase);
            try
            {
                connection.Open();
                using (var command = new NpgsqlCommand(string.Format(CultureInfo.InvariantCulture, Initialization.ExistsDatabase, environment.Name), connection))
                {
                    // A null scalar means the existence query returned no row, which is read as
                    // the database missing.
                    serverExists = command.ExecuteScalar() != null;

                    if (!serverExists && connection.State == ConnectionState.Open)
                    {
                        using (var createCommand = new NpgsqlCommand(string.Format(CultureInfo.InvariantCulture, Initialization.CreateDatabase, environment.Name), connection))
                        {
                            createCommand.ExecuteNonQuery();
                            // Runs the existence query again, so the result shows whether the
                            // creation took effect.
                            serverExists = command.ExecuteScalar() != null;
                        }
                    }
                }
            }
            catch (System.Net.Sockets.SocketException)
            {
                ErrorDetails = Resources.DatabaseDetails_ServerNotResponding;
                serverExists = false;
            }
            catch (TimeoutException)
            {
                ErrorDetails = Resources.DatabaseDetails_ServerNotResponding;
                serverExists = false;
            }
            catch (PostgresException)
            {
                // PostgresException derives from NpgsqlException, so this catch must stay before
                // the NpgsqlException one; server-side errors are reported as credentials not
                // accepted.
                ErrorDetails = Resources.DatabaseDetails_UserPasswordNotAccepted;
                serverExists = false;
            }
            catch (NpgsqlException)
            {
                ErrorDetails = Resources.DatabaseDetails_ServerNotResponding;
                serverExists = false;
            }
            finally
            {
                connection?.Dispose();
            }

            return serverExists;
        }

        [SuppressMessage("Security", "CA2100:ReviewSQLQueriesForSecurityVulnerabilities", Justification = "The command text does not contain any user input")]
        public bool? ExecuteTableExists(string schemaName, string tableName)
        {
            ErrorDetails = string.Empty;
            // Starts at false, so a query that yields no rows reports the table as missing; null
            // is kept for errors.
            var exists = new bool?(false);
            var connection = connectionFactory.Create();

            try
            {
                connection.Open();
                if (connection.State == ConnectionState.Open)
                {
                    using (var command = connection.CreateCommand())
                    {
                        // Two commands share this connection in order: ExistsTableReplace runs
                        // first, then ExistsTableExecute formatted with the schema and table
                        // names.
                        command.CommandText = Initialization.ExistsTableReplace;
                        command.ExecuteNonQuery();
                        command.CommandText = string.Format(CultureInfo.CurrentCulture, Initialization.ExistsTableExecute, schemaName, tableName);
                        using (var reader = command.ExecuteReader())
                        {
                            while (reader.Read())
                            {
                                // Each row overwrites the result, so the last row's _exists_table
                                // value wins; bool.Parse accepts True or False in any case and
                                // throws on other text.
                                exists = new bool?(bool.Parse(reader["_exists_table"].ToString()));
                            }
                        }
                    }
                }
            }
            catch (NpgsqlException e)
            {
                // Only NpgsqlException is caught here; null tells callers that the check itself
                // failed, as distinct from false.
                ErrorDetails = e.Message;
                exists = null;
            }
            finally
            {
                connection?.Dispose();
            }

            return exists;
        }

        [SuppressMessage("Security", "CA2100:ReviewSQLQueriesForSecurityVulnerabilities", Justification = "The command text does not contain any user input")]
        public bool ExecuteCommand(string commandText)
        {
            ErrorDetails = string.Empty;
            var success = false;
            var connection = connectionFactory.Create();

            try
            {
                connection.Open();
                if (connection.State == ConnectionState.Open)
                {
                    using (var command = connection.CreateCommand())
                    {
                        command.CommandText = commandText;
                        command.ExecuteNonQuery();
                        success = true;
                    }
                }
            }
            catch (NpgsqlException e)
            {
                ErrorDetails = e.Message;
            }
            finally
            {
                connection?.Dispose();
            }

            return success;
        }

        /// <summary>
        /// Opens a connection to the default database only, so it checks host, port and credentials
        /// but not that the environment's database exists.
        /// </summary>
        public bool TestConnection()
        {
            ErrorDetails = string.Empty;
            var availability = false;
            var connection = connectionFactory.Create(DefaultDatabase);

            try
            {
                connection.Open();
                availability = connection.State == ConnectionState.Open;
            }
            catch (System.Net.Sockets.SocketException)
            {
                ErrorDetails = Resources.DatabaseDetails_ServerNotResponding;
            }
            catch (PostgresException)
            {
                ErrorDetails = Resources.DatabaseDetails_UserPasswordNotAccepted;
            }
            catch (NpgsqlException)
            {
                ErrorDetails = Resources.DatabaseDetails_ServerNotResponding;
            }
            catch (ArgumentOutOfRangeException)
            {
                // Invalid connection settings and timeouts are also reported as the server not
                // responding.
                ErrorDetails = Resources.DatabaseDetails_ServerNotResponding;
            }
            catch (TimeoutException)
            {
                ErrorDetails = Resources.DatabaseDetails_ServerNotResponding;
            }
            finally
            {
                connection?.Dispose();
            }

            return availability;
        }

        [SuppressMessage("Security", "CA2100:ReviewSQLQueriesForSecurityVulnerabilities", Justification = "The command text does not contain any user input")]
        private bool CreateSchemas()
        {
            ErrorDetails = string.Empty;
            var success = false;
            var connection = connectionFactory.Create();

            try
            {
                connection.Open();
                if (connection.State == ConnectionState.Open)
                {
                    using (var command = new NpgsqlCommand(Initialization.CreateSchemas, connection))
                    {
                        command.ExecuteNonQuery();
                        success = true;
                    }
                }
            }
            catch (System.Net.Sockets.SocketException e)
            {
                ErrorDetails = e.Message;
                success = false;
            }
            catch (PostgresException e)
            {
                ErrorDetails = e.Message;
                success = false;
            }
            finally
            {
                connection?.Dispose();
            }

            return success;
        }
    }
}
