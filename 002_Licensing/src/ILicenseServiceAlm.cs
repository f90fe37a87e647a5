namespace Licensing
{
    /// <summary>
    /// Interface for ALM license services.
    /// </summary>
    /// <seealso cref="ILicenseService" />
    public interface ILicenseServiceAlm : ILicenseService
    {
        /// <summary>
        /// Activates the license.
        /// </summary>
        /// <param name="company">The application’s company name.</param>
        /// <param name="serialNumber">The serial number displayed on the label.</param>
        /// <param name="softwareKey">The software key value..</param>
        /// <returns>True if license is valid, false otherwise.</returns>
        bool ActivateLicense(string company, string serialNumber, string softwareKey);

        /// <summary>Validates the current license.</summary>
        /// <returns>
        /// True if the license is valid, false otherwise.
        /// </returns>
        bool ValidateLicense();

        /// <summary>
        /// Gets the information of the current license.
        /// </summary>
        /// <returns>A <see cref="ILicensePresenter"/> object.</returns>
        /// <exception cref="VeltebexLicenseException">Thrown if a fatal error occurred and the activation could not be executed.</exception>
        ILicensePresenter GetLicense();
    }
}
