namespace Architect.IECLanguageManager
{
    using System.ComponentModel.DataAnnotations;
    using Architect.FrameworkExtensions.DataAnnotations;

    /// <summary>
    /// Defines the IEC data type.
    /// </summary>
    public enum IECDataType : int
    {
        /// <summary>
        /// The bit data type.
        /// </summary>
        [EnumDescription("X")]
        BIT = 0,

        /// <summary>
        /// The boolean data type.
        /// </summary>
        [EnumDescription("X")]
        BOOL,

        /// <summary>
        /// The DBP data type.
        /// </summary>
        [EnumDescription("X")]
        DBP,

        /// <summary>
        /// The byte data type.
        /// </summary>
        [EnumDescription("B")]
        BYTE,

        /// <summary>
        /// The word data type.
        /// </summary>
        [EnumDescription("W")]
        WORD,

        /// <summary>
        /// The double word data type.
        /// </summary>
        [EnumDescription("D")]
        DWORD,

        /// <summary>
        /// The long word data type.
        /// </summary>
        [EnumDescription("L")]
        LWORD,

        /// <summary>
        /// The single integer data type.
        /// </summary>
        [EnumDescription("B")]
        SINT,

        /// <summary>
        /// The unsigned single integer data type.
        /// </summary>
        [EnumDescription("B")]
        USINT,

        /// <summary>
        /// The integer data type.
        /// </summary>
        [EnumDescription("W")]
        INT,

        /// <summary>
        /// The unsigned integer data type.
        /// </summary>
        [EnumDescription("W")]
        UINT,

        /// <summary>
        /// The double integer data type.
        /// </summary>
        [EnumDescription("D")]
        DINT,

        /// <summary>
        /// The unsigned double integer data type.
        /// </summary>
        [EnumDescription("D")]
        UDINT,

        /// <summary>
        /// The long integer data type.
        /// </summary>
        [EnumDescription("L")]
        LINT,

        /// <summary>
        /// The unsigned long integer data type.
        /// </summary>
        [EnumDescription("L")]
        ULINT,

        /// <summary>
        /// The real number data type.
        /// </summary>
        [EnumDescription("D")]
        REAL,

        /// <summary>
        /// The long real number data type.
        /// </summary>
        [EnumDescription("L")]
        LREAL,

        /// <summary>
        /// The time (TIME) data type.
        /// </summary>
        [EnumDescription("W")]
        TIME,

        /// <summary>
        /// The on delay timer (TON) function block.
        /// </summary>
        TON,

        /// <summary>
        /// The off delay timer (TOF) function block.
        /// </summary>
        TOF,

        /// <summary>
        /// The retentive on delay timer (TON_NR) function block.
        /// </summary>
        [Display(Name = "TON_NR")]
        TONNR,

        /// <summary>
        /// The user defined data type.
        /// </summary>
        UserDefinedDataType
    }
}
