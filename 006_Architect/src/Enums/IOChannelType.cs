namespace Architect.Enums
{
    using System.ComponentModel.DataAnnotations;

    /// <summary>
    /// Defines the I/O channel type.
    /// </summary>
    public enum IOChannelType : int
    {
        /// <summary>
        /// None type.
        /// </summary>
        None = 0,

        /// <summary>
        /// Digital input.
        /// </summary>
        [Display(Name = "DI")]
        DigitalInput = 1,

        /// <summary>
        /// Digital output.
        /// </summary>
        [Display(Name = "DO")]
        DigitalOutput = 2,

        /// <summary>
        /// Analog input.
        /// </summary>
        [Display(Name = "AI")]
        AnalogInput = 3,

        /// <summary>
        /// Analog output.
        /// </summary>
        [Display(Name = "AO")]
        AnalogOutput = 4,

        /// <summary>
        /// Virtual digital input.
        /// </summary>
        [Display(Name = "VDI")]
        VirtualDigitalInput = 5,

        /// <summary>
        /// Virtual digital output.
        /// </summary>
        [Display(Name = "VDO")]
        VirtualDigitalOutput = 6,

        /// <summary>
        /// Virtual analog input.
        /// </summary>
        [Display(Name = "VAI")]
        VirtualAnalogInput = 7,

        /// <summary>
        /// Virtual analog output.
        /// </summary>
        [Display(Name = "VAO")]
        VirtualAnalogOutput = 8,

        /// <summary>
        /// Profibus alarm.
        /// </summary>
        [Display(Name = "AlmPbus")]
        ProfibusAlarm = 9,

        /// <summary>
        /// Analog input alarm.
        /// </summary>
        [Display(Name = "AlmAI")]
        AnalogInputAlarm = 10,

        /// <summary>
        /// Cluster alarm.
        /// </summary>
        [Display(Name = "AlmCluster")]
        ClusterAlarm = 11
    }
}
