/*
 * Holds the address, port, credentials, database name and timeout of one PostgreSQL server;
 * PostgreConnectionFactory reads it for each connection. Only ServerAddress, Port, User and Pass
 * are data members. A deserialized copy therefore has a null name and a zero timeout, and
 * ConnectionContext supplies the name from its latest server.
 */
using System.Net;
using System.Runtime.Serialization;

namespace DataManagement
{
    [DataContract]
    public class RemoteEnvironment
    {
        /// <summary>
        /// In seconds, because the Npgsql Timeout setting it feeds is measured in seconds.
        /// </summary>
        private const int DefaultTimeout = 2;

        /// <summary>
        /// Derived from the current address, so changing IPAddressServer changes the id.
        /// </summary>
        public string EnvironmentId =>
            this.IPAddressServer.ToString();

        public IPAddress IPAddressServer { get; set; }

        [DataMember]
        public string ServerAddress
        {
            get
            {
                return IPAddressServer.ToString();
            }

            set
            {
                if (IPAddress.TryParse(value, out var ip))
                {
                    this.IPAddressServer = ip;
                }
                else
                {
                    this.IPAddressServer = IPAddress.Loopback;
                }
            }
        }

        [DataMember]
        public int Port { get; private set; }

        [DataMember]
        public string User { get; private set; }

        /// <summary>
        /// Holds the value that PostgreConnectionFactory passes to SafetyManager for decryption
        /// when it builds a connection.
        /// </summary>
        [DataMember]
        public string Pass { get; private set; }

        internal string Name { get; private set; }

        internal int Timeout { get; private set; }

        internal static RemoteEnvironment Create(IPAddress ipAddress, int port, string user, string pass, string name)
        {
            return new RemoteEnvironment
            {
                IPAddressServer = ipAddress,
                Port = port,
                User = user,
                Pass = pass,
                Name = name,
                Timeout = DefaultTimeout
            };
        }

        internal static RemoteEnvironment Create(IPAddress ipAddress, int port, string user, string pass, string name, int timeout)
        {
            return new RemoteEnvironment
            {
                IPAddressServer = ipAddress,
                Port = port,
                User = user,
                Pass = pass,
                Name = name,
                Timeout = timeout
            };
        }

        /// <summary>
        /// Leaves Name and Timeout unchanged.
        /// </summary>
        internal void Update(IPAddress ipAddress, int port, string user, string pass)
        {
            this.IPAddressServer = ipAddress;
            this.Port = port;
            this.User = user;
            this.Pass = pass;
        }

        internal void Update(IPAddress ipAddress, int port, string user, string pass, int timeout)
        {
            this.IPAddressServer = ipAddress;
            this.Port = port;
            this.User = user;
            this.Pass = pass;
            this.Timeout = timeout;
        }

        internal ProjectSummary CreateSummary(System.Guid projectId, string projectName, System.DateTime lastAccessTime)
        {
            return new ProjectSummary(
                projectId,
                projectName,
                ConnectionStrategy.Server,
                this.IPAddressServer.ToString(),
                lastAccessTime,
                this);
        }
    }
}
