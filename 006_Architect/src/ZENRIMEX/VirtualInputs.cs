/*
 * Builds lists of IEC variable declarations for virtual inputs. It covers per-channel variables,
 * default global and program variables for a channel type, and timers and alarm-disable flags for
 * Profibus remotes, redundancy links, Profibus masters and Ethernet modules. Most names come from
 * the format constants here, filled in by CodeBuilder.GetSpecialVariableName. The per-channel and
 * global lists also merge in variables from Bypasses, AlarmsSealing and
 * MaintenanceOperationOverrides according to the flags the caller passes. Each method builds a new
 * list on every call, and no state is kept between calls.
 */
using System.Collections.Generic;

namespace Architect.ZENRIMEX
{
    public static class VirtualInputs
    {
        #region Profibus Alarms constants

        /// <summary>
        /// Has two placeholders, filled through GetSpecialVariableName with a remote name and one
        /// of the A, B or AB identifiers, or an empty one.
        /// </summary>
        public const string PATimerFailureVariableName = "Timer_Fail{0}_{1}";
        public const string PATimerFailureAIdentifier = "A";
        public const string PATimerFailureBIdentifier = "B";
        public const string PATimerFailureABIdentifier = "AB";

        /// <summary>
        /// Declared as a BYTE program variable for Profibus alarm channels only.
        /// </summary>
        public const string PAActiveHeadVariableName = "ActiveHead";
        #endregion

        #region Cluster Alarms constants

        /// <summary>
        /// Has no placeholder and is used as-is for the power-on TONNR timer.
        /// </summary>
        public const string CANRTimerPowerOnVariableName = "Timer_90s_PowerOn";
        /// <summary>
        /// Has one placeholder for a module name. The redundancy link, Profibus master and Ethernet
        /// lists all use it, so the same module name yields the same present-timer name in each.
        /// </summary>
        public const string CANRTimerModulePresentVariableName = "Timer_{0}_Present";
        public const string CANRTimerModuleBadStateVariableName = "Timer_{0}_BadState";
        public const string CANRTimerProfibusMasterFailureVariableName = "Timer_{0}_PbusFail";
        /// <summary>
        /// Has two placeholders, filled with one of the two head identifiers below and a module
        /// name.
        /// </summary>
        public const string CANRDisableAlarmsVariableName = "DisableAlarms{0}_{1}";
        public const string CANRDisableAlarmsPontoHeadIdentifier = "PO506X";
        public const string CANRDisableAlarmsNextoHeadIdentifier = "NX5X10";
        #endregion

        /// <summary>
        /// Returns the variables for one channel. A Profibus alarm adds one BOOL output, and an
        /// analog input alarm adds an INT preset plus a BOOL output. Any other type gets only what
        /// the enabled helpers return. For example, an AnalogInputAlarm with only useBypass set
        /// returns two variables followed by the Bypasses variables.
        /// </summary>
        public static List<IECLanguageManager.IECVariable> GetChannelVariables(Enums.IOChannelType channelType,
            BaseObjects.TagBuilder channelTag,
            bool useBypass,
            bool useAlarmSealing,
            bool useMaintenanceOperationOverrides,
            BaseObjects.TagBuilder analogInputsAlarmsPresetTag = null)
        {
            List<IECLanguageManager.IECVariable> variables = new List<IECLanguageManager.IECVariable>();

            if (channelType == Enums.IOChannelType.ProfibusAlarm)
            {
                variables.Add(new IECLanguageManager.IECVariable(
                    channelTag,
                    Enums.IECMemorySectionType.Q,
                    IECLanguageManager.IECDataType.BOOL,
                    Enums.IECMemoryAllocationType.ProfibusAlarmsEPT,
                    CodeBuilder.GetVariableComment(channelType, channelTag, Enums.IECMemoryAllocationType.ProfibusAlarmsEPT)));
            }

            // The preset variable is built on analogInputsAlarmsPresetTag, which defaults to null,
            // so callers pass it for this channel type. Its comment is still built from
            // channelTag.
            if (channelType == Enums.IOChannelType.AnalogInputAlarm)
            {
                variables.Add(new IECLanguageManager.IECVariable(
                    analogInputsAlarmsPresetTag,
                    Enums.IECMemorySectionType.Q,
                    IECLanguageManager.IECDataType.INT,
                    Enums.IECMemoryAllocationType.AnalogInputsAlarmsPresetsPRESET,
                    CodeBuilder.GetVariableComment(channelType, channelTag, Enums.IECMemoryAllocationType.AnalogInputsAlarmsPresetsPRESET)));

                variables.Add(new IECLanguageManager.IECVariable(
                    channelTag,
                    Enums.IECMemorySectionType.Q,
                    IECLanguageManager.IECDataType.BOOL,
                     Enums.IECMemoryAllocationType.AnalogInputsAlarmsPresetsEPT,
                    CodeBuilder.GetVariableComment(channelType, channelTag, Enums.IECMemoryAllocationType.AnalogInputsAlarmsPresetsEPT)));
            }

            // The three flags are independent and apply to every channel type, and their variables
            // are appended in bypass, sealing, overrides order.
            if (useBypass)
                variables.AddRange(Bypasses.GetChannelVariables(channelType, channelTag));

            if (useAlarmSealing)
            {
                variables.AddRange(AlarmsSealing.GetChannelVariables(channelType, channelTag));
            }

            if (useMaintenanceOperationOverrides)
                variables.AddRange(MaintenanceOperationOverrides.GetChannelVariables(channelType, channelTag));

            return variables;
        }

        /// <summary>
        /// Analog input alarms get both sealing and override globals. Profibus and cluster alarms
        /// get sealing globals only, and any other type gets an empty list. allocatedChannels is
        /// passed through unchanged.
        /// </summary>
        public static IEnumerable<IECLanguageManager.IECVariable> GetDefaultGlobalVariables(Enums.IOChannelType channelType, bool useAlarmSealing, bool useMaintenanceOperationOverrides, int allocatedChannels)
        {
            List<IECLanguageManager.IECVariable> globalVariables = new List<IECLanguageManager.IECVariable>();

            if (channelType == Enums.IOChannelType.AnalogInputAlarm)
            {
                if (useAlarmSealing)
                {
                    globalVariables.AddRange(AlarmsSealing.GetDefaultGlobalVariables(channelType, allocatedChannels: allocatedChannels));
                }

                if (useMaintenanceOperationOverrides)
                    globalVariables.AddRange(MaintenanceOperationOverrides.GetDefaultGlobalVariables(channelType, allocatedChannels));

                return globalVariables;
            }

            // useMaintenanceOperationOverrides is ignored for this type and for ClusterAlarm.
            if (channelType == Enums.IOChannelType.ProfibusAlarm)
            {
                if (useAlarmSealing)
                {
                    globalVariables.AddRange(AlarmsSealing.GetDefaultGlobalVariables(channelType, allocatedChannels: allocatedChannels));
                }

                return globalVariables;
            }

            if (channelType == Enums.IOChannelType.ClusterAlarm)
            {
                if (useAlarmSealing)
                {
                    globalVariables.AddRange(AlarmsSealing.GetDefaultGlobalVariables(channelType, allocatedChannels: allocatedChannels));
                }

                return globalVariables;
            }

            return globalVariables;
        }

        /// <summary>
        /// A redundant remote gets three TON timers, tagged A, B and AB; a non-redundant one gets a
        /// single timer with an empty identifier. For example, isRedundant true returns three
        /// variables.
        /// </summary>
        public static IEnumerable<IECLanguageManager.IECVariable> GetGlobalProfibusTimersVariables(string remoteName, bool isRedundant)
        {
            List<IECLanguageManager.IECVariable> variables = new List<IECLanguageManager.IECVariable>();

            if (isRedundant)
            {
                variables.Add(new IECLanguageManager.IECVariable(CodeBuilder.GetSpecialVariableName(PATimerFailureVariableName, PATimerFailureAIdentifier, remoteName),
                    IECLanguageManager.IECDataType.TON));

                variables.Add(new IECLanguageManager.IECVariable(CodeBuilder.GetSpecialVariableName(PATimerFailureVariableName, PATimerFailureBIdentifier, remoteName),
                    IECLanguageManager.IECDataType.TON));

                variables.Add(new IECLanguageManager.IECVariable(CodeBuilder.GetSpecialVariableName(PATimerFailureVariableName, PATimerFailureABIdentifier, remoteName),
                    IECLanguageManager.IECDataType.TON));
            }
            else
            {
                variables.Add(new IECLanguageManager.IECVariable(CodeBuilder.GetSpecialVariableName(PATimerFailureVariableName, string.Empty, remoteName),
                    IECLanguageManager.IECDataType.TON));
            }

            return variables;
        }

        /// <summary>
        /// Returns a new instance with the fixed power-on name on each call.
        /// </summary>
        public static IECLanguageManager.IECVariable GetGlobalPowerOnTimerVariable()
        {
            return new IECLanguageManager.IECVariable(CANRTimerPowerOnVariableName,
                IECLanguageManager.IECDataType.TONNR);
        }

        /// <summary>
        /// Declares two TONNR timers for the module, one for presence and one for bad state.
        /// </summary>
        public static IEnumerable<IECLanguageManager.IECVariable> GetGlobalRedundancyLinkTimerVariables(string moduleName)
        {
            List<IECLanguageManager.IECVariable> variables = new List<IECLanguageManager.IECVariable>();

            variables.Add(new IECLanguageManager.IECVariable(CodeBuilder.GetSpecialVariableName(CANRTimerModulePresentVariableName, moduleName),
                IECLanguageManager.IECDataType.TONNR));

            variables.Add(new IECLanguageManager.IECVariable(CodeBuilder.GetSpecialVariableName(CANRTimerModuleBadStateVariableName, moduleName),
                IECLanguageManager.IECDataType.TONNR));

            return variables;
        }

        /// <summary>
        /// Always declares the present and Profibus-failure timers, then adds one BOOL disable flag
        /// for each remote family that is present, so setting both flags returns four variables.
        /// </summary>
        public static IEnumerable<IECLanguageManager.IECVariable> GetGlobalProfibusMasterVariables(string moduleName,
            bool hasNextoRemotes, bool hasPontoRemotes)
        {
            List<IECLanguageManager.IECVariable> variables = new List<IECLanguageManager.IECVariable>();

            variables.Add(new IECLanguageManager.IECVariable(CodeBuilder.GetSpecialVariableName(CANRTimerModulePresentVariableName, moduleName),
                IECLanguageManager.IECDataType.TONNR));

            variables.Add(new IECLanguageManager.IECVariable(CodeBuilder.GetSpecialVariableName(CANRTimerProfibusMasterFailureVariableName, moduleName),
                IECLanguageManager.IECDataType.TONNR));

            if (hasPontoRemotes)
            {
                variables.Add(new IECLanguageManager.IECVariable(GetClusterAlarmsPontoDisableName(moduleName),
                    IECLanguageManager.IECDataType.BOOL));
            }

            if (hasNextoRemotes)
            {
                variables.Add(new IECLanguageManager.IECVariable(GetClusterAlarmsNextoDisableName(moduleName),
                    IECLanguageManager.IECDataType.BOOL));
            }

            return variables;
        }

        /// <summary>
        /// Declares one present timer per name, in input order, and returns an empty list for an
        /// empty input.
        /// </summary>
        public static IEnumerable<IECLanguageManager.IECVariable> GetGlobalEthernetTimerVariables(List<string> modulesNames)
        {
            List<IECLanguageManager.IECVariable> variables = new List<IECLanguageManager.IECVariable>();

            foreach (string moduleName in modulesNames)
            {
                variables.Add(new IECLanguageManager.IECVariable(CodeBuilder.GetSpecialVariableName(CANRTimerModulePresentVariableName, moduleName),
                      IECLanguageManager.IECDataType.TONNR));
            }

            return variables;
        }

        /// <summary>
        /// Only ProfibusAlarm channels get a program variable, ActiveHead; every other type gets an
        /// empty list.
        /// </summary>
        public static IEnumerable<IECLanguageManager.IECVariable> GetDefaultProgramVariables(Enums.IOChannelType channelType)
        {
            List<IECLanguageManager.IECVariable> variables = new List<IECLanguageManager.IECVariable>();

            if (channelType == Enums.IOChannelType.ProfibusAlarm)
            {
                variables.Add(new IECLanguageManager.IECVariable(VirtualInputs.PAActiveHeadVariableName,
                    IECLanguageManager.IECDataType.BYTE));
            }

            return variables;
        }

        /// <summary>
        /// Gives the same name that GetGlobalProfibusMasterVariables declares for the same module,
        /// so references match the declaration. A false flag selects the Nexto identifier and true
        /// selects the Ponto one.
        /// </summary>
        public static string GetClusterAlarmsDisableName(string moduleName, bool isPontoRemote)
        {
            if (!isPontoRemote)
                return GetClusterAlarmsNextoDisableName(moduleName);
            else
                return GetClusterAlarmsPontoDisableName(moduleName);
        }

        private static string GetClusterAlarmsPontoDisableName(string moduleName)
        {
            return CodeBuilder.GetSpecialVariableName(CANRDisableAlarmsVariableName, CANRDisableAlarmsPontoHeadIdentifier, moduleName);
        }

        private static string GetClusterAlarmsNextoDisableName(string moduleName)
        {
            return CodeBuilder.GetSpecialVariableName(CANRDisableAlarmsVariableName, CANRDisableAlarmsNextoHeadIdentifier, moduleName);
        }
    }
}
