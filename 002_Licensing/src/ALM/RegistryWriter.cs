/*
 * Saves a license by running a registration program from the application's base directory, passing
 * the software key, serial number and company name as quoted command-line arguments. Run waits
 * about three seconds and kills the process if it is still running. It turns that timeout, a
 * nonzero exit code or a Win32Exception from starting the program into VeltebexLicenseException.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Security;
using System.Text;
using System.Threading;

namespace Licensing.ALM
{
    /// <summary>
    /// Registry writer implementation.
    /// </summary>
    internal class RegistryWriter : ILicenseWriter
    {
        /// <summary>
        /// Saves the license object.
        /// </summary>
        /// <param name="license">The license to be saved.</param>
        [SecurityCritical]
        public void Save(object license)
        {
            // Any object that isn't a LicenseKey, including null, is ignored without error.
            var licenseToSave = license as LicenseKey;
            if (licenseToSave != null)
            {
                RegisterProducts.Run(
                    licenseToSave.SoftwareKey,
                    licenseToSave.SerialNumber,
                    licenseToSave.CompanyName);
            }
        }

        /// <summary>
        /// Calls the product registering.
        /// </summary>
        private static class RegisterProducts
        {
            private const string ApplicationName = "regproducts.exe";
            private const string CommandName = "/instlic";

            /// <summary>
            /// Executes the product registering.
            /// </summary>
            /// <param name="args">The product registration arguments.</param>
            [SecurityCritical]
            internal static void Run(params string[] args)
            {
                var textBuilder = new StringBuilder();

                // Arguments go out in this order: command, application name, software key, serial
                // number, the license's company name, then LicensingContext.CompanyName, each
                // followed by a space.
                textBuilder.Append(QuoteArgument(CommandName)).Append(' ');
                textBuilder.Append(QuoteArgument(LicensingContext.ApplicationName)).Append(' ');

                foreach (var arg in args)
                {
                    textBuilder.Append(QuoteArgument(arg)).Append(' ');
                }

                textBuilder.Append(QuoteArgument(LicensingContext.CompanyName)).Append(' ');

                var applicationPath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, ApplicationName);

                try
                {
                    var process = Process.Start(applicationPath, textBuilder.ToString());

                    var timesTried = 0;
                    // The post-increment allows at most three one-second sleeps: timesTried is 0,
                    // 1 and 2 before each sleep, and the loop stops when it reaches 3.
                    while (!process.HasExited && timesTried++ < 3)
                    {
                        Thread.Sleep(1000);
                    }

                    if (!process.HasExited)
                    {
                        process.Kill();
                        throw new VeltebexLicenseException();
                    }

                    if (process.ExitCode != 0)
                    {
                        throw new VeltebexLicenseException();
                    }
                }
                catch (Win32Exception)
                {
                    throw new VeltebexLicenseException();
                }
            }

            /// <summary>
            /// Wraps a value in double quotes so Windows argument parsing reads it back unchanged;
            /// null becomes an empty quoted argument.
            /// </summary>
            private static string QuoteArgument(string value)
            {
                var builder = new StringBuilder("\"");
                var backslashes = 0;

                foreach (var character in value ?? string.Empty)
                {
                    if (character == '\\')
                    {
                        backslashes++;
                        continue;
                    }

                    if (character == '"')
                    {
                        // Backslashes right before a quote are doubled and one more escapes the
                        // quote, so a\"b comes out as "a\\\"b".
                        builder.Append('\\', (backslashes * 2) + 1);
                    }
                    else
                    {
                        builder.Append('\\', backslashes);
                    }

                    builder.Append(character);
                    backslashes = 0;
                }

                // Trailing backslashes are doubled so the closing quote stays unescaped: C:\dir\
                // becomes "C:\dir\\".
                builder.Append('\\', backslashes * 2);
                builder.Append('"');
                return builder.ToString();
            }
        }
    }
}
