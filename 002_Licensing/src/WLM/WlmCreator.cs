using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using Licensing.Properties;


namespace Licensing.WLM
{
    /// <summary>
    /// Creator of the Lite and Pro licenses.
    /// This class logic allows to keep the product code in the same place as the Licensed Features (Pro license).
    /// A product code, Licensed Features, Short Name and Name conforms a License (LicenseDescription class).
    /// </summary>
    static class WlmCreator
    {
        /// <summary>
        /// Lite has no licensed features.
        /// </summary>
        internal static LicenseDescription CreateLite()
        {
            return LiteLicense.Create();
        }

        /// <summary>
        /// Each call rescans loaded assemblies and adds the found IDs that the shared static
        /// Features list does not hold yet.
        /// </summary>
        internal static LicenseDescription CreatePro()
        {
            return ProLicense.Create();
        }

        /// <summary>
        /// A license can be: Lite, Pro, Enterprise, etc.
        /// They contain: 
        ///     - A product code
        ///     - A set of licensed features
        ///     - A short name
        ///     - A name.
        /// </summary>
        private static LicenseDescription Create(uint code, string shortName, List<int> features)
        {
            return new LicenseDescription(code, FormatName(shortName), shortName, features);
        }

        /// <summary>
        /// Format used in the About window
        /// </summary>
        private static string FormatName(string licenseName)
        {
            return string.Format(CultureInfo.InvariantCulture, "{0} {1}", LicensingContext.ApplicationName, licenseName);
        }

        private static class LiteLicense
        {
            private const uint Code = 660081015;
            private const string ShortName = "Lite";
            private const string Name = "Lite";

            /// <summary>
            /// Collection of licensed features for the Lite license. Since there are none, it is empty.
            /// </summary>
            internal static readonly List<int> Features = new List<int>();

            internal static LicenseDescription Create()
            {
                return new LicenseDescription(Code, WlmCreator.FormatName(Name), ShortName, Features);
            }
        }

        private static class ProLicense
        {
            private const uint Code = 660081007;
            private const string ShortName = "Pro";

            private static readonly string Name = Resources.AlmCreator_Professional;

            internal static readonly List<int> Features = new List<int>(LiteLicense.Features);

            internal static LicenseDescription Create()
            {
                Type licensedFeatureType = typeof(ILicensedFeature);

                // Only assemblies already loaded into the AppDomain are scanned. Each feature type
                // is instantiated, so it needs a public parameterless constructor.
                IEnumerable<int> proFeaturesId =
                    from assembly in AppDomain.CurrentDomain.GetAssemblies()
                    where IsInternalAssemblyName(assembly.FullName)
                    from type in assembly.GetLoadableTypes()
                    where licensedFeatureType.IsAssignableFrom(type) && IsValidLicensedFeature(type)
                    select Activator.CreateInstance(type) as ILicensedFeature into feature
                    select feature.FeatureId;

                // Makes sure all licensed feature ids are unique by comparing the count with and without the distinct.
                if (proFeaturesId.Count() != proFeaturesId.Distinct().Count())
                {
                    throw new VeltebexLicenseException("There are duplicated licensed feature IDs. Feature IDs should be unique.");
                }

                Features.AddRange(proFeaturesId.Except(Features).ToList());

                return new LicenseDescription(Code, WlmCreator.FormatName(Name), ShortName, Features);
            }

            #region Internal (I won't use a region but it is to avoid FXCop from complaining)
            internal static bool IsValidLicensedFeature(Type type)
            {
                return !type.IsAbstract && !type.IsGenericTypeDefinition && !type.IsInterface;
            }

            /// <summary>
            /// Matches names starting with CompanyShortName followed by a dot, or with
            /// ApplicationName, ignoring case.
            /// </summary>
            internal static bool IsInternalAssemblyName(string assemblyName)
            {
                string companyNameInternalReference = LicensingContext.CompanyShortName + ".";
                string applicationNameInternalReference = LicensingContext.ApplicationName;
                return assemblyName.StartsWith(companyNameInternalReference, StringComparison.InvariantCultureIgnoreCase) ||
                    assemblyName.StartsWith(applicationNameInternalReference, StringComparison.InvariantCultureIgnoreCase);
            }
            #endregion

        }
    }
}
