using System;

namespace Licensing
{
    /// <summary>
    /// Interface used by services that provide license validation.
    /// </summary>
    public interface ILicenseService
    {
        /// <summary>Occurs when the license is updated.</summary>
        event EventHandler LicenseUpdated;

        /// <summary>Occurs when has errors in license.</summary>
        event LicenseErrorEventHandler LicenseError;

        /// <summary>Initializes the license validation.</summary>
        void Initialize();

        /// <summary>
        /// Checks to see if the current license is the default one.
        /// </summary>
        /// <returns> True if the current license is the default one, otherwise false </returns>
        bool IsDefaultLicense();

        /// <summary>
        /// Checks to see if a feature is available in the current license.
        /// </summary>
        /// <param name="featureId">The feature ID to check for availability in the current license.</param>
        /// <returns> True if the feature is available, false otherwise </returns>
        bool IsFeatureEnabled(int featureId);

        /// <summary>
        /// Gets the license in which the informed feature is enabled.
        /// </summary>
        /// <param name="featureId">The id of the feature.</param>
        /// <returns>The license name where the feature is available.</returns>
        string FeatureAvailableIn(int featureId);
    }
}
