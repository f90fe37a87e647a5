namespace Licensing
{
    /// <summary>
    /// Interface for Wibu license services.
    /// </summary>
    /// <seealso cref="ILicenseService" />
    public interface ILicenseServiceWibu : ILicenseService
    {
        /// <summary>
        /// Activates the license.
        /// </summary>
        /// <param name="importFile">The file from the Wibu’s website.</param>
        /// <param name="receiptFile">The file from the gateway, if there is one present.</param>
        /// <returns>True if license is valid, false otherwise.</returns>
        bool ActivateLicense(string importFile, string receiptFile);

        /// <summary>Generates the fingerprint.</summary>
        /// <param name="path">Path where the fingerprint will be created.</param>
        /// <returns>
        ///   True if file fingerprint successfully produced, otherwise false.
        /// </returns>
        bool GenerateFingerprint(string path);

        /// <summary>
        /// Gets the information of the current license.
        /// </summary>
        /// <returns>A <see cref="ILicensePresenter" /> object.</returns>
        /// <exception cref="VeltebexLicenseException">Thrown if a fatal error occurred and the activation could not be executed.</exception>
        ILicensePresenterWibu GetLicense();
    }
}
