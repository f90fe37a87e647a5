namespace Architect.Interfaces
{
    /// <summary>
    /// Defines an interface for verifiable data.
    /// </summary>
    public interface IVerifiable
    {
        /// <summary>
        /// Gets or sets a value indicating whether it is valid.
        /// </summary>
        bool IsValid { get; set; }

        /// <summary>
        /// Gets or sets the value.
        /// </summary>
        string Value { get; set; }

        /// <summary>
        /// Gets or sets the error message.
        /// </summary>
        string ErrorMessage { get; set; }

        /// <summary>
        /// Verifies the value.
        /// </summary>
        /// <param name="value">The value to verify.</param>
        /// <returns>A boolean value.</returns>
        bool IsValidInputValue(string value);
    }
}
