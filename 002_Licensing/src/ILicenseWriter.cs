namespace Licensing
{
    /// <summary>
    /// Defines a method to save or export a license.
    /// </summary>
    public interface ILicenseWriter
    {
        /// <summary>
        /// Saves the license.
        /// </summary>
        /// <param name="license">The license object to be saved.</param>
        void Save(object license);
    }
}
