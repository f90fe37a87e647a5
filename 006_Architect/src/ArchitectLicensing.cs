using System.Globalization;
using Architect.BaseObjects;
using Architect.Dialogs;
using Architect.Properties;

using Licensing;
using Licensing.WLM;

using static Licensing.LicensingContext;

namespace Architect
{
    /// <summary> Encapsulates the presenter operations in the license model. </summary>
    public class ArchitectLicensing : PresentationObject
    {
        #region Instances

        /// <summary>
        /// Created on the first access to Instance.
        /// </summary>
        private static ArchitectLicensing instance;

        private readonly ApplicationIdentification applicationIdentification = new ApplicationIdentification();

        /// <summary> Gets the current singleton instance for the license model. </summary>
        public static ArchitectLicensing Instance => instance ?? (instance = new ArchitectLicensing());
        #endregion

        #region Properties

        /// <summary> Gets or sets the license presenter in the current license model. </summary>
        public ILicensePresenter CurrentLicense { get; set; }

        /// <summary> Gets or sets the Wibu's license presenter information that can be activated in the current license model. </summary>
        public ILicensePresenterWibu ActivationInformation { get; set; }
        #endregion

        #region Behaviors

        /// <summary>
        /// Persisting the cleared flag makes this branch run only on the first opening after a
        /// fresh installation.
        /// </summary>
        internal static void ValidateOnFreshInstallation()
        {
            // Overwrite the configuration file in a fresh installation just to also validate its format updates,
            // overwriting the flag for the current fristing opening operation
            if (ApplicationConfiguration.Instance.FirstTimeOpened)
            {
                ApplicationConfiguration.Instance.FirstTimeOpened = false;
                ApplicationConfiguration.Instance.Save();
            }
        }

        internal void Initialize()
        {
            ApplicationIdentification applicationIdentification = new ApplicationIdentification();
            // Service, used below, comes from LicensingContext, so the context must be initialized
            // before the presenters are read.
            LicensingContext.Initialize(new WlmService(), applicationName: applicationIdentification.Name, companyName: applicationIdentification.CompanyName, companyShortName: applicationIdentification.CompanyShortName);

            InitializePresenters();
            // This handler is attached after the first license read, so errors raised by that read
            // do not reach it.
            Service.LicenseError += Service_LicenseError;
        }

        internal void InitializePresenters()
        {
            CurrentLicense = Service.GetLicense();
            ActivationInformation = Service.GetLicense();
            // Both presenters are fetched again, so bound views are notified to re-read them.
            OnPropertyChanged(nameof(CurrentLicense));
            OnPropertyChanged(nameof(ActivationInformation));
        }

        internal void ActivateLicense()
        {
            string receiptFilePath = ActivationInformation.ReceiptFilePath;
            string licensePath = ActivationInformation.LicenseFilePath;

            if (Service.ActivateLicense(licensePath, receiptFilePath))
            {
                CustomMessageBox.Show(messageBoxText: Properties.License.ArchitectLicensing_LicenseSuccessfullyUpdated, applicationIdentification.Name, messageBoxDetail: Properties.License.ArchitectLicensing_ActivationSuccessful, icon: System.Windows.MessageBoxImage.Information, button: System.Windows.MessageBoxButton.OK);
                // Presenters are reloaded only after a successful activation, so the view reflects
                // the new license.
                InitializePresenters();
            }
            else
            {
                CustomMessageBox.Show(messageBoxText: Properties.License.ArchitectLicensing_LicenseUnsuccessfullyUpdated, applicationIdentification.Name, messageBoxDetail: Properties.License.ArchitectLicensing_ActivationUnsuccessful, icon: System.Windows.MessageBoxImage.Information, button: System.Windows.MessageBoxButton.OK);
            }
        }

        internal void GenerateFingerprint()
        {
            string fingerprintFilePath = ActivationInformation.FingerprintFilePath;

            if (Service.GenerateFingerprint(fingerprintFilePath))
            {
                CustomMessageBox.Show(messageBoxText: Properties.License.ArchitectLicensing_FingerprintSuccessfullyGenerated, applicationIdentification.Name, messageBoxDetail: Properties.License.ArchitectLicensing_FingerprintSuccessful, icon: System.Windows.MessageBoxImage.Information, button: System.Windows.MessageBoxButton.OK);
            }
            else
            {
                CustomMessageBox.Show(messageBoxText: Properties.License.ArchitectLicensing_FingerprintUnsuccessfullyGenerated, applicationIdentification.Name, messageBoxDetail: Properties.License.ArchitectLicensing_FingerprintUnsuccessful, icon: System.Windows.MessageBoxImage.Information, button: System.Windows.MessageBoxButton.OK);
            }
        }

        private void Service_LicenseError(object sender, LicenseErrorEventArgs e)
        {
            string message;
            switch (e.Error)
            {
                case ActivationError.InvalidLicense:
                    // Format arguments 0 to 2 are the company, serial and key labels shown in the
                    // message.
                    message = string.Format(provider: CultureInfo.CurrentCulture, format: Properties.License.ArchitectLicensing_LicenseCannotBeUpdated, arg0: Properties.License.License_Company, arg1: Properties.License.License_Serial, arg2: Properties.License.License_Key);
                    break;

                case ActivationError.ActivationSoftwareFailed:
                // Unknown errors share the process-start failure text.
                default:
                    message = string.Format(provider: CultureInfo.CurrentCulture, format: Properties.License.ArchitectLicensing_ActivationSoftwareNotExecuted);
                    break;
            }

            CustomMessageBox.Show(message, applicationIdentification.Name, messageBoxDetail: Properties.License.ArchitectLicensing_ActivationFailed, icon: System.Windows.MessageBoxImage.Error, button: System.Windows.MessageBoxButton.OK);
        }
        #endregion
    }
}
