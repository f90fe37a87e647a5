using Architect.BaseObjects;
using Architect.Enums;
using Architect.IECLanguageManager;
using System.Collections.Generic;

namespace Architect.ZENRIMEX
{
    /// <summary>
    /// Contains the variables of the bypass of a channel's alarm in ZENRIMEX16: the bypass
    /// command (BYP) and the bypassed state of the alarm (EPB).
    /// </summary>
    public static class Bypasses
    {
        /// <summary>
        /// Gets the bypass variables of a channel of the specified type, EPB first, then BYP.
        /// Any other channel type gets an empty list.
        /// </summary>
        /// <param name="channelType">Type of channel for which variables will be fetched.</param>
        /// <param name="channelTag">Channel root tag name.</param>
        /// <param name="additionalNameIdentification">Identification of the analog input's alarm
        /// variables (the alarm type), as for its EPT variable.</param>
        public static List<IECVariable> GetChannelVariables(IOChannelType channelType, TagBuilder channelTag, string additionalNameIdentification = "")
        {
            switch (channelType)
            {
                case IOChannelType.DigitalInput:
                    return CreateVariables(channelType, channelTag, null, string.Empty, IECMemoryAllocationType.DigitalInputsEPB, IECMemoryAllocationType.DigitalInputsBYP);
                case IOChannelType.AnalogInput:
                    // Named like the analog input's alarm variables: channel tag, alarm type, suffix.
                    var alarmsTagBuilder = new TagBuilder { Root = additionalNameIdentification };
                    return CreateVariables(channelType, channelTag, alarmsTagBuilder, additionalNameIdentification, IECMemoryAllocationType.AnalogInputsChannelAlarmsEPB, IECMemoryAllocationType.AnalogInputsChannelAlarmsBYP);
                case IOChannelType.AnalogInputAlarm:
                    return CreateVariables(channelType, channelTag, null, string.Empty, IECMemoryAllocationType.AnalogInputsAlarmsPresetsEPB, IECMemoryAllocationType.AnalogInputsAlarmsPresetsBYP);
                case IOChannelType.ProfibusAlarm:
                    return CreateVariables(channelType, channelTag, null, string.Empty, IECMemoryAllocationType.ProfibusAlarmsEPB, IECMemoryAllocationType.ProfibusAlarmsBYP);
                default:
                    return new List<IECVariable>();
            }
        }

        private static List<IECVariable> CreateVariables(IOChannelType channelType, TagBuilder channelTag, TagBuilder expandedTagBuilder, string additionalNameIdentification, params IECMemoryAllocationType[] allocationTypes)
        {
            var variables = new List<IECVariable>();

            foreach (var allocationType in allocationTypes)
            {
                var comment = CodeBuilder.GetVariableComment(channelType, channelTag, allocationType, additionalNameIdentification);
                variables.Add(expandedTagBuilder == null
                    ? new IECVariable(channelTag, IECMemorySectionType.Q, IECDataType.BOOL, allocationType, comment)
                    : new IECVariable(channelTag, expandedTagBuilder, IECMemorySectionType.Q, IECDataType.BOOL, allocationType, comment));
            }

            return variables;
        }
    }
}
