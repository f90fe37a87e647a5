// Stand-in for SQL Server Compact (System.Data.SqlServerCe), a Windows-native database engine that
// cannot be had here. It answers as a machine without the engine does: a connection cannot be
// made, and SqlCeException says why. Only the members the project uses.
using System.Data.Common;

namespace System.Data.SqlServerCe
{
    public class SqlCeException : DbException
    {
        public SqlCeException(string message) : base(message)
        {
        }
    }

    /// <summary>
    /// The engine's native components are absent, so no connection can be made.
    /// </summary>
    public sealed class SqlCeConnection : DbConnection
    {
        public SqlCeConnection(string connectionString)
        {
            throw EngineNotInstalled();
        }

        public override string ConnectionString { get; set; }

        public override string Database => string.Empty;

        public override string DataSource => string.Empty;

        public override string ServerVersion => string.Empty;

        public override ConnectionState State => ConnectionState.Closed;

        public override void Open()
        {
            throw EngineNotInstalled();
        }

        public override void Close()
        {
        }

        public override void ChangeDatabase(string databaseName)
        {
            throw EngineNotInstalled();
        }

        protected override DbTransaction BeginDbTransaction(IsolationLevel isolationLevel)
        {
            throw EngineNotInstalled();
        }

        protected override DbCommand CreateDbCommand()
        {
            throw EngineNotInstalled();
        }

        private static SqlCeException EngineNotInstalled()
        {
            return new SqlCeException("The native components of SQL Server Compact are not installed on this machine.");
        }
    }
}
