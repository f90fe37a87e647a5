using Architect.BaseObjects;
using Architect.Enums;
using Architect.FrameworkExtensions;
using Architect.IECLanguageManager;
using System.Collections.Generic;

namespace Architect.ZENRIMEX
{
    /// <summary>
    /// Builds the controller variable and parameter lists for input channels from the channel type
    /// and the enabled features. Every method returns a new list, empty when nothing applies.
    /// </summary>
    public static class Inputs
    {
        /// <summary>
        /// Rising and falling auxiliaries are per-program BOOL variables shared by all digital
        /// input channels.
        /// </summary>
        public const string DIRisingAuxiliaryVariableName = "AuxRising";
        public const string DIFallingAuxiliaryVariableName = "AuxFalling";
        public const string AICalibrationAuxiliaryVariableName = "AuxCalibr_AI_{0}";

        public const string AIHysteresisVariableName = "Hysteresis_AI";

        public const string AIMinimumLimitVariableName = "LimMin{0}_AI";
        public const string AIMaximumLimitVariableName = "LimMax{0}_AI";

        /// <summary>
        /// Gets the input variables relative to a selected channel.
        /// </summary>
        /// <param name="channelType">Channel type</param>
        /// <param name="channelTag">TAG object without root or suffix for the variable</param>
        /// <param name="useBypass">Whether the channel uses Bypass or not</param>
        /// <param name="useAlarmSealing">Whether the channel uses Alarm Sealing parameters or not</param>
        /// <param name="useMaintenanceOperationOverrides">Whether the channel uses Maintenance Operation Override parameters or not</param>
        /// <param name="additionalNameIdentification">Additional format identification, such as Alarm Sealing.</param>
        public static List<IECVariable> GetChannelVariables(IOChannelType channelType, TagBuilder channelTag, bool useBypass, bool useAlarmSealing, bool useMaintenanceOperationOverrides, string additionalNameIdentification = "")
        {
            // A channel type other than digital or analog input still receives any enabled feature
            // variables, but no base variables.
            var aux = new List<IECVariable>();

            if (channelType == IOChannelType.DigitalInput)
            {
                aux.Add(new IECVariable(channelTag, IECMemorySectionType.Q, IECDataType.BOOL, IECMemoryAllocationType.DigitalInputsESP, CodeBuilder.GetVariableComment(channelType, channelTag, IECMemoryAllocationType.DigitalInputsESP)));
                aux.Add(new IECVariable(channelTag, IECMemorySectionType.Q, IECDataType.BOOL, IECMemoryAllocationType.DigitalInputsEPT, CodeBuilder.GetVariableComment(channelType, channelTag, IECMemoryAllocationType.DigitalInputsEPT)));
            }

            if (channelType == IOChannelType.AnalogInput)
            {
                // The alarm variable is named from the channel tag plus a root holding
                // additionalNameIdentification, so channels with several alarm identifications do
                // not collide; the sorted copy variable uses the plain tag.
                var identifiedTag = new TagBuilder
                {
                    Root = additionalNameIdentification
                };

                aux.Add(new IECVariable(channelTag, IECMemorySectionType.Q, IECDataType.INT, IECMemoryAllocationType.AnalogInputsSortedCopyOfInputs, CodeBuilder.GetVariableComment(channelType, channelTag, IECMemoryAllocationType.AnalogInputsSortedCopyOfInputs)));
                aux.Add(new IECVariable(channelTag, identifiedTag, IECMemorySectionType.Q, IECDataType.BOOL, IECMemoryAllocationType.AnalogInputsChannelAlarmsEPT, CodeBuilder.GetVariableComment(channelType, channelTag, IECMemoryAllocationType.AnalogInputsChannelAlarmsEPT, additionalNameIdentification)));
            }

            // Optional feature variables are appended after the base channel variables, in the
            // order bypass, alarm sealing, maintenance overrides, and callers receive them in that
            // order.
            if (useBypass)
            {
                aux.AddRange(Bypasses.GetChannelVariables(channelType, channelTag, additionalNameIdentification));
            }

            if (useAlarmSealing)
            {
                aux.AddRange(AlarmsSealing.GetChannelVariables(channelType, channelTag, additionalNameIdentification));
            }

            if (useMaintenanceOperationOverrides)
            {
                // The maintenance override variables take no name identification, unlike bypass
                // and alarm sealing.
                aux.AddRange(MaintenanceOperationOverrides.GetChannelVariables(channelType, channelTag));
            }

            return aux;
        }

        /// <summary>
        /// Gets the input parameters relative to a selected channel.
        /// </summary>
        /// <param name="channelType">Channel type</param>
        /// <param name="useMaintenanceOperationOverrides">Whether the channel uses Maintenance Operation Override parameters or not</param>
        public static IEnumerable<ParameterType> GetChannelParameters(IOChannelType channelType, bool useMaintenanceOperationOverrides)
        {
            // Digital channels list three parameters and analog channels nine; the alarm levels
            // appear from HHH down to LLL.
            var aux = new List<ParameterType>();

            if (channelType == IOChannelType.DigitalInput)
            {
                aux.Add(ParameterType.NegateInputValue);
                aux.Add(ParameterType.RisingEdgeFilterTime);
                aux.Add(ParameterType.FallingEdgeFilterTime);
            }

            if (channelType == IOChannelType.AnalogInput)
            {
                aux.Add(ParameterType.Hysteresis);
                aux.Add(ParameterType.MinimumCalibrationLimit);
                aux.Add(ParameterType.MaximumCalibrationLimit);
                aux.Add(ParameterType.HHHAlarm);
                aux.Add(ParameterType.HHAlarm);
                aux.Add(ParameterType.HAlarm);
                aux.Add(ParameterType.LAlarm);
                aux.Add(ParameterType.LLAlarm);
                aux.Add(ParameterType.LLLAlarm);
            }

            if (useMaintenanceOperationOverrides)
            {
                aux.AddRange(MaintenanceOperationOverrides.GetChannelParameters(channelType));
            }

            return aux;
        }

        /// <summary>
        /// Gets the default global variables relative to input channels and its requirements.
        /// </summary>
        /// <param name="channelType">Channel type</param>
        /// <param name="useAlarmSealing">Whether the channel uses Alarm Sealing parameters or not</param>
        /// <param name="useMaintenanceOperationOverrides">Whether the channel uses Maintenance Operation Override parameters or not</param>
        /// <param name="allocatedChannels">Allocated channels for better efficiency of space utilization in the AX Controller Database</param>
        /// <param name="analogInputsChannelAlarmType">Alarm type of analog input channels (based on variable identification)</param>
        public static IEnumerable<IECVariable> GetDefaultGlobalVariables(IOChannelType channelType, bool useAlarmSealing, bool useMaintenanceOperationOverrides, int allocatedChannels, AnalogInputsChannelAlarmType analogInputsChannelAlarmType)
        {
            var aux = new List<IECVariable>();

            // Each channel type returns early, so a type other than digital or analog input gets
            // an empty list.
            if (channelType == IOChannelType.DigitalInput)
            {
                if (useAlarmSealing)
                {
                    aux.AddRange(AlarmsSealing.GetDefaultGlobalVariables(channelType, allocatedChannels));
                }

                if (useMaintenanceOperationOverrides)
                {
                    aux.AddRange(MaintenanceOperationOverrides.GetDefaultGlobalVariables(channelType, allocatedChannels));
                }

                return aux;
            }

            if (channelType == IOChannelType.AnalogInput)
            {
                if (useAlarmSealing)
                {
                    aux.AddRange(AlarmsSealing.GetDefaultGlobalVariables(channelType, allocatedChannels, analogInputsChannelAlarmType));
                }

                // The calibration auxiliary bytes are only declared for Regulatory analog
                // channels; other alarm types get no such array.
                if (analogInputsChannelAlarmType == AnalogInputsChannelAlarmType.Regulatory)
                {
                    // Packs one bit per channel into BYTE elements indexed 0 to (allocatedChannels
                    // + 7) / 8 - 1, so 32 channels give bytes 0..3. The count is rounded up, so a
                    // channel count that is not a multiple of 8 still gives the last channels a
                    // bit in a final partial byte.
                    aux.Add(new IECVariable(CodeBuilder.GetSpecialVariableName(AICalibrationAuxiliaryVariableName, analogInputsChannelAlarmType), IECDataType.BYTE, 0, (allocatedChannels + 7) / 8 - 1));
                }

                if (useMaintenanceOperationOverrides)
                {
                    aux.AddRange(MaintenanceOperationOverrides.GetDefaultGlobalVariables(channelType, allocatedChannels));
                }

                // Hysteresis and both calibration limits are INT arrays indexed 0 to
                // allocatedChannels - 1, one element per allocated channel; 16 channels give
                // indices 0..15.
                aux.Add(new IECVariable(AIHysteresisVariableName, IECDataType.INT, 0, allocatedChannels - 1));
                // The limit names keep a {0} placeholder that GetSpecialVariableName fills from
                // the alarm type, so each alarm type gets its own pair of limit arrays while the
                // hysteresis array name stays shared.
                aux.Add(new IECVariable(CodeBuilder.GetSpecialVariableName(AIMinimumLimitVariableName, analogInputsChannelAlarmType), IECDataType.INT, 0, allocatedChannels - 1));
                aux.Add(new IECVariable(CodeBuilder.GetSpecialVariableName(AIMaximumLimitVariableName, analogInputsChannelAlarmType), IECDataType.INT, 0, allocatedChannels - 1));

                return aux;
            }

            return aux;
        }

        /// <summary>
        /// Gets the default program variables relative to input channels and its requirements.
        /// </summary>
        /// <param name="channelType">Channel type</param>
        public static IEnumerable<IECVariable> GetDefaultProgramVariables(IOChannelType channelType)
        {
            var aux = new List<IECVariable>();

            if (channelType == IOChannelType.DigitalInput)
            {
                // Only digital inputs need program-level variables; any other type gets an empty
                // list.
                aux.Add(new IECVariable(DIRisingAuxiliaryVariableName, IECDataType.BOOL));
                aux.Add(new IECVariable(DIFallingAuxiliaryVariableName, IECDataType.BOOL));
            }

            return aux;
        }

        /// <summary>
        /// Gets the configured parameters variables of the ZENRIMEX Structure.
        /// </summary>
        /// <param name="tag">TAG object without root or suffix for the variables</param>
        /// <param name="structure">Selected ZENRIMEX Structure</param>
        public static IEnumerable<IECVariable> GetParametersVariables(TagBuilder tag, ZENRIMEXStructure structure)
        {
            var aux = new List<IECVariable>();

            // Parameters whose value is null are not configured and produce no variable. The
            // resulting list keeps the dictionary's key order.
            foreach (var item in structure.Parameters.Keys)
            {
                if (structure.Parameters[item] != null)
                {
                    var aux2 = CreateParameterVariable(item, tag);

                    if (aux2 != null)
                    {
                        aux.Add(aux2);
                    }
                }
            }

            return aux;
        }

        /// <summary>
        /// Creates a parameter variable.
        /// </summary>
        /// <param name="parameter">Selected Parameter structure</param>
        /// <param name="tag">TAG object without root or suffix for the variables</param>
        public static IECVariable CreateParameterVariable(ParameterType parameter, TagBuilder tag)
        {
            // Only the two edge filter times map to controller variables; every other parameter
            // yields null, which GetParametersVariables skips.
            if (parameter != ParameterType.RisingEdgeFilterTime && parameter != ParameterType.FallingEdgeFilterTime)
            {
                return null;
            }

            // The guard above already limits this switch to the two handled cases, so the final
            // return null is reached only if it changes.
            switch (parameter)
            {
                case ParameterType.RisingEdgeFilterTime:
                    {
                        // The timer instance is named from the channel tag with the timer type's
                        // display name as suffix, so the rising and falling filters of one channel
                        // get distinct names.
                        var tagResult = new TagBuilder
                        {
                            Root = tag.FormattedTag,
                            Suffix = IECDataType.TON.DisplayName()
                        }.FormattedTag;

                        return new IECVariable(tagResult, IECDataType.TON, null, null, null);
                    }
                case ParameterType.FallingEdgeFilterTime:
                    {
                        var tagResult = new TagBuilder
                        {
                            Root = tag.FormattedTag,
                            Suffix = IECDataType.TOF.DisplayName()
                        }.FormattedTag;

                        return new IECVariable(tagResult, IECDataType.TOF, null, null, null);
                    }
            }

            return null;
        }
    }
}
