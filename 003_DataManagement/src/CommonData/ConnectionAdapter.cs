namespace DataManagement.CommonData
{
    using System.Collections.Generic;
    using System.Globalization;
    using System.Net;

    using PersistencyContexts;
    using Properties;

    public class ConnectionAdapter
    {
        private readonly ConnectionContext connectionContext;
        private readonly ConnectionStrategy connection;
        private readonly string connectionId;

        public ConnectionAdapter()
        {
            this.connectionContext = ConnectionContext.GetCurrent();
        }

        public ConnectionAdapter(ConnectionStrategy connection, string connectionId)
            : this()
        {
            this.connection = connection;
            this.connectionId = connectionId;
        }

        public event DataHandlingErrorEventHandler DataHandlingError;

        public List<ProjectSummary> GetProjects()
        {
            ISavingContext savingContext = this.connectionContext.GetContext(this.connectionId);
            List<ProjectSummary> projects = savingContext.GetProjects();

            this.ReportErrors(savingContext);

            return projects;
        }

        public bool Connect()
        {
            ISavingContext savingContext = this.connectionContext.GetContext(this.connectionId);
            bool result = savingContext.Connect();

            this.ReportErrors(savingContext);

            return result;
        }

        public void UpdateCurrentConnection()
        {
            this.connectionContext.SetCurrentConnection(this.connection, this.connectionId);
        }

        public void UpdateRemoteId()
        {
            // Only server connections change the remote id; other connection types leave it as it
            // is.
            if (this.connection == ConnectionStrategy.Server)
            {
                this.connectionContext.SetCurrentRemoteId(this.connectionId);
            }
        }

        /// <summary>
        /// Uses a temporary connection with an empty last environment argument; it does not change
        /// the current connection context.
        /// </summary>
        public bool TestConnection(IPAddress ipAddress, int port, string user, string securePassword)
        {
            IDatabaseContext databaseContext = new PostgreContext(RemoteEnvironment.Create(ipAddress, port, user, securePassword, string.Empty));
            bool result = databaseContext.TestConnection();

            if (!string.IsNullOrEmpty(databaseContext.ErrorDetails))
            {
                string errorMessage = string.Format(CultureInfo.CurrentCulture, Resources.ServerContext_ServerNotFound, ipAddress, port);
                // The sender is null here, unlike the other error reports.
                this.DataHandlingError?.Invoke(null, new DataHandlingErrorEventArgs(errorMessage, databaseContext.ErrorDetails, ConnectionStrategy.Server));
            }

            return result;
        }

        internal void ReportErrors(ISavingContext context)
        {
            if (!string.IsNullOrEmpty(context.ErrorDetails))
            {
                this.DataHandlingError?.Invoke(this, new DataHandlingErrorEventArgs(context.ErrorMessage, context.ErrorDetails, this.connection));
            }
        }
    }
}
