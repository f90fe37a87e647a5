namespace Architect.Enums
{
    /// <summary>
    /// Defines the redundant identification.
    /// </summary>
    public enum RedundantIdentification : int
    {
        /// <summary>
        /// The primary node identification (cluster A).
        /// </summary>
        Primary = 0,

        /// <summary>
        /// The secondary node identification (cluster B).
        /// </summary>
        Secondary = 1
    }
}
