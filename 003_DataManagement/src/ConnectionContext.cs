/*
 * Tracks the process-wide set of local project folders and remote servers, and which of them is
 * current for saving. Initialize builds one static instance that holds one local environment, one
 * remote environment and a PersistencyEnvironment over both; GetCurrent returns that instance, or
 * null before Initialize. The Update overloads register further environments once per id and add
 * each as a saving context. UpdateConnection, SetCurrentConnection and SetCurrentRemoteId set the
 * ids that GetCurrentContext, GetCurrentRepositories, CreateSummary and GetSavingSummary look up.
 * Local environments are keyed by projects path and remote ones by IP address text.
 */
using DataManagement.PersistencyContexts;
using DataManagement.Server.Application;
using DataManagement.Server.AutomationJson;
using DataManagement.Server.Dtm;
using DataManagement.Server.DtmData;
using DataManagement.Server.FdtBinary;
using DataManagement.Server.FdtXml;
using DataManagement.Server.Project;
using System;
using System.Collections.Generic;
using System.Net;

namespace DataManagement
{
    public class ConnectionContext
    {
        /// <summary>
        /// Each Initialize call replaces this instance, so environments and SavingContextChanged
        /// subscribers on an earlier instance are not carried over.
        /// </summary>
        private static ConnectionContext currentContext;

        /// <summary>
        /// Keyed by LocalEnvironment.EnvironmentId, which is its ProjectsPath; the default string
        /// comparer is ordinal, so paths that differ only in case are separate entries.
        /// </summary>
        private readonly Dictionary<string, LocalEnvironment> localEnvironments =
            new Dictionary<string, LocalEnvironment>();

        /// <summary>
        /// Keyed by the IP address string, which matches RemoteEnvironment.EnvironmentId.
        /// </summary>
        private readonly Dictionary<string, RemoteEnvironment> remoteEnvironments =
            new Dictionary<string, RemoteEnvironment>();

        private PersistencyEnvironment persistencyEnvironment;

        internal event SavingContextChangedEventHandler SavingContextChanged;

        public LocalEnvironment LatestLocal { get; private set; }

        public RemoteEnvironment LatestServer { get; private set; }

        public ConnectionStrategy Connection { get; private set; }

        /// <summary>
        /// Id of the environment that saving goes to, either a projects path or an IP string; it is
        /// null until a connection is chosen.
        /// </summary>
        public string CurrentConnectionId { get; private set; }

        /// <summary>
        /// Id of the remote environment whose repositories are used; UpdateConnection sets it to
        /// LatestServer even for a local connection.
        /// </summary>
        internal string CurrentRemoteId { get; private set; }

        public static ConnectionContext GetCurrent()
        {
            return currentContext;
        }

        public static void Initialize(string localProjectsPath, string projectExtension, string objectExtension, IPAddress ipAddress, int port, string user, string pass, string name)
        {
            // Every call starts from a fresh instance, so the two Add calls below cannot hit a
            // duplicate key.
            currentContext = new ConnectionContext();
            var latestLocal = LocalEnvironment.Create(localProjectsPath, projectExtension, objectExtension);
            var latestServer = RemoteEnvironment.Create(ipAddress, port, user, pass, name);

            currentContext.LatestLocal = latestLocal;
            currentContext.LatestServer = latestServer;
            currentContext.localEnvironments.Add(latestLocal.EnvironmentId, latestLocal);
            currentContext.remoteEnvironments.Add(latestServer.EnvironmentId, latestServer);
            // Created last, once both environments exist; later Update calls register new
            // environments through AddSavingContext.
            currentContext.persistencyEnvironment = PersistencyEnvironment.Create(latestLocal, latestServer);
        }

        /// <summary>
        /// Registers the environment carried by a restored project summary. RemoteEnvironment is
        /// checked first, so a summary with both set registers only the remote one. Known ids
        /// return with no change, and LatestLocal and LatestServer are never moved here.
        /// </summary>
        public void Update(ProjectSummary projectSummary)
        {
            if (projectSummary.RemoteEnvironment != null)
            {
                if (remoteEnvironments.ContainsKey(projectSummary.RemoteEnvironment.EnvironmentId))
                {
                    return;
                }

                // Name and timeout are not data members of RemoteEnvironment, so the name comes
                // from LatestServer and the five-argument Create applies the default timeout.
                var remoteEnvironment = RemoteEnvironment.Create(projectSummary.RemoteEnvironment.IPAddressServer, projectSummary.RemoteEnvironment.Port, projectSummary.RemoteEnvironment.User, projectSummary.RemoteEnvironment.Pass, LatestServer.Name);
                remoteEnvironments.Add(remoteEnvironment.EnvironmentId, remoteEnvironment);
                persistencyEnvironment.AddSavingContext(remoteEnvironment);
            }
            else if (projectSummary.LocalEnvironment != null)
            {
                if (localEnvironments.ContainsKey(projectSummary.LocalEnvironment.EnvironmentId))
                {
                    return;
                }

                // Extensions are not data members of LocalEnvironment, so they are taken from
                // LatestLocal rather than from the summary.
                var localEnvironment = LocalEnvironment.Create(projectSummary.LocalEnvironment.ProjectsPath, LatestLocal.ProjectExtension, LatestLocal.ObjectExtension);
                localEnvironments.Add(localEnvironment.EnvironmentId, localEnvironment);
                persistencyEnvironment.AddSavingContext(localEnvironment);
            }
        }

        /// <summary>
        /// Selects the local environment for a projects path and creates and registers it on first
        /// use; for a known path the passed extensions are ignored and the stored ones are kept.
        /// </summary>
        public void Update(string localProjectsPath, string projectExtension, string objectExtension)
        {
            var localEnvironmentId = localProjectsPath;
            if (localEnvironments.TryGetValue(localEnvironmentId, out var localEnvironment))
            {
                LatestLocal = localEnvironment;
                return;
            }

            var localEnvironmentInstance = LocalEnvironment.Create(localProjectsPath, projectExtension, objectExtension);

            localEnvironments.Add(localEnvironmentId, localEnvironmentInstance);
            persistencyEnvironment.AddSavingContext(localEnvironmentInstance);
            LatestLocal = localEnvironmentInstance;
        }

        /// <summary>
        /// For a known IP this updates the port and credentials in place and keeps the timeout. A
        /// new IP gets LatestServer's name and the default timeout. Either way the environment
        /// becomes LatestServer.
        /// </summary>
        public void Update(IPAddress ipAddress, int port, string user, string pass)
        {
            var environmentId = ipAddress.ToString();
            if (remoteEnvironments.TryGetValue(environmentId, out var remoteEnvironment))
            {
                remoteEnvironment.Update(ipAddress, port, user, pass);
                LatestServer = remoteEnvironment;
                return;
            }

            var remoteEnvironmentInstance = RemoteEnvironment.Create(ipAddress, port, user, pass, LatestServer.Name);

            this.remoteEnvironments.Add(environmentId, remoteEnvironmentInstance);
            persistencyEnvironment.AddSavingContext(remoteEnvironmentInstance);
            LatestServer = remoteEnvironmentInstance;
        }

        /// <summary>
        /// Works like the four-argument overload but also applies the timeout; for a known IP the
        /// name argument is ignored, because RemoteEnvironment.Update takes no name.
        /// </summary>
        public void Update(IPAddress ipAddress, int port, string user, string pass, string name, int timeout)
        {
            var environmentId = ipAddress.ToString();
            if (this.remoteEnvironments.TryGetValue(environmentId, out var remoteEnvironment))
            {
                remoteEnvironment.Update(ipAddress, port, user, pass, timeout);
                LatestServer = remoteEnvironment;
                return;
            }

            var remoteEnvironmentInstance = RemoteEnvironment.Create(ipAddress, port, user, pass, name, timeout);

            this.remoteEnvironments.Add(environmentId, remoteEnvironmentInstance);
            persistencyEnvironment.AddSavingContext(remoteEnvironmentInstance);
            LatestServer = remoteEnvironmentInstance;
        }

        /// <summary>
        /// Local or Server picks which latest environment becomes current, and any other value
        /// leaves CurrentConnectionId as it was. CurrentRemoteId always follows LatestServer, so
        /// repositories stay on the server even when saving locally.
        /// </summary>
        public void UpdateConnection(ConnectionStrategy connection)
        {
            if (connection == ConnectionStrategy.Local)
            {
                CurrentConnectionId = LatestLocal.EnvironmentId;
            }

            if (connection == ConnectionStrategy.Server)
            {
                CurrentConnectionId = LatestServer.EnvironmentId;
            }

            Connection = connection;
            CurrentRemoteId = LatestServer.EnvironmentId;
        }

        public void UpdateProjectContext(Guid projectId)
        {
            // Only raises SavingContextChanged; no environment or id changes here.
            OnSavingContextChanged(projectId);
        }

        public RemoteEnvironment GetRemoteEnvironment(string environmentId)
        {
            // Throws KeyNotFoundException for an id that was never registered.
            return remoteEnvironments[environmentId];
        }

        /// <summary>
        /// Picks the summary kind by lookup. An id found among the remote environments gives a
        /// server summary and fullLocalPath is dropped; otherwise the id must be a registered local
        /// path. CurrentConnectionId must be set first, because Dictionary rejects a null key.
        /// </summary>
        public ProjectSummary CreateSummary(Guid projectId, string projectName, string fullLocalPath, DateTime lastAccessTime)
        {
            if (remoteEnvironments.TryGetValue(CurrentConnectionId, out var remoteEnvironment))
            {
                return remoteEnvironment.CreateSummary(projectId, projectName, lastAccessTime);
            }

            return localEnvironments[CurrentConnectionId].CreateSummary(projectId, projectName, fullLocalPath, lastAccessTime);
        }

        internal void SetCurrentConnection(ConnectionStrategy connection, string connectionId)
        {
            Connection = connection;
            CurrentConnectionId = connectionId;
        }

        /// <summary>
        /// Points both the saving target and the repository source at one remote id and sets
        /// Connection to Server.
        /// </summary>
        internal void SetCurrentRemoteId(string remoteEnvironmentId)
        {
            Connection = ConnectionStrategy.Server;
            CurrentConnectionId = remoteEnvironmentId;
            CurrentRemoteId = remoteEnvironmentId;
        }

        internal ISavingContext GetCurrentContext()
        {
            return persistencyEnvironment.GetContext(CurrentConnectionId);
        }

        internal ISavingContext GetContext(string connectionId)
        {
            return persistencyEnvironment.GetContext(connectionId);
        }

        /// <summary>
        /// Resolves by CurrentRemoteId, not CurrentConnectionId, so a local connection still gets
        /// the server repositories.
        /// </summary>
        internal DatabaseRepositories GetCurrentRepositories()
        {
            return persistencyEnvironment.GetRepositories(CurrentRemoteId);
        }

        internal DatabaseRepositories GetRepositories(string remoteEnvironmentId)
        {
            return persistencyEnvironment.GetRepositories(remoteEnvironmentId);
        }

        internal SavingContextSummary GetSavingSummary()
        {
            // Snapshot for SavingContextSummary.SetConnectionChanged, which compares its id with
            // an earlier snapshot.
            return new SavingContextSummary(Connection, CurrentConnectionId, persistencyEnvironment.GetRepositories(CurrentRemoteId));
        }

        private void OnSavingContextChanged(Guid projectId)
        {
            SavingContextChanged?.Invoke(this, new SavingContextChangedEventArgs(projectId));
        }
    }
}
