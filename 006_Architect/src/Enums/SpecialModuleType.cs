namespace Architect.Enums
{
    /// <summary>
    /// Defines the special module type.
    /// </summary>
    public enum SpecialModuleType : int
    {
        /// <summary>
        /// The NX4000 power supply and fieldbus module.
        /// </summary>
        NX4000 = 0,

        /// <summary>
        /// The NX4010 cluster gateway module.
        /// </summary>
        NX4010 = 1
    }
}
