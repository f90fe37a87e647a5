namespace Architect.Enums
{
    /// <summary>
    /// Defines the enclosures redundancy type.
    /// </summary>
    public enum RedundancyType : int
    {
        /// <summary>
        /// The non redundant.
        /// </summary>
        NonRedundant = 0,

        /// <summary>
        /// The half cluster redundant.
        /// </summary>
        HalfClusterRedundant = 1,

        /// <summary>
        /// The half cluster redundant with panel.
        /// </summary>
        HalfClusterRedundantWithPanel = 2,

        /// <summary>
        /// The CPU redundancy.
        /// </summary>
        CpuRedundancy = 3
    }
}
