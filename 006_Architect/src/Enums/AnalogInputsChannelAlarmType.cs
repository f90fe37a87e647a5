using Architect.FrameworkExtensions.DataAnnotations;
using Architect.Properties;

namespace Architect.Enums
{
    /// <summary>
    /// Defines the alarm type of the analog input channels; the short description identifies the
    /// alarm variables of the channel.
    /// </summary>
    public enum AnalogInputsChannelAlarmType : int
    {
        /// <summary>The simplified alarms.</summary>
        [EnumDescription("AnalogInputsChannelAlarmType_Simplified", typeof(TabularView), "ALM")]
        Simplified = 0,

        /// <summary>The extended alarms.</summary>
        [EnumDescription("AnalogInputsChannelAlarmType_Extended", typeof(TabularView), "ALE")]
        Extended = 1,

        /// <summary>The regulatory alarms.</summary>
        [EnumDescription("Regulatory", null, "ALR")]
        Regulatory = 2
    }
}
