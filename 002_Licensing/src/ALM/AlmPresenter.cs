using System;
using System.ComponentModel;
using System.Globalization;
using Licensing.Properties;

namespace Licensing.ALM
{
    /// <summary>
    /// The representation of a license.
    /// </summary>
    public class AlmPresenter : ILicensePresenterAlm, INotifyPropertyChanged
    {
        private string company;
        private string serialNumber;
        private string softwareKey;

        /// <summary>
        /// Initializes a new instance of the <see cref="AlmPresenter" /> class.
        /// </summary>
        /// <param name="licenseKey">The license.</param>
        /// <param name="isDefaultLicense">Indicates whether the license instance is the default License</param>
        public AlmPresenter(LicenseKey licenseKey, bool isDefaultLicense)
        {
            // A null key shows the Lite names from Constraints, so Constraints must be set up
            // before a presenter is built for a null key.
            LicenseName = licenseKey == null ? Constraints.Lite.Name : licenseKey.LicenseDescription.Name;
            LicenseShortName = licenseKey == null ? Constraints.Lite.ShortName : licenseKey.LicenseDescription.ShortName;
            LicenseFilePath = string.Empty;

            // Runs after the names are set because the description is formatted from LicenseName.
            UpdateDescription(isDefaultLicense);

            // A key without a software key, such as the empty key the registry reader returns,
            // leaves IsValid false and the company, serial, key and date fields null.
            if (licenseKey != null && !string.IsNullOrEmpty(licenseKey.SoftwareKey))
            {
                IsValid = licenseKey.IsValid;
                CompanyName = licenseKey.CompanyName;
                SerialNumber = licenseKey.SerialNumber;
                SoftwareKey = licenseKey.SoftwareKey;
                ExpirationDate = licenseKey.ExpirationDate;
                // Takes the key as stored on the LicenseKey; after validation that is the 20 hex
                // digits without separators.
                UpdateHiddenKey(licenseKey.SoftwareKey);
            }
        }

        /// <summary>
        /// Raises the <see cref="INotifyPropertyChanged.PropertyChanged"/> event.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Gets or sets a value indicating whether the license is valid.
        /// </summary>
        public bool IsValid
        {
            get; set;
        }

        /// <summary>
        /// Gets or sets the license name.
        /// </summary>
        public string LicenseName
        {
            get; set;
        }

        /// <summary>
        /// Gets or sets the license short name.
        /// </summary>
        public string LicenseShortName
        {
            get; set;
        }

        /// <summary>
        /// Gets or sets the license file path.
        /// </summary>
        public string LicenseFilePath
        {
            get; set;
        }

        /// <summary>
        /// Gets or sets the name of the company.
        /// </summary>
        public string CompanyName
        {
            // Only CompanyName, SerialNumber and SoftwareKey raise PropertyChanged; the other
            // properties do not notify when set.
            get
            {
                return company;
            }

            set
            {
                company = value;
                this.OnPropertyChanged("CompanyName");
            }
        }

        /// <summary>
        /// Gets or sets the serial number.
        /// </summary>
        public string SerialNumber
        {
            get
            {
                return serialNumber;
            }

            set
            {
                serialNumber = value;
                this.OnPropertyChanged("SerialNumber");
            }
        }

        /// <summary>
        /// Gets or sets the software key.
        /// </summary>
        public string SoftwareKey
        {
            get
            {
                return softwareKey;
            }

            set
            {
                softwareKey = value;
                this.OnPropertyChanged("SoftwareKey");
            }
        }

        /// <summary>
        /// Gets or sets the software key with masked values.
        /// </summary>
        public string HiddenSoftwareKey
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets the expiration date.
        /// </summary>
        public DateTime? ExpirationDate
        {
            get; set;
        }

        /// <summary>
        /// Gets or sets the registered name.
        /// </summary>
        public string CurrentlyUsingDescription
        {
            get; set;
        }

        /// <summary>
        /// Raises the <see cref="INotifyPropertyChanged.PropertyChanged"/> event.
        /// </summary>
        /// <param name="name">The name of changed property.</param>
        protected void OnPropertyChanged(string name)
        {
            this.PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
        }

        private void UpdateDescription(bool isDefaultLicense)
        {
            // The second placeholder of the resource string always receives an empty string.
            CurrentlyUsingDescription = string.Format(
                CultureInfo.CurrentCulture,
                Resources.LicensePresenter_CurrentlyUsing,
                LicenseName,
                string.Empty);
        }

        /// <summary>
        /// Keeps the first and last four characters and masks the rest. For the 20-character key
        /// "0123456789ABCDEF0123" the result is "0123", twelve asterisks, then "0123".
        /// </summary>
        private void UpdateHiddenKey(string newSoftwareKey)
        {
            if (string.IsNullOrEmpty(newSoftwareKey))
            {
                return;
            }

            // Requires at least 8 characters: a shorter key gives a negative length, which new
            // string rejects with ArgumentOutOfRangeException.
            int substringLength = 4;
            int replacementLength = newSoftwareKey.Length - (2 * substringLength);

            var firstSubstring = newSoftwareKey.Substring(0, substringLength);
            var replacementSubstring = new string('*', replacementLength);
            var lastSubstring = newSoftwareKey.Substring(newSoftwareKey.Length - substringLength);

            HiddenSoftwareKey = string.Format(CultureInfo.CurrentCulture, "{0}{1}{2}", firstSubstring, replacementSubstring, lastSubstring);
        }
    }
}
