namespace Licensing
{
    /// <summary>
    /// Defines a method to read license from any source.
    /// </summary>
    public interface ILicenseReader
    {
        /// <summary>
        /// Loads the license information from source.
        /// </summary>
        /// <returns>The license object containing the license data.</returns>
        object Load();
    }
}
