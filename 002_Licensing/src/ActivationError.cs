namespace Licensing
{
    /// <summary>
    /// Indicates a license error during activation.
    /// </summary>
    public enum ActivationError
    {
        /// <summary>No error - Applies for Wibu and Alm.</summary>
        NoError = 0,

        /// <summary>Error with the license validation. - Applies for Alm.</summary>
        InvalidLicense = 1,

        /// <summary>Error while activating the license with the activation software. - Applies for Alm.</summary>
        ActivationSoftwareFailed = 2,
    }
}
