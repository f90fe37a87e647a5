namespace Architect.Enums
{
    /// <summary>
    /// Defines the rack type.
    /// </summary>
    public enum RackType : int
    {
        /// <summary>
        /// NX9000 rack type.
        /// </summary>
        NX9000 = 0,

        /// <summary>
        /// NX9001 rack type.
        /// </summary>
        NX9001,

        /// <summary>
        /// NX9002 rack type.
        /// </summary>
        NX9002,

        /// <summary>
        /// NX9003 rack type.
        /// </summary>
        NX9003,

        /// <summary>
        /// NX9010 rack type.
        /// </summary>
        NX9010,

        /// <summary>
        /// NX9020 rack type.
        /// </summary>
        NX9020,

        /// <summary>
        /// Ponto rack.
        /// </summary>
        PontoRack
    }
}
