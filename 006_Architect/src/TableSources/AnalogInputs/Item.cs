/*
 * Presents one analog input channel as a row of a tabular view, reading and writing the values of
 * the wrapped IOChannelAnalog: tag text, grouping, alarm and calibration parameters, electrical
 * wiring fields, and memory and Modbus addresses. Most parameter setters write into the channel's
 * ZENRIMEXStructure or Tag and then call SetChanges on the slave connection's parent device. The
 * grouping and wiring setters write through without that call. Apart from Network, every getter
 * dereferences IOChannel, SlaveConnection or RemoteModule directly, so these must be assigned
 * before the row is read. Assigning IOChannel subscribes to its tag's PropertyChanged so the two
 * tag-derived columns can be refreshed.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using Architect.ArchitectureLevels.DeviceComponents;
using Architect.Enums;
using Architect.FrameworkExtensions.DataAnnotations;
using Architect.Networks;
using Architect.Properties;
using Architect.ZENRIMEX;
using Architect.TableSources;

namespace Architect.TableSources.AnalogInputs
{
    /// <summary>
    /// Tag_PropertyChanged uses the OnPropertyChanged method inherited from ItemBase to announce
    /// changes to computed columns.
    /// </summary>
    public class Item : ItemBase
    {
        /// <summary>
        /// The three topology references and IOChannel are marked IsVisible = false, so they serve
        /// only as data sources for the display properties below.
        /// </summary>
        [DataGridColumn(IsVisible = false)]
        public PlcModule MasterModule { get; set; }
        [DataGridColumn(IsVisible = false)]
        public ProfibusConnection SlaveConnection { get; set; }
        [DataGridColumn(IsVisible = false)]
        public PlcModule RemoteModule { get; set; }

        /// <summary>
        /// This backing field exists so the IOChannel setter can attach the tag handler when the
        /// channel is assigned.
        /// </summary>
        private IOChannelAnalog ioChannel;
        [DataGridColumn(IsVisible = false)]
        public IOChannelAnalog IOChannel
        {
            get => ioChannel;
            set
            {
                ioChannel = value;
                // Assigning null throws here, because Tag is read on the new value. Each
                // assignment attaches Tag_PropertyChanged to the new channel's tag.
                ioChannel.Tag.PropertyChanged += Tag_PropertyChanged;
            }
        }
        [Display(Name = "Shared_TagRoot", ResourceType = typeof(TabularView))]
        public string TagRoot
        {
            get => IOChannel.Tag.Root;
            set
            {
                IOChannel.Tag.Root = value;
                // SetChanges runs only after the Root write, so the parent device is marked as
                // changed once the new value is stored.
                SlaveConnection.ParentDevice.SetChanges();
            }
        }
        [Display(Name = "Shared_Tag", ResourceType = typeof(TabularView))]
        public string FormattedTag => IOChannel.Tag.FormattedTag;
        [Display(Name = "Shared_TagDescription", ResourceType = typeof(TabularView))]
        public string TagDescription
        {
            get => IOChannel.Tag.Description;
            set
            {
                IOChannel.Tag.Description = value;
                SlaveConnection.ParentDevice.SetChanges();
            }
        }
        [Display(Name = "Shared_System", ResourceType = typeof(TabularView))]
        public string SystemGroup
        {
            get => IOChannel.SystemGroup;
            // Unlike the tag and parameter setters, this setter does not call SetChanges on the
            // parent device. The same holds for AlarmGroup.
            set => IOChannel.SystemGroup = value;
        }
        [Display(Name = "Shared_AlarmGroup", ResourceType = typeof(TabularView))]
        public string AlarmGroup
        {
            get => IOChannel.AlarmGroup;
            set => IOChannel.AlarmGroup = value;
        }
        [Display(Name = "AnalogInputs_Hysteresis", ResourceType = typeof(TabularView))]
        public int? Hysteresis
        {
            // Parameters is indexed by ParameterType and holds int? values. Hysteresis and both
            // calibration limits are stored exactly as entered, with no range check in this class.
            get => IOChannel.ZENRIMEXStructure.Parameters[ParameterType.Hysteresis];
            set
            {
                IOChannel.ZENRIMEXStructure.Parameters[ParameterType.Hysteresis] = value;
                SlaveConnection.ParentDevice.SetChanges();
            }
        }
        [Display(Name = "AnalogInputs_MinimumCalibrationLimit", ResourceType = typeof(TabularView))]
        public int? MinimumCalibrationLimit
        {
            get => IOChannel.ZENRIMEXStructure.Parameters[ParameterType.MinimumCalibrationLimit];
            set
            {
                IOChannel.ZENRIMEXStructure.Parameters[ParameterType.MinimumCalibrationLimit] = value;
                SlaveConnection.ParentDevice.SetChanges();
            }
        }
        [Display(Name = "AnalogInputs_MaximumCalibrationLimit", ResourceType = typeof(TabularView))]
        public int? MaximumCalibrationLimit
        {
            get => IOChannel.ZENRIMEXStructure.Parameters[ParameterType.MaximumCalibrationLimit];
            set
            {
                IOChannel.ZENRIMEXStructure.Parameters[ParameterType.MaximumCalibrationLimit] = value;
                SlaveConnection.ParentDevice.SetChanges();
            }
        }
        [Display(Name = "AnalogInputs_HHH", ResourceType = typeof(TabularView))]
        public int? HHHAlarm
        {
            get => IOChannel.ZENRIMEXStructure.Parameters[ParameterType.HHHAlarm];
            set
            {
                // Alarm entries are normalised to a flag: null stays null, 0 stays 0, and any
                // other value becomes 1. For example, 5 or -3 is stored as 1. The five alarm
                // properties below use the same rule.
                IOChannel.ZENRIMEXStructure.Parameters[ParameterType.HHHAlarm] = value != null ? (int?)(value == 0 ? 0 : 1) : null;
                SlaveConnection.ParentDevice.SetChanges();
            }
        }
        [Display(Name = "AnalogInputs_HH", ResourceType = typeof(TabularView))]
        public int? HHAlarm
        {
            get => IOChannel.ZENRIMEXStructure.Parameters[ParameterType.HHAlarm];
            set
            {
                IOChannel.ZENRIMEXStructure.Parameters[ParameterType.HHAlarm] = value != null ? (int?)(value == 0 ? 0 : 1) : null;
                SlaveConnection.ParentDevice.SetChanges();
            }
        }
        [Display(Name = "AnalogInputs_H", ResourceType = typeof(TabularView))]
        public int? HAlarm
        {
            get => IOChannel.ZENRIMEXStructure.Parameters[ParameterType.HAlarm];
            set
            {
                IOChannel.ZENRIMEXStructure.Parameters[ParameterType.HAlarm] = value != null ? (int?)(value == 0 ? 0 : 1) : null;
                SlaveConnection.ParentDevice.SetChanges();
            }
        }
        [Display(Name = "AnalogInputs_L", ResourceType = typeof(TabularView))]
        public int? LAlarm
        {
            get => IOChannel.ZENRIMEXStructure.Parameters[ParameterType.LAlarm];
            set
            {
                IOChannel.ZENRIMEXStructure.Parameters[ParameterType.LAlarm] = value != null ? (int?)(value == 0 ? 0 : 1) : null;
                SlaveConnection.ParentDevice.SetChanges();
            }
        }
        [Display(Name = "AnalogInputs_LL", ResourceType = typeof(TabularView))]
        public int? LLAlarm
        {
            get => IOChannel.ZENRIMEXStructure.Parameters[ParameterType.LLAlarm];
            set
            {
                IOChannel.ZENRIMEXStructure.Parameters[ParameterType.LLAlarm] = value != null ? (int?)(value == 0 ? 0 : 1) : null;
                SlaveConnection.ParentDevice.SetChanges();
            }
        }
        [Display(Name = "AnalogInputs_LLL", ResourceType = typeof(TabularView))]
        public int? LLLAlarm
        {
            get => IOChannel.ZENRIMEXStructure.Parameters[ParameterType.LLLAlarm];
            set
            {
                IOChannel.ZENRIMEXStructure.Parameters[ParameterType.LLLAlarm] = value != null ? (int?)(value == 0 ? 0 : 1) : null;
                SlaveConnection.ParentDevice.SetChanges();
            }
        }
        [Display(Name = "Shared_TCBYOTimeLimit", ResourceType = typeof(TabularView))]
        public int? OperationalBypassMaximumTime
        {
            // The getter reads through GetParameter, while the setter writes through the
            // Parameters indexer, unlike the other parameter properties, which use the indexer
            // both ways.
            get => IOChannel.ZENRIMEXStructure.GetParameter(ParameterType.OperationalBypassMaximumTime);
            set
            {
                IOChannel.ZENRIMEXStructure.Parameters[ParameterType.OperationalBypassMaximumTime] = value;
                SlaveConnection.ParentDevice.SetChanges();
            }
        }
        [Display(Name = "Shared_Panel", ResourceType = typeof(TabularView))]
        public string Panel
        {
            get => IOChannel.ElectricProjectPanel;
            // The electrical project fields (Panel, Component, TerminalBlock, Terminal, VCC, SHD)
            // pass straight to the channel and do not call SetChanges.
            set => IOChannel.ElectricProjectPanel = value;
        }
        [Display(Name = "Shared_Component", ResourceType = typeof(TabularView))]
        public string Component
        {
            get => IOChannel.ElectricProjectComponent;
            set => IOChannel.ElectricProjectComponent = value;
        }
        [Display(Name = "Shared_TerminalBlock", ResourceType = typeof(TabularView))]
        public string TerminalBlock
        {
            get => IOChannel.ElectricProjectTerminalBlock;
            set => IOChannel.ElectricProjectTerminalBlock = value;
        }
        [Display(Name = "Shared_Terminal", ResourceType = typeof(TabularView))]
        public string Terminal
        {
            get => IOChannel.ElectricProjectTerminal;
            set => IOChannel.ElectricProjectTerminal = value;
        }
        [Display(Name = "Shared_VCC", ResourceType = typeof(TabularView))]
        public string ElectricVCC
        {
            get => IOChannel.ElectricProjectVCC;
            set => IOChannel.ElectricProjectVCC = value;
        }
        [Display(Name = "Shared_SHD", ResourceType = typeof(TabularView))]
        public string ElectricSHD
        {
            get => IOChannel.ElectricProjectSHD;
            set => IOChannel.ElectricProjectSHD = value;
        }
        [Display(Name = "Shared_ProfibusNetwork", ResourceType = typeof(TabularView))]
        public string Network => MasterModule != null ? (MasterModule.ProtocolInstances.FirstOrDefault() as ProfibusConnection)?.Name : string.Empty;
        [Display(Name = "Shared_SlaveAddress", ResourceType = typeof(TabularView))]
        public int SlaveAddress => int.TryParse(SlaveConnection.SlaveAddress, out int result) ? result : (-1);
        [Display(Name = "Shared_Slot", ResourceType = typeof(TabularView))]
        public int Slot => RemoteModule.RackSlot;
        [Display(Name = "Shared_Channel", ResourceType = typeof(TabularView))]
        public int Channel => IOChannel.Id;
        [Display(Name = "Shared_UnsortedPhysicalVariable", ResourceType = typeof(TabularView))]
        [DataGridColumn(DisplayNameParameter = "AnalogInputs_EAF")]
        public string EAFVariable => IOChannel.RawVariable.FormattedAddress;
        [Display(Name = "Shared_SortedCopy", ResourceType = typeof(TabularView))]
        [DataGridColumn(DisplayNameParameter = "AnalogInputs_EAN")]
        public string EANVariable => IOChannel.ZENRIMEXStructure.Variables[IECMemoryAllocationType.AnalogInputsSortedCopyOfInputs].FormattedAddress;
        [Display(Name = "Shared_ZENRIMEXTypeInputRegister", ResourceType = typeof(TabularView))]
        [DataGridColumn(DisplayNameParameter = "AnalogInputs_EAN")]
        public string EANModbus => IOChannel.ZENRIMEXStructure.Variables[IECMemoryAllocationType.AnalogInputsSortedCopyOfInputs].ModbusAddress.ToString();
        [Display(Name = "AnalogInputs_AlarmsTag", ResourceType = typeof(TabularView))]
        public string AlarmsFormattedTag
        {
            get
            {
                // The alarms tag is built from the EPT alarm variable, not from IOChannel.Tag. Its
                // tag builder supplies the formatted tag, and its expanded tag builder supplies
                // the root and the separator.
                var tagBuilder = IOChannel.ZENRIMEXStructure.Variables[IECMemoryAllocationType.AnalogInputsChannelAlarmsEPT].TagBuilder;
                var expandedTagBuilder = IOChannel.ZENRIMEXStructure.Variables[IECMemoryAllocationType.AnalogInputsChannelAlarmsEPT].ExpandedTagBuilder;
                // The formatted tag and the expanded root are joined with the expanded builder's
                // separator. For example, "X" and "Y" with separator "_" give "X_Y". A null part
                // is treated as empty by string.Join, so "X" with a null root gives "X_".
                var result = string.Join(expandedTagBuilder.Separator, new List<string>
                {
                    tagBuilder.FormattedTag,
                    expandedTagBuilder.Root
                });
                return result;
            }
        }
        [Display(Name = "Shared_ZENRIMEXTypeAlarmVariable", ResourceType = typeof(TabularView))]
        [DataGridColumn(DisplayNameParameter = "IECMemoryAllocationType_EPT")]
        public string EPTVariable => IOChannel.ZENRIMEXStructure.Variables[IECMemoryAllocationType.AnalogInputsChannelAlarmsEPT].FormattedAddress;
        [Display(Name = "Shared_ZENRIMEXTypeInputStatus", ResourceType = typeof(TabularView))]
        [DataGridColumn(DisplayNameParameter = "IECMemoryAllocationType_EPT")]
        public string EPTModbus => IOChannel.ZENRIMEXStructure.Variables[IECMemoryAllocationType.AnalogInputsChannelAlarmsEPT].ModbusAddress.ToString();
        [Display(Name = "Shared_ZENRIMEXTypeAlarmVariable", ResourceType = typeof(TabularView))]
        [DataGridColumn(DisplayNameParameter = "IECMemoryAllocationType_EPB")]
        public string EPBVariable => IOChannel.ZENRIMEXStructure.Variables[IECMemoryAllocationType.AnalogInputsChannelAlarmsEPB].FormattedAddress;
        [Display(Name = "Shared_ZENRIMEXTypeInputStatus", ResourceType = typeof(TabularView))]
        [DataGridColumn(DisplayNameParameter = "IECMemoryAllocationType_EPB")]
        public string EPBModbus => IOChannel.ZENRIMEXStructure.Variables[IECMemoryAllocationType.AnalogInputsChannelAlarmsEPB].ModbusAddress.ToString();
        [Display(Name = "Shared_ZENRIMEXTypeAlarmVariable", ResourceType = typeof(TabularView))]
        [DataGridColumn(DisplayNameParameter = "IECMemoryAllocationType_BYP")]
        public string BYPVariable => IOChannel.ZENRIMEXStructure.Variables[IECMemoryAllocationType.AnalogInputsChannelAlarmsBYP].FormattedAddress;
        [Display(Name = "Shared_ZENRIMEXTypeCoil", ResourceType = typeof(TabularView))]
        [DataGridColumn(DisplayNameParameter = "IECMemoryAllocationType_BYP")]
        public string BYPModbus => IOChannel.ZENRIMEXStructure.Variables[IECMemoryAllocationType.AnalogInputsChannelAlarmsBYP].ModbusAddress.ToString();
        [Display(Name = "Shared_ZENRIMEXTypeAlarmVariable", ResourceType = typeof(TabularView))]
        [DataGridColumn(DisplayNameParameter = "IECMemoryAllocationType_EBS")]
        public string EBSVariable => IOChannel.ZENRIMEXStructure.Variables[IECMemoryAllocationType.AnalogInputsChannelAlarmsEBS].FormattedAddress;
        [Display(Name = "Shared_ZENRIMEXTypeInputStatus", ResourceType = typeof(TabularView))]
        [DataGridColumn(DisplayNameParameter = "IECMemoryAllocationType_EBS")]
        public string EBSModbus => IOChannel.ZENRIMEXStructure.Variables[IECMemoryAllocationType.AnalogInputsChannelAlarmsEBS].ModbusAddress.ToString();
        [Display(Name = "Shared_ZENRIMEXTypeAlarmVariable", ResourceType = typeof(TabularView))]
        [DataGridColumn(DisplayNameParameter = "IECMemoryAllocationType_REC")]
        public string RECVariable => IOChannel.ZENRIMEXStructure.Variables[IECMemoryAllocationType.AnalogInputsChannelAlarmsREC].FormattedAddress;
        [Display(Name = "Shared_ZENRIMEXTypeCoil", ResourceType = typeof(TabularView))]
        [DataGridColumn(DisplayNameParameter = "IECMemoryAllocationType_REC")]
        public string RECModbus => IOChannel.ZENRIMEXStructure.Variables[IECMemoryAllocationType.AnalogInputsChannelAlarmsREC].ModbusAddress.ToString();
        [Display(Name = "Shared_ZENRIMEXTypeVariable", ResourceType = typeof(TabularView))]
        [DataGridColumn(DisplayNameParameter = "AnalogInputs_OMV")]
        public string OMVVariable => IOChannel.ZENRIMEXStructure.GetVariable(IECMemoryAllocationType.AnalogInputsOMV)?.FormattedAddress;
        [Display(Name = "Shared_ZENRIMEXTypeCoil", ResourceType = typeof(TabularView))]
        [DataGridColumn(DisplayNameParameter = "AnalogInputs_OMV")]
        public string OMVModbus => IOChannel.ZENRIMEXStructure.GetVariable(IECMemoryAllocationType.AnalogInputsOMV)?.ModbusAddress.ToString();

        /// <summary>
        /// This handler ignores e.PropertyName. Any property change on the tag raises notifications
        /// for both FormattedTag and AlarmsFormattedTag.
        /// </summary>
        private void Tag_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            OnPropertyChanged("FormattedTag");
            OnPropertyChanged("AlarmsFormattedTag");
        }
    }
}
