namespace Architect.Enums
{
    /// <summary>
    /// Defines the modbus connection mode.
    /// </summary>
    public enum ModbusConnectionMode : int
    {
        /// <summary>
        /// TCP mode.
        /// </summary>
        Tcp,

        /// <summary>
        /// Rtu over TCP mode.
        /// </summary>
        RtuOverTcp
    }
}
