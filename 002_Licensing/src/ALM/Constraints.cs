/*
 * Holds license settings shared by the whole process in static properties. DefaultLicense,
 * AvailableLicenses and Lite stay null until the two setters run, so lookups and the parameterless
 * LicenseKey constructor depend on that setup happening first.
 */
using System.Collections.Generic;
using System.Linq;

namespace Licensing.ALM
{
    /// <summary>
    /// Constant values.
    /// </summary>
    internal static class Constraints
    {
        internal const int MaxExpirationDays = 365;

        internal static LicenseDescription DefaultLicense { get; private set; }

        internal static List<LicenseDescription> AvailableLicenses { get; private set; }

        internal static LicenseDescription Lite { get; private set; }

        internal static void SetDefaultLicense(LicenseDescription defaultLicense)
        {
            DefaultLicense = defaultLicense;
        }

        internal static void SetAvailableLicenses(IEnumerable<LicenseDescription> licenses, LicenseDescription liteLicense)
        {
            // ToList copies the sequence, so later changes to the caller's collection don't reach
            // this list.
            AvailableLicenses = licenses.ToList();
            Lite = liteLicense;
        }
    }
}
