using System.Globalization;

namespace Licensing.ALM
{
    /// <summary>
    /// Product registry paths.
    /// </summary>
    internal static class AlmRegistries
    {
        /// <summary>
        /// The license registry path.
        /// </summary>
        private const string LicenseRegistryPathPattern = @"Software\{0}\{1}\License";

        /// <summary>
        /// Gets the license registry path.
        /// </summary>
        /// <param name="applicationName">The name of the application.</param>
        /// <returns>The license registry path.</returns>
        internal static string GetLicenseRegistryPath(string applicationName)
        {
            // Invariant culture keeps the path independent of the user's locale. With company "X"
            // and application "Y" the path is Software\X\Y\License, which RegistryReader opens.
            return string.Format(CultureInfo.InvariantCulture, LicenseRegistryPathPattern, LicensingContext.CompanyName, applicationName);
        }
    }
}
