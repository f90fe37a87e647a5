namespace Architect.Enums
{
    using Architect.FrameworkExtensions.DataAnnotations;

    /// <summary>
    /// Defines the IEC memory section type.
    /// </summary>
    public enum IECMemorySectionType : int
    {
        /// <summary>
        /// The input memory section.
        /// </summary>
        [EnumDescription("%I")]
        I = 0,

        /// <summary>
        /// The output memory section.
        /// </summary>
        [EnumDescription("%Q")]
        Q = 1,

        /// <summary>
        /// The merker memory section.
        /// </summary>
        [EnumDescription("%M")]
        M = 2
    }
}
