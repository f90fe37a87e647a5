/*
 * Turns a controller's channels into IEC code text, kept as list and program builders in two
 * static dictionaries. GenerateGvlsAndPous replaces both dictionaries, gathers the channels once,
 * then runs one builder per family. Each builder keeps only channels that have a ZENRIMEX
 * structure, registers a list under GvlName and a program under PouNamePrefix plus the family
 * name, and appends code sections made from the IECCodeHelper string helpers. A channel's index in
 * its filtered list picks its slot in the limit and time arrays and its bit in the byte arrays.
 * BuildOverrides rebuilds the digital input and alarm preset lists with the same filters and
 * order, so those indexes line up. It must run last because it checks which lists already exist.
 */
using Architect.ArchitectureLevels;
using Architect.ArchitectureLevels.DeviceComponents;
using Architect.BaseObjects;
using Architect.Enums;
using Architect.FrameworkExtensions;
using Architect.IECLanguageManager;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;
using static Architect.IECLanguageManager.IECCodeHelper;
using Texts = Architect.Properties.ZENRIMEX;

namespace Architect.ZENRIMEX
{
    /// <summary>
    /// Generates the IEC 61131-3 code of a controller's channels: one global variable list and one
    /// program per channel family (digital and analog inputs and outputs, analog input alarms,
    /// Profibus alarms), the cluster alarms' timers and the maintenance and operation overrides.
    /// The variables come from each channel's ZENRIMEX structure, so the allocation steps must run
    /// before (see NextoDeviceProject).
    /// </summary>
    public static class CodeBuilder
    {
        /// <summary>
        /// Each list's key is this prefix plus a family's display name or one of the two fixed
        /// names below. GenerateGvlsAndPous finds the digital input and alarm preset lists by
        /// composing the same key through GvlName.
        /// </summary>
        public const string GvlNamePrefix = "GVL_ZENRIMEX_";
        public const string PouNamePrefix = "ZENRIMEX_";
        /// <summary>
        /// The cluster alarm and override programs use these fixed names instead of a channel
        /// family's display name, with either prefix in front.
        /// </summary>
        public const string ClusterAlarmsName = "CANR";
        public const string OverridesName = "MOS_OOS";

        /// <summary>
        /// Section names inside the lists and programs: channel variables, per-channel parameters,
        /// shared globals, and the section that holds the bit-array and limit-array updates, which
        /// is written after every channel's own sections.
        /// </summary>
        private const string ChannelsSection = "Channels";
        private const string ParametersSection = "Parameters";
        private const string GlobalsSection = "Globals";
        private const string AuxiliaryArraysSection = "AuxiliaryArrays";

        /// <summary>
        /// Timer presets go into the T# literal as written, with the unit chosen at each call:
        /// power-on and reconnection with "S", failure pre-trigger with "MS", override switch with
        /// "S". For example, the power-on timer gets "PT := T#90S".
        /// </summary>
        private const int PowerOnSeconds = 90;
        private const int ReconnectionSeconds = 5;
        private const int FailurePreTriggerMilliseconds = 3000;
        private const int OverrideSwitchSeconds = 900;
        private const int TickMilliseconds = 1000;

        /// <summary>
        /// The alarm variables of each family, in the order EPT, EPB, BYP, EBS, REC, then the
        /// overrides BYM, BYO, AB2, RB2, TBO where the family has them.
        /// </summary>
        private static readonly IECMemoryAllocationType[] DigitalInputAlarms =
        {
            IECMemoryAllocationType.DigitalInputsEPT, IECMemoryAllocationType.DigitalInputsEPB, IECMemoryAllocationType.DigitalInputsBYP,
            IECMemoryAllocationType.DigitalInputsEBS, IECMemoryAllocationType.DigitalInputsREC, IECMemoryAllocationType.DigitalInputsBYM,
            IECMemoryAllocationType.DigitalInputsBYO, IECMemoryAllocationType.DigitalInputsAB2, IECMemoryAllocationType.DigitalInputsRB2,
            IECMemoryAllocationType.DigitalInputsTBO,
        };

        /// <summary>
        /// Holds only the first five kinds, so AlarmLines adds no override terms for analog inputs.
        /// BuildAnalogInputs never calls AddOverrides, which reads positions 5 to 9.
        /// </summary>
        private static readonly IECMemoryAllocationType[] AnalogInputAlarms =
        {
            IECMemoryAllocationType.AnalogInputsChannelAlarmsEPT, IECMemoryAllocationType.AnalogInputsChannelAlarmsEPB, IECMemoryAllocationType.AnalogInputsChannelAlarmsBYP,
            IECMemoryAllocationType.AnalogInputsChannelAlarmsEBS, IECMemoryAllocationType.AnalogInputsChannelAlarmsREC,
        };

        /// <summary>
        /// Same layout as DigitalInputAlarms. AlarmLines and AddOverrides read these arrays by
        /// position, so position 0 must stay EPT, 3 EBS, 5 BYM and so on.
        /// </summary>
        private static readonly IECMemoryAllocationType[] AlarmPresetAlarms =
        {
            IECMemoryAllocationType.AnalogInputsAlarmsPresetsEPT, IECMemoryAllocationType.AnalogInputsAlarmsPresetsEPB, IECMemoryAllocationType.AnalogInputsAlarmsPresetsBYP,
            IECMemoryAllocationType.AnalogInputsAlarmsPresetsEBS, IECMemoryAllocationType.AnalogInputsAlarmsPresetsREC, IECMemoryAllocationType.AnalogInputsAlarmsPresetsBYM,
            IECMemoryAllocationType.AnalogInputsAlarmsPresetsBYO, IECMemoryAllocationType.AnalogInputsAlarmsPresetsAB2, IECMemoryAllocationType.AnalogInputsAlarmsPresetsRB2,
            IECMemoryAllocationType.AnalogInputsAlarmsPresetsTBO,
        };

        /// <summary>
        /// Five kinds only, like the analog inputs. The Profibus family also passes false for
        /// overrides when its globals are declared.
        /// </summary>
        private static readonly IECMemoryAllocationType[] ProfibusAlarms =
        {
            IECMemoryAllocationType.ProfibusAlarmsEPT, IECMemoryAllocationType.ProfibusAlarmsEPB, IECMemoryAllocationType.ProfibusAlarmsBYP,
            IECMemoryAllocationType.ProfibusAlarmsEBS, IECMemoryAllocationType.ProfibusAlarmsREC,
        };

        /// <summary>
        /// Gets the global variable lists of the last generation, by name.
        /// </summary>
        public static IDictionary<string, GvlBuilder> GVLs { get; private set; } = new Dictionary<string, GvlBuilder>();

        /// <summary>
        /// Gets the programs of the last generation, by name.
        /// </summary>
        public static IDictionary<string, PouBuilder> POUs { get; private set; } = new Dictionary<string, PouBuilder>();

        /// <summary>
        /// Replaces <see cref="GVLs"/> and <see cref="POUs"/> with the code of the controller's
        /// channels. A family without channels gets neither list nor program.
        /// </summary>
        public static void GenerateGvlsAndPous(Controller controller)
        {
            // New dictionaries are assigned rather than the old ones cleared, so a caller still
            // holding the previous ones keeps their contents. Because both start empty, the
            // builders' Add calls cannot meet a key left over from an earlier run.
            GVLs = new Dictionary<string, GvlBuilder>();
            POUs = new Dictionary<string, PouBuilder>();

            var memory = controller.Memory;
            var overrides = memory.EnableMaintenanceOperationOverrides;
            // Redundancy modules are left out. The masters kept here feed both the Profibus alarm
            // program and the cluster alarm program.
            var masters = controller.ProfibusNetworks.Where(master => !master.IsRedundancyModule).ToList();
            // Materialized once, so every builder filters the same snapshot of the mapping.
            var channels = controller.ProfibusMappingChannels.ToList();
            // BuildAnalogInputs, BuildAlarmPresets and BuildOverrides all share this list. An
            // input's index here is the slot its hysteresis and limits take in the arrays, and
            // BuildAlarmPresets finds that slot with IndexOf.
            var analogInputs = channels.Where(channel => channel.ChannelType == IOChannelType.AnalogInput && channel.ZENRIMEXStructure != null).ToList();

            // Each builder adds its own keys. Only BuildOverrides depends on the others, through
            // the keys they created.
            BuildDigitalInputs(channels, overrides);
            BuildAnalogInputs(analogInputs, overrides, memory.AnalogInputsChannelAlarmType);
            BuildAlarmPresets(analogInputs, overrides);
            BuildOutputs(channels);
            BuildProfibusAlarms(masters);
            BuildClusterAlarms(controller, masters);

            // Overrides are built only when enabled and when a family that has override variables
            // produced a list. For example, a controller with only analog inputs, all of whose
            // alarms are disabled, gets no MOS_OOS list or program.
            if (overrides && (GVLs.ContainsKey(GvlName(IOChannelType.DigitalInput)) || GVLs.ContainsKey(GvlName(IOChannelType.AnalogInputAlarm))))
            {
                // The switch addresses come from the controller's memory settings and are passed
                // on to the override globals.
                BuildOverrides(channels, analogInputs, memory.MaintenanceOverrideSwitchAddress, memory.OperationOverrideSwitchAddress);
            }
        }

        /// <summary>
        /// Gets the comment of a channel's variable, with its delimiters, for example
        /// " // DI.ESP: PUMP 1 RUNNING": channel type, variable kind and the tag's description.
        /// The analog input's alarm variables put their identification before the kind.
        /// </summary>
        public static string GetVariableComment(IOChannelType channelType, TagBuilder channelTag, IECMemoryAllocationType allocationType, string additionalNameIdentification = "")
        {
            // Without an identification, the kind is just the allocation type's short description.
            // With one, the identification and the short description are joined by the tag's
            // separator, identification first.
            var kind = string.IsNullOrEmpty(additionalNameIdentification)
                ? allocationType.ShortDescription()
                : string.Join(channelTag.Separator, additionalNameIdentification, allocationType.ShortDescription());

            // The invariant culture keeps the text the same on any machine. A tag without a
            // description gets the resource text instead, so the comment never ends after the
            // colon.
            return string.Format(CultureInfo.InvariantCulture, " // {0}.{1}: {2}", channelType.DisplayName(), kind,
                string.IsNullOrEmpty(channelTag.Description) ? Texts.TagDescription_NoDescription : channelTag.Description);
        }

        /// <summary>
        /// Fills a variable name pattern such as "Timer_{0}_Present". Enumeration values stand
        /// by their short description (the analog input alarm type gives "ALM"), and what an IEC
        /// identifier cannot hold (spaces, dashes) becomes an underscore.
        /// </summary>
        public static string GetSpecialVariableName(string variableName, params object[] parameters)
        {
            // Only enumeration values with a non-empty short description are swapped. Other enums
            // go to string.Format unchanged and print their member name; all other values print as
            // themselves.
            var values = parameters.Select(value => value is Enum enumValue && !string.IsNullOrEmpty(enumValue.ShortDescription()) ? enumValue.ShortDescription() : value).ToArray();

            // The replacement runs on the whole formatted text, pattern included, one underscore
            // per character. For example, "Timer_{0}_Present" with "PUMP-1 A" gives
            // "Timer_PUMP_1_A_Present".
            return Regex.Replace(string.Format(CultureInfo.InvariantCulture, variableName, values), "[^A-Za-z0-9_]", "_");
        }

        private static void BuildDigitalInputs(IEnumerable<IOChannel> allChannels, bool overrides)
        {
            // Every family skips channels without a ZENRIMEX structure, because Has, Name and
            // Parameter read that structure directly.
            var channels = allChannels.Where(channel => channel.ChannelType == IOChannelType.DigitalInput && channel.ZENRIMEXStructure != null).ToList();
            if (!channels.Any())
            {
                // No channels means no list and no program. GenerateGvlsAndPous then finds no
                // digital input list when deciding on overrides.
                return;
            }

            // One channel with EBS is enough for the whole family. The sealing globals are then
            // declared, and every channel in the loop writes its sealing bit.
            var sealing = channels.Any(channel => Has(channel, IECMemoryAllocationType.DigitalInputsEBS));
            var gvl = CreateGvl(IOChannelType.DigitalInput, channels);
            gvl.IncludeVariables(ParametersSection, channels.SelectMany(channel => Inputs.GetParametersVariables(channel.Tag, channel.ZENRIMEXStructure)));
            // The count is rounded up to whole bytes for the bit arrays. Digital inputs have no
            // alarm type, so the enum's default is passed.
            gvl.IncludeVariables(GlobalsSection, Inputs.GetDefaultGlobalVariables(IOChannelType.DigitalInput, sealing, overrides, AllocatedChannels(channels.Count), default(AnalogInputsChannelAlarmType)));

            var pou = CreatePou(IOChannelType.DigitalInput.DisplayName(), Inputs.GetDefaultProgramVariables(IOChannelType.DigitalInput));
            // Every channel reuses these two auxiliary variables. Each channel's initialization
            // overwrites them before its timers and call read them, so a channel's sections must
            // stay in this order.
            var rising = Inputs.DIRisingAuxiliaryVariableName;
            var falling = Inputs.DIFallingAuxiliaryVariableName;

            // The loop index is the channel's position in the filtered list. It picks its sealing
            // and AB2 bits and the maximum-time slot that BuildOverrides fills with the same
            // filter and order.
            for (var number = 0; number < channels.Count; number++)
            {
                var channel = channels[number];
                var key = channel.Tag.FormattedTag;
                var input = channel.RawVariable.Name;
                var value = Name(channel, IECMemoryAllocationType.DigitalInputsESP);

                // Rising takes the raw input, negated when NegateInputValue is exactly 1; any
                // other value, or none, leaves it as is. Falling starts as a copy of rising.
                AddSection(pou, key + "_Initialization", Texts.DICodeComment_Initialization,
                    Attribution(rising, Parameter(channel, ParameterType.NegateInputValue) == 1 ? NOT(input) : input),
                    Attribution(falling, rising));

                var timers = new List<string>();
                foreach (var filter in new[] { ParameterType.RisingEdgeFilterTime, ParameterType.FallingEdgeFilterTime })
                {
                    // A filter whose parameter is null is skipped. A channel with neither filter
                    // gets no timers section, because AddSection drops empty sections.
                    if (Parameter(channel, filter) is int time)
                    {
                        var output = filter == ParameterType.RisingEdgeFilterTime ? rising : falling;
                        // The timer is named after the filter's parameter variable, and reads and
                        // writes the same auxiliary variable. For example, the rising filter's
                        // timer takes rising in and writes its result back to rising.
                        timers.Add(TimeFunctionBlockCall(Inputs.CreateParameterVariable(filter, channel.Tag).Name, output, time, output));
                    }
                }

                AddSection(pou, key + "_Timers", Texts.DICodeComment_Timers, timers.ToArray());

                // The rising filter delays the start, the falling one the end of the value.
                var call = new List<string>
                {
                    Attribution(value, OR(rising, Enclose(AND(falling, value)))),
                    Attribution(Name(channel, DigitalInputAlarms[0]), value),
                };
                // Bypass and sealing are applied to the alarm just copied from the value, so these
                // lines must come after that copy.
                call.AddRange(AlarmLines(channel, DigitalInputAlarms));
                if (sealing)
                {
                    // Sets or clears this channel's bit in the digital input sealing byte array
                    // from its EBS variable.
                    call.AddRange(Concentration(AlarmsSealing.DISealingAuxiliaryVariableName, number, Name(channel, DigitalInputAlarms[3])));
                }

                AddSection(pou, key + "_FunctionCall", Texts.DICodeComment_FunctionCall, call.ToArray());
                // Returns at once for channels without BYM, so channels without overrides get no
                // MOS or OOS sections.
                AddOverrides(pou, channel, number, DigitalInputAlarms, MaintenanceOperationOverrides.DIMaximumTimeOperationBypassVariableName, MaintenanceOperationOverrides.DISealingAB2AuxiliaryVariableName);
            }
        }

        private static void BuildAnalogInputs(IList<IOChannel> channels, bool overrides, AnalogInputsChannelAlarmType alarmType)
        {
            // The list arrives already filtered by type and structure from GenerateGvlsAndPous.
            if (!channels.Any())
            {
                return;
            }

            var sealing = channels.Any(channel => Has(channel, IECMemoryAllocationType.AnalogInputsChannelAlarmsEBS));
            var gvl = CreateGvl(IOChannelType.AnalogInput, channels);
            // Unlike digital inputs, no parameters section is declared. Hysteresis and limits are
            // written into arrays in the auxiliary section instead.
            gvl.IncludeVariables(GlobalsSection, Inputs.GetDefaultGlobalVariables(IOChannelType.AnalogInput, sealing, overrides, AllocatedChannels(channels.Count), alarmType));

            var pou = CreatePou(IOChannelType.AnalogInput.DisplayName(), Enumerable.Empty<IECVariable>());
            // The limit array names carry the alarm type's short description, so the out-of-range
            // test and the limit lines below refer to the same arrays.
            var minimum = GetSpecialVariableName(Inputs.AIMinimumLimitVariableName, alarmType);
            var maximum = GetSpecialVariableName(Inputs.AIMaximumLimitVariableName, alarmType);
            var arrays = new List<string>();

            for (var number = 0; number < channels.Count; number++)
            {
                var channel = channels[number];
                var key = channel.Tag.FormattedTag;
                var input = channel.RawVariable.Name;
                // The sorted copy is the working value. BuildAlarmPresets compares its alarms
                // against the parent's copy under this same name.
                var value = Name(channel, IECMemoryAllocationType.AnalogInputsSortedCopyOfInputs);
                var alarm = Name(channel, AnalogInputAlarms[0]);
                var manualValue = Name(channel, IECMemoryAllocationType.AnalogInputsOMV);
                // Compares the raw input, not the copy, with this channel's slots. For number 3 it
                // tests the input below the minimum array at 3 or above the maximum array at 3.
                var outOfRange = OR(Compare(input, "<", ArrayPosition(minimum, number)), Compare(input, ">", ArrayPosition(maximum, number)));

                // In operator manual value the field's value is not copied.
                AddSection(pou, key + "_FunctionCall", Texts.AICodeComment_FunctionCall,
                    manualValue == null ? new[] { Attribution(value, input) } : IfDecision(NOT(manualValue), new List<string> { Attribution(value, input) }).ToArray());
                // Runs after the copy, so negative values are clamped to 0 whether they came from
                // the field or from the operator's manual value.
                AddSection(pou, key + "_ZeroFunctionCall", Texts.AICodeComment_ZeroFunctionCall,
                    IfDecision(Compare(value, "<", "0"), new List<string> { Attribution(value, 0) }).ToArray());

                // The module's communication and channel alarms come in through the auxiliary variables.
                var failures = (channel as IOChannelAnalog)?.AuxiliaryVariables?.Values.Select(variable => variable.Name) ?? Enumerable.Empty<string>();
                // The failure variables are ORed onto the bracketed range test. A channel that is
                // not an IOChannelAnalog, or has no auxiliary variables, gets the range test
                // alone.
                AddSection(pou, key + "_DiagnosticDefinition", Texts.AICodeComment_DiagnosticDefinition,
                    Attribution(alarm, failures.Aggregate(Enclose(outOfRange), OR)));
                // With only five kinds, the bypass is the BYP command alone, followed by sealing
                // when the channel has EBS and REC.
                AddSection(pou, key + "_BypassDefinition", Texts.AICodeComment_BypassDefinition, AlarmLines(channel, AnalogInputAlarms).ToArray());

                if (manualValue != null)
                {
                    // Comes after the diagnostic and bypass sections, so in manual value the alarm
                    // is forced off whatever they set.
                    AddSection(pou, key + "_Normalization", Texts.AICodeComment_Normalization,
                        IfDecision(manualValue, new List<string> { Attribution(alarm, "FALSE") }).ToArray());
                }

                // Each limit gets a line in its array slot only when its parameter is set. A
                // missing one produces no line.
                foreach (var limit in new[] { Tuple.Create(Inputs.AIHysteresisVariableName, ParameterType.Hysteresis), Tuple.Create(minimum, ParameterType.MinimumCalibrationLimit), Tuple.Create(maximum, ParameterType.MaximumCalibrationLimit) })
                {
                    if (Parameter(channel, limit.Item2) is int limitValue)
                    {
                        arrays.Add(Attribution(ArrayPosition(limit.Item1, number), limitValue));
                    }
                }

                if (sealing)
                {
                    // The sealing array name includes the alarm type, like the limit arrays.
                    arrays.AddRange(Concentration(GetSpecialVariableName(AlarmsSealing.AISealingAuxiliaryVariableName, alarmType), number, Name(channel, AnalogInputAlarms[3])));
                }

                // Only the Regulatory alarm type also packs each channel's out-of-range test into
                // the calibration byte array.
                if (alarmType == AnalogInputsChannelAlarmType.Regulatory)
                {
                    arrays.AddRange(Concentration(GetSpecialVariableName(Inputs.AICalibrationAuxiliaryVariableName, alarmType), number, outOfRange));
                }
            }

            // The array lines of all channels go into one section after the last channel's
            // sections. No arrays means no section.
            AddSection(pou, AuxiliaryArraysSection, Texts.AICodeComment_AuxiliaryArrays, arrays.ToArray());
        }

        private static void BuildAlarmPresets(IList<IOChannel> analogInputs, bool overrides)
        {
            // Enabled alarms with a structure, flattened in input order and then alarm order.
            // Their index here is the slot BuildOverrides fills with each alarm's maximum
            // operation time.
            var channels = analogInputs.OfType<IOChannelAnalog>()
                .SelectMany(input => input.AlarmChannels.Where(alarm => alarm.IsEnabled && alarm.ZENRIMEXStructure != null))
                .ToList();
            if (!channels.Any())
            {
                return;
            }

            var sealing = channels.Any(channel => Has(channel, IECMemoryAllocationType.AnalogInputsAlarmsPresetsEBS));
            // Alarm channels have no raw variable, so their list holds only the structure
            // variables and the globals.
            CreateGvl(IOChannelType.AnalogInputAlarm, channels).IncludeVariables(GlobalsSection,
                VirtualInputs.GetDefaultGlobalVariables(IOChannelType.AnalogInputAlarm, sealing, overrides, AllocatedChannels(channels.Count)));

            var pou = CreatePou(IOChannelType.AnalogInputAlarm.DisplayName(), Enumerable.Empty<IECVariable>());
            var arrays = new List<string>();

            for (var number = 0; number < channels.Count; number++)
            {
                var channel = channels[number];
                var parent = channel.ParentIOChannel;
                var key = channel.Tag.FormattedTag;
                var alarm = Name(channel, AlarmPresetAlarms[0]);
                // The value and hysteresis come from the parent input: its sorted copy, and its
                // slot in the hysteresis array by its index in analogInputs.
                var value = Name(parent, IECMemoryAllocationType.AnalogInputsSortedCopyOfInputs);
                var preset = Name(channel, IECMemoryAllocationType.AnalogInputsAlarmsPresetsPRESET);
                var hysteresis = ArrayPosition(Inputs.AIHysteresisVariableName, analogInputs.IndexOf(parent));

                // A high alarm is on above its preset and goes off below the preset less the
                // hysteresis; a low alarm the other way round.
                var high = channel.ParameterType == ParameterType.HHHAlarm || channel.ParameterType == ParameterType.HHAlarm || channel.ParameterType == ParameterType.HAlarm;
                // Only the HHH, HH and H parameter types count as high. Every other type compares
                // downwards.
                var comparison = high ? ">" : "<";
                // Example for a high alarm with preset 80 and hysteresis 5: it turns on above 80
                // and, once on, stays on while the value is above 75.
                var release = string.Format(CultureInfo.InvariantCulture, high ? "{0} - {1}" : "{0} + {1}", preset, hysteresis);

                // The alarm's own state is the condition. While on, it is recomputed against the
                // release level; while off, against the preset.
                AddSection(pou, key + "_FunctionCall", Texts.AIACodeComment_FunctionCall,
                    IfDecision(alarm, new List<string> { Attribution(alarm, Compare(value, comparison, release)) }, new List<string> { Attribution(alarm, Compare(value, comparison, preset)) }).ToArray());
                AddSection(pou, key + "_BypassDefinition", Texts.AIACodeComment_BypassDefinition, AlarmLines(channel, AlarmPresetAlarms).ToArray());
                // Passes this family's maximum-time array and AB2 byte array, indexed by the same
                // number as the sealing bits.
                AddOverrides(pou, channel, number, AlarmPresetAlarms, MaintenanceOperationOverrides.AIAMaximumTimeOperationBypassVariableName, MaintenanceOperationOverrides.AIASealingAB2AuxiliaryVariableName);

                if (sealing)
                {
                    arrays.AddRange(Concentration(AlarmsSealing.AIASealingAuxiliaryVariableName, number, Name(channel, AlarmPresetAlarms[3])));
                }
            }

            AddSection(pou, AuxiliaryArraysSection, Texts.AIACodeComment_AuxiliaryArrays, arrays.ToArray());
        }

        private static void BuildOutputs(IList<IOChannel> allChannels)
        {
            // Outputs have no alarm, bypass or sealing lines; they only combine logic and
            // overrides into the field value.
            var digitalOutputs = allChannels.Where(channel => channel.ChannelType == IOChannelType.DigitalOutput && channel.ZENRIMEXStructure != null).ToList();
            if (digitalOutputs.Any())
            {
                CreateGvl(IOChannelType.DigitalOutput, digitalOutputs).IncludeVariables(GlobalsSection,
                    Outputs.GetDefaultGlobalVariables(IOChannelType.DigitalOutput, AllocatedChannels(digitalOutputs.Count)));
                var pou = CreatePou(IOChannelType.DigitalOutput.DisplayName(), Enumerable.Empty<IECVariable>());

                foreach (var channel in digitalOutputs)
                {
                    // An override to 0 wins over the logic value, an override to 1 over both.
                    var fieldValue = Name(channel, IECMemoryAllocationType.DigitalOutputsSLO);
                    // Example: SLG 1, OV0 1, OV1 0 gives SLO 0; with OV1 1, SLO is 1 whatever the
                    // other two are.
                    AddSection(pou, channel.Tag.FormattedTag + "_FunctionCall", Texts.DOCodeComment_FunctionCall,
                        Attribution(fieldValue, OR(Enclose(AND(Name(channel, IECMemoryAllocationType.DigitalOutputsSLG), NOT(Name(channel, IECMemoryAllocationType.DigitalOutputsOV0)))), Name(channel, IECMemoryAllocationType.DigitalOutputsOV1))));
                    // Writing SLO to the raw output variable comes after SLO is computed in the
                    // same scan.
                    AddSection(pou, channel.Tag.FormattedTag + "_Normalization", Texts.DOCodeComment_Normalization,
                        Attribution(channel.RawVariable.Name, fieldValue));
                }
            }

            var analogOutputs = allChannels.Where(channel => channel.ChannelType == IOChannelType.AnalogOutput && channel.ZENRIMEXStructure != null).ToList();
            if (analogOutputs.Any())
            {
                // The analog output list gets no globals. Its code lines go straight into the
                // channels section with no comment header, one copy per channel.
                CreateGvl(IOChannelType.AnalogOutput, analogOutputs);
                var pou = CreatePou(IOChannelType.AnalogOutput.DisplayName(), Enumerable.Empty<IECVariable>());
                foreach (var channel in analogOutputs)
                {
                    pou.IncludeCode(ChannelsSection, Attribution(channel.RawVariable.Name, Name(channel, IECMemoryAllocationType.AnalogOutputsSortedCopyOfOutputs)));
                }
            }
        }

        private static void BuildProfibusAlarms(IEnumerable<PlcModule> masters)
        {
            // Each remote is paired with its master so the alarm loop can reach that master's
            // cluster-disable flag.
            var remotes = masters.SelectMany(master => master.GetConnectedDevices().OfType<ModularDevice>().Select(remote => new { Master = master, Remote = remote })).ToList();
            // Flattened by master, remote and module. The index in this list is the alarm's bit in
            // the sealing array.
            var channels = remotes.SelectMany(item => item.Remote.Modules.SelectMany(module => module.VirtualChannels
                    .Where(channel => channel.ChannelType == IOChannelType.ProfibusAlarm && channel.ZENRIMEXStructure != null)
                    .Select(channel => new { item.Master, item.Remote, Module = module, Channel = channel })))
                .ToList();
            if (!channels.Any())
            {
                return;
            }

            var sealing = channels.Any(item => Has(item.Channel, IECMemoryAllocationType.ProfibusAlarmsEBS));
            var gvl = CreateGvl(IOChannelType.ProfibusAlarm, channels.Select(item => item.Channel).ToList());
            // Profibus alarms have no override variables, so false is passed for overrides.
            gvl.IncludeVariables(GlobalsSection, VirtualInputs.GetDefaultGlobalVariables(IOChannelType.ProfibusAlarm, sealing, false, AllocatedChannels(channels.Count)));

            var pou = CreatePou(IOChannelType.ProfibusAlarm.DisplayName(), VirtualInputs.GetDefaultProgramVariables(IOChannelType.ProfibusAlarm));
            var arrays = new List<string>();

            foreach (var item in remotes)
            {
                var remote = item.Remote;
                // The first module is taken as the head, so every remote reached here must have at
                // least one module.
                var head = remote.Modules.First();
                var redundant = head.IsRedundant;
                // Declared per remote, so each remote's failure timers have their own globals.
                gvl.IncludeVariables(GlobalsSection, VirtualInputs.GetGlobalProfibusTimersVariables(remote.Name, redundant));

                // The communication failure alarm of the head is raised by the failure timers, so
                // that a short interruption does not trigger it.
                var failure = head.VirtualChannels.FirstOrDefault(channel => channel.Name == VirtualChannel.CommunicationFailureGeneral && channel.ZENRIMEXStructure != null);
                // The member of the head's diagnostic variable for general communication failure,
                // which feeds the failure timer.
                var headFailure = QualifiedVariableName(head.DiagnosticVariableName, VirtualChannel.CommunicationFailureGeneral);
                // Null when the head has no such channel with a structure. FailureTimer then calls
                // the timer without setting an alarm.
                var failureAlarm = failure == null ? null : Name(failure, ProfibusAlarms[0]);
                var timers = new List<string>();

                if (redundant)
                {
                    // Without a redundancy module the head stands in as partner, so both timers
                    // watch the same variable.
                    var partner = remote.Modules.FirstOrDefault(module => module.IsRedundancyModule) ?? head;
                    // Timer names differ only by the A, B or AB identifier placed before the
                    // remote's name.
                    var timerA = GetSpecialVariableName(VirtualInputs.PATimerFailureVariableName, VirtualInputs.PATimerFailureAIdentifier, remote.Name);
                    var timerB = GetSpecialVariableName(VirtualInputs.PATimerFailureVariableName, VirtualInputs.PATimerFailureBIdentifier, remote.Name);
                    timers.Add(TimerCall(timerA, headFailure, FailurePreTriggerMilliseconds, "MS"));
                    timers.Add(TimerCall(timerB, QualifiedVariableName(partner.DiagnosticVariableName, VirtualChannel.CommunicationFailureGeneral), FailurePreTriggerMilliseconds, "MS"));
                    // Head 1 is active while timer A has not reported Q; otherwise head 2.
                    timers.AddRange(IfDecision(NOT(QualifiedVariableName(timerA, "Q")), new List<string> { Attribution(VirtualInputs.PAActiveHeadVariableName, 1) }, new List<string> { Attribution(VirtualInputs.PAActiveHeadVariableName, 2) }));
                    // The remote's failure alarm needs both timers' Q at once, so one failed head
                    // alone does not raise it.
                    timers.Add(FailureTimer(GetSpecialVariableName(VirtualInputs.PATimerFailureVariableName, VirtualInputs.PATimerFailureABIdentifier, remote.Name),
                        AND(QualifiedVariableName(timerA, "Q"), QualifiedVariableName(timerB, "Q")), failureAlarm));
                    // Added directly rather than through AddSection, which would drop a section
                    // that has only its header.
                    pou.IncludeCodeSection(remote.Name + "_DiagResum", Comment(Texts.PACodeComment_DiagResumNotSupported));
                }
                else
                {
                    // The non-redundant timer uses an empty identifier in the same name pattern.
                    timers.Add(FailureTimer(GetSpecialVariableName(VirtualInputs.PATimerFailureVariableName, string.Empty, remote.Name), headFailure, failureAlarm));
                }

                AddSection(pou, remote.Name + "_Timers", Texts.PACodeComment_Timers, timers.ToArray());
            }

            for (var number = 0; number < channels.Count; number++)
            {
                var item = channels[number];
                var channel = item.Channel;
                var alarm = Name(channel, ProfibusAlarms[0]);
                var key = channel.Tag.FormattedTag;

                // The head's general communication failure alarm is skipped here, because the
                // failure timer writes it. Every other channel copies the member of its module's
                // diagnostic variable that has the channel's name.
                if (!(item.Module == item.Remote.Modules.First() && channel.Name == VirtualChannel.CommunicationFailureGeneral))
                {
                    AddSection(pou, key + "_FunctionCall", Texts.PACodeComment_FunctionCall,
                        Attribution(alarm, QualifiedVariableName(item.Module.DiagnosticVariableName, channel.Name)));
                }

                // While the cluster alarms of the master are disabled, the remote's alarms are too.
                var lines = new List<string> { Attribution(alarm, AND(alarm, NOT(VirtualInputs.GetClusterAlarmsDisableName(item.Master.Name, DeviceHelper.IsPonto(item.Remote))))) };
                // Bypass and sealing come after the cluster masking, so a masked alarm neither
                // passes through nor seals.
                lines.AddRange(AlarmLines(channel, ProfibusAlarms));
                AddSection(pou, key + "_Normalization", Texts.PACodeComment_Normalization, lines.ToArray());

                if (sealing)
                {
                    // Sets or clears this alarm's bit in the Profibus sealing byte array.
                    arrays.AddRange(Concentration(AlarmsSealing.PASealingAuxiliaryVariableName, number, Name(channel, ProfibusAlarms[3])));
                }
            }

            AddSection(pou, AuxiliaryArraysSection, Texts.PACodeComment_AuxiliaryArrays, arrays.ToArray());
        }

        private static void BuildClusterAlarms(Controller controller, IList<PlcModule> masters)
        {
            // Non-redundancy Ethernet modules and redundancy link modules, by name, each watched
            // by a present timer.
            var ethernetModules = controller.Modules.Where(module => !module.IsRedundancyModule && DeviceHelper.IsNextoEthernet(module)).Select(module => module.Name).ToList();
            var linkModules = controller.Modules.Where(HalfClusterRedundancyHelper.IsRedundancyLinkModule).Select(module => module.Name).ToList();
            // Without masters, Ethernet modules or link modules there is nothing to watch, so
            // neither the list nor the program exists.
            if (!masters.Any() && !ethernetModules.Any() && !linkModules.Any())
            {
                return;
            }

            var gvl = new GvlBuilder();
            // Fixed names; the dictionaries were emptied at the start, so Add finds no earlier
            // entry.
            GVLs.Add(GvlNamePrefix + ClusterAlarmsName, gvl);
            var pou = new PouBuilder(PouType.Program, PouNamePrefix + ClusterAlarmsName);
            POUs.Add(PouNamePrefix + ClusterAlarmsName, pou);

            // The power-on timer is declared once; its Q feeds every module's present timer.
            var powerOn = VirtualInputs.GetGlobalPowerOnTimerVariable();
            var poweredOn = QualifiedVariableName(powerOn.Name, "Q");
            gvl.IncludeVariable(GlobalsSection, powerOn);
            gvl.IncludeVariables(GlobalsSection, VirtualInputs.GetGlobalEthernetTimerVariables(ethernetModules));

            // Each module counts as present some time after power-on; a redundancy link is in a
            // bad state while it is not present.
            var timers = new List<string> { TimerCall(powerOn.Name, "TRUE", PowerOnSeconds, "S") };
            // Disable flags are collected per master and written after all timers in the auxiliary
            // section.
            var flags = new List<string>();
            foreach (var module in ethernetModules.Concat(linkModules).Concat(masters.Select(master => master.Name)))
            {
                // Each present timer takes the power-on timer's Q as input with
                // ReconnectionSeconds as preset. Ethernet, link and master modules are all handled
                // alike.
                timers.Add(TimerCall(GetSpecialVariableName(VirtualInputs.CANRTimerModulePresentVariableName, module), poweredOn, ReconnectionSeconds, "S"));
            }

            foreach (var module in linkModules)
            {
                // Link modules also get a bad-state timer whose input is the negated Q of their
                // present timer.
                gvl.IncludeVariables(GlobalsSection, VirtualInputs.GetGlobalRedundancyLinkTimerVariables(module));
                timers.Add(TimerCall(GetSpecialVariableName(VirtualInputs.CANRTimerModuleBadStateVariableName, module),
                    NOT(QualifiedVariableName(GetSpecialVariableName(VirtualInputs.CANRTimerModulePresentVariableName, module), "Q")), ReconnectionSeconds, "S"));
            }

            // A master has failed when every remote on it has lost communication; its remotes'
            // alarms are disabled until it is present and while it has failed.
            foreach (var master in masters)
            {
                // Only modular devices count as remotes, as in BuildProfibusAlarms.
                var remotes = master.GetConnectedDevices().OfType<ModularDevice>().ToList();
                var hasPonto = remotes.Any(DeviceHelper.IsPonto);
                var hasNexto = remotes.Any(remote => !DeviceHelper.IsPonto(remote));
                var failure = GetSpecialVariableName(VirtualInputs.CANRTimerProfibusMasterFailureVariableName, master.Name);
                // A master fails only when every head's general communication failure is on. A
                // master without remotes gets "FALSE", since Aggregate without a seed cannot run
                // on an empty list.
                var failureInput = remotes.Any()
                    ? remotes.Select(remote => QualifiedVariableName(remote.Modules.First().DiagnosticVariableName, VirtualChannel.CommunicationFailureGeneral)).Aggregate(AND)
                    : "FALSE";

                // The master's globals are declared according to which kinds of remote it has:
                // those for which DeviceHelper.IsPonto holds, the others, or both.
                gvl.IncludeVariables(GlobalsSection, VirtualInputs.GetGlobalProfibusMasterVariables(master.Name, hasNexto, hasPonto));
                timers.Add(TimerCall(failure, failureInput, FailurePreTriggerMilliseconds, "MS"));

                // Disabled while the master's present timer has not reported Q, or while its
                // failure timer has.
                var disable = OR(NOT(QualifiedVariableName(GetSpecialVariableName(VirtualInputs.CANRTimerModulePresentVariableName, master.Name), "Q")), QualifiedVariableName(failure, "Q"));
                // One flag per kind of remote on the master. A master with both kinds writes the
                // same expression to both flags.
                foreach (var isPonto in new[] { true, false }.Where(ponto => ponto ? hasPonto : hasNexto))
                {
                    flags.Add(Attribution(VirtualInputs.GetClusterAlarmsDisableName(master.Name, isPonto), disable));
                }
            }

            AddSection(pou, "Timers", Texts.CANRCodeComment_Timers, timers.ToArray());
            AddSection(pou, AuxiliaryArraysSection, Texts.CANRCodeComment_AuxiliaryArrays, flags.ToArray());
        }

        private static void BuildOverrides(IList<IOChannel> allChannels, IList<IOChannel> analogInputs, IECAddress maintenanceSwitch, IECAddress operationSwitch)
        {
            var gvl = new GvlBuilder();
            GVLs.Add(GvlNamePrefix + OverridesName, gvl);
            // Two overloads: the first takes the switch addresses, the second declares the
            // remaining override globals.
            gvl.IncludeVariables(GlobalsSection, MaintenanceOperationOverrides.GetDefaultGlobalVariables(maintenanceSwitch, operationSwitch));
            gvl.IncludeVariables(GlobalsSection, MaintenanceOperationOverrides.GetDefaultGlobalVariables());

            var pou = new PouBuilder(PouType.Program, PouNamePrefix + OverridesName);
            POUs.Add(PouNamePrefix + OverridesName, pou);
            pou.IncludeVariables(VariableDeclarationSection.InternalVariables, MaintenanceOperationOverrides.GetDefaultProgramVariables());

            // The maximum times of operation override, from the channels' parameters.
            var initialization = new List<string>();
            // Same filter and order as BuildDigitalInputs, so a slot here is the number
            // AddOverrides compares against.
            var digitalInputs = allChannels.Where(channel => channel.ChannelType == IOChannelType.DigitalInput && channel.ZENRIMEXStructure != null).ToList();
            for (var number = 0; number < digitalInputs.Count; number++)
            {
                // A channel without the parameter gets no line, so its slot keeps whatever the
                // array already holds.
                if (Parameter(digitalInputs[number], ParameterType.OperationalBypassMaximumTime) is int time)
                {
                    initialization.Add(Attribution(ArrayPosition(MaintenanceOperationOverrides.DIMaximumTimeOperationBypassVariableName, number), time));
                }
            }

            var alarms = analogInputs.OfType<IOChannelAnalog>().SelectMany(input => input.AlarmChannels.Where(alarm => alarm.IsEnabled && alarm.ZENRIMEXStructure != null)).ToList();
            for (var number = 0; number < alarms.Count; number++)
            {
                // A missing time becomes 0 here. With 0, AB2 turns on once one second has been
                // counted under operation override.
                initialization.Add(Attribution(ArrayPosition(MaintenanceOperationOverrides.AIAMaximumTimeOperationBypassVariableName, number), alarms[number].OperationalBypassMaximumTime ?? 0));
            }

            AddSection(pou, "Initialization", Texts.SharedCodeComment_OverrideInitialization, initialization.ToArray());

            // The timer's input is the negated exceeded flag, so it drops on the scan after the
            // timer reports exceeded and the timer starts again. Each time exceeded is set, the
            // seconds counter goes up by one.
            var tick = new List<string>
            {
                Attribution(MaintenanceOperationOverrides.AuxINVariableName, NOT(MaintenanceOperationOverrides.TickExceededVariableName)),
                TimeFunctionBlockCall(MaintenanceOperationOverrides.TickTimerVariableName, MaintenanceOperationOverrides.AuxINVariableName, TickMilliseconds, MaintenanceOperationOverrides.TickExceededVariableName),
            };
            tick.AddRange(IfDecision(MaintenanceOperationOverrides.TickExceededVariableName, new List<string> { Increment(MaintenanceOperationOverrides.TickSecondsVariableName) }));
            // Copies the tick counter into the seconds variable after the increment, in the same
            // scan.
            tick.Add(Attribution(MaintenanceOperationOverrides.SecondsVariableName, MaintenanceOperationOverrides.TickSecondsVariableName));
            AddSection(pou, "Tick", Texts.BasicCodeComment_TickMOSOOS, tick.ToArray());

            // A switch left on turns its overrides off after its time.
            AddSection(pou, "MOS", Texts.BasicCodeComment_MOS,
                TimeFunctionBlockCall(MaintenanceOperationOverrides.DITimerMaintenanceOverrideVariableName, MaintenanceOperationOverrides.DISwitchMaintenanceOverrideVariableName, OverrideSwitchSeconds, MaintenanceOperationOverrides.AuxTimerMosVariableName, "S"),
                Attribution(MaintenanceOperationOverrides.DIMaximumTimeExceededMaintenanceVariableName, MaintenanceOperationOverrides.AuxTimerMosVariableName));
            // Same pattern as the maintenance switch, with its own timer, output and exceeded flag
            // and the same OverrideSwitchSeconds preset.
            AddSection(pou, "OOS", Texts.BasicCodeComment_OOS,
                TimeFunctionBlockCall(MaintenanceOperationOverrides.DITimerOperationOverrideVariableName, MaintenanceOperationOverrides.DISwitchOperationOverrideVariableName, OverrideSwitchSeconds, MaintenanceOperationOverrides.AuxTimerOosVariableName, "S"),
                Attribution(MaintenanceOperationOverrides.DIMaximumTimeExceededOperationVariableName, MaintenanceOperationOverrides.AuxTimerOosVariableName));
        }

        /// <summary>
        /// Adds the overrides of a channel: each one is dropped when its switch is off or its
        /// time is over; the time in operation override counts seconds and is compared with the
        /// channel's maximum time.
        /// </summary>
        private static void AddOverrides(PouBuilder pou, ChannelBase channel, int number, IECMemoryAllocationType[] alarms, string maximumTimes, string sealingAB2)
        {
            // Positions 5 to 9 are BYM, BYO, AB2, RB2 and TBO. Only the ten-entry arrays have
            // them, and a channel without BYM gets nothing.
            if (!Has(channel, alarms[5]))
            {
                return;
            }

            var key = channel.Tag.FormattedTag;
            string maintenance = Name(channel, alarms[5]), operation = Name(channel, alarms[6]), time = Name(channel, alarms[9]);

            // BYM is cleared when the maintenance switch is off or its time is exceeded; RB2 then
            // copies BYM.
            AddSection(pou, key + "_MOS", Texts.BasicCodeComment_MOS,
                IfDecision(OR(NOT(MaintenanceOperationOverrides.DISwitchMaintenanceOverrideVariableName), MaintenanceOperationOverrides.DIMaximumTimeExceededMaintenanceVariableName), new List<string> { Attribution(maintenance, "FALSE") })
                    .Concat(new[] { Attribution(Name(channel, alarms[8]), maintenance) }).ToArray());

            // BYO is cleared under the same rule, using the operation switch and its exceeded
            // flag.
            var lines = IfDecision(OR(NOT(MaintenanceOperationOverrides.DISwitchOperationOverrideVariableName), MaintenanceOperationOverrides.DIMaximumTimeExceededOperationVariableName), new List<string> { Attribution(operation, "FALSE") });
            // TBO counts one per tick while BYO is on and returns to 0 as soon as it is off.
            lines.AddRange(IfDecision(operation, IfDecision(MaintenanceOperationOverrides.TickExceededVariableName, new List<string> { Increment(time) }), new List<string> { Attribution(time, 0) }));
            // Example: with a maximum of 60, AB2 turns on at the 61st counted second of an
            // unbroken operation override.
            lines.Add(Attribution(Name(channel, alarms[7]), AND(operation, Compare(time, ">", ArrayPosition(maximumTimes, number)))));
            // AB2 is packed into this family's AB2 byte array at the channel's number.
            lines.AddRange(Concentration(sealingAB2, number, Name(channel, alarms[7])));
            AddSection(pou, key + "_OOS", Texts.BasicCodeComment_OOS, lines.ToArray());
        }

        /// <summary>
        /// The bypass and sealing of an alarm: a bypassed alarm (by command or override) is off,
        /// and the sealed alarm holds until it is reset.
        /// </summary>
        private static IEnumerable<string> AlarmLines(ChannelBase channel, IECMemoryAllocationType[] alarms)
        {
            // Positions 0 to 4 are EPT, EPB, BYP, EBS and REC. Name returns null for any kind the
            // channel lacks, which skips that part.
            string alarm = Name(channel, alarms[0]), bypassed = Name(channel, alarms[1]), bypass = Name(channel, alarms[2]);
            string sealed_ = Name(channel, alarms[3]), reset = Name(channel, alarms[4]);

            if (bypassed != null && bypass != null)
            {
                // Takes BYM and BYO where present. Example: with both present, EPB becomes BYP OR
                // BYM OR BYO; five-entry arrays give just BYP.
                var overrides = alarms.Skip(5).Take(2).Select(type => Name(channel, type)).Where(name => name != null);
                yield return Attribution(bypassed, overrides.Aggregate(bypass, OR));
                // The alarm is masked before the sealing line reads it, so a bypassed alarm does
                // not seal.
                yield return Attribution(alarm, AND(alarm, NOT(bypassed)));
            }

            if (sealed_ != null && reset != null)
            {
                // A latch: once on, the sealed bit holds until reset is on. Reset wins even in the
                // scan the alarm rises.
                yield return Attribution(sealed_, AND(Enclose(OR(sealed_, alarm)), NOT(reset)));
            }
        }

        /// <summary>
        /// Sets or clears the bit of channel <paramref name="number"/> in a byte array: bit
        /// number % 8 of byte number / 8.
        /// </summary>
        private static List<string> Concentration(string array, int number, string bit)
        {
            // Example: number 10 gives byte 1 and mask 4; setting ORs in 4, clearing ANDs with
            // 251.
            var element = ArrayPosition(array, number / 8);
            var mask = 1 << (number % 8);

            return IfDecision(bit, new List<string> { Attribution(element, OR(element, mask.ToString(CultureInfo.InvariantCulture))) },
                new List<string> { Attribution(element, AND(element, (255 - mask).ToString(CultureInfo.InvariantCulture))) });
        }

        /// <summary>
        /// Creates the global variable list of a channel family, with each channel's I/O
        /// variable and ZENRIMEX variables.
        /// </summary>
        private static GvlBuilder CreateGvl<T>(IOChannelType channelType, IList<T> channels)
            where T : ChannelBase
        {
            // Registered before being filled; a second call for the same family in one generation
            // would fail on the duplicate key.
            var gvl = new GvlBuilder();
            GVLs.Add(GvlName(channelType), gvl);

            foreach (var channel in channels)
            {
                // Only I/O channels with a raw variable add it. Alarm presets and Profibus alarms
                // add only their structure variables.
                if (channel is IOChannel ioChannel && ioChannel.RawVariable != null)
                {
                    gvl.IncludeVariable(ChannelsSection, ioChannel.RawVariable);
                }

                gvl.IncludeVariables(ChannelsSection, channel.ZENRIMEXStructure.Variables.Values);
            }

            return gvl;
        }

        private static PouBuilder CreatePou(string family, IEnumerable<IECVariable> programVariables)
        {
            // The program name and its dictionary key are the same string, prefix plus family.
            var pou = new PouBuilder(PouType.Program, PouNamePrefix + family);
            pou.IncludeVariables(VariableDeclarationSection.InternalVariables, programVariables);
            POUs.Add(PouNamePrefix + family, pou);
            return pou;
        }

        private static string GvlName(IOChannelType channelType)
        {
            return GvlNamePrefix + channelType.DisplayName();
        }

        /// <summary>
        /// Adds a code section headed by a comment; a section without lines is left out.
        /// </summary>
        private static void AddSection(PouBuilder pou, string sectionName, string comment, params string[] lines)
        {
            // Channels without filters and families without arrays produce no empty headers this
            // way.
            if (!lines.Any())
            {
                return;
            }

            // The section is created with its comment first, so the lines that follow are added
            // under it.
            pou.IncludeCodeSection(sectionName, Comment(comment));
            foreach (var line in lines)
            {
                pou.IncludeCode(sectionName, line);
            }
        }

        private static string Comment(string text)
        {
            // IEC 61131-3 comment delimiters around the text.
            return string.Format(CultureInfo.InvariantCulture, "(* {0} *)", text);
        }

        private static string Compare(string operand1, string comparison, string operand2)
        {
            return string.Format(CultureInfo.InvariantCulture, "{0} {1} {2}", operand1, comparison, operand2);
        }

        private static string Increment(string variableName)
        {
            // Assigns the variable plus one to itself.
            return Attribution(variableName, variableName + " + 1");
        }

        private static string TimerCall(string timerName, string inputValue, int timeValue, string timeUnit)
        {
            // Example: ("T1", "TRUE", 90, "S") gives "T1(IN := TRUE, PT := T#90S);".
            return string.Format(CultureInfo.InvariantCulture, "{0}(IN := {1}, PT := T#{2}{3});", timerName, inputValue, timeValue, timeUnit);
        }

        /// <summary>
        /// A failure timer sets the communication failure alarm of the head, where it has one.
        /// </summary>
        private static string FailureTimer(string timerName, string inputValue, string alarm)
        {
            // With an alarm, TimeFunctionBlockCall also writes the timer's result to the alarm;
            // without one, the timer runs only for its own Q.
            return alarm == null
                ? TimerCall(timerName, inputValue, FailurePreTriggerMilliseconds, "MS")
                : TimeFunctionBlockCall(timerName, inputValue, FailurePreTriggerMilliseconds, alarm);
        }

        /// <summary>
        /// Examples: 1 gives 8, 13 gives (13 + 7) / 8 * 8 = 16, 16 stays 16, 0 gives 0.
        /// </summary>
        private static int AllocatedChannels(int channels)
        {
            // The bit arrays hold eight channels a byte, so the count is rounded up to whole bytes.
            return (channels + 7) / 8 * 8;
        }

        private static bool Has(ChannelBase channel, IECMemoryAllocationType allocationType)
        {
            // Checks the key alone, so a kind counts as present even before its variable is looked
            // at.
            return channel.ZENRIMEXStructure.Variables.ContainsKey(allocationType);
        }

        private static string Name(ChannelBase channel, IECMemoryAllocationType allocationType)
        {
            // Null when the structure has no variable of that kind. AlarmLines and the
            // manual-value branch rely on that null.
            return channel.ZENRIMEXStructure.GetVariable(allocationType)?.Name;
        }

        private static int? Parameter(ChannelBase channel, ParameterType parameterType)
        {
            // Null when the parameter is not set. Callers use "is int" patterns to skip such
            // parameters.
            return channel.ZENRIMEXStructure.GetParameter(parameterType);
        }
    }
}
