using Architect.BaseObjects;
using Architect.Enums;
using Architect.IECLanguageManager;
using Architect.Properties;
using System.Collections.Generic;
using static Architect.ZENRIMEX.CodeBuilder;

namespace Architect.ZENRIMEX
{
    /// <summary>
    /// Contains logic for creating automatic code and variables in ST language in the 
    /// AlarmsSealings ZENRIMEX16 function block. This block's purpose is to control sealings of alarms and other variables.
    /// </summary>
    public static class AlarmsSealing
    {
        #region Constants

        #region Variable names

        /// <summary>
        /// Sealing bit tables, one family per channel type. The analog input name keeps a {0}
        /// placeholder that GetSpecialVariableName fills with the alarm type, so each alarm type
        /// gets its own table.
        /// </summary>
        public const string DISealingAuxiliaryVariableName = "AuxSealingZENRIMEX_DI";
        public const string AISealingAuxiliaryVariableName = "AuxSealingZENRIMEX_AI_{0}";
        public const string AIASealingAuxiliaryVariableName = "AuxSealingZENRIMEX_AlmAI";
        public const string PASealingAuxiliaryVariableName = "AuxSealingZENRIMEX_AlmPbus";
        public const string CASealingAuxiliaryVariableName = "AuxSealingZENRIMEX_AlmCluster";

        #endregion

        #endregion

        #region Methods

        /// <summary>
        /// Gets a list of variables related to this block for channel of the specified type.
        /// </summary>
        /// <param name="channelType">Type of channel for which variables will be fetched.</param>
        /// <param name="channelTag">Channel root tag name or IN/OUT tag name.</param>
        /// <param name="additionalNameIdentification">Used for cases where the channel Root and channel Tag are not 
        /// enough to get the OUT/IN available variables for a particular block. This is the case for Analog Inputs 
        /// where the analog input is "tagged" OUT of BlockAI and tagged IN of MOS/OOS blocks.</param>
        public static IEnumerable<IECVariable> GetChannelVariables(IOChannelType channelType, TagBuilder channelTag, string additionalNameIdentification = "")
        {
            // Initialize based on channel type.

            if (channelType == IOChannelType.DigitalInput)
            {
                // Each channel's sealing bit sits in byte N / 8 at bit N % 8. For example, channel
                // 10 uses byte 1 with mask 2 ** 2 = 4.
                return new List<IECVariable>()
                {
                    // Variable that should be sealed when the channel's alarm status is Emergency.
                    // (AuxSealingZENRIMEX_DI[(CHANNEL NUMBER / 8)] OR= (2 ** )(CHANNEL NUMBER % 8)); 

                    new IECVariable(channelTag, IECMemorySectionType.Q, IECDataType.BOOL, IECMemoryAllocationType.DigitalInputsEBS,
                        CodeBuilder.GetVariableComment(channelType, channelTag, IECMemoryAllocationType.DigitalInputsEBS)),

                    // Variable that should be sealed when the channel's alarm status is Alert or Reject.
                    // (AuxSealingZENRIMEX_DI[(CHANNEL NUMBER / 8)] OR= (2 ** )(CHANNEL NUMBER % 8)); 

                    new IECVariable(channelTag, IECMemorySectionType.Q, IECDataType.BOOL, IECMemoryAllocationType.DigitalInputsREC,
                        CodeBuilder.GetVariableComment(channelType, channelTag, IECMemoryAllocationType.DigitalInputsREC))
                };
            }
            else if (channelType == IOChannelType.AnalogInput)
            {
                // The second tag builder takes only the extra identification as its root. This
                // lets the analog input variable be named after the BlockAI output instead of the
                // channel alone. With the default empty string the root is empty.
                var alarmsTagBuilder = new TagBuilder()
                {
                    Root = additionalNameIdentification 
                };

                // Same byte and bit layout as the digital inputs, but in the table named for the
                // alarm type.
                return new List<IECVariable>()
                {
                    // Variable that should be sealed when the channel's EBS alarm in BlockAI is On.
                    // (AuxSealingZENRIMEX_AI_{0}[(CHANNEL NUMBER / 8)] OR= (2 ** )(CHANNEL NUMBER % 8)); 

                    new IECVariable(channelTag, alarmsTagBuilder, IECMemorySectionType.Q, IECDataType.BOOL, IECMemoryAllocationType.AnalogInputsChannelAlarmsEBS,
                        CodeBuilder.GetVariableComment(channelType, channelTag, IECMemoryAllocationType.AnalogInputsChannelAlarmsEBS, additionalNameIdentification)),

                    // Variable that should be sealed when the channel's REC alarm in BlockAI is On.
                    // (AuxSealingZENRIMEX_AI_{0}[(CHANNEL NUMBER / 8)] OR= (2 ** )(CHANNEL NUMBER % 8)); 

                    new IECVariable(channelTag, alarmsTagBuilder, IECMemorySectionType.Q, IECDataType.BOOL, IECMemoryAllocationType.AnalogInputsChannelAlarmsREC,
                        CodeBuilder.GetVariableComment(channelType, channelTag, IECMemoryAllocationType.AnalogInputsChannelAlarmsREC, additionalNameIdentification))
                };
            }
            else if (channelType == IOChannelType.AnalogInputAlarm)
            {
                // Alarm presets get only EBS and REC sealing variables here. Their AB2 and RB2
                // variables come from the overrides class.
                return new List<IECVariable>()
                {
                    // Variable that should be sealed when the channel's alarm status is Emergency.
                    // (AuxSealingZENRIMEX_AlmAI[(CHANNEL NUMBER / 8)] OR= (2 ** )(CHANNEL NUMBER % 8)); 

                    new IECVariable(channelTag, IECMemorySectionType.Q, IECDataType.BOOL, IECMemoryAllocationType.AnalogInputsAlarmsPresetsEBS,
                        CodeBuilder.GetVariableComment(channelType, channelTag, IECMemoryAllocationType.AnalogInputsAlarmsPresetsEBS)),

                    // Variable that should be sealed when the channel's alarm status is Alert or Reject.
                    // (AuxSealingZENRIMEX_AlmAI[(CHANNEL NUMBER / 8)] OR= (2 ** )(CHANNEL NUMBER % 8)); 

                    new IECVariable(channelTag, IECMemorySectionType.Q, IECDataType.BOOL, IECMemoryAllocationType.AnalogInputsAlarmsPresetsREC,
                        CodeBuilder.GetVariableComment(channelType, channelTag, IECMemoryAllocationType.AnalogInputsAlarmsPresetsREC))
                };
            }
            else if (channelType == IOChannelType.ProfibusAlarm)
            {
                // Profibus alarms use the same EBS and REC pair and the same bit layout, in their
                // own table.
                return new List<IECVariable>()
                {
                    // Variable that should be sealed when the channel's alarm status is Emergency.
                    // (AuxSealingZENRIMEX_AlmPbus[(CHANNEL NUMBER / 8)] OR= (2 ** )(CHANNEL NUMBER % 8)); 

                    new IECVariable(channelTag, IECMemorySectionType.Q, IECDataType.BOOL, IECMemoryAllocationType.ProfibusAlarmsEBS,
                        CodeBuilder.GetVariableComment(channelType, channelTag, IECMemoryAllocationType.ProfibusAlarmsEBS)),

                    // Variable that should be sealed when the channel's alarm status is Alert or Reject.
                    // (AuxSealingZENRIMEX_AlmPbus[(CHANNEL NUMBER / 8)] OR= (2 ** )(CHANNEL NUMBER % 8)); 

                    new IECVariable(channelTag, IECMemorySectionType.Q, IECDataType.BOOL, IECMemoryAllocationType.ProfibusAlarmsREC,
                        CodeBuilder.GetVariableComment(channelType, channelTag, IECMemoryAllocationType.ProfibusAlarmsREC))
                };
            }
            else
            {
                // ClusterAlarm returns an empty list here even though GetDefaultGlobalVariables
                // declares a cluster sealing table.
                return new List<IECVariable>();
            }
        }

        /// <summary>
        /// Gets a list of variables that need to be added to the global variable table to make
        /// this block work. The number of channels of the specified type is also specified.
        /// </summary>
        /// <param name="channelType">Type of channel for which variables will be fetched.</param>
        /// <param name="allocatedChannels">Number of allocated channels for this type/block.</param>
        /// <param name="analogInputsChannelAlarmType">Alarm type of the Analog Input alarm. Changes variable names.</param>
        public static List<IECVariable> GetDefaultGlobalVariables(IOChannelType channelType, int allocatedChannels, AnalogInputsChannelAlarmType? analogInputsChannelAlarmType = default)
        {
            // Each table holds (allocatedChannels + 7) / 8 bytes. For example, 24 channels give
            // [0..2], and a count that is not a multiple of 8 gets one more byte for the rest.
            var defaultVariables = new List<IECVariable>();

            // Initialize based on channel type.

            if (channelType == IOChannelType.DigitalInput)
            {
                // Variable where the ALL digital inputs that should be sealed are, in the right bits.

                defaultVariables.Add(new IECVariable(
                    DISealingAuxiliaryVariableName, 
                    IECDataType.BYTE, 
                    arrayBegin: 0,
                    arrayEnd: ((allocatedChannels + 7) / 8) - 1,
                    comment: Properties.ZENRIMEX.DIVariableComment_AuxSealing));

                // Digital inputs use a single sealing table with a resource comment. The other
                // channel types have empty comments.
                return defaultVariables;
            }
            else if (channelType == IOChannelType.AnalogInput)
            {
                // Variable where the ALL analog inputs-alarms that should be sealed are, in the right bits, for the Analog Input channels of type Channel-Alarm.

                defaultVariables.Add(new IECVariable(
                    CodeBuilder.GetSpecialVariableName(AISealingAuxiliaryVariableName, analogInputsChannelAlarmType.Value), 
                    IECDataType.BYTE,
                    arrayBegin: 0,
                    arrayEnd: ((allocatedChannels + 7) / 8) - 1,
                    comment: string.Empty));

                return defaultVariables;
            }
            else if (channelType == IOChannelType.ProfibusAlarm)
            {
                // Variable where the ALL profibus alarms that should be sealed are, in the right bits.

                defaultVariables.Add(new IECVariable(
                    PASealingAuxiliaryVariableName,
                    IECDataType.BYTE,
                    arrayBegin: 0,
                    arrayEnd: ((allocatedChannels + 7) / 8) - 1,
                    comment: string.Empty));

                return defaultVariables;
            }
            else if (channelType == IOChannelType.AnalogInputAlarm)
            {
                // Variable where the ALL analog inputs-alarms that should be sealed are, in the right bits.

                defaultVariables.Add(new IECVariable(
                    AIASealingAuxiliaryVariableName,
                    IECDataType.BYTE,
                    arrayBegin: 0,
                    arrayEnd: ((allocatedChannels + 7) / 8) - 1,
                    comment: string.Empty));

                return defaultVariables;
            }
            else if (channelType == IOChannelType.ClusterAlarm)
            {
                // Variable where the ALL cluster alarms that should be sealed are, in the right bits.

                defaultVariables.Add(new IECVariable(
                    CASealingAuxiliaryVariableName,
                    IECDataType.BYTE,
                    arrayBegin: 0,
                    arrayEnd: ((allocatedChannels + 7) / 8) - 1,
                    comment: string.Empty));

                return defaultVariables;
            }
            else
            {
                return defaultVariables;
            }
        }

        #endregion
    }
}
