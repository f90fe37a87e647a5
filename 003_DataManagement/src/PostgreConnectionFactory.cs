/*
 * Builds unopened Npgsql connections for one remote environment. It reads host, port, user,
 * password, name and timeout at each call, so changes made through RemoteEnvironment.Update apply
 * to the next connection. The stored password is decrypted to a SecureString and copied to an
 * unmanaged BSTR to build the connection string; that BSTR is zeroed and freed in finally even if
 * building fails. Callers own and dispose the returned connection.
 */
using DataManagement.Security;
using Npgsql;
using System.Runtime.InteropServices;

namespace DataManagement
{
    internal class PostgreConnectionFactory
    {
        private readonly RemoteEnvironment environment;

        internal PostgreConnectionFactory(RemoteEnvironment environment)
        {
            this.environment = environment;
        }

        internal NpgsqlConnection Create()
        {
            return Create(environment.Name);
        }

        internal NpgsqlConnection Create(string databaseName)
        {
            var securePass = SafetyManager.GetSafe().Decrypt(environment.Pass);
            var passPtr = Marshal.SecureStringToBSTR(securePass);
            try
            {
                return new NpgsqlConnection(
                        new NpgsqlConnectionStringBuilder
                        {
                            Host = environment.IPAddressServer.ToString(),
                            Port = environment.Port,
                            Username = environment.User,
                            Password = Marshal.PtrToStringUni(passPtr),
                            Database = databaseName,
                            Timeout = environment.Timeout
                        }
                        .ToString());
            }
            finally
            {
                Marshal.ZeroFreeBSTR(passPtr);
            }
        }
    }
}
