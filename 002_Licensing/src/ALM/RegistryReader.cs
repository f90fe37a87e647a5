/*
 * Builds a LicenseKey from the company, serial number and software key values stored under the
 * license path in the 32-bit view of the local machine registry. When that key is absent or its
 * values fail validation, a default LicenseKey is returned instead.
 */
using Microsoft.Win32;

namespace Licensing.ALM
{
    /// <summary>
    /// Registry data reader implementation.
    /// </summary>
    internal class RegistryReader : ILicenseReader
    {
        /// <summary>
        /// Loads a license back from the registry.
        /// </summary>
        /// <returns>The license object.</returns>
        public object Load()
        {
            // This is built outside the try, so a missing default license raises
            // VeltebexLicenseException straight to the caller.
            var license = new LicenseKey();

            try
            {
                using (var localKey = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry32))
                {
                    var licenseRegistryPath = AlmRegistries.GetLicenseRegistryPath(LicensingContext.ApplicationName);
                    using (var subKey = localKey.OpenSubKey(licenseRegistryPath))
                    {
                        if (subKey != null)
                        {
                            var company = subKey.GetValue("CompanyName") as string;
                            var serialNumber = subKey.GetValue("SerialNumber") as string;
                            // A missing or non-string value becomes null, which the LicenseKey
                            // setters reject as missing information.
                            var softwareKey = subKey.GetValue("SoftwareKey") as string;

                            try
                            {
                                license = new LicenseKey(company, serialNumber, softwareKey);
                            }
                            catch (VeltebexInvalidLicenseKeyException)
                            {
                                license = new LicenseKey();
                            }
                        }
                    }
                }
            }
            catch (VeltebexInvalidLicenseKeyException)
            {
            }

            return license;
        }
    }
}
