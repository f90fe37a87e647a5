/*
 * View model for the license screen built from one LicenseKey. The constructor copies the
 * description's names, the gateway flag, the product code, serial and expiration date, and formats
 * the currently-using text from the license name. Only ProductCode raises PropertyChanged; the
 * other setters change values without notice.
 */
using System;
using System.Globalization;
using Licensing.Properties;

namespace Licensing.WLM
{
    public class WlmPresenter : ILicensePresenterWibu
    {
        private string productCode;

        private string serial;

        public WlmPresenter(LicenseKey licenseKey, bool isDefaultLicense)
        {
            LicenseName = licenseKey == null ? Constraints.Lite.Name : licenseKey.LicenseDescription.Name;
            LicenseShortName = licenseKey == null ? Constraints.Lite.ShortName : licenseKey.LicenseDescription.ShortName;
            Gateway = licenseKey.IsGatewayInstalled;
            SerialNumber = String.Empty;
            LicenseFilePath = String.Empty;

            // Runs after LicenseName is set because the description is formatted from it.
            UpdateDescription(isDefaultLicense);

            // A uint's text is never empty, so product code, serial and expiration are copied for
            // every key.
            if (!String.IsNullOrEmpty(licenseKey.ProductCode.ToString()))
            {
                // Setting through the property raises PropertyChanged, though no handler can be
                // attached yet while the constructor runs.
                ProductCode = licenseKey.ProductCode.ToString();
                SerialNumber = licenseKey.Serial;
                ExpirationDate = licenseKey.ExpirationDate;
            }
        }

        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

        public string LicenseName { get; set; }

        public string LicenseShortName { get; set; }

        public string LicenseFilePath { get; set; }

        public string FingerprintFilePath { get; set; }

        public string ReceiptFilePath { get; set; }

        public bool Gateway { get; set; }

        public string ProductCode
        {
            get
            {
                return productCode;
            }
            set
            {
                productCode = value;
                OnPropertyChanged("ProductCode");
            }
        }

        public string SerialNumber
        {
            get
            {
                return serial;
            }
            set
            {
                serial = value;
            }
        }

        public DateTime? ExpirationDate { get; set; }

        public string CurrentlyUsingDescription { get; set; }

        protected void OnPropertyChanged(string name)
        {
            PropertyChanged?.Invoke(this, new System.ComponentModel.PropertyChangedEventArgs(name));
        }

        private void UpdateDescription(bool isDefaultLicense)
        {
            // The license name fills the resource's first placeholder and an empty string is
            // passed as a second argument.
            CurrentlyUsingDescription = String.Format(CultureInfo.CurrentCulture, Resources.LicensePresenter_CurrentlyUsing, LicenseName, String.Empty);
        }
    }
}
