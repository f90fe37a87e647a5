using System;

namespace Licensing
{
    /// <summary>
    /// Interface for the standard license presenters.
    /// </summary>
    public interface ILicensePresenter
    {
        /// <summary>
        /// Gets or sets the name of the license.
        /// </summary>
        string LicenseName { get; set; }

        /// <summary>
        /// Gets or sets the short name of the license.
        /// </summary>
        string LicenseShortName { get; set; }

        /// <summary>
        /// Gets or sets the expiration date of the license.
        /// </summary>
        DateTime? ExpirationDate { get; set; }

        /// <summary>
        /// Gets or sets the description about the license being used.
        /// </summary>
        string CurrentlyUsingDescription { get; set; }
    }
}
