namespace Licensing
{
    /// <summary>
    /// Interface used to represent a licensed feature.
    /// </summary>
    public interface ILicensedFeature
    {
        /// <summary>
        /// Gets a value indicating whether the feature is available in the current license.
        /// </summary>
        bool IsAvailable { get; }

        /// <summary>
        /// Gets the feature'd id.
        /// </summary>
        int FeatureId { get; }

        /// <summary>
        /// Gets the message informing the license status.
        /// </summary>
        string Message { get; }

        /// <summary>
        /// Validates if the feature is available and the license is valid.
        /// </summary>
        /// <returns>A value indicating whether the feature is available and the license is valid.</returns>
        bool Validate();
    }
}
