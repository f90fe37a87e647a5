using System;

namespace Licensing.ALM
{
    /// <summary>
    /// Provides license services.
    /// </summary>
    public class AlmService : ILicenseServiceAlm
    {
        private ILicenseReader reader;
        private ILicenseWriter writer;
        private LicenseKey licenseKey;

        /// <summary>Raised when a new license is activated.</summary>
        public event EventHandler LicenseUpdated;

        /// <summary>Raised when a there is an error with the license.</summary>
        public event LicenseErrorEventHandler LicenseError;
        
        /// <summary>Gets or sets the license value.</summary>
        private LicenseKey LicenseKey
        {
            // Every read reloads from the reader and creates a new LicenseKey, so the cached
            // IsValid of an earlier instance never carries over, and a single call such as
            // IsDefaultLicense may load twice.
            get
            {
                licenseKey = reader.Load() as LicenseKey;
                return licenseKey;
            }

            [System.Security.SecurityCritical]
            set
            {
                // A null value is cached without being saved. If Save throws, the field keeps its
                // old value.
                if (value != null)
                {
                    writer.Save(value);
                }
                
                licenseKey = value;
            }
        }

        /// <summary>
        /// Sets the validator, reader and writer.
        /// </summary>
        public void Initialize()
        {
            // Constraints must be set before the reader is used and before LicenseUpdated fires,
            // because loading builds a default LicenseKey, which throws when no default license is
            // set.
            var defaultLicense = AlmCreator.CreateLite();
            var proLicense = AlmCreator.CreatePro();
            Constraints.SetDefaultLicense(defaultLicense);
            // The list order decides which license FeatureAvailableIn reports first.
            Constraints.SetAvailableLicenses(new System.Collections.Generic.List<LicenseDescription>
            {
                defaultLicense,
                proLicense
            }, defaultLicense);

            reader = new RegistryReader();
            writer = new RegistryWriter();
            OnLicenseUpdated();
        }

        /// <summary>
        /// Activates a license with complete information (company name, serial number and software key).
        /// </summary>
        /// <param name="company">The application’s company name.</param>
        /// <param name="serialNumber">The serial number displayed on the label.</param>
        /// <param name="softwareKey">The software key value..</param>
        /// <returns>
        /// A value indicating whether the license has been activated.
        /// </returns>
        /// <exception cref="VeltebexLicenseException">Thrown if a fatal error occurred and the activation could not be executed.</exception>
        public bool ActivateLicense(string company, string serialNumber, string softwareKey)
        {
            try
            {
                // The constructor validates through its setters and throws
                // VeltebexInvalidLicenseKeyException before anything is saved. It does not run the
                // expiration check, so an expired key is still saved and afterwards reports
                // IsValid false.
                var newLicense = new LicenseKey(company, serialNumber, softwareKey);
                // Saving runs the external registration tool; its failures surface as
                // VeltebexLicenseException.
                LicenseKey = newLicense;
            }
            catch (VeltebexInvalidLicenseKeyException)
            {
                OnLicenseError(ActivationError.InvalidLicense);
                return false;
            }
            catch (VeltebexLicenseException)
            {
                OnLicenseError(ActivationError.ActivationSoftwareFailed);
                return false;
            }

            // Raised only after the save succeeded; failures raise LicenseError instead.
            OnLicenseUpdated();
            return true;
        }

        /// <summary>
        /// Gets the current license.
        /// </summary>
        /// <returns>The license presenter.</returns>
        /// <exception cref="VeltebexLicenseException">Thrown if a fatal error occurred and the activation could not be executed.</exception>
        public ILicensePresenter GetLicense()
        {
            return new AlmPresenter(LicenseKey, IsDefaultLicense());
        }

        /// <summary>
        /// Validates a license.
        /// </summary>
        /// <returns>A value indicating whether the license is valid.</returns>
        public bool ValidateLicense()
        {
            // The registry reader returns an empty key when nothing valid is stored, which makes
            // this false rather than throwing.
            return LicenseKey.IsValid;
        }

        /// <summary>
        /// Checks if the license is the default license.
        /// </summary>
        /// <returns>A value indicating if the current license is the default license.</returns>
        public bool IsDefaultLicense()
        {
            // Equality compares license codes, so any description with the Lite code counts as
            // default.
            return LicenseKey == null || LicenseKey.LicenseDescription.Equals(Constraints.Lite);
        }

        /// <summary>
        /// Checks if a feature is enabled.
        /// </summary>
        /// <param name="featureId">The id of the feature.</param>
        /// <returns>A value indicating whether the feature is enabled.</returns>
        public bool IsFeatureEnabled(int featureId)
        {
            // Uses the features of the loaded key's description; an empty key uses the default
            // license's features.
            return LicenseKey.LicenseDescription.Features.Contains(featureId);
        }

        /// <summary>
        /// Checks which license has a feature enabled.
        /// </summary>
        /// <param name="featureId">The id of the feature.</param>
        /// <returns>The license name.</returns>
        public string FeatureAvailableIn(int featureId)
        {
            // Returns the first license, in list order, that contains the feature.
            var licenseVersions = Constraints.AvailableLicenses;

            foreach (var license in licenseVersions)
            {
                if (license.Features.Contains(featureId))
                {
                    return license.Name;
                }
            }

            throw new VeltebexLicenseException("A feature that is not present in the application is being requested with the parameter featureId.");
        }

        private void OnLicenseUpdated()
        {
            LicenseUpdated?.Invoke(this, EventArgs.Empty);
        }

        private void OnLicenseError(ActivationError licenseError)
        {
            LicenseError?.Invoke(this, new LicenseErrorEventArgs(licenseError));
        }
    }
}
