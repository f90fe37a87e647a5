using System.Collections.Generic;

namespace Licensing.WLM
{
    /// <summary>
    /// Static store for what WlmService.Initialize builds: the default license, the
    /// code-to-description map and the Lite entry. LicenseKey constructors read these, so they must
    /// be filled before any key is made; until then every property is null.
    /// </summary>
    static class Constraints
    {
        internal const int MaxExpirationDays = 365;

        internal static LicenseDescription DefaultLicense
        {
            get;
            private set;
        }

        internal static Dictionary<uint, LicenseDescription> AvailableLicenses
        {
            get;
            private set;
        }

        internal static LicenseDescription Lite
        {
            get;
            private set;
        }

        internal static void SetDefaultLicense(LicenseDescription defaultLicense)
        {
            DefaultLicense = defaultLicense;
        }

        internal static void SetAvailableLicenses(Dictionary<uint, LicenseDescription> licenses, LicenseDescription liteLicense)
        {
            AvailableLicenses = licenses;
            Lite = liteLicense;
        }
    }
}
