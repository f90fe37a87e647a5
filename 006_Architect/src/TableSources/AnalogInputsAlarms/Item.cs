using System.ComponentModel.DataAnnotations;
using Architect.Properties;
using Architect.FrameworkExtensions.DataAnnotations;
using Architect.ArchitectureLevels.DeviceComponents;
using Architect.Enums;

namespace Architect.TableSources.AnalogInputsAlarms
{
    /// <summary>
    /// Represents an item on the table of analog inputs alarms.
    /// </summary>
    public class Item : ItemBase
    {
        #region fields

        /// <summary>
        /// Every column reads through this channel, so it must be set before the grid reads any
        /// property.
        /// </summary>
        private AlarmLevelChannel virtualChannel;
        #endregion fields

        #region properties

        /// <summary>
        /// Gets or sets the virtual IO channel representing the level alarm.
        /// </summary>
        [DataGridColumn(IsVisible = false)]
        public AlarmLevelChannel VirtualChannel
        {
            // Plain get and set with no change notification, so replacing the channel does not
            // refresh the displayed columns.
            get { return this.virtualChannel; }
            set { this.virtualChannel = value; }
        }

        /// <summary>
        /// Gets the tag description.
        /// </summary>
        [Display(Name = "Shared_TagDescription", ResourceType = typeof(TabularView))]
        [DataGridColumn(AlignToLeft = true)]
        public string TagDescription
        {
            // Read on demand, so it always reflects the channel's current description.
            get { return this.VirtualChannel.Description; }
        }

        /// <summary>
        /// Gets the Analog Alarm Tag.
        /// </summary>
        [Display(Name = "AnalogInputsAlarms_AlarmTag", ResourceType = typeof(TabularView))]
        public string AlarmTag
        {
            // Fails if the channel or its tag is null.
            get { return this.VirtualChannel.Tag.FormattedTag; }
        }

        /// <summary>
        /// Gets the analog alarm Preset tag.
        /// </summary>
        [Display(Name = "AnalogInputsAlarms_PresetTag", ResourceType = typeof(TabularView))]
        public string PresetTag
        {
            // The preset tag is read separately from the alarm tag.
            get { return this.VirtualChannel.PresetTag.FormattedTag; }
        }

        /// <summary>
        /// Gets the analog alarm Override Group.
        /// </summary>
        [Display(Name = "AnalogInputsAlarms_OverrideTag", ResourceType = typeof(TabularView))]
        public string OverrideTag
        {
            // This is the override variable name rather than a formatted tag.
            get { return this.VirtualChannel.OverrideVariableName; }
        }

        /// <summary>
        /// Gets the Operational Bypass variables.
		/// </summary>
        [Display(Name = "Shared_TCBYOTimeLimit", ResourceType = typeof(TabularView))]
        public int? OperationalBypassMaximumTime
        {
            // Nullable, so an empty cell means no time limit is set on the channel.
            get { return this.VirtualChannel.OperationalBypassMaximumTime; }
        }

        /// <summary>
        /// Gets the tag of the parent instrument.
        /// </summary>
        [Display(Name = "AnalogInputsAlarms_Instrument", ResourceType = typeof(TabularView))]
        public string Instrument
        {
            // Goes through the parent IO channel, which must be set for the column to render.
            get { return this.VirtualChannel.ParentIOChannel.Tag.FormattedTag; }
        }

        /// <summary>
        /// Gets or sets the group name.
        /// </summary>
        /// <value>
        /// The group name.
        /// </value>
        [Display(Name = "Shared_AlarmGroup", ResourceType = typeof(TabularView))]
        public string AlarmGroup
        {
            // The only editable column here. The edit is written straight to the channel.
            get { return this.VirtualChannel.AlarmGroup; }
            // There is no validation or change notification, so any string, including null, is
            // stored as is.
            set { this.VirtualChannel.AlarmGroup = value; }
        }

        /// <summary>
        /// Gets the ZENRIMEX EPT Variable.
        /// </summary>
        [Display(Name = "Shared_ZENRIMEXTypeVariable", ResourceType = typeof(TabularView))]
        [DataGridColumn(DisplayNameParameter = "IECMemoryAllocationType_EPT")]
        public string EPTVariable
        {
            // Each ZENRIMEX column pair reads the same variable entry. The Variable column shows its
            // formatted address, and the Modbus column shows its Modbus address as text.
            get { return this.VirtualChannel.ZENRIMEXStructure.Variables[IECMemoryAllocationType.AnalogInputsAlarmsPresetsEPT].FormattedAddress; }
        }

        /// <summary>
        /// Gets the ZENRIMEX EPT Modbus.
        /// </summary>
        [Display(Name = "Shared_ZENRIMEXTypeInputStatus", ResourceType = typeof(TabularView))]
        [DataGridColumn(DisplayNameParameter = "IECMemoryAllocationType_EPT")]
        public string EPTModbus
        {
            // The display name marks this as an input status address, unlike the BYP, REC, BYM,
            // BYO and RB2 addresses, which are labeled as coils.
            get { return this.VirtualChannel.ZENRIMEXStructure.Variables[IECMemoryAllocationType.AnalogInputsAlarmsPresetsEPT].ModbusAddress.ToString(); }
        }

        /// <summary>
        /// Gets the ZENRIMEX EPB Variable.
        /// </summary>
        [Display(Name = "Shared_ZENRIMEXTypeVariable", ResourceType = typeof(TabularView))]
        [DataGridColumn(DisplayNameParameter = "IECMemoryAllocationType_EPB")]
        public string EPBVariable
        {
            get { return this.VirtualChannel.ZENRIMEXStructure.Variables[IECMemoryAllocationType.AnalogInputsAlarmsPresetsEPB].FormattedAddress; }
        }

        /// <summary>
        /// Gets the ZENRIMEX EPB Modbus.
        /// </summary>
        [Display(Name = "Shared_ZENRIMEXTypeInputStatus", ResourceType = typeof(TabularView))]
        [DataGridColumn(DisplayNameParameter = "IECMemoryAllocationType_EPB")]
        public string EPBModbus
        {
            get { return this.VirtualChannel.ZENRIMEXStructure.Variables[IECMemoryAllocationType.AnalogInputsAlarmsPresetsEPB].ModbusAddress.ToString(); }
        }

        /// <summary>
        /// Gets the ZENRIMEX BYP Variable.
        /// </summary>
        [Display(Name = "Shared_ZENRIMEXTypeVariable", ResourceType = typeof(TabularView))]
        [DataGridColumn(DisplayNameParameter = "IECMemoryAllocationType_BYP")]
        public string BYPVariable
        {
            // The BYP pair's Modbus address is labeled as a coil.
            get { return this.VirtualChannel.ZENRIMEXStructure.Variables[IECMemoryAllocationType.AnalogInputsAlarmsPresetsBYP].FormattedAddress; }
        }

        /// <summary>
        /// Gets the ZENRIMEX BYP Modbus.
        /// </summary>
        [Display(Name = "Shared_ZENRIMEXTypeCoil", ResourceType = typeof(TabularView))]
        [DataGridColumn(DisplayNameParameter = "IECMemoryAllocationType_BYP")]
        public string BYPModbus
        {
            // Labeled as a coil.
            get { return this.VirtualChannel.ZENRIMEXStructure.Variables[IECMemoryAllocationType.AnalogInputsAlarmsPresetsBYP].ModbusAddress.ToString(); }
        }

        /// <summary>
        /// Gets the ZENRIMEX EBS Variable.
        /// </summary>
        [Display(Name = "Shared_ZENRIMEXTypeVariable", ResourceType = typeof(TabularView))]
        [DataGridColumn(DisplayNameParameter = "IECMemoryAllocationType_EBS")]
        public string EBSVariable
        {
            get { return this.VirtualChannel.ZENRIMEXStructure.Variables[IECMemoryAllocationType.AnalogInputsAlarmsPresetsEBS].FormattedAddress; }
        }

        /// <summary>
        /// Gets the ZENRIMEX EBS Modbus.
        /// </summary>
        [Display(Name = "Shared_ZENRIMEXTypeInputStatus", ResourceType = typeof(TabularView))]
        [DataGridColumn(DisplayNameParameter = "IECMemoryAllocationType_EBS")]
        public string EBSModbus
        {
            // Labeled as an input status, like EPT.
            get { return this.VirtualChannel.ZENRIMEXStructure.Variables[IECMemoryAllocationType.AnalogInputsAlarmsPresetsEBS].ModbusAddress.ToString(); }
        }

        /// <summary>
        /// Gets the ZENRIMEX REC Variable.
        /// </summary>
        [Display(Name = "Shared_ZENRIMEXTypeVariable", ResourceType = typeof(TabularView))]
        [DataGridColumn(DisplayNameParameter = "IECMemoryAllocationType_REC")]
        public string RECVariable
        {
            get { return this.VirtualChannel.ZENRIMEXStructure.Variables[IECMemoryAllocationType.AnalogInputsAlarmsPresetsREC].FormattedAddress; }
        }

        /// <summary>
        /// Gets the ZENRIMEX REC Modbus.
        /// </summary>
        [Display(Name = "Shared_ZENRIMEXTypeCoil", ResourceType = typeof(TabularView))]
        [DataGridColumn(DisplayNameParameter = "IECMemoryAllocationType_REC")]
        public string RECModbus
        {
            // Labeled as a coil.
            get { return this.VirtualChannel.ZENRIMEXStructure.Variables[IECMemoryAllocationType.AnalogInputsAlarmsPresetsREC].ModbusAddress.ToString(); }
        }

        /// <summary>
        /// Gets the ZENRIMEX BYM Variable.
        /// </summary>
        [Display(Name = "Shared_ZENRIMEXTypeVariable", ResourceType = typeof(TabularView))]
        [DataGridColumn(DisplayNameParameter = "IECMemoryAllocationType_BYM")]
        public string BYMVariable
        {
            get { return this.VirtualChannel.ZENRIMEXStructure.Variables[IECMemoryAllocationType.AnalogInputsAlarmsPresetsBYM].FormattedAddress; }
        }

        /// <summary>
        /// Gets the ZENRIMEX BYM Modbus.
        /// </summary>
        [Display(Name = "Shared_ZENRIMEXTypeCoil", ResourceType = typeof(TabularView))]
        [DataGridColumn(DisplayNameParameter = "IECMemoryAllocationType_BYM")]
        public string BYMModbus
        {
            // Labeled as a coil.
            get { return this.VirtualChannel.ZENRIMEXStructure.Variables[IECMemoryAllocationType.AnalogInputsAlarmsPresetsBYM].ModbusAddress.ToString(); }
        }

        /// <summary>
        /// Gets the ZENRIMEX Bypass Operator Variable.
        /// </summary>
        [Display(Name = "Shared_ZENRIMEXTypeVariable", ResourceType = typeof(TabularView))]
        [DataGridColumn(DisplayNameParameter = "IECMemoryAllocationType_BYO")]
        public string BYOVariable
        {
            get { return this.VirtualChannel.ZENRIMEXStructure.Variables[IECMemoryAllocationType.AnalogInputsAlarmsPresetsBYO].FormattedAddress; }
        }

        /// <summary>
        /// Gets the ZENRIMEX Bypass Operator Modbus.
        /// </summary>
        [Display(Name = "Shared_ZENRIMEXTypeCoil", ResourceType = typeof(TabularView))]
        [DataGridColumn(DisplayNameParameter = "IECMemoryAllocationType_BYO")]
        public string BYOModbus
        {
            // Labeled as a coil.
            get { return this.VirtualChannel.ZENRIMEXStructure.Variables[IECMemoryAllocationType.AnalogInputsAlarmsPresetsBYO].ModbusAddress.ToString(); }
        }

        /// <summary>
        /// Gets the ZENRIMEX Acknowledge Variable.
        /// </summary>
        [Display(Name = "Shared_ZENRIMEXTypeVariable", ResourceType = typeof(TabularView))]
        [DataGridColumn(DisplayNameParameter = "IECMemoryAllocationType_AB2")]
        public string AB2Variable
        {
            get { return this.VirtualChannel.ZENRIMEXStructure.Variables[IECMemoryAllocationType.AnalogInputsAlarmsPresetsAB2].FormattedAddress; }
        }

        /// <summary>
        /// Gets the ZENRIMEX Acknowledge Modbus.
        /// </summary>
        [Display(Name = "Shared_ZENRIMEXTypeInputStatus", ResourceType = typeof(TabularView))]
        [DataGridColumn(DisplayNameParameter = "IECMemoryAllocationType_AB2")]
        public string AB2Modbus
        {
            // Labeled as an input status.
            get { return this.VirtualChannel.ZENRIMEXStructure.Variables[IECMemoryAllocationType.AnalogInputsAlarmsPresetsAB2].ModbusAddress.ToString(); }
        }

        /// <summary>
        /// Gets the ZENRIMEX Reset Variable.
        /// </summary>
        [Display(Name = "Shared_ZENRIMEXTypeVariable", ResourceType = typeof(TabularView))]
        [DataGridColumn(DisplayNameParameter = "IECMemoryAllocationType_RB2")]
        public string RB2Variable
        {
            get { return this.VirtualChannel.ZENRIMEXStructure.Variables[IECMemoryAllocationType.AnalogInputsAlarmsPresetsRB2].FormattedAddress; }
        }

        /// <summary>
        /// Gets the ZENRIMEX Reset Modbus.
        /// </summary>
        [Display(Name = "Shared_ZENRIMEXTypeCoil", ResourceType = typeof(TabularView))]
        [DataGridColumn(DisplayNameParameter = "IECMemoryAllocationType_RB2")]
        public string RB2Modbus
        {
            // Labeled as a coil.
            get { return this.VirtualChannel.ZENRIMEXStructure.Variables[IECMemoryAllocationType.AnalogInputsAlarmsPresetsRB2].ModbusAddress.ToString(); }
        }

        /// <summary>
        /// Gets the ZENRIMEX Enabled Bypass Operator Variable.
        /// </summary>
        [Display(Name = "Shared_ZENRIMEXTypeVariable", ResourceType = typeof(TabularView))]
        [DataGridColumn(DisplayNameParameter = "IECMemoryAllocationType_TBO")]
        public string TBOVariable
        {
            get { return this.VirtualChannel.ZENRIMEXStructure.Variables[IECMemoryAllocationType.AnalogInputsAlarmsPresetsTBO].FormattedAddress; }
        }

        /// <summary>
        /// Gets the ZENRIMEX Enabled Bypass Operator Modbus.
        /// </summary>
        [Display(Name = "Shared_ZENRIMEXTypeInputRegister", ResourceType = typeof(TabularView))]
        [DataGridColumn(DisplayNameParameter = "IECMemoryAllocationType_TBO")]
        public string TBOModbus
        {
            // Labeled as an input register, the only pair shown with that Modbus table.
            get { return this.VirtualChannel.ZENRIMEXStructure.Variables[IECMemoryAllocationType.AnalogInputsAlarmsPresetsTBO].ModbusAddress.ToString(); }
        }

        /// <summary>
        /// Gets the ZENRIMEX Preset Variable.
        /// </summary>
        [Display(Name = "Shared_ZENRIMEXTypeVariable", ResourceType = typeof(TabularView))]
        [DataGridColumn(DisplayNameParameter = "IECMemoryAllocationType_PRESET")]
        public string PRESETVariable
        {
            // The PRESET pair is the only one labeled as a holding register.
            get { return this.VirtualChannel.ZENRIMEXStructure.Variables[IECMemoryAllocationType.AnalogInputsAlarmsPresetsPRESET].FormattedAddress; }
        }

        /// <summary>
        /// Gets the ZENRIMEX Preset Modbus.
        /// </summary>
        [Display(Name = "Shared_ZENRIMEXTypeHoldingRegister", ResourceType = typeof(TabularView))]
        [DataGridColumn(DisplayNameParameter = "IECMemoryAllocationType_PRESET")]
        public string PRESETModbus
        {
            // Labeled as a holding register. Like the other Modbus columns, it is converted to
            // text for display.
            get { return this.VirtualChannel.ZENRIMEXStructure.Variables[IECMemoryAllocationType.AnalogInputsAlarmsPresetsPRESET].ModbusAddress.ToString(); }
        }
        #endregion properties
    }
}
