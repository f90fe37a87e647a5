/*
 * Holds the process-wide license service and the application and company names that the licensing
 * code reads, all set together by Initialize. Initialize stores the names first, then raises
 * ServiceAvailable, then calls Service.Initialize, so handlers already see the service but run
 * before it has built its licenses. The two format methods ask the service which license holds a
 * feature and return an empty string while no service is set.
 */
using System;
using System.Globalization;
using Licensing.Properties;

namespace Licensing
{
    public static class LicensingContext
    {
        public static event EventHandler ServiceAvailable;

        public static ILicenseServiceWibu Service
        {
            get;
            private set;
        }

        internal static string ApplicationName
        {
            get;
            private set;
        }

        internal static string CompanyName
        {
            get;
            private set;
        }

        internal static string CompanyShortName
        {
            get;
            private set;
        }

        public static void Initialize(ILicenseServiceWibu service, string applicationName, string companyName, string companyShortName)
        {
            Service = service;
            ApplicationName = applicationName;
            CompanyName = companyName;
            CompanyShortName = companyShortName;

            OnServiceAvailable();
            // Runs after the names are stored because WlmService.Initialize builds its license
            // names and scans assemblies using ApplicationName and CompanyShortName.
            Service.Initialize();
        }

        /// <summary>
        /// Returns an empty string while no service is set. Otherwise it names the license where
        /// the feature is available.
        /// </summary>
        public static string FormatMessage(int featureId)
        {
            if (Service == null)
            {
                return string.Empty;
            }

            // The license name from FeatureAvailableIn fills the first placeholder and an empty
            // string is passed as a second argument; with WlmService an ID that no license lists
            // throws VeltebexLicenseException, which is not caught here.
            return string.Format(CultureInfo.CurrentCulture, Resources.LicensedFeature_NotAvailable,
                Service.FeatureAvailableIn(featureId), string.Empty);
        }

        public static string FormatFeatureLicenseType(int featureId)
        {
            if (Service == null)
            {
                return string.Empty;
            }

            return string.Format(CultureInfo.CurrentCulture, Resources.LicensedFeature_LicenseNameFeature,
                Service.FeatureAvailableIn(featureId), string.Empty);
        }

        private static void OnServiceAvailable()
        {
            ServiceAvailable?.Invoke(null, EventArgs.Empty);
        }
    }
}
