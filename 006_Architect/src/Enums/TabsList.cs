namespace Architect.Enums
{
    using Architect.FrameworkExtensions.DataAnnotations;
    using Architect.Properties;

    /// <summary>
    /// Defines the tab views.
    /// </summary>
    public enum TabsList : int
    {
        /// <summary>
        /// The rack and addressing view.
        /// </summary>
        [EnumDescription("Tab_GenAlloc", typeof(TabularView))]
        GenAlloc,

        /// <summary>
        /// The fieldbus view.
        /// </summary>
        [EnumDescription("Tab_Profibus", typeof(TabularView))]
        Profibus,

        /// <summary>
        /// The cluster arcnet view.
        /// </summary>
        [EnumDescription("Tab_ClusterArc", typeof(TabularView))]
        ClusterArc,

        /// <summary>
        /// The digital inputs view.
        /// </summary>
        [EnumDescription("Tab_DigitalInputs", typeof(TabularView))]
        DigitalInputs,

        /// <summary>
        /// The analog inputs view.
        /// </summary>
        [EnumDescription("Tab_AnalogInputs", typeof(TabularView))]
        AnalogInputs,

        /// <summary>
        /// The digital outputs view.
        /// </summary>
        [EnumDescription("Tab_DigitalOutputs", typeof(TabularView))]
        DigitalOutputs,

        /// <summary>
        /// The analog outputs view.
        /// </summary>
        [EnumDescription("Tab_AnalogOutputs", typeof(TabularView))]
        AnalogOutputs,

        /// <summary>
        /// The profibus alarms view.
        /// </summary>
        [EnumDescription("Tab_ProfibusAlarms", typeof(TabularView))]
        ProfibusAlarms,

        /// <summary>
        /// the analog inputs alarms presets view.
        /// </summary>
        [EnumDescription("Tab_AnalogInputsAlarmsPresets", typeof(TabularView))]
        AnalogInputsAlarmsPresets,
    }
}
