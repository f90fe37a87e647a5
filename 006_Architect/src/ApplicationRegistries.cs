using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Microsoft.Win32;

namespace Architect
{
    /// <summary>
    /// Defines accesors and methods to get information from registries.
    /// </summary>
    internal static class ApplicationRegistries
    {
        /// <summary>
        /// Represents registry for configuration with {0} for company name, and {1} for application name.
        /// </summary>
        private const string ConfigurationRegistryPathPattern = @"Software\{0}\{1}\Configuration";

        /// <summary>
        /// Represents application paths key path.
        /// </summary>
        private const string AppPathsKeyPath = @"Software\Microsoft\Windows\CurrentVersion\App Paths";

        /// <summary>
        /// Gets installed applications paths.
        /// </summary>
        internal static IEnumerable<ApplicationPath> InstalledApplicationPaths
        {
            get
            {
                // As an iterator, the App Paths key is opened on first enumeration and stays open
                // until enumeration ends or is disposed; FirstOrDefault disposes it early.
                using (var appPathsKey = Registry.LocalMachine.OpenSubKey(ApplicationRegistries.AppPathsKeyPath))
                {
                    var appNames = appPathsKey.GetSubKeyNames();

                    foreach (var name in appNames)
                    {
                        using (var applicationKey = appPathsKey.OpenSubKey(name))
                        {
                            // Path is the key's unnamed default value, or null when that value is
                            // absent.
                            var applicationPath = new ApplicationPath
                            {
                                Name = name,
                                Path = applicationKey.GetValue(string.Empty)?.ToString()
                            };

                            yield return applicationPath;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Gets the installed application path filtered by short application name.
        /// </summary>
        internal static string GetInstalledApplicationPath(string applicationShortName)
        {
            // Takes the first match in registry enumeration order; StartsWith with CurrentCulture
            // is case-sensitive. Returns null when no name matches.
            return InstalledApplicationPaths
                .Where(app => app.Name.StartsWith(applicationShortName, StringComparison.CurrentCulture))
                .FirstOrDefault()?.Path;
        }

        /// <summary>
        /// Gets the configuration registry path given an application name
        /// </summary>        
        internal static string GetConfigurationRegistryPath(string applicationName) =>
            string.Format(CultureInfo.InvariantCulture,
                ApplicationRegistries.ConfigurationRegistryPathPattern,
                ArchitectApplication.Instance.ApplicationIdentification.CompanyName,
                applicationName);
    }
}
