using System;
using System.Collections.ObjectModel;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Json;
using System.Security;
using System.Windows;
using Architect.BaseObjects.Options;
using Architect.CustomControls;
using Architect.Dialogs;
using Architect.Properties;
using DataManagement;
using DataManagement.Security;

namespace Architect
{
    /// <summary>
    /// Represents the configuration used in <see cref="ArchitectApplication"/>.
    /// </summary>
    public class ApplicationConfiguration
    {
        #region Fields
        /// <summary>
        /// The default extension for Architect projects.
        /// </summary>
        public const string DefaultProjectExtension = ".projarch";

        /// <summary>
        /// The default extension for Architect objects.
        /// </summary>
        public const string DefaultObjectExtension = ".objarch";

        /// <summary>
        /// The file name used for system settings.
        /// </summary>
        private const string SystemSettingsFileName = "ApplicationConfiguration.setarch";

        /// <summary>
        /// The file name used for user settings.
        /// </summary>
        private const string UserSettingsFileName = "UserConfiguration.setarch";

        /// <summary>
        /// The max number of recent projects to keep.
        /// </summary>
        private const int MaxRecentProjects = 5;

        /// <summary>
        /// The instance of this class.
        /// </summary>
        private static ApplicationConfiguration instance;

        /// <summary>
        /// The current database connection context.
        /// </summary>
        private ConnectionContext connectionContext;

        /// <summary>
        /// Holds the identification of the application when started.
        /// </summary>
        private readonly ApplicationIdentification applicationIdentification = new ApplicationIdentification();

        /// <summary>
        /// The collection of recent projects.
        /// </summary>
        private Collection<ProjectSummary> recentProjects = new Collection<ProjectSummary>();
        #endregion Fields

        #region Constructors
        /// <summary>
        /// Initializes a new instance of the <see cref="ApplicationConfiguration"/> class and loads the stored settings.
        /// </summary>
        public ApplicationConfiguration()
        {
            // Property initializers have already run here, so every default stays in place for a
            // settings file that is missing; Load only overwrites what it actually reads.
            Load();
        }
        #endregion Constructors

        #region Properties
        /// <summary>
        /// Gets the instance of this class.
        /// </summary>        
        public static ApplicationConfiguration Instance
        {
            get
            {
                // Created on first access, which also reads both settings files through the
                // constructor.
                if (instance == null)
                {
                    instance = new ApplicationConfiguration();
                }

                return instance;
            }
        }

        /// <summary>
        /// Gets the collection of recent projects.
        /// </summary>
        public Collection<ProjectSummary> RecentProjects => recentProjects;

        /// <summary>
        /// Gets or sets whether the application is opened for the first time.
        /// </summary>
        public bool FirstTimeOpened { get; set; }

        /// <summary>
        /// Gets or sets the <see cref="ConnectionStrategy"/> currently used by application.
        /// </summary>
        public ConnectionStrategy Connection { get; set; } = default;

        /// <summary>
        /// Read from the user settings file and handed to ProjectViewsSettings in Initialize; Save
        /// stores the value held by ProjectViewsSettings, not this property.
        /// </summary>
        public System.Windows.HorizontalAlignment ArchitectureItemsAlignment { get; set; } = HorizontalAlignment.Center;

        /// <summary>
        /// Follows the same load and save path as ArchitectureItemsAlignment.
        /// </summary>
        public ItemsSize TopologyItemsSize { get; set; } = ItemsSize.Medium;

        /// <summary>
        /// Gets the default application directory path.
        /// </summary>
        internal string DefaultProjectsPath => Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), string.Join(" ", applicationIdentification.Name, "Projects"));

        /// <summary>
        /// Gets the public directory path.
        /// </summary>
        internal string PublicDirectoryPath => Path.Combine(Directory.GetParent(Environment.GetFolderPath(Environment.SpecialFolder.CommonDocuments)).FullName, applicationIdentification.CompanyShortName, applicationIdentification.Name);

        /// <summary>
        /// Gets or sets the IP address where the database server is located.
        /// </summary>
        public string IPAddressServer { get; set; } = IPAddress.Loopback.ToString();

        /// <summary>
        /// Gets or sets the port where the database server is listening.
        /// </summary>
        public int DatabasePort { get; set; } = 5432;

        /// <summary>
        /// Gets or sets the user used by application to access the database server.
        /// </summary>
        public string DatabaseUser { get; set; } = "postgres";

        /// <summary>
        /// Gets or sets the password used by application to access the database server.
        /// </summary>
        public string DatabasePass { get; set; } = SafetyManager.GetSafe().Encrypt(GetDefaultPass());

        /// <summary>
        /// Gets or sets the path for system settings files.
        /// </summary>
        internal string SystemSettingsPath { get; set; } = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData);

        /// <summary>
        /// Gets or sets the path for user settings files.
        /// </summary>
        internal string UserSettingsPath { get; set; } = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData);

        /// <summary>
        /// Gets the system settings file path and name.
        /// </summary>
        private string SystemSettingsFilePathAndName =>
              Path.Combine(SystemSettingsPath, applicationIdentification.Name, SystemSettingsFileName);

        /// <summary>
        /// Gets the user settings file path and name.
        /// </summary>
        private string UserSettingsFilePathAndName =>
              Path.Combine(UserSettingsPath, applicationIdentification.Name, UserSettingsFileName);
        #endregion Properties

        #region SystemApplicationConfiguration
        /// <summary>
        /// Represents the current application configuration for the device.
        /// </summary>
        [DataContract]
        public class SystemApplicationConfiguration
        {
            /// <summary>
            /// DataContractJsonSerializer does not run property initializers when reading, so a
            /// member absent from the file comes back as null or zero rather than the defaults
            /// declared in this class.
            /// </summary>
            [DataMember]
            public ConnectionStrategy Connection { get; set; } = default;

            /// <summary>
            /// Gets or sets the IP address where the database server is located.
            /// </summary>
            [DataMember]
            public string IPAddressServer { get; set; } = IPAddress.Loopback.ToString();

            /// <summary>
            /// Gets or sets the port where the database server is listening.
            /// </summary>
            [DataMember]
            public int DatabasePort { get; set; } = 5432;

            /// <summary>
            /// Gets or sets the user used by application to access the database server.
            /// </summary>
            [DataMember]
            public string DatabaseUser { get; set; } = "postgres";

            /// <summary>
            /// Gets or sets the password used by application to access the database server.
            /// </summary>
            [DataMember]
            public string DatabasePass { get; set; } = SafetyManager.GetSafe().Encrypt(GetDefaultPass());

            /// <summary>
            /// Builds the SecureString passed to Encrypt for the DatabasePass default, appending
            /// one character at a time because SecureString takes no string in its constructor.
            /// </summary>
            private static SecureString GetDefaultPass()
            {
                System.Security.SecureString result = new SecureString();
                string stringWithPassword = "<default-database-password>";

                for (int i = 0; i < stringWithPassword.Length; i++)
                {
                    char letter = stringWithPassword[i];
                    result.AppendChar(letter);
                }

                return result;
            }
        }
        #endregion SystemApplicationConfiguration

        #region UserApplicationConfiguration
        /// <summary>
        /// Represents the current application configuration for the user.
        /// </summary>
        [DataContract]
        public class UserApplicationConfiguration
        {
            /// <summary>
            /// Gets or sets the collection of recent projects.
            /// </summary>
            [DataMember]
            public Collection<ProjectSummary> RecentProjects { get; set; }

            /// <summary>
            /// Gets or sets whether the application is opened for the first time.
            /// </summary>
            [DataMember]
            public bool FirstTimeOpened { get; set; }

            /// <summary>
            /// Enums are stored as numbers; a file without this member yields the enum's zero
            /// value, not Center.
            /// </summary>
            [DataMember]
            public System.Windows.HorizontalAlignment ArchitectureItemsAlignment { get; set; } = HorizontalAlignment.Center;

            /// <summary>
            /// Likewise, a missing member yields the zero value of ItemsSize, not Medium.
            /// </summary>
            [DataMember]
            public ItemsSize TopologyItemsSize { get; set; } = ItemsSize.Medium;
        }
        #endregion UserApplicationConfiguration

        #region Methods
        /// <summary>
        /// Syncronizes the propreties of two given objects.
        /// </summary>
        internal static void SyncMatchingProprieties(object source, object target)
        {
            // Null on either side is a no-op rather than an error.
            if (source is null || target is null)
            {
                return;
            }

            // Only public instance properties are matched, by exact case-sensitive name. Indexers
            // are excluded because reading them would need index arguments.
            var sourceProperties = source.GetType().GetProperties()
                .Where(property => property.CanRead && property.GetIndexParameters().Length == 0)
                .ToDictionary(property => property.Name, property => property, StringComparer.Ordinal);

            // Read-only properties on the target, such as RecentProjects on this class, are never
            // written.
            var targetProperties = target.GetType().GetProperties()
                .Where(property => property.CanWrite && property.GetIndexParameters().Length == 0);

            foreach (var targetProperty in targetProperties)
            {
                if (!sourceProperties.TryGetValue(targetProperty.Name, out var sourceProperty))
                {
                    continue;
                }

                // A type mismatch is skipped instead of throwing; a string source is not copied
                // into an int target of the same name.
                if (!targetProperty.PropertyType.IsAssignableFrom(sourceProperty.PropertyType))
                {
                    continue;
                }

                // Values are assigned as they are, so a reference-type value ends up shared by
                // source and target.
                var sourceValue = sourceProperty.GetValue(source);
                targetProperty.SetValue(target, sourceValue);
            }
        }

        /// <summary>
        /// Adding a project to recent as. Will not add the project if a project with a same name already exist
        /// Will change the order only
        /// </summary>
        /// <param name="projectId">The id of the project.</param>
        /// <param name="projectPathAndName">The path and name of the project.</param>
        internal void AddToRecentProjects(Guid projectId, string projectName, string projectPathAndName)
        {
            // Requires Initialize to have set connectionContext.
            ProjectSummary newRecentProject = connectionContext.CreateSummary(projectId, projectName, projectPathAndName, DateTime.Now);
            // Entries are matched by name only, ignoring case; the id and path of an existing
            // entry are replaced by the new ones.
            ProjectSummary related = recentProjects.FirstOrDefault(recent => projectName.Equals(recent.ProjectName, StringComparison.OrdinalIgnoreCase));

            if (related != null)
            {
                recentProjects.Remove(related);
            }
            else
            {
                // The list is kept newest-first, so index MaxRecentProjects - 1 is the oldest
                // entry. Example: [A,B,C,D,E] plus F removes E, appends F, and reordering gives
                // [F,A,B,C,D].
                if (recentProjects.Count == MaxRecentProjects)
                {
                    recentProjects.RemoveAt(MaxRecentProjects - 1);
                }
            }

            // Appended at the end; ReorderRecentProjects then moves it to the front.
            recentProjects.Add(newRecentProject);

            ReorderRecentProjects();
            // Every addition is written at once, rewriting both settings files.
            Save();
        }

        /// <summary>
        /// Initializes this instance.
        /// </summary>
        internal void Initialize()
        {
            // Example: CompanyShortName "Co" and Name "App" give "co_app_dbv2".
            string databaseName = string.Format(CultureInfo.InvariantCulture,
                "{0}_{1}_dbv2", applicationIdentification.CompanyShortName.ToLower(CultureInfo.CurrentCulture),
                applicationIdentification.Name.ToLower(CultureInfo.CurrentCulture));

            ProjectViewsSettings.Instance.Initialize(ArchitectureItemsAlignment, TopologyItemsSize);
            // IPAddress.Parse throws FormatException when IPAddressServer holds a host name
            // instead of a literal address.
            DataManagement.ConnectionContext.Initialize(
               DefaultProjectsPath, DefaultProjectExtension, DefaultObjectExtension,
               IPAddress.Parse(IPAddressServer), DatabasePort, DatabaseUser, DatabasePass, databaseName);

            // GetCurrent is used only after the Initialize call above has configured the context.
            connectionContext = DataManagement.ConnectionContext.GetCurrent();
            connectionContext.UpdateConnection(this.Connection);
        }

        /// <summary>
        /// Creates a new projects directory.
        /// </summary>
        internal void CreateProjectsDirectory()
        {
            if (!Directory.Exists(this.DefaultProjectsPath))
            {
                Directory.CreateDirectory(this.DefaultProjectsPath).Refresh();
            }
        }
        #endregion Methods

        #region Load /Save
        /// <summary>
        /// Saves the current configuration.
        /// </summary>
        internal void Save()
        {
            string systemSettingsDirectory = Path.GetDirectoryName(SystemSettingsFilePathAndName);
            string userSettingsDirectory = Path.GetDirectoryName(UserSettingsFilePathAndName);

            // This folder lies under CommonApplicationData, shared by all accounts; granting
            // Modify to Everyone when creating it lets other users rewrite the file. An existing
            // folder keeps its permissions.
            if (!Directory.Exists(systemSettingsDirectory))
            {
                var directory = Directory.CreateDirectory(systemSettingsDirectory);

                DirectoryInfo info = new DirectoryInfo(systemSettingsDirectory);
                System.Security.AccessControl.DirectorySecurity security = info.GetAccessControl();
                security.AddAccessRule(new System.Security.AccessControl.FileSystemAccessRule(
                    new System.Security.Principal.SecurityIdentifier(System.Security.Principal.WellKnownSidType.WorldSid, null),
                    System.Security.AccessControl.FileSystemRights.Modify,
                    System.Security.AccessControl.InheritanceFlags.ContainerInherit | System.Security.AccessControl.InheritanceFlags.ObjectInherit,
                    System.Security.AccessControl.PropagationFlags.None,
                    System.Security.AccessControl.AccessControlType.Allow));
                info.SetAccessControl(security);

                directory.Refresh();
            }


            if (!Directory.Exists(userSettingsDirectory))
            {
                Directory.CreateDirectory(userSettingsDirectory).Refresh();
            }

            // FileMode.Create truncates any previous file, so each save replaces it in full.
            using (MemoryStream stream = new MemoryStream())
            using (FileStream destination = new FileStream(SystemSettingsFilePathAndName, FileMode.Create, FileAccess.Write))
            {
                // Server values come from the connection context, not from this instance, so Save
                // requires Initialize to have run.
                var server = connectionContext.LatestServer;
                var systemSettings = new SystemApplicationConfiguration()
                {
                    Connection = connectionContext.Connection,
                    IPAddressServer = server.IPAddressServer.ToString(),
                    DatabasePort = server.Port,
                    DatabaseUser = server.User,
                    DatabasePass = server.Pass,
                };

                var currentJsonSerializer = new DataContractJsonSerializer(typeof(SystemApplicationConfiguration));
                currentJsonSerializer.WriteObject(stream, systemSettings);
                stream.Position = 0;
                stream.CopyTo(destination);

                // Copies the written values back so this instance matches the file.
                SyncMatchingProprieties(systemSettings, this);
            }

            using (MemoryStream stream = new MemoryStream())
            using (FileStream destination = new FileStream(UserSettingsFilePathAndName, FileMode.Create, FileAccess.Write))
            {
                var server = connectionContext.LatestServer;
                // Alignment and size are taken from ProjectViewsSettings so that changes made in
                // the views are what gets stored.
                var userSettings = new UserApplicationConfiguration()
                {
                    ArchitectureItemsAlignment = ProjectViewsSettings.Instance.ArchitectureItemsAlignment,
                    TopologyItemsSize = ProjectViewsSettings.Instance.TopologyItemsSize,
                    RecentProjects = this.RecentProjects,
                    FirstTimeOpened = this.FirstTimeOpened
                };

                var currentJsonSerializer = new DataContractJsonSerializer(typeof(UserApplicationConfiguration));
                currentJsonSerializer.WriteObject(stream, userSettings);
                stream.Position = 0;
                stream.CopyTo(destination);

                SyncMatchingProprieties(userSettings, this);
            }
        }

        /// <summary>
        /// Loads the configuration.
        /// </summary>
        internal void Load()
        {
            string systemSettingsPath = this.SystemSettingsFilePathAndName;
            string userSettingsPath = this.UserSettingsFilePathAndName;

            // Each file has its own try block, so an unreadable system file does not stop the user
            // file from loading. Only SerializationException is handled; other errors reach the
            // caller.
            try
            {
                if (File.Exists(systemSettingsPath))
                {
                    using (MemoryStream stream = new MemoryStream())
                    using (FileStream source = new FileStream(systemSettingsPath, FileMode.Open, FileAccess.Read))
                    {
                        byte[] bytes = new byte[source.Length];
                        source.Read(bytes, 0, (int)source.Length);
                        stream.Write(bytes, 0, (int)source.Length);

                        stream.Position = 0;
                        var currentJsonSerializer = new DataContractJsonSerializer(typeof(SystemApplicationConfiguration));
                        var systemSettings = (SystemApplicationConfiguration)currentJsonSerializer.ReadObject(stream);

                        // Values absent from the file arrive here as null or zero, not as the
                        // declared defaults.
                        Connection = systemSettings.Connection;
                        IPAddressServer = systemSettings.IPAddressServer;
                        DatabasePort = systemSettings.DatabasePort;
                        DatabaseUser = systemSettings.DatabaseUser;
                        DatabasePass = systemSettings.DatabasePass;

                        SyncMatchingProprieties(systemSettings, this);
                    }
                }

            }
            catch (SerializationException exception)
            {
                // The unreadable file is deleted so the next start falls back to defaults instead
                // of failing again.
                CustomMessageBox.Show(Resources.ArchitectApplication_GetConfigurationError + Environment.NewLine + Resources.Shared_Details + Environment.NewLine + exception.Message);
                File.Delete(systemSettingsPath);
            }

            try
            {
                if (File.Exists(userSettingsPath))
                {
                    using (MemoryStream stream = new MemoryStream())
                    using (FileStream source = new FileStream(userSettingsPath, FileMode.Open, FileAccess.Read))
                    {
                        byte[] bytes = new byte[source.Length];
                        source.Read(bytes, 0, (int)source.Length);
                        stream.Write(bytes, 0, (int)source.Length);

                        stream.Position = 0;
                        var currentJsonSerializer = new DataContractJsonSerializer(typeof(UserApplicationConfiguration));
                        var userSettings = (UserApplicationConfiguration)currentJsonSerializer.ReadObject(stream);

                        ArchitectureItemsAlignment = userSettings.ArchitectureItemsAlignment;
                        TopologyItemsSize = userSettings.TopologyItemsSize;
                        FirstTimeOpened = userSettings.FirstTimeOpened;
                        // RecentProjects has no setter, so SyncMatchingProprieties below cannot
                        // replace the list; this is the only place it is loaded, and a missing
                        // list keeps the current empty one.
                        recentProjects = userSettings.RecentProjects ?? recentProjects;

                        SyncMatchingProprieties(userSettings, this);
                    }
                }
            }
            catch (SerializationException exception)
            {
                CustomMessageBox.Show(Resources.ArchitectApplication_GetConfigurationError + Environment.NewLine + Resources.Shared_Details + Environment.NewLine + exception.Message);
                File.Delete(userSettingsPath);
            }
        }
        #endregion Save/Load

        #region ConnectivitySettings
        /// <summary>
        /// Gets the default password used to access the Architect database.
        /// </summary>
        private static SecureString GetDefaultPass()
        {
            System.Security.SecureString result = new SecureString();
            string stringWithPassword = "<default-database-password>";

            for (int i = 0; i < stringWithPassword.Length; i++)
            {
                char letter = stringWithPassword[i];
                result.AppendChar(letter);
            }

            return result;
        }
        #endregion ConnectivitySettings

        #region Misc
        /// <summary>
        /// Ensure the latest project accessed is at the top of the recent projects list.
        /// </summary>        
        private void ReorderRecentProjects()
        {
            // Moves the last item to the front and keeps the rest in order: [A,B,C,F] becomes
            // [F,A,B,C]. Last throws on an empty list, so this runs only right after an Add.
            Collection<ProjectSummary> sorted = new Collection<ProjectSummary>();
            sorted.Add(recentProjects.Last());

            foreach (var recent in recentProjects.Take(recentProjects.Count - 1))
            {
                sorted.Add(recent);
            }

            // A new collection replaces the old one, so references taken earlier from
            // RecentProjects keep the old order.
            recentProjects = sorted;
        }
        #endregion Misc


    }
}
