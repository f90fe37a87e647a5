namespace Licensing
{
    /// <summary>
    /// Interface used on Wibu license presentation.
    /// </summary>
    /// <seealso cref="Licensing.ILicensePresenter" />
    public interface ILicensePresenterWibu : ILicensePresenter
    {
        /// <summary>
        /// Gets or sets the product code.
        /// </summary>
        string ProductCode { get; set; }

        /// <summary>
        /// Gets or sets the serial number.
        /// </summary>
        string SerialNumber { get; set; }

        /// <summary>
        /// Gets or sets the license file path.
        /// </summary>
        string LicenseFilePath { get; set; }

        /// <summary>
        /// Gets or sets the receipt file path.
        /// </summary>
        string ReceiptFilePath { get; set; }

        /// <summary>
        /// Gets or sets the fingerprint file path.
        /// </summary>
        string FingerprintFilePath { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether the license passes through a gateway.
        /// </summary>
        bool Gateway { get; set; }
    }
}
