using System.Collections.Generic;
using System.Globalization;
using System.Runtime.Serialization;

using Architect.BaseObjects;
using Architect.Enums;
using Architect.FrameworkExtensions;
using Architect.IECLanguageManager;
using Architect.ZENRIMEX;

namespace Architect.ArchitectureLevels.DeviceComponents
{
    /// <summary>
    /// Class used as a template for Input-Output (IO) channels.
    /// </summary>
    [DataContract]
    [KnownType(typeof(IOChannel))]
    public class IOChannel : ChannelBase
    {
        /// <summary>
        /// Default tag prefix for not allocated IO channels.
        /// </summary>
        public const string DefaultTagPrefix = "RES";

        /// <summary>
        /// Initializes a new instance of the <see cref="IOChannel"/> class.
        /// </summary>
        /// <param name="channelType">The current IOChannel's type.</param>
        /// <param name="id">The current IOChannel's identifier.</param>
        public IOChannel(IOChannelType channelType, int id) : base(channelType)
        {
            Id = id;
        }

        /// <summary>
        /// Gets the IOChannel identifier.
        /// </summary>
        [DataMember]
        public int Id { get; private set; }

        /// <summary>
        /// Gets and sets the alarm description.
        /// </summary>
        [DataMember]
        public string AlarmDescription { get; set; }

        /// <summary>
        /// Gets and sets the ElectricProject Panel.
        /// </summary>
        [DataMember]
        public string ElectricProjectPanel { get; set; }

        /// <summary>
        /// Gets and sets the ElectricProject Terminal Block.
        /// </summary>
        [DataMember]
        public string ElectricProjectTerminalBlock { get; set; }

        /// <summary>
        /// Gets and sets the ElectricProject Terminal.
        /// </summary>
        [DataMember]
        public string ElectricProjectTerminal { get; set; }

        /// <summary>
        /// Gets and sets the ElectricProject Component.
        /// </summary>
        [DataMember]
        public string ElectricProjectComponent { get; set; }

        /// <summary>
        /// Gets the IEC variable for the direct profibus channel representation.
        /// </summary>
        [DataMember]
        public IECVariable RawVariable { get; private set; }

        /// <summary>
        /// Gets the tag suffix for the profibus channel identifier.
        /// </summary>
        public string ChannelSuffix
        {
            // Two-digit, zero-padded channel suffix, for example Id 3 gives "C03" and Id 12 gives
            // "C12".
            get { return string.Format(CultureInfo.InvariantCulture, "C{0:00}", Id); }
        }

        /// <summary>
        /// Updates the tag and the raw variable.
        /// </summary>
        /// <param name="remoteIdentification">Allocated tag component, describes the current remote.</param>
        /// <param name="moduleIdentification">Allocated tag component, describes the current module.</param>
        public void UpdateTagAndVariable(string remoteIdentification, string moduleIdentification)
        {
            // Digital channels and channels with no type get no tag or raw variable here; only
            // analog channels are handled.
            if (ChannelType == IOChannelType.None || ChannelType == IOChannelType.DigitalInput
                || ChannelType == IOChannelType.DigitalOutput)
            {
                return;
            }

            // Default tag joins prefix, remote, module and channel suffix, for example "RES",
            // remote, module and "C03".
            Tag.DefaultTag = string.Join(Tag.Separator, new string[]
            {
                DefaultTagPrefix,
                remoteIdentification,
                moduleIdentification,
                ChannelSuffix
            });

            switch (ChannelType)
            {
                case IOChannelType.AnalogInput:
                    // Analog raw variables here use the "EAV"/"SAV" suffixes, unlike the
                    // "EAF"/"SAF" ones set by UpdateZENRIMEXStructure.
                    UpdateRawVariable("EAV", IECMemorySectionType.I,
                        IECMemoryAllocationType.ProfibusNetworksDigitalAndAnalogInputs, IECDataType.INT);
                    break;
                case IOChannelType.AnalogOutput:
                    UpdateRawVariable("SAV", IECMemorySectionType.Q,
                        IECMemoryAllocationType.ProfibusNetworksDigitalAndAnalogOutputs, IECDataType.INT);
                    break;
            }
        }

        /// <summary>
        /// Updates the ZENRIMEX structure.
        /// </summary>
        /// <param name="remoteIdentification">Allocated tag component, describes the current remote.</param>
        /// <param name="moduleIdentification">Allocated tag component, describes the current module.</param>
        /// <param name="useInputBypass">Value indicating whether input bypass will be used.</param>
        /// <param name="useAlarmSealing">Value indicating whether alarm sealing will be used.</param>
        /// <param name="useMaintenanceOperationOverrides">Value indicating whether maintenance and
        /// operation overrides will be used.</param>
        /// <param name="analogInputsChannelAlarmType">Represents the analog inputs channel alarm type.</param>
        public void UpdateZENRIMEXStructure(string remoteIdentification, string moduleIdentification,
            bool useInputBypass, bool useAlarmSealing, bool useMaintenanceOperationOverrides,
            AnalogInputsChannelAlarmType analogInputsChannelAlarmType)
        {
            if (ChannelType == IOChannelType.None)
            {
                return;
            }

            // The default tag must be set before UpdateRawVariable, which builds the raw variable
            // from Tag.FormattedTag.
            Tag.DefaultTag = string.Join(Tag.Separator, new string[]
            {
                DefaultTagPrefix,
                remoteIdentification,
                moduleIdentification,
                ChannelSuffix
            });

            // Digital and analog outputs add no parameters, so their structure parameters are
            // updated with an empty list.
            List<IECVariable> variables = new List<IECVariable>();
            List<ParameterType> parameters = new List<ParameterType>();

            switch (ChannelType)
            {
                case IOChannelType.DigitalInput:
                    UpdateRawVariable("ENT", IECMemorySectionType.I,
                        IECMemoryAllocationType.ProfibusNetworksDigitalAndAnalogInputs, IECDataType.BOOL);
                    // Digital inputs pass an empty alarm type description; analog inputs pass the
                    // short description of the alarm type.
                    variables.AddRange(Inputs.GetChannelVariables(ChannelType, Tag,
                        useInputBypass, useAlarmSealing, useMaintenanceOperationOverrides, ""));
                    parameters.AddRange(Inputs.GetChannelParameters(ChannelType,
                        useMaintenanceOperationOverrides));
                    break;
                case IOChannelType.DigitalOutput:
                    UpdateRawVariable("SDF", IECMemorySectionType.Q,
                        IECMemoryAllocationType.ProfibusNetworksDigitalAndAnalogOutputs, IECDataType.BOOL);
                    variables.AddRange(Outputs.GetChannelVariables(ChannelType, Tag));
                    break;
                case IOChannelType.AnalogInput:
                    UpdateRawVariable("EAF", IECMemorySectionType.I,
                        IECMemoryAllocationType.ProfibusNetworksDigitalAndAnalogInputs, IECDataType.INT);
                    variables.AddRange(Inputs.GetChannelVariables(ChannelType, Tag,
                        useInputBypass, useAlarmSealing, useMaintenanceOperationOverrides,
                        analogInputsChannelAlarmType.ShortDescription()));
                    parameters.AddRange(Inputs.GetChannelParameters(ChannelType,
                        useMaintenanceOperationOverrides));
                    break;
                case IOChannelType.AnalogOutput:
                    UpdateRawVariable("SAF", IECMemorySectionType.Q,
                        IECMemoryAllocationType.ProfibusNetworksDigitalAndAnalogOutputs, IECDataType.INT);
                    variables.AddRange(Outputs.GetChannelVariables(ChannelType, Tag));
                    break;
            }

            // Created lazily so an existing structure, and whatever it already holds, is updated
            // in place.
            if (ZENRIMEXStructure == null)
            {
                ZENRIMEXStructure = new ZENRIMEXStructure();
            }

            ZENRIMEXStructure.UpdateVariables(variables);
            ZENRIMEXStructure.UpdateParameters(parameters);
        }

        /// <summary>
        /// Updates the ZENRIMEX structure's variables addresses.
        /// </summary>
        /// <param name="currentIECAddresses">The current available IEC addresses 
        /// for reservation.</param>
        /// <param name="currentModbusAddresses">The current available Modbus addresses
        /// for reservation.</param>
        public void AllocateVariables(Dictionary<IECMemoryAllocationType, IECAddress> currentIECAddresses,
            Dictionary<IECMemoryAllocationType, int> currentModbusAddresses = null)
        {
            // Throws if the raw variable was never created, for example when no tag update ran for
            // this channel.
            RawVariable.AllocateAddresses(currentIECAddresses, currentModbusAddresses);
            ZENRIMEXStructure?.AllocateVariables(currentIECAddresses, currentModbusAddresses);
        }

        private void UpdateRawVariable(string variableSuffix, IECMemorySectionType memorySection,
            IECMemoryAllocationType memoryAllocationType, IECDataType dataType)
        {
            // The raw variable's tag is the channel's formatted tag plus a type suffix.
            TagBuilder variableTagBuilder = new TagBuilder()
            {
                Root = Tag.FormattedTag,
                Suffix = variableSuffix
            };

            // Produces a line such as " // <type>.EAF: <description>", falling back to a
            // no-description text when the tag description is null or empty.
            string comment = string.Format(CultureInfo.InvariantCulture, " // {0}.{1}: {2}",
                ChannelType.DisplayName(), variableSuffix, string.IsNullOrEmpty(Tag.Description)
                    ? Properties.ZENRIMEX.TagDescription_NoDescription : Tag.Description);

            // Reuses the existing variable so its memory section, data type and allocated
            // addresses are kept; only tag and comment change.
            if (RawVariable == null)
            {
                RawVariable = new IECVariable(variableTagBuilder, memorySection, dataType,
                    memoryAllocationType, comment);
            }
            else
            {
                RawVariable.TagBuilder = variableTagBuilder;
                RawVariable.Comment = comment;
            }
        }
    }
}
