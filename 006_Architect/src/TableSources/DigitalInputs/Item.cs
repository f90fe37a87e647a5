/*
 * Backs one row of a digital-input grid. Each row wraps a single IOChannel together with the
 * Profibus master module, slave connection and remote module it sits on, and exposes them as
 * columns labeled through TabularView resource keys. Editable columns write straight through to
 * the channel, its tag or its ZENRIMEX parameter table. Tag and parameter setters then call
 * SetChanges on the slave connection's parent device. The IOChannel setter subscribes to the tag
 * so the read-only formatted tag column refreshes. IOChannel and SlaveConnection must be assigned
 * before columns are read or written, because their getters and setters dereference them without
 * null checks.
 */
using Architect.ArchitectureLevels.DeviceComponents;
using Architect.Enums;
using Architect.FrameworkExtensions.DataAnnotations;
using Architect.Networks;
using Architect.Properties;
using Architect.ZENRIMEX;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using System.Windows;
using System.Windows.Shell;

namespace Architect.TableSources.DigitalInputs
{
    /// <summary>
    /// Row item built with the parameterless constructor and filled through its public properties.
    /// OnPropertyChanged is not declared here, so it comes from ItemBase.
    /// </summary>
    public class Item : ItemBase
    {
        /// <summary>
        /// Backing field for IOChannel, kept separate so that every assignment goes through the
        /// setter that wires up the tag subscription.
        /// </summary>
        private IOChannel ioChannel;

        /// <summary>
        /// Hidden from the grid and read only by Network; it is the one reference the getters check
        /// for null.
        /// </summary>
        [DataGridColumn(IsVisible = false)]
        public PlcModule MasterModule { get; set; }
        /// <summary>
        /// Hidden from the grid. Its SlaveAddress feeds the SlaveAddress column, and its
        /// ParentDevice receives SetChanges from the tag and parameter setters, so a null value
        /// makes those setters throw after the write has already landed.
        /// </summary>
        [DataGridColumn(IsVisible = false)]
        public ProfibusConnection SlaveConnection { get; set; }
        /// <summary>
        /// Hidden from the grid; only Slot reads it, through RackSlot.
        /// </summary>
        [DataGridColumn(IsVisible = false)]
        public PlcModule RemoteModule { get; set; }
        [DataGridColumn(IsVisible = false)]
        public IOChannel IOChannel
        {
            get { return ioChannel; }
            // Assigning null throws here, because value.Tag is dereferenced right after the field
            // is stored.
            set
            {
                ioChannel = value;
                // FormattedTag has no setter and is derived from the tag. Any PropertyChanged
                // raised by the tag, whatever its property name, is forwarded as a FormattedTag
                // change so the grid recomputes that cell.
                ioChannel.Tag.PropertyChanged += (x, y) => OnPropertyChanged(nameof(FormattedTag));
            }
        }
        [Display(Name = "Shared_TagRoot", ResourceType = typeof(TabularView))]
        public string TagRoot
        {
            get { return IOChannel.Tag.Root; }
            set
            {
                // The tag is changed first and the device is marked changed afterwards. If the tag
                // raises PropertyChanged for the root, the handler attached in IOChannel also
                // refreshes FormattedTag.
                IOChannel.Tag.Root = value;
                SlaveConnection.ParentDevice.SetChanges();
            }
        }
        [Display(Name = "Shared_Tag", ResourceType = typeof(TabularView))]
        public string FormattedTag { get { return IOChannel.Tag.FormattedTag; } }
        [Display(Name = "Shared_TagDescription", ResourceType = typeof(TabularView))]
        public string TagDescription
        {
            get { return IOChannel.Tag.Description; }
            set
            {
                // Same pattern as TagRoot: write to the tag, then flag the parent device as
                // changed.
                IOChannel.Tag.Description = value;
                SlaveConnection.ParentDevice.SetChanges();
            }
        }

        [Display(Name = "DigitalInputs_AlarmDescription", ResourceType = typeof(TabularView))]
        public string AlarmDescription { get { return IOChannel.AlarmDescription; } set { IOChannel.AlarmDescription = value; } }

        [Display(Name = "Shared_System", ResourceType = typeof(TabularView))]
        public string SystemGroup { get { return IOChannel.SystemGroup; } set { IOChannel.SystemGroup = value; } }
        [Display(Name = "Shared_AlarmGroup", ResourceType = typeof(TabularView))]
        public string AlarmGroup { get { return IOChannel.AlarmGroup; } set { IOChannel.AlarmGroup = value; } }
        [Display(Name = "DigitalInputs_Negate", ResourceType = typeof(TabularView))]
        public int? Negate { get { return IOChannel.ZENRIMEXStructure.Parameters[ParameterType.NegateInputValue]; } set { IOChannel.ZENRIMEXStructure.Parameters[ParameterType.NegateInputValue] = value.HasValue ? (value.Value == 0 ? 0 : 1) : (int?)null; SlaveConnection.ParentDevice.SetChanges(); } }
        [Display(Name = "DigitalInputs_RisingEdgeFilterTime", ResourceType = typeof(TabularView))]
        public int? RisingEdgeFilterTime { get { return IOChannel.ZENRIMEXStructure.Parameters[ParameterType.RisingEdgeFilterTime]; } set { IOChannel.ZENRIMEXStructure.Parameters[ParameterType.RisingEdgeFilterTime] = value; SlaveConnection.ParentDevice.SetChanges(); } }
        [Display(Name = "DigitalInputs_FallingEdgeFilterTime", ResourceType = typeof(TabularView))]
        public int? FallingEdgeFilterTime { get { return IOChannel.ZENRIMEXStructure.Parameters[ParameterType.FallingEdgeFilterTime]; } set { IOChannel.ZENRIMEXStructure.Parameters[ParameterType.FallingEdgeFilterTime] = value; SlaveConnection.ParentDevice.SetChanges(); } }
        [Display(Name = "Shared_TCBYOTimeLimit", ResourceType = typeof(TabularView))]
        public int? OperationalBypassMaximumTime { get { return IOChannel.ZENRIMEXStructure.GetParameter(ParameterType.OperationalBypassMaximumTime); } set { IOChannel.ZENRIMEXStructure.Parameters[ParameterType.OperationalBypassMaximumTime] = value; SlaveConnection.ParentDevice.SetChanges(); } }
        [Display(Name = "Shared_Panel", ResourceType = typeof(TabularView))]
        public string Panel { 
            // Write-through to the channel's electric-project panel with no SetChanges call;
            // Component, TerminalBlock and Terminal follow the same pattern.
            get { return IOChannel.ElectricProjectPanel; }
            set { IOChannel.ElectricProjectPanel = value; }
        }
        [Display(Name = "Shared_Component", ResourceType = typeof(TabularView))]
        public string Component
        {
            get { return IOChannel.ElectricProjectComponent; }
            set { IOChannel.ElectricProjectComponent = value; }
        }
        [Display(Name = "Shared_TerminalBlock", ResourceType = typeof(TabularView))]
        public string TerminalBlock
        {
            get { return IOChannel.ElectricProjectTerminalBlock; }
            set { IOChannel.ElectricProjectTerminalBlock = value; }
        }
        [Display(Name = "Shared_Terminal", ResourceType = typeof(TabularView))]
        public string Terminal
        {
            get { return IOChannel.ElectricProjectTerminal; }
            set { IOChannel.ElectricProjectTerminal = value; }
        }
        [Display(Name = "Shared_ProfibusNetwork", ResourceType = typeof(TabularView))]
        public string Network
        {
            // Shows the Name of the master module's first protocol instance. It gives null when
            // the module has no instances or the first one is not a ProfibusConnection, and an
            // empty string when MasterModule itself is null.
            get
            {
                if (MasterModule != null)
                    return (MasterModule.ProtocolInstances.FirstOrDefault() as ProfibusConnection)?.Name;
                return string.Empty;
            }
        }
        [Display(Name = "Shared_SlaveAddress", ResourceType = typeof(TabularView))]
        public int SlaveAddress 
        {
            // The slave address is stored as text. "12" yields 12, while an empty, null or
            // non-numeric value such as "abc" yields -1, so the column stays an int.
            get
            {
                int address;
                if (int.TryParse(SlaveConnection.SlaveAddress, out address))
                    return address;
                return -1;
            }
        }
        [Display(Name = "Shared_Slot", ResourceType = typeof(TabularView))]
        public int Slot { get { return RemoteModule.RackSlot; } }
        [Display(Name = "Shared_Channel", ResourceType = typeof(TabularView))]
        public int Channel { get { return IOChannel.Id; } }

        /// <summary>
        /// The ENT column shows the channel's raw variable address rather than one of the ZENRIMEX
        /// structure variables.
        /// </summary>
        [Display(Name = "Shared_UnsortedPhysicalVariable", ResourceType = typeof(TabularView))]
        [DataGridColumn(DisplayNameParameter = "DigitalInputs_ENT")]
        public string ENTVariable { get { return IOChannel.RawVariable.FormattedAddress; } }
        /// <summary>
        /// Each ZENRIMEX column pair below indexes Variables with the same allocation type twice: once
        /// for the formatted memory address and once for the Modbus address. Both columns share the
        /// DisplayNameParameter, so the pair carries the same label parameter and differs only in
        /// the Display name. The indexer must return an entry for every digital-input type listed
        /// here, or the getter fails when the column is drawn.
        /// </summary>
        [Display(Name = "Shared_ZENRIMEXTypeVariable", ResourceType = typeof(TabularView))]
        [DataGridColumn(DisplayNameParameter = "IECMemoryAllocationType_ESP")]
        public string ESPVariable { get { return IOChannel.ZENRIMEXStructure.Variables[IECMemoryAllocationType.DigitalInputsESP].FormattedAddress; } }
        /// <summary>
        /// Modbus columns render the numeric address via ToString, so sorting this column is
        /// textual.
        /// </summary>
        [Display(Name = "Shared_ZENRIMEXTypeCoil", ResourceType = typeof(TabularView))]
        [DataGridColumn(DisplayNameParameter = "IECMemoryAllocationType_ESP")]
        public string ESPModbus { get { return IOChannel.ZENRIMEXStructure.Variables[IECMemoryAllocationType.DigitalInputsESP].ModbusAddress.ToString(); } }
        [Display(Name = "Shared_ZENRIMEXTypeVariable", ResourceType = typeof(TabularView))]
        [DataGridColumn(DisplayNameParameter = "IECMemoryAllocationType_EPT")]
        public string EPTVariable { get { return IOChannel.ZENRIMEXStructure.Variables[IECMemoryAllocationType.DigitalInputsEPT].FormattedAddress; } }
        /// <summary>
        /// The second label key of each pair varies with the Modbus table the address lives in.
        /// EPT, EPB, EBS and AB2 use InputStatus, while ESP, BYP, REC, BYM, BYO and RB2 use Coil.
        /// </summary>
        [Display(Name = "Shared_ZENRIMEXTypeInputStatus", ResourceType = typeof(TabularView))]
        [DataGridColumn(DisplayNameParameter = "IECMemoryAllocationType_EPT")]
        public string EPTModbus { get { return IOChannel.ZENRIMEXStructure.Variables[IECMemoryAllocationType.DigitalInputsEPT].ModbusAddress.ToString(); } }
        [Display(Name = "Shared_ZENRIMEXTypeVariable", ResourceType = typeof(TabularView))]
        [DataGridColumn(DisplayNameParameter = "IECMemoryAllocationType_EPB")]
        public string EPBVariable { get { return IOChannel.ZENRIMEXStructure.Variables[IECMemoryAllocationType.DigitalInputsEPB].FormattedAddress; } }
        [Display(Name = "Shared_ZENRIMEXTypeInputStatus", ResourceType = typeof(TabularView))]
        [DataGridColumn(DisplayNameParameter = "IECMemoryAllocationType_EPB")]
        public string EPBModbus { get { return IOChannel.ZENRIMEXStructure.Variables[IECMemoryAllocationType.DigitalInputsEPB].ModbusAddress.ToString(); } }
        [Display(Name = "Shared_ZENRIMEXTypeVariable", ResourceType = typeof(TabularView))]
        [DataGridColumn(DisplayNameParameter = "IECMemoryAllocationType_BYP")]
        public string BYPVariable { get { return IOChannel.ZENRIMEXStructure.Variables[IECMemoryAllocationType.DigitalInputsBYP].FormattedAddress; } }
        [Display(Name = "Shared_ZENRIMEXTypeCoil", ResourceType = typeof(TabularView))]
        [DataGridColumn(DisplayNameParameter = "IECMemoryAllocationType_BYP")]
        public string BYPModbus { get { return IOChannel.ZENRIMEXStructure.Variables[IECMemoryAllocationType.DigitalInputsBYP].ModbusAddress.ToString(); } }
        [Display(Name = "Shared_ZENRIMEXTypeVariable", ResourceType = typeof(TabularView))]
        [DataGridColumn(DisplayNameParameter = "IECMemoryAllocationType_EBS")]
        public string EBSVariable { get { return IOChannel.ZENRIMEXStructure.Variables[IECMemoryAllocationType.DigitalInputsEBS].FormattedAddress; } }
        [Display(Name = "Shared_ZENRIMEXTypeInputStatus", ResourceType = typeof(TabularView))]
        [DataGridColumn(DisplayNameParameter = "IECMemoryAllocationType_EBS")]
        public string EBSModbus { get { return IOChannel.ZENRIMEXStructure.Variables[IECMemoryAllocationType.DigitalInputsEBS].ModbusAddress.ToString(); } }
        [Display(Name = "Shared_ZENRIMEXTypeVariable", ResourceType = typeof(TabularView))]
        [DataGridColumn(DisplayNameParameter = "IECMemoryAllocationType_REC")]
        public string RECVariable { get { return IOChannel.ZENRIMEXStructure.Variables[IECMemoryAllocationType.DigitalInputsREC].FormattedAddress; } }
        [Display(Name = "Shared_ZENRIMEXTypeCoil", ResourceType = typeof(TabularView))]
        [DataGridColumn(DisplayNameParameter = "IECMemoryAllocationType_REC")]
        public string RECModbus { get { return IOChannel.ZENRIMEXStructure.Variables[IECMemoryAllocationType.DigitalInputsREC].ModbusAddress.ToString(); } }
        /// <summary>
        /// From BYM onward the columns use GetVariable with null-conditional access instead of the
        /// indexer. A channel lacking that variable shows an empty cell instead of failing, and the
        /// Modbus ToString is skipped as well.
        /// </summary>
        [Display(Name = "Shared_ZENRIMEXTypeVariable", ResourceType = typeof(TabularView))]
        [DataGridColumn(DisplayNameParameter = "IECMemoryAllocationType_BYM")]
        public string BYMVariable { get { return IOChannel.ZENRIMEXStructure.GetVariable(IECMemoryAllocationType.DigitalInputsBYM)?.FormattedAddress; } }
        [Display(Name = "Shared_ZENRIMEXTypeCoil", ResourceType = typeof(TabularView))]
        [DataGridColumn(DisplayNameParameter = "IECMemoryAllocationType_BYM")]
        public string BYMModbus { get { return IOChannel.ZENRIMEXStructure.GetVariable(IECMemoryAllocationType.DigitalInputsBYM)?.ModbusAddress.ToString(); } }
        [Display(Name = "Shared_ZENRIMEXTypeVariable", ResourceType = typeof(TabularView))]
        [DataGridColumn(DisplayNameParameter = "IECMemoryAllocationType_BYO")]
        public string BYOVariable { get { return IOChannel.ZENRIMEXStructure.GetVariable(IECMemoryAllocationType.DigitalInputsBYO)?.FormattedAddress; } }
        [Display(Name = "Shared_ZENRIMEXTypeCoil", ResourceType = typeof(TabularView))]
        [DataGridColumn(DisplayNameParameter = "IECMemoryAllocationType_BYO")]
        public string BYOModbus { get { return IOChannel.ZENRIMEXStructure.GetVariable(IECMemoryAllocationType.DigitalInputsBYO)?.ModbusAddress.ToString(); } }
        [Display(Name = "Shared_ZENRIMEXTypeVariable", ResourceType = typeof(TabularView))]
        [DataGridColumn(DisplayNameParameter = "IECMemoryAllocationType_AB2")]
        public string AB2Variable { get { return IOChannel.ZENRIMEXStructure.GetVariable(IECMemoryAllocationType.DigitalInputsAB2)?.FormattedAddress; } }
        [Display(Name = "Shared_ZENRIMEXTypeInputStatus", ResourceType = typeof(TabularView))]
        [DataGridColumn(DisplayNameParameter = "IECMemoryAllocationType_AB2")]
        public string AB2Modbus { get { return IOChannel.ZENRIMEXStructure.GetVariable(IECMemoryAllocationType.DigitalInputsAB2)?.ModbusAddress.ToString(); } }
        [Display(Name = "Shared_ZENRIMEXTypeVariable", ResourceType = typeof(TabularView))]
        [DataGridColumn(DisplayNameParameter = "IECMemoryAllocationType_RB2")]
        public string RB2Variable { get { return IOChannel.ZENRIMEXStructure.GetVariable(IECMemoryAllocationType.DigitalInputsRB2)?.FormattedAddress; } }
        [Display(Name = "Shared_ZENRIMEXTypeCoil", ResourceType = typeof(TabularView))]
        [DataGridColumn(DisplayNameParameter = "IECMemoryAllocationType_RB2")]
        public string RB2Modbus { get { return IOChannel.ZENRIMEXStructure.GetVariable(IECMemoryAllocationType.DigitalInputsRB2)?.ModbusAddress.ToString(); } }
        [Display(Name = "Shared_ZENRIMEXTypeVariable", ResourceType = typeof(TabularView))]
        [DataGridColumn(DisplayNameParameter = "IECMemoryAllocationType_TBO")]
        public string TBOVariable { get { return IOChannel.ZENRIMEXStructure.GetVariable(IECMemoryAllocationType.DigitalInputsTBO)?.FormattedAddress; } }
        /// <summary>
        /// TBO is the only column pair whose Modbus side is labeled as an input register rather
        /// than a coil or input status.
        /// </summary>
        [Display(Name = "Shared_ZENRIMEXTypeInputRegister", ResourceType = typeof(TabularView))]
        [DataGridColumn(DisplayNameParameter = "IECMemoryAllocationType_TBO")]
        public string TBOModbus { get { return IOChannel.ZENRIMEXStructure.GetVariable(IECMemoryAllocationType.DigitalInputsTBO)?.ModbusAddress.ToString(); } }

        /// <summary>
        /// Leaves every reference null. Callers must set IOChannel, SlaveConnection and
        /// RemoteModule before the grid reads the row; MasterModule may stay null, which shows an
        /// empty Network cell.
        /// </summary>
        public Item() { }
    }
}
