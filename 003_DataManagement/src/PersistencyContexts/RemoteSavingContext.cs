/*
 * Saving context for a remote database server. Connect checks that a loopback server has a local
 * database running, then initializes the database context and each initializable repository. Open
 * validates a project's IP address, records it and connects. Loading and saving go to the
 * persistence adapter's server methods. An existence check needs the project row plus its binaries
 * and XML entries.
 */
using DataManagement.Properties;
using DataManagement.Server;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Net;

namespace DataManagement.PersistencyContexts
{
    internal class RemoteSavingContext : ISavingContext
    {
        private readonly IDatabaseContext databaseContext;
        private readonly DatabaseRepositories repositories;
        private readonly RemoteEnvironment environment;

        /// <summary>
        /// Maps each project to the last valid IP address given to SetLocation; an unparsable
        /// string leaves the map unchanged.
        /// </summary>
        private Dictionary<Guid, IPAddress> ProjectsAddresses { get; } = new Dictionary<Guid, IPAddress>();

        internal RemoteSavingContext(IDatabaseContext databaseContext,  DatabaseRepositories repositories)
        {
            this.databaseContext = databaseContext;
            this.repositories = repositories;
            // The environment object is taken once here, and ErrorMessage and the loopback check
            // read the server address and port from it.
            this.environment = this.databaseContext.Environment;
        }

        public DatabaseRepositories Repositories => repositories;

        public string ErrorMessage => string.Format(CultureInfo.CurrentCulture, Resources.ServerContext_ServerNotFound, environment.IPAddressServer, environment.Port);

        public string ErrorDetails => databaseContext.ErrorDetails;

        public bool Connect()
        {
            // A loopback server address with no local database running returns false before any
            // initialization is tried.
            if (IsLocalhostWithoutServer())
            {
                return false;
            }

            if (!databaseContext.Initialize())
            {
                return false;
            }

            // All stops at the first repository whose initialization returns false, so the
            // repositories after it are not initialized.
            return repositories.Initializable.All(repository => repository.InitializeDatabase());
        }

        public bool Open(Guid projectId, string projectIpAddress)
        {
            // An unparsable address fails before anything is recorded or connected. SetLocation
            // parses again and ignores invalid input on its own.
            if (!IPAddress.TryParse(projectIpAddress, out _))
            {
                return false;
            }

            SetLocation(projectId, projectIpAddress);

            if (!Connect())
            {
                return false;
            }

            return true;
        }

        public void SetLocation(Guid projectId, string projectIpAddress)
        {
            if (!IPAddress.TryParse(projectIpAddress, out IPAddress projectIP))
            {
                return;
            }

            if (ProjectsAddresses.ContainsKey(projectId))
            {
                ProjectsAddresses[projectId] = projectIP;
                return;
            }

            ProjectsAddresses.Add(projectId, projectIP);
        }

        public bool Archive(string projectIpAddress)
        {
            return true;
        }

        public T2 LoadObject<T1, T2>(Guid projectId, T1 persistencyAdapter) where T1 : IPersistData<T2>
        {
            persistencyAdapter.LoadServer();
            return persistencyAdapter.GetData();
        }

        public bool SaveObject<T1, T2>(Guid projectId, T1 persistencyAdapter) where T1 : IPersistData<T2>
        {
            return persistencyAdapter.SaveServer();
        }

        public bool ObjectExists<T1, T2>(Guid projectId) where T1 : IPersistData<T2>
        {
            // && short-circuits, so the binaries and XML repositories are asked only when the
            // project row exists.
            return repositories.Projects.Exists(projectId) &&
                repositories.Binaries.ExistsProject(projectId) &&
                repositories.XmlAttributes.ExistsProject(projectId);
        }

        public void UpdateDirectory(Guid projectId, string currentDirectoryName, string newDirectoryName)
        {
        }

        public List<ProjectSummary> GetProjects()
        {
            return repositories.Projects.GetAll();
        }

        private bool IsLocalhostWithoutServer()
        {
            if (!IPAddress.IsLoopback(environment.IPAddressServer))
            {
                return false;
            }

            return !databaseContext.IsLocalDatabaseRunning();
        }
    }
}
