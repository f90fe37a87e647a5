namespace Architect.Enums
{
    /// <summary>
    /// Defines the profibus type.
    /// </summary>
    public enum ProfibusType : int
    {
        /// <summary>
        /// The DP master type.
        /// </summary>
        DPMaster = 0,

        /// <summary>
        /// The DP slave type.
        /// </summary>
        DPSlave = 1
    }
}
