/*
 * Database operations: setup, checks on the local database, table lookup by schema and name, raw
 * commands and connection tests, with error text in ErrorDetails.
 */
namespace DataManagement
{
  public interface IDatabaseContext
  {
    RemoteEnvironment Environment { get; }
    string ErrorDetails { get; set; }

    bool Initialize();
    bool IsLocalDatabaseRunning();
    bool EnsureDatabaseExists();
    bool? ExecuteTableExists(string schemaName, string tableName);
    bool ExecuteCommand(string commandText);
    bool TestConnection();
  }
}
