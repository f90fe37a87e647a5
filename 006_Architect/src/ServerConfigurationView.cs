using System;
using System.ComponentModel;
using System.Globalization;
using System.Net;
using System.Security;

using Architect.BaseObjects.TcpNetwork;
using Architect.Dialogs;
using Architect.Properties;

using DataManagement;
using DataManagement.CommonData;
using DataManagement.Security;

namespace Architect
{
    /// <summary> A view for the server's configuration in the user interface. </summary>
    public class ServerConfigurationView : INotifyPropertyChanged, IDisposable
    {
        #region Instances

        /// <summary>
        /// Created on the first access to Instance.
        /// </summary>
        private static ServerConfigurationView instance;

        /// <summary> Retrieves the current singleton instance. </summary>
        public static ServerConfigurationView Instance => instance ?? (instance = new ServerConfigurationView());
        #endregion

        #region Properties
        private readonly ApplicationIdentification applicationIdentification = new ApplicationIdentification();

        private VerifiableIPValue serverIP = null;

        /// <summary> Retrieves or stores the server IP value for its view. </summary>
        public VerifiableIPValue ServerIP
        {
            // Created on first read, so bindings never receive a null value.
            get => serverIP ?? (serverIP = new VerifiableIPValue());
            set
            {
                serverIP = value;
                // Any change to the connection data invalidates the previous test result.
                IsTested = false;
                OnPropertyChanged(nameof(ServerIP));
            }
        }

        private VerifiableTcpPortValue serverPort = null;

        /// <summary> Retrieves or stores the server Port value for its view. </summary>
        public VerifiableTcpPortValue ServerPort
        {
            get => serverPort ?? (serverPort = new VerifiableTcpPortValue());
            set
            {
                serverPort = value;
                IsTested = false;
                OnPropertyChanged(nameof(ServerPort));
            }
        }

        private string serverUser = null;

        /// <summary> Retrieves or stores the server User value for its view. </summary>
        public string ServerUser
        {
            get => serverUser;
            set
            {
                serverUser = value;
                IsTested = false;
                OnPropertyChanged(nameof(ServerUser));
            }
        }

        private bool isValid;

        /// <summary> Retrieves or stores whether the data provided for the server is valid. </summary>
        public bool IsValid
        {
            get => isValid;
            set
            {
                isValid = value;
                OnPropertyChanged(nameof(IsValid));
            }
        }

        /// <summary> Stores the secure password for the server in order to attempt connecting or saving; 
        /// this property does not rely on a binding since <see cref="System.Windows.Controls.PasswordBox.Password"/> is not a dependency property. </summary>
        public SecureString SecureServerPassword
        {
            get => secureServerPassword;
            set
            {
                secureServerPassword = value;
                // No change notification is raised, because this property is set from code rather
                // than bound.
                IsTested = false;
            }
        }

        private bool isTesting;

        /// <summary> Retrieves or stores whether the connection testing is currently in progress. </summary>
        public bool IsTesting
        {
            get => isTesting;
            set
            {
                isTesting = value;
                OnPropertyChanged(nameof(IsTesting));
            }
        }

        private bool isTested;

        /// <summary> Retrieves or stores whether the connection testing was performed for the current configuration. </summary>
        public bool IsTested
        {
            get => isTested;
            set
            {
                isTested = value;
                OnPropertyChanged(nameof(IsTested));
            }
        }
        #endregion

        #region Behaviors

        /// <summary> Resets the values to view for the server under its settings. </summary>
        public void ResetView()
        {
            ApplicationConfiguration configuration = ApplicationConfiguration.Instance;
            ServerIP.Value = configuration.IPAddressServer;
            ServerPort.Value = configuration.DatabasePort.ToString(provider: CultureInfo.InvariantCulture);
            ServerUser = configuration.DatabaseUser;
            SecureServerPassword = SafetyManager.GetSafe().Decrypt(configuration.DatabasePass);
        }

        /// <summary> Asynchronously test the connection attempting to connect with the the server's IP and its full connection string. </summary>
        internal void TestConnectionAsync()
        {
            if (IsTesting)
            {
                return;
            }

            AsyncProvider.Run(TestConnection);
        }

        /// <summary> Asynchronously updates the server's connection data following its IP, database user and encrypted password. </summary>
        internal void SaveAndConnect()
        {
            if (IsTesting)
            {
                return;
            }

            // Normalized on the calling thread before the background work parses it.
            ServerIP.Value = TcpVerifier.RemoveLeadingZeros(ServerIP.Value);

            // Written by TryParseServerIP inside the background action and read there by Update.
            IPAddress ipAddress = null;

            AsyncProvider.Run(() =>
            {
                // If the IP does not parse, nothing is saved and no connection is attempted.
                if (TryParseServerIP())
                {
                    // The port field holds only a number up to 65535 (VerifiableTcpPortValue), so
                    // int.Parse cannot throw here. The password is stored only in encrypted form.
                    ConnectionContext.GetCurrent().Update(ipAddress, int.Parse(ServerPort.Value, provider: CultureInfo.InvariantCulture), ServerUser, SafetyManager.GetSafe().Encrypt(SecureServerPassword));

                    // Saved before TryConnectLocal, which connects using the configuration.
                    ApplicationConfiguration.Instance.Save();

                    // From configuration, attempt a manual connection in order to search for the server
                    ConnectionManager.Instance.TryConnectLocal();

                    // Runs the full test synchronously on this worker and uses its IsValid result.
                    if (DoesSaveAndConnect())
                    {
                        // From input, attempt a manual connection since the remote database may not exist locally
                        ConnectionManager.Instance.TryConnectServer();
                    }
                }
            });

            bool TryParseServerIP()
            {
                return IPAddress.TryParse(ServerIP.Value, out ipAddress);
            }

            bool DoesSaveAndConnect()
            {
                TestConnection();
                return IsValid;
            }
        }
        #endregion

        #region PropertyChanged.INotifyPropertyChanged

        /// <summary> Occurs when at least one of <see cref="ServerConfigurationView"/>'s value is changed. It is ensured to be invoked in the UI's thread. </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary> Notifies all of the provided property's change to the connected <see cref="ServerConfigurationView"/>. It is ensured to be invoked in the UI's thread. </summary>
        /// <param name="propertyName"> <see cref="string"/> The notified property's name. </param>
        protected void OnPropertyChanged(string propertyName)
        {
            // Setters run on AsyncProvider workers, so notifications are marshalled to the UI
            // thread for WPF bindings.
            AsyncProvider.RunInUIThread(() => { PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName)); });
        }
        #endregion

        #region Disposable
        private SecureString secureServerPassword = new SecureString();

        /// <summary> Disposes the current server configuration view. </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary> Disposes the server configuration view's <see cref="System.Security.SecureString"/> property. </summary>
        /// <param name="dispose"> Whether the <see cref="SecureServerPassword"/> resource should be disposed. </param>
        protected virtual void Dispose(bool dispose)
        {
            if (dispose)
            {
                // Only the password currently held is disposed.
                secureServerPassword.Dispose();
            }
        }
        #endregion

        #region View

        private void TestConnection()
        {
            // IsTesting is set first so that TestConnectionAsync and SaveAndConnect ignore new
            // requests while this test runs.
            IsTesting = true;
            try
            {
                IsTested = false;
                ServerIP.Value = TcpVerifier.RemoveLeadingZeros(ServerIP.Value);

                // An IP that does not parse leaves the result false without any connection attempt.
                bool isValidConnection = false;

                if (IPAddress.TryParse(ServerIP.Value, out IPAddress ipAddress))
                {
                    ConnectionAdapter connection = new ConnectionAdapter();
                    connection.DataHandlingError += ServerConnection_DataHandlingError;
                    isValidConnection = connection.TestConnection(serverAddress: ipAddress, port: int.Parse(ServerPort.Value, provider: CultureInfo.InvariantCulture), ServerUser, pass: SafetyManager.GetSafe().Encrypt(SecureServerPassword));
                }

                // IsValid is set before IsTested and IsTesting change, so the result is already in
                // place when the test is flagged as done.
                IsValid = isValidConnection;
                IsTested = true;
            }
            finally
            {
                // Also after a failed test, so that later tests and saves are not ignored.
                IsTesting = false;
            }
        }

        private void ServerConnection_DataHandlingError(object sender, DataHandlingErrorEventArgs e)
        {
            // Errors raised by the test connection are shown to the user as a warning box.
            CustomMessageBox.Show(messageBoxText: e.Message, applicationIdentification.Name, messageBoxDetail: e.Details, icon: System.Windows.MessageBoxImage.Exclamation, button: System.Windows.MessageBoxButton.OK);
        }
        #endregion
    }
}
