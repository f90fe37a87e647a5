namespace Architect.Enums
{
    using System.ComponentModel.DataAnnotations;

    /// <summary>
    /// Define the modbus type.
    /// </summary>
    public enum TypeModbus : int
    {
        /// <summary>
        /// The modbus client.
        /// </summary>
        [Display(Name = "Modbus Client")]
        ModbusClient,

        /// <summary>
        /// The modbus server.
        /// </summary>
        [Display(Name = "Modbus Server")]
        ModbusServer
    }
}
