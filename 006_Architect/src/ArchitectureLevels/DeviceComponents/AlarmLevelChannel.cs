using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Runtime.Serialization;

using Architect.BaseObjects;
using Architect.Enums;
using Architect.FrameworkExtensions;
using Architect.ZENRIMEX;

namespace Architect.ArchitectureLevels.DeviceComponents
{
    /// <summary>
    /// Class which represents the alarm level input (Entrada de Nível de Alarme) object.
    /// </summary>
    [DataContract]
    public class AlarmLevelChannel : VirtualChannel
    {
        /// <summary>
        /// Constant which defines the variable's component identifier for the preset level tag.
        /// </summary>
        public const string PresetTagComponent = "SET";

        private TagBuilder presetTagBuilder;

        /// <summary>
        /// Maps an instrument tag prefix to the prefix used for its alarm tags, for example "PIT"
        /// gives "PS".
        /// </summary>
        static readonly Dictionary<string, string> AlarmPrefixes = new Dictionary<string, string>
        {
            { "AI" , "AS" },
            { "AIT" , "AS" },
            { "AT" , "AS" },
            { "AST" , "AS" },
            { "DIT" , "DS" },
            { "ET" , "ES" },
            { "FI" , "FS" },
            { "FIT" , "FS" },
            { "FT" , "FS" },
            { "FQIT" , "FQS" },
            { "IT" , "IS" },
            { "JIT" , "JS" },
            { "JT" , "JS" },
            { "LI" , "LS" },
            { "LIT" , "LS" },
            { "OST" , "OS" },
            { "PDI" , "PDS" },
            { "PDIT" , "PDS" },
            { "PDT" , "PDS" },
            { "PI" , "PS" },
            { "PIT" , "PS" },
            { "PT" , "PS" },
            { "SIT" , "SS" },
            { "ST" , "SS" },
            { "TI" , "TS" },
            { "TIT" , "TS" },
            { "TT" , "TS" },
            { "UST" , "US" },
            { "UV" , "UV" },
            { "XI" , "XS" },
            { "XIT" , "XS" },
            { "XT" , "XS" },
            { "VE" , "VS" },            
            { "VIT" , "VS" },
            { "WT" , "WS" },
            { "ZI" , "ZS" },
            { "ZIT" , "ZS" },
            { "ZT" , "ZS" }
        };

        /// <summary>
        /// Looked up before AlarmPrefixes, so its mappings win for any prefix in both tables.
        /// </summary>
        static readonly Dictionary<string, string> ReservedAlarmPrefixes = new Dictionary<string, string>
        {
            { "RES" , "RS" },
            { "BAL" , "BS" },
            { "BSW" , "BS" },
            { "CT" , "CS" },
            { "CIT" , "CS" },
            { "CTR" , "CTRO" },
            { "CTW" , "CTS" },
            { "DG" , "GS" },
            { "FONTE" , "FON" },
            { "FQ" , "FQS" },
            { "FQI" , "FQS" },
            { "FREQ" , "FRQS" },
            { "FUM" , "FUS" },
            { "HZ" , "HZS" },
            { "PILOT" , "PILT" },
            { "STW" , "STS" },
            { "TE" , "TS" },
            { "XE" , "XS" },
            { "ZE" , "ZS" },
        };

        /// <summary>
        /// Initializes a new instance of the <see cref="AlarmLevelChannel"/> class.
        /// </summary>
        /// <param name="name">The current alarm level channel's name.</param>
        /// <param name="parameterType">The alarm level channel's associated alarm level parameter.</param>
        public AlarmLevelChannel(string name, ParameterType parameterType)
            : base(name, IOChannelType.AnalogInputAlarm)
        {
            // Links this channel to its alarm level parameter and so to the parent's enable value
            // and the tag and description texts.
            ParameterType = parameterType;
        }

        /// <summary>
        /// Gets or sets value indicating whether the alarm level channel is enabled.
        /// </summary>
        public bool IsEnabled { get; set; }

        /// <summary>
        /// Gets or sets value indicating whether maintenance and operation overrides will be used.
        /// </summary>
        public bool MaintenanceOperationOverridesEnabled { get; set; }

        /// <summary>
        /// Gets or sets the current's channel's parent IOChannel.
        /// </summary>
        public IOChannelAnalog ParentIOChannel { get; set; }

        /// <summary>
        /// Gets the alarm level channel's associated alarm level parameter.
        /// </summary>
        [DataMember]
        public ParameterType ParameterType { get; private set; }

        /// <summary>
        /// Gets the associated IOChannel tag's description.
        /// </summary>
        public string ShortDescription
        {
            get
            {
                // Throws if called before a parent is assigned by UpdateZENRIMEXStructure; a null
                // parent description falls back to the spare text.
                return ParentIOChannel.Tag.Description ?? Properties.ZENRIMEX.TagDescription_Spare;
            }
        }

        /// <summary>
        /// Gets the alarm level channel's tag's description.
        /// </summary>
        public string Description
        {
            // Gives "<alarm level> : <parent description>".
            get { return FormatDescription("{0} : {1}"); }
        }

        /// <summary>
        /// Gets or sets the alarm level's preset tag.
        /// </summary>
        public TagBuilder PresetTag
        {
            get
            {
                if (presetTagBuilder == null)
                {
                    presetTagBuilder = new TagBuilder();
                }

                return presetTagBuilder;
            }

            set
            {
                presetTagBuilder = value;
            }
        }

        /// <summary>
        /// Gets the variable's operational bypass maximum time.
        /// </summary>
        public int? OperationalBypassMaximumTime
        {
            get
            {
                // Null means overrides are not in use; zero means they are used but the parent has
                // no time set.
                if(!MaintenanceOperationOverridesEnabled)
                {
                    return null;
                }

                // The indexer can throw if the parent's parameters lack the bypass time key.
                int? value = ParentIOChannel?.ZENRIMEXStructure?
                    .Parameters[ParameterType.OperationalBypassMaximumTime];

                return value ?? 0;
            }
        }

        /// <summary>
        /// Gets the variable's override variable name.
        /// </summary>
        public string OverrideVariableName
        {
            get
            {
                // Empty string when overrides are off; null when the parent or its structure is
                // missing.
                if (!MaintenanceOperationOverridesEnabled)
                {
                    return string.Empty;
                }

                return ParentIOChannel?.ZENRIMEXStructure?
                    .Variables[IECMemoryAllocationType.AnalogInputsOMV].Name;
            }
        }

        /// <summary>
        /// Tester method, indicating whether the defined parameter type is a parameter from the
        /// alarm levels list.
        /// </summary>
        /// <param name="parameterType">The parameter type.</param>
        /// <returns>True if the parameter type is an alarm level.</returns>
        public static bool IsAlarmParameter(ParameterType parameterType)
        {
            return parameterType == ParameterType.HHHAlarm || parameterType == ParameterType.HHAlarm
                || parameterType == ParameterType.HAlarm || parameterType == ParameterType.LAlarm
                || parameterType == ParameterType.LLAlarm || parameterType == ParameterType.LLLAlarm;
        }

        /// <summary>
        /// Updates the ZENRIMEX structure.
        /// </summary>
        /// <param name="isAlarmEnabled">Value indicating whether the current alarm level parameter
        /// is enabled.</param>
        /// <param name="parentIOChannel">The parent IOChannel to which the alarm level will be
        /// associated.</param>
        /// <param name="useInputBypass">Value indicating whether input bypass will be used.</param>
        /// <param name="useAlarmSealing">Value indicating whether alarm sealing will be used.</param>
        /// <param name="useMaintenanceOperationOverrides">Value indicating whether maintenance
        /// and operation overrides will be used.</param>
        public void UpdateZENRIMEXStructure(bool isAlarmEnabled, IOChannelAnalog parentIOChannel,
            bool useInputBypass, bool useAlarmSealing, bool useMaintenanceOperationOverrides)
        {
            // Only alarm level channels are handled; all instances built by this class's
            // constructor pass this check.
            if (ChannelType != IOChannelType.AnalogInputAlarm)
            {
                return;
            }
            else if (!isAlarmEnabled)
            {
                // Dropping the structure removes this level's variables while the channel object
                // stays in the parent's list for later re-enabling.
                IsEnabled = false;
                ZENRIMEXStructure = null;
                return;
            }

            // The parent must be set before UpdateTags, which reads its tag and description.
            IsEnabled = isAlarmEnabled;
            ParentIOChannel = parentIOChannel;
            MaintenanceOperationOverridesEnabled = useMaintenanceOperationOverrides;
            UpdateTags();

            if (ZENRIMEXStructure == null)
            {
                ZENRIMEXStructure = new ZENRIMEXStructure();
            }

            var variables = VirtualInputs.GetChannelVariables(ChannelType, Tag,
                useInputBypass, useAlarmSealing, useMaintenanceOperationOverrides, PresetTag);

            ZENRIMEXStructure.UpdateVariables(variables);
        }

        /// <summary>
        /// Unknown prefixes are used unchanged as the alarm prefix.
        /// </summary>
        private static string GetAlarmPrefix(string instrumentPrefix)
        {
            string mappedAlarmPrefix;
            if (ReservedAlarmPrefixes.TryGetValue(instrumentPrefix, out mappedAlarmPrefix))
            {
                return mappedAlarmPrefix;
            }

            if (AlarmPrefixes.TryGetValue(instrumentPrefix, out mappedAlarmPrefix))
            {
                return mappedAlarmPrefix;
            }

            return instrumentPrefix;
        }

        private void UpdateTags()
        {
            // The first component of the parent tag is treated as the instrument prefix.
            var tagComponents = this.ParentIOChannel.Tag.FormattedTag.Split(
                new[] { this.ParentIOChannel.Tag.Separator },
                StringSplitOptions.None);
            string instrumentPrefix = tagComponents.FirstOrDefault();

            // Except removes every copy of the prefix, drops duplicate components, and skips empty
            // parts.
            IEnumerable<string> remainingComponents = tagComponents.Except(new[] { instrumentPrefix })
                .Where(s => !string.IsNullOrEmpty(s));

            // For example, a parent tag starting with "PIT" and an alarm level displayed as "H"
            // gives the alarm prefix "PSH".
            this.Tag.Prefix = GetAlarmPrefix(instrumentPrefix) + this.ParameterType.DisplayName();
            this.Tag.Root = string.Join(this.Tag.Separator, remainingComponents);
            this.Tag.Description = FormatDescription(Properties.ZENRIMEX.TagDescription_Alarm);
            // The preset tag keeps the full parent tag as root and adds "SET" plus the alarm level
            // as suffix.
            this.PresetTag.Root = ParentIOChannel.Tag.FormattedTag;
            this.PresetTag.Suffix = PresetTagComponent + this.ParameterType.DisplayName();
            this.PresetTag.Description = FormatDescription(Properties.ZENRIMEX.TagDescription_AlarmPreset);
        }

        private string FormatDescription(string description)
        {
            // The format text gets the alarm level as {0} and the parent description as {1}, using
            // the current culture.
            return string.Format(CultureInfo.CurrentCulture, description,
                ParameterType.DisplayName(), ShortDescription);
        }
    }
}
