namespace Architect.ZENRIMEX
{
    using System.ComponentModel.DataAnnotations;

    /// <summary>
    /// Defines parameter type.
    /// </summary>
    public enum ParameterType : int
    {
        /// <summary>
        /// The negate value.
        /// </summary>
        NegateInputValue = 0,

        /// <summary>
        /// The digital rising edge filter.
        /// </summary>
        RisingEdgeFilterTime = 1,

        /// <summary>
        /// The digital falling edge filter.
        /// </summary>
        FallingEdgeFilterTime = 2,

        /// <summary>
        /// The digital bypass limit.
        /// </summary>
        OperationalBypassMaximumTime = 3,

        /// <summary>
        /// The hysteresis.
        /// </summary>
        Hysteresis = 4,

        /// <summary>
        /// The input minimum value.
        /// </summary>
        MinimumCalibrationLimit = 5,

        /// <summary>
        /// The input maximum value.
        /// </summary>
        MaximumCalibrationLimit = 6,

        /// <summary>
        /// The HHH alarm.
        /// </summary>
        [Display(Name = "HHH")]
        HHHAlarm = 7,

        /// <summary>
        /// The HH alarm.
        /// </summary>
        [Display(Name = "HH")]
        HHAlarm = 8,

        /// <summary>
        /// The H alarm.
        /// </summary>
        [Display(Name = "H")]
        HAlarm = 9,

        /// <summary>
        /// The L alarm.
        /// </summary>
        [Display(Name = "L")]
        LAlarm = 10,

        /// <summary>
        /// The LL alarm.
        /// </summary>
        [Display(Name = "LL")]
        LLAlarm = 11,

        /// <summary>
        /// The LLL alarm.
        /// </summary>
        [Display(Name = "LLL")]
        LLLAlarm = 12
    }
}
