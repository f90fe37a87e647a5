using Architect.BaseObjects;
using Architect.Enums;
using Architect.IECLanguageManager;
using Architect.Properties;
using System;
using System.Collections.Generic;
using static Architect.ZENRIMEX.CodeBuilder;

namespace Architect.ZENRIMEX
{
    /// <summary>
    /// Contains logic for creating automatic code and variables in ST language in the 
    /// MaintenanceOperationOverrides function blocks of ZENRIMEX16. This block's purpose is to 
    /// control maintenance and operational overrides of field instruments.
    /// </summary>
    public static class MaintenanceOperationOverrides
    {
        #region Constants

        #region Digital input variables

        /// <summary>
        /// Names of the per-block global tables for digital inputs. They are public constants, so
        /// generated code and other classes may refer to these exact strings; renaming one changes
        /// the structured-text tag name.
        /// </summary>
        public const string DISealingAB2AuxiliaryVariableName = "AuxSealingAB2_DI";
        public const string DIPreviousMaintenanceBypassVariableName = "BYM_Prev_DI";
        public const string DIPreviousOperationBypassVariableName = "BYO_Prev_DI";
        public const string DIMaximumTimeOperationBypassVariableName = "TCBYO_DI";
        /// <summary>
        /// The two TON timers and the two switches differ only by the _Timer suffix; the names must
        /// stay distinct because all four are declared in the same global table.
        /// </summary>
        public const string DITimerMaintenanceOverrideVariableName = "DI_MOS_Switch_Timer";
        public const string DITimerOperationOverrideVariableName = "DI_OOS_Switch_Timer";
        public const string DISwitchMaintenanceOverrideVariableName = "DI_MOS_Switch";
        public const string DISwitchOperationOverrideVariableName = "DI_OOS_Switch";
        public const string DIMaximumTimeExceededMaintenanceVariableName = "DI_MOS_15min";
        public const string DIMaximumTimeExceededOperationVariableName = "DI_OOS_15min";

        #endregion

        #region Analog input variables

        /// <summary>
        /// Analog inputs get only a previous-OMV table here, with no sealing, previous-bypass or
        /// maximum-time tables like digital inputs and alarms have.
        /// </summary>
        public const string AIPreviousOMVVariableName = "OMV_Prev";

        #endregion

        #region Analog input alarm variables

        /// <summary>
        /// Alarm counterparts of the digital input names; the _AlmAI suffix keeps them apart from
        /// the _DI tables, which share the same global table.
        /// </summary>
        public const string AIASealingAB2AuxiliaryVariableName = "AuxSealingAB2_AlmAI";
        public const string AIAPreviousMaintenanceBypassVariableName = "BYM_Prev_AlmAI";
        public const string AIAPreviousOperationBypassVariableName = "BYO_Prev_AlmAI";
        public const string AIAMaximumTimeOperationBypassVariableName = "TCBYO_AlmAI";

        #endregion

        #region Common variables

        /// <summary>
        /// Shared by all channel types, so they are declared once by the parameterless
        /// GetDefaultGlobalVariables rather than once per channel type.
        /// </summary>
        public const string TickTimerVariableName = "MOS_OOS_Tick1s_Timer";
        public const string TickSecondsVariableName = "MOS_OOS_TickSeconds";
        public const string TickExceededVariableName = "MOS_OOS_1sec_Tick";
        /// <summary>
        /// These five names are declared as program variables, not global ones, by
        /// GetDefaultProgramVariables.
        /// </summary>
        public const string AuxTimerMosVariableName = "AuxTimerMOS";
        public const string AuxTimerOosVariableName = "AuxTimerOOS";
        public const string AuxINVariableName = "AuxIN";
        public const string AuxETVariableName = "AuxET";
        public const string SecondsVariableName = "Seconds";

        #endregion

        #endregion

        #region Methods

        /// <summary>
        /// Gets a list of variables related to these overrides for channel of the specified type.
        /// </summary>
        /// <param name="channelType">Type of channel for which variables will be fetched.</param>
        /// <param name="channelTag">Channel root tag name.</param>
        public static List<IECVariable> GetChannelVariables(IOChannelType channelType, TagBuilder channelTag)
        {
            // Initialize based on channel type.

            if (channelType == IOChannelType.DigitalInput)
            {
                // Every variable is built from the same channel tag and told apart only by its
                // allocation type, so each allocation type may appear once per channel. The
                // time-in-override variable is UINT, while the rest are BOOL flags.
                return new List<IECVariable>()
                {
                    // Channel working in maintenance override (DO tag).

                    new IECVariable(channelTag, IECMemorySectionType.Q, IECDataType.BOOL, IECMemoryAllocationType.DigitalInputsBYM,
                        CodeBuilder.GetVariableComment(channelType, channelTag, IECMemoryAllocationType.DigitalInputsBYM)),

                    // Channel working in operation override (AIO tag).

                    new IECVariable(channelTag, IECMemorySectionType.Q, IECDataType.BOOL, IECMemoryAllocationType.DigitalInputsBYO,
                        CodeBuilder.GetVariableComment(channelType, channelTag, IECMemoryAllocationType.DigitalInputsBYO)),

                    // Variable to be sealed when the digital input is in AB2.

                    new IECVariable(channelTag, IECMemorySectionType.Q, IECDataType.BOOL, IECMemoryAllocationType.DigitalInputsAB2,
                        CodeBuilder.GetVariableComment(channelType, channelTag, IECMemoryAllocationType.DigitalInputsAB2)),

                    // Variable to be sealed when the digital input is in RB2.

                    new IECVariable(channelTag, IECMemorySectionType.Q, IECDataType.BOOL, IECMemoryAllocationType.DigitalInputsRB2,
                        CodeBuilder.GetVariableComment(channelType, channelTag, IECMemoryAllocationType.DigitalInputsRB2)),

                    // Variable indicating how much time the channel is in operation override.

                    new IECVariable(channelTag, IECMemorySectionType.Q, IECDataType.UINT, IECMemoryAllocationType.DigitalInputsTBO,
                        CodeBuilder.GetVariableComment(channelType, channelTag, IECMemoryAllocationType.DigitalInputsTBO))
                };
            }
            else if (channelType == IOChannelType.AnalogInput)
            {
                // An analog input contributes a single OMV flag. It has no BYM, BYO, AB2, RB2 or
                // TBO variables.
                return new List<IECVariable>()
                {
                    // Channel working in operator manual value (MOV tag).

                    new IECVariable(channelTag, IECMemorySectionType.Q, IECDataType.BOOL, IECMemoryAllocationType.AnalogInputsOMV,
                        CodeBuilder.GetVariableComment(channelType, channelTag, IECMemoryAllocationType.AnalogInputsOMV))
                };
            }
            else if (channelType == IOChannelType.AnalogInputAlarm)
            {
                // Same five allocation kinds as the digital input list, but using the alarm-preset
                // allocation types, so the two lists stay in parallel order.
                return new List<IECVariable>()
                {
                    // Alarm working in maintenance override (DO tag).

                    new IECVariable(channelTag, IECMemorySectionType.Q, IECDataType.BOOL, IECMemoryAllocationType.AnalogInputsAlarmsPresetsBYM,
                        CodeBuilder.GetVariableComment(channelType, channelTag, IECMemoryAllocationType.AnalogInputsAlarmsPresetsBYM)),

                    // Alarm working in operation override (AIO tag).

                    new IECVariable(channelTag, IECMemorySectionType.Q, IECDataType.BOOL, IECMemoryAllocationType.AnalogInputsAlarmsPresetsBYO,
                        CodeBuilder.GetVariableComment(channelType, channelTag, IECMemoryAllocationType.AnalogInputsAlarmsPresetsBYO)),

                    // Variable to be sealed when the alarm is in AB2.

                    new IECVariable(channelTag, IECMemorySectionType.Q, IECDataType.BOOL, IECMemoryAllocationType.AnalogInputsAlarmsPresetsAB2,
                        CodeBuilder.GetVariableComment(channelType, channelTag, IECMemoryAllocationType.AnalogInputsAlarmsPresetsAB2)),

                    // Variable to be sealed when the alarm is in RB2.

                    new IECVariable(channelTag, IECMemorySectionType.Q, IECDataType.BOOL, IECMemoryAllocationType.AnalogInputsAlarmsPresetsRB2,
                        CodeBuilder.GetVariableComment(channelType, channelTag, IECMemoryAllocationType.AnalogInputsAlarmsPresetsRB2)),

                    // Variable indicating how much time the alarm is in operation override.

                    new IECVariable(channelTag, IECMemorySectionType.Q, IECDataType.UINT, IECMemoryAllocationType.AnalogInputsAlarmsPresetsTBO,
                        CodeBuilder.GetVariableComment(channelType, channelTag, IECMemoryAllocationType.AnalogInputsAlarmsPresetsTBO))
                };
            }

            // Any other channel type gets an empty list rather than null, so callers can
            // concatenate results without checking.
            return new List<IECVariable>();
        }

        /// <summary>
        /// Gets a list of parameters related to these overrides for channel of the specified type.
        /// </summary>
        /// <param name="channelType">Type of channel for which parameters will be fetched.</param>
        public static IEnumerable<ParameterType> GetChannelParameters(IOChannelType channelType)
        {
            // Only the OperationalBypassMaximumTime parameter is ever added. An analog input holds
            // it for its alarm channels, which read it from their parent channel.
            var parameters = new List<ParameterType>();

            // Initialize based on channel type.

            if (channelType == IOChannelType.AnalogInput || channelType == IOChannelType.DigitalInput)
            {
                // The digital inputs' and the alarms' TCBYO maximum-time tables are filled from
                // this parameter; analog inputs have no such table of their own.
                parameters.Add(ParameterType.OperationalBypassMaximumTime);
            }

            return parameters;
        }

        /// <summary>
        /// Gets a list of variables related to these overrides that should be added to the global tag table by default. 
        /// The number of channels of the specified type is also specified.
        /// </summary>
        /// <param name="channelType">Type of channel for which variables will be fetched.</param>
        /// <param name="allocatedChannels">Number of allocated channels for this type/block.</param>
        public static IEnumerable<IECVariable> GetDefaultGlobalVariables(IOChannelType channelType, int allocatedChannels)
        {
            // The bit tables pack eight channels per BYTE, so arrayEnd is (allocatedChannels + 7) /
            // 8 - 1, for example 16 channels give [0..1]. The division rounds up, so 12 channels
            // also give [0..1] and 1 to 7 channels give [0..0].
            // The TCBYO table holds one UINT per channel, so 16 channels give [0..15].
            var defaultVariables = new List<IECVariable>();

            // Initialize based on channel type.

            if (channelType == IOChannelType.DigitalInput)
            {
                // Variable that will be used to seal the variable of ALL digital inputs that should be sealed.

                defaultVariables.Add(new IECVariable(
                    DISealingAB2AuxiliaryVariableName,
                    IECDataType.BYTE,
                    arrayBegin: 0,
                    arrayEnd: ((allocatedChannels + 7) / 8) - 1,
                    comment: Properties.ZENRIMEX.DIVariableComment_AuxSealingAB2));

                // Variable to store the maintenance override status of digital inputs. 
                // Used to determine if the channel has cahined the override status, to reset the N (number of cycles) variable.

                defaultVariables.Add(new IECVariable(
                    DIPreviousMaintenanceBypassVariableName,
                    IECDataType.BYTE,
                    arrayBegin: 0, 
                    arrayEnd: ((allocatedChannels + 7) / 8) - 1,
                    comment: Properties.ZENRIMEX.DIVariableComment_PreviousBYM));

                // Variable to store the operation override status of digital inputs. 
                // Used to determine if the channel has cahined the override status, to reset the N (number of cycles) variable.

                defaultVariables.Add(new IECVariable(
                    DIPreviousOperationBypassVariableName,
                    IECDataType.BYTE,
                    arrayBegin: 0, 
                    arrayEnd: ((allocatedChannels + 7) / 8) - 1,
                    comment: Properties.ZENRIMEX.DIVariableComment_PreviousBYO));

                // Variable that has the maximum time of operational bypass ALL digital inputs has.

                defaultVariables.Add(new IECVariable(
                    DIMaximumTimeOperationBypassVariableName,
                    IECDataType.UINT,
                    arrayBegin: 0,
                    arrayEnd: allocatedChannels - 1,
                    comment: Properties.ZENRIMEX.DIVariableComment_OperationalBypassMaximumTime));

                // Each branch returns at once, so a channel type gets exactly the tables listed in
                // its branch.
                return defaultVariables;
            }
            else if (channelType == IOChannelType.AnalogInput)
            {
                // Variable to store the OMV status of analog inputs.
                // Used to determine if the channel has cahined the override status, to reset the N (number of cycles) variable.

                defaultVariables.Add(new IECVariable(
                    AIPreviousOMVVariableName,
                    IECDataType.BYTE,
                    arrayBegin: 0,
                    arrayEnd: ((allocatedChannels + 7) / 8) - 1,
                    comment: string.Empty));

                // The OMV table has an empty comment, unlike the resource-backed comments the
                // other tables use.
                return defaultVariables;
            }
            else if (channelType == IOChannelType.AnalogInputAlarm)
            {
                // Variable that will be used to seal the variable of ALL analog inputs alarms that should be sealed.

                defaultVariables.Add(new IECVariable(
                    AIASealingAB2AuxiliaryVariableName,
                    IECDataType.BYTE,
                    arrayBegin: 0,
                    arrayEnd: ((allocatedChannels + 7) / 8) - 1,
                    comment: Properties.ZENRIMEX.AIAVariableComment_AuxSealingAB2));

                // Variable to store the maintenance override status of analog inputs alarms. 
                // Used to determine if the channel has cahined the override status, to reset the N (number of cycles) variable.

                defaultVariables.Add(new IECVariable(
                    AIAPreviousMaintenanceBypassVariableName,
                    IECDataType.BYTE,
                    arrayBegin: 0,
                    arrayEnd: ((allocatedChannels + 7) / 8) - 1,
                    comment: Properties.ZENRIMEX.AIAVariableComment_PreviousBYM));

                // Variable to store the operation override status of analog inputs alarms. 
                // Used to determine if the channel has cahined the override status, to reset the N (number of cycles) variable.

                defaultVariables.Add(new IECVariable(
                    AIAPreviousOperationBypassVariableName,
                    IECDataType.BYTE,
                    arrayBegin: 0,
                    arrayEnd: ((allocatedChannels + 7) / 8) - 1,
                    comment: Properties.ZENRIMEX.AIAVariableComment_PreviousBYO));

                // Variable that has the maximum time of operational bypass ALL analog inputs alarms has.

                defaultVariables.Add(new IECVariable(
                    AIAMaximumTimeOperationBypassVariableName,
                    IECDataType.UINT,
                    arrayBegin: 0,
                    arrayEnd: allocatedChannels - 1,
                    comment: Properties.ZENRIMEX.AIAVariableComment_OperationalBypassMaximumTime));

                return defaultVariables;
            }
            else
            {
                // Channel types without override tables get an empty list.
                return defaultVariables;
            }
        }

        /// <summary>
        /// Gets a list of variables related to these overrides at the FDT level, so users can adjust I/O addresses.
        /// </summary>
        /// <param name="maintenanceOverrideAddress">Variable address to use for maintenance overrides.</param>
        /// <param name="operationOverrideAddress">Variable address to use for operation overrides.</param>
        public static IEnumerable<IECVariable> GetDefaultGlobalVariables(IECAddress maintenanceOverrideAddress, IECAddress operationOverrideAddress)
        {
            // This overload only binds the two override switches to the I/O addresses the user
            // picks at FDT level. Their names match the ones the parameterless overload uses for
            // the timers, so both lists refer to the same switches.
            return new List<IECVariable>()
            {
                // Switch that goes to true when a maintenance override is needed.

                new IECVariable(DISwitchMaintenanceOverrideVariableName, IECDataType.BOOL) 
                { 
                    // The address is assigned through an object initializer after construction, so
                    // the constructor itself never receives an address.
                    Address = maintenanceOverrideAddress
                },

                // Switch that goes to true when an operation override is needed.

                new IECVariable(DISwitchOperationOverrideVariableName, IECDataType.BOOL) 
                { 
                    Address = operationOverrideAddress
                },
            };
        }

        /// <summary>
        /// Gets a list of variables that need to be added to the global variable table to make
        /// these overrides work.
        /// </summary>
        public static IEnumerable<IECVariable> GetDefaultGlobalVariables()
        {
            // Declared once for the whole resource. The tick counter is a UDINT, so it can count
            // seconds far beyond a UINT per-channel maximum time before it wraps.
            return new List<IECVariable>()
            {
                // Timer that triggers DI_MOS_Switch when the maintenance override has to be turned off.

                new IECVariable(DITimerMaintenanceOverrideVariableName, IECDataType.TON),

                // Timer that triggers DI_OOS_Switch when the operational override has to be turned off.

                new IECVariable(DITimerOperationOverrideVariableName, IECDataType.TON),

                // Timer that is triggered every second to count how much time a maintenance or operational override has been present and is compared against Seconds.

                new IECVariable(TickTimerVariableName, IECDataType.TON),   
                
                // Variable that counts how many seconds the maintenance or operational overrides have been on.

                new IECVariable(TickSecondsVariableName, IECDataType.UDINT),

                // Boolean that goes to true each second when a maintenance or operational override is on and TCBYO for a channel is exceeded by this counter.

                new IECVariable(TickExceededVariableName, IECDataType.BOOL, comment: Properties.ZENRIMEX.DIVariableComment_OneSecTick),   
                
                // Boolean that goes to true if a channel in maintenance override has had such override for too long.

                new IECVariable(DIMaximumTimeExceededMaintenanceVariableName, IECDataType.BOOL, comment: Properties.ZENRIMEX.DIVariableComment_Maintenance15min),

                // Boolean that goes to true if a channel in operation override has had such override for too long.

                new IECVariable(DIMaximumTimeExceededOperationVariableName, IECDataType.BOOL, comment: Properties.ZENRIMEX.DIVariableComment_Operation15min)
            };
        }

        /// <summary>
        /// Gets a list of variables that need to be added to the program tag table to make
        /// these overrides work.
        /// </summary>
        public static IEnumerable<IECVariable> GetDefaultProgramVariables()
        {
            // Scratch values for the timer logic. They live in the program table, so they are not
            // shared as global tags.
            return new List<IECVariable>()
            {
                new IECVariable(AuxTimerMosVariableName, IECDataType.BOOL),
                new IECVariable(AuxTimerOosVariableName, IECDataType.BOOL),
                new IECVariable(AuxINVariableName, IECDataType.BOOL),
                new IECVariable(AuxETVariableName, IECDataType.TIME),
                new IECVariable(SecondsVariableName, IECDataType.UDINT)
            };
        }

        #endregion
    }
}
