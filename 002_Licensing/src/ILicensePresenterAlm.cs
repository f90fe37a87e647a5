namespace Licensing
{
    /// <summary>
    /// Interface used on Alm license presentation.
    /// </summary>
    /// <seealso cref="Licensing.ILicensePresenter" />
    public interface ILicensePresenterAlm : ILicensePresenter
    {
        /// <summary>
        /// Gets or sets a value indicating whether the license is vailid.
        /// </summary>
        bool IsValid { get; set; }

        /// <summary>
        /// Gets or sets the company name.
        /// </summary>
        string CompanyName { get; set; }

        /// <summary>
        /// Gets or sets the serial number.
        /// </summary>
        string SerialNumber { get; set; }

        /// <summary>
        /// Gets or sets the software key.
        /// </summary>
        string SoftwareKey { get; set; }

        /// <summary>
        /// Gets or sets the hidden software key.
        /// </summary>
        string HiddenSoftwareKey { get; set; }
    }
}
