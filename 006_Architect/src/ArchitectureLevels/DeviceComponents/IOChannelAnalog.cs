using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;

using Architect.Enums;
using Architect.IECLanguageManager;
using Architect.ZENRIMEX;

namespace Architect.ArchitectureLevels.DeviceComponents
{
    /// <summary>
    /// Class which represents the analog input channel (Entrada Analógica) object.
    /// </summary>
    [DataContract]
    [KnownType(typeof(IOChannelAnalog))]
    public class IOChannelAnalog : IOChannel
    {
        /// <summary>
        /// Serialized with the project; can come back null after deserialization because
        /// DataContract skips field initializers, so read it through AlarmChannels.
        /// </summary>
        [DataMember]
        private List<AlarmLevelChannel> alarmChannels = new List<AlarmLevelChannel>();

        /// <summary>
        /// Initializes a new instance of the <see cref="IOChannelAnalog"/> class.
        /// </summary>
        /// <param name="channelType">The current IOChannel's type.</param>
        /// <param name="id">The current IOChannel's identifier.</param>
        public IOChannelAnalog(IOChannelType channelType, int id) : base(channelType, id) { }

        /// <summary>
        /// Gets and sets the ElectricProject project Vcc.
        /// </summary>
        [DataMember]
        public string ElectricProjectVCC { get; set; }

        /// <summary>
        /// Gets and sets the ElectricProject project Shd.
        /// </summary>
        [DataMember]
        public string ElectricProjectSHD { get; set; }

        /// <summary>
        /// Gets the auxiliary IEC variables for the Analog Input.
        /// </summary>
        public Dictionary<string, IECVariable> AuxiliaryVariables { get; private set; }

        /// <summary>
        /// Gets the associated alarm level channels of the Analog Input.
        /// </summary>
        public IList<AlarmLevelChannel> AlarmChannels
        {
            get
            {
                // Rebuilds the list lazily so a project loaded without this member still returns
                // an empty, usable list.
                if (alarmChannels == null)
                {
                    alarmChannels = new List<AlarmLevelChannel>();
                }

                return alarmChannels;
            }
        }

        /// <summary>
        /// Updates the auxiliary variables.
        /// </summary>
        /// <param name="communicationFailureGeneralAlarm">The virtual communication failure 
        /// general alarm input.</param>
        /// <param name="absentModuleAlarm">The virtual absent module alarm input.</param>
        public void UpdateAuxiliaryVariables(VirtualChannel communicationFailureGeneralAlarm,
            VirtualChannel absentModuleAlarm)
        {
            // Only analog inputs carry auxiliary variables, and both alarm inputs must be present
            // or nothing is changed.
            if (ChannelType != IOChannelType.AnalogInput
                || communicationFailureGeneralAlarm == null
                || absentModuleAlarm == null)
            {
                return;
            }

            // Not a DataMember, so it is null on every new or loaded instance until this first
            // call.
            if (AuxiliaryVariables == null)
            {
                AuxiliaryVariables = new Dictionary<string, IECVariable>();
            }

            // Keyed by the virtual channel name, so a second call updates the existing entry
            // instead of adding a duplicate.
            UpdateAuxiliaryVariable(communicationFailureGeneralAlarm.Name,
                communicationFailureGeneralAlarm.ZENRIMEXStructure.Variables[IECMemoryAllocationType.ProfibusAlarmsEPT]);
            UpdateAuxiliaryVariable(absentModuleAlarm.Name,
                absentModuleAlarm.ZENRIMEXStructure.Variables[IECMemoryAllocationType.ProfibusAlarmsEPT]);
        }

        /// <summary>
        /// Updates the associated alarm level channels.
        /// </summary>
        /// <param name="useInputBypass">Value indicating whether input bypass will be used.</param>
        /// <param name="useAlarmSealing">Value indicating whether alarm sealing will be used.</param>
        /// <param name="useMaintenanceOperationOverrides">Value indicating whether maintenance and
        /// operation overrides will be used.</param>
        public void UpdateAlarmLevelsChannels(bool useInputBypass, bool useAlarmSealing,
            bool useMaintenanceOperationOverrides)
        {
            if (ChannelType != IOChannelType.AnalogInput)
            {
                return;
            }

            // Maps each alarm level parameter to whether it is active; a null or zero value means
            // the level is off.
            Dictionary<ParameterType, bool> alarmLevelParameters = new Dictionary<ParameterType, bool>();
            foreach (KeyValuePair<ParameterType, int?> parameter in ZENRIMEXStructure.Parameters)
            {
                if (AlarmLevelChannel.IsAlarmParameter(parameter.Key))
                {
                    alarmLevelParameters.Add(parameter.Key,
                        parameter.Value != null && parameter.Value != 0);
                }
            }

            // Alarm channels are created once, from the alarm parameters present on the first
            // call; later calls only update them, so a parameter added afterwards gets no channel.
            if (!AlarmChannels.Any())
            {
                CreateAlarmChannels(alarmLevelParameters.Keys);
            }

            // The indexer throws if a channel's parameter is no longer in the parent structure's
            // parameters.
            foreach (AlarmLevelChannel alarmChannel in alarmChannels)
            {
                alarmChannel.UpdateZENRIMEXStructure(alarmLevelParameters[alarmChannel.ParameterType], this,
                    useInputBypass, useAlarmSealing, useMaintenanceOperationOverrides);
            }
        }

        /// <summary>
        /// Keeps an existing entry object so references to it stay valid, and only refreshes its
        /// description and comment.
        /// </summary>
        private void UpdateAuxiliaryVariable(string variableKey, IECVariable variable)
        {
            if (AuxiliaryVariables.ContainsKey(variableKey))
            {
                // An entry without a tag builder takes the incoming one; otherwise the existing
                // builder is kept and only its description is copied.
                if (AuxiliaryVariables[variableKey].TagBuilder == null)
                {
                    AuxiliaryVariables[variableKey].TagBuilder = variable.TagBuilder;
                }
                else
                {
                    AuxiliaryVariables[variableKey].TagBuilder.Description = variable.TagBuilder.Description;
                    AuxiliaryVariables[variableKey].Comment = variable.Comment;
                }
            }
            else
            {
                AuxiliaryVariables.Add(variableKey, variable);
            }
        }

        /// <summary>
        /// Channel name is the parameter's enum name, one channel per alarm level parameter.
        /// </summary>
        private void CreateAlarmChannels(IEnumerable<ParameterType> alarmLevelParameters)
        {
            foreach (ParameterType alarmLevelParameter in alarmLevelParameters)
            {
                alarmChannels.Add(new AlarmLevelChannel(alarmLevelParameter.ToString(), alarmLevelParameter));
            }
        }
    }
}
