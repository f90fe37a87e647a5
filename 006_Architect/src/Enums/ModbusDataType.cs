namespace Architect.Enums
{
    using Architect.FrameworkExtensions.DataAnnotations;

    /// <summary>
    /// Defines the Modbus data type.
    /// </summary>
    public enum ModbusDataType : int
    {
        /// <summary>
        /// Input status marching type.
        /// </summary>
        [EnumDescription("IS")]
        InputStatus,

        /// <summary>
        /// Coil marching type.
        /// </summary>
        [EnumDescription("CL")]
        Coil,

        /// <summary>
        /// Input register marching type.
        /// </summary>
        [EnumDescription("IR")]
        InputRegister,

        /// <summary>
        /// Holding register marching type.
        /// </summary>
        [EnumDescription("HR")]
        HoldingRegister
    }
}
