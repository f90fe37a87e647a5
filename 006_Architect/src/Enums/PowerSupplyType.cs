namespace Architect.Enums
{
    /// <summary>
    /// Defines the power supply type.
    /// </summary>
    public enum PowerSupplyType : int
    {
        /// <summary>
        /// NX8000 power supply type.
        /// </summary>
        NX8000 = 0,

        /// <summary>
        /// HX8100 power supply type.
        /// </summary>
        HX8100 = 1,

        /// <summary>
        /// HX8120 power supply type.
        /// </summary>
        HX8120 = 2,

        /// <summary>
        /// HX8300 power supply type.
        /// </summary>
        HX8300 = 3,

        /// <summary>
        /// HX8320 power supply type.
        /// </summary>
        HX8320 = 4
    }
}
