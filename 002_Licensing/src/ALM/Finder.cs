using System;
using System.Globalization;
using System.Text;

namespace Licensing.ALM
{
    /// <summary>
    /// Gets values using its identifiers or vice-versa.
    /// </summary>
    internal static class Finder
    {
        /// <summary>
        /// Finds the license by an identifier.
        /// </summary>
        /// <param name="code">The license identifier code.</param>
        /// <returns>The license description object.</returns>
        internal static LicenseDescription FindLicenseByCode(string code)
        {
            // Unknown codes fall back to Lite instead of returning null.
            return Constraints.AvailableLicenses.Find(license => license.Code.Equals(code, StringComparison.InvariantCulture)) ?? Constraints.Lite;
        }

        /// <summary>
        /// Finds the license by an identifier.
        /// </summary>
        /// <param name="id">The license identifier number.</param>
        /// <returns>The license description object.</returns>
        internal static LicenseDescription FindLicenseById(ushort id)
        {
            // The id is the CRC of a license code from VeltebexKeyIdMaker; when no available
            // license matches, Lite is returned.
            return Constraints.AvailableLicenses.Find(license => VeltebexKeyIdMaker.GetId(license.Code).Equals(id)) ?? Constraints.Lite;
        }

        /// <summary>
        /// Finds the version by an identifier.
        /// </summary>
        /// <param name="id">The version identifier number.</param>
        /// <returns>The license version object.</returns>
        internal static LicenseVersion FindVersionById(ushort id)
        {
            // Tries every version text from "0.00" to "99.99" and returns the first whose CRC
            // equals the id. i = 5 gives "005" and then "0.05"; i = 1234 gives "12.34". Returns
            // null when nothing matches.
            for (int i = 0; i < 10000; i++)
            {
                var builder = new StringBuilder(i.ToString("000", CultureInfo.InvariantCulture));
                builder.Insert(builder.Length - 2, ".");
                if (id == VeltebexKeyIdMaker.GetId(builder.ToString()))
                {
                    return new LicenseVersion(ConvertToVersion(builder));
                }
            }

            return null;
        }

        private static Version ConvertToVersion(StringBuilder stringBuilder)
        {
            // "0.05" splits into "0" and "05", giving Version(0, 5).
            var versionParts = stringBuilder.ToString().Split('.');
            return new Version(ConvertToInt(versionParts[0]), ConvertToInt(versionParts[1]));
        }

        private static int ConvertToInt(string text)
        {
            return Convert.ToInt32(text, CultureInfo.InvariantCulture);
        }
    }
}
