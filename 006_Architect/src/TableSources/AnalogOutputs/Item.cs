/*
 * Presents one analog output channel of a remote Profibus module as a row of the tabular view,
 * with column captions taken from the TabularView resources. The hidden MasterModule,
 * SlaveConnection, RemoteModule and IOChannel properties must be set before any displayed column
 * is read, since every visible property is computed from them. Most editable columns read and
 * write straight through to the channel. Tag root and description edits also call SetChanges on
 * the slave connection's parent device. Assigning IOChannel hooks the channel tag's
 * PropertyChanged so that the FormattedTag column is refreshed when the tag changes.
 */
using System.ComponentModel.DataAnnotations;
using System.Linq;
using Architect.ArchitectureLevels.DeviceComponents;
using Architect.Enums;
using Architect.FrameworkExtensions.DataAnnotations;
using Architect.Properties;

namespace Architect.TableSources.AnalogOutputs
{
    public class Item : ItemBase
    {
        /// <summary>
        /// Context objects that the row is built from; hidden so that the grid shows only the
        /// derived columns.
        /// </summary>
        [DataGridColumn(IsVisible = false)]
        public PlcModule MasterModule { get; set; }
        [DataGridColumn(IsVisible = false)]
        public Networks.ProfibusConnection SlaveConnection { get; set; }
        [DataGridColumn(IsVisible = false)]
        public PlcModule RemoteModule { get; set; }

        private IOChannelAnalog ioChannel;
        [DataGridColumn(IsVisible = false)]
        public IOChannelAnalog IOChannel
        {
            get { return ioChannel; }
            // Subscribes to the tag of the channel being assigned, so Tag_PropertyChanged raises a
            // FormattedTag notification whenever that tag reports a change.
            set
            {
                ioChannel = value;
                ioChannel.Tag.PropertyChanged += Tag_PropertyChanged;
            }
        }

        [Display(Name = "Shared_TagRoot", ResourceType = typeof(TabularView))]
        public string TagRoot
        {
            get { return IOChannel.Tag.Root; }
            set
            {
                // After writing the root, SetChanges is called on the device owning the slave
                // connection; the pass-through setters further down do not make this call.
                IOChannel.Tag.Root = value;
                SlaveConnection.ParentDevice.SetChanges();
            }
        }

        [Display(Name = "Shared_Tag", ResourceType = typeof(TabularView))]
        public string FormattedTag
        {
            // Read-only and computed by the tag; the grid learns of changes through the
            // subscription made in the IOChannel setter.
            get { return IOChannel.Tag.FormattedTag; }
        }
        [Display(Name = "Shared_TagDescription", ResourceType = typeof(TabularView))]
        public string TagDescription
        {
            get { return IOChannel.Tag.Description; }
            set
            {
                IOChannel.Tag.Description = value;
                SlaveConnection.ParentDevice.SetChanges();
            }
        }

        /// <summary>
        /// This and the following string columns write only to the channel, with no SetChanges
        /// call.
        /// </summary>
        [Display(Name = "Shared_System", ResourceType = typeof(TabularView))]
        public string SystemGroup
        {
            get { return IOChannel.SystemGroup; }
            set { IOChannel.SystemGroup = value; }
        }
        [Display(Name = "Shared_AlarmGroup", ResourceType = typeof(TabularView))]
        public string AlarmGroup
        {
            get { return IOChannel.AlarmGroup; }
            set { IOChannel.AlarmGroup = value; }
        }
        [Display(Name = "Shared_Panel", ResourceType = typeof(TabularView))]
        public string Panel
        {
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
        [Display(Name = "Shared_VCC", ResourceType = typeof(TabularView))]
        public string ElectricVCC
        {
            get { return IOChannel.ElectricProjectVCC; }
            set { IOChannel.ElectricProjectVCC = value; }
        }
        [Display(Name = "Shared_SHD", ResourceType = typeof(TabularView))]
        public string ElectricSHD
        {
            get { return IOChannel.ElectricProjectSHD; }
            set { IOChannel.ElectricProjectSHD = value; }
        }
        
        [Display(Name = "Shared_ProfibusNetwork", ResourceType = typeof(TabularView))]
        public string Network
        {
            // With no master module the result is an empty string; if its first protocol instance
            // is missing or is not a ProfibusConnection, the result is null. The analog output tab
            // groups its rows by this value.
            get { return MasterModule != null ? (MasterModule.ProtocolInstances.FirstOrDefault() as Networks.ProfibusConnection)?.Name : string.Empty; }
        }
        [Display(Name = "Shared_SlaveAddress", ResourceType = typeof(TabularView))]
        public int SlaveAddress
        {
            get
            {
                int address;
                // The slave address is stored as text: "5" gives 5, while an empty or non-numeric
                // string gives -1.
                if (int.TryParse(SlaveConnection.SlaveAddress, out address))
                    return address;
                else
                    return -1;
            }
        }
        [Display(Name = "Shared_Slot", ResourceType = typeof(TabularView))]
        public int Slot
        {
            get { return RemoteModule.RackSlot; }
        }
        [Display(Name = "Shared_Channel", ResourceType = typeof(TabularView))]
        public int Channel
        {
            get { return IOChannel.Id; }
        }
        /// <summary>
        /// Shares its caption resource with the SAN columns but passes a different
        /// DisplayNameParameter.
        /// </summary>
        [Display(Name = "Shared_UnsortedPhysicalVariable", ResourceType = typeof(TabularView))]
        [DataGridColumn(DisplayNameParameter = "AnalogOutputs_SAF")]
        public string SAFVariable
        {
            get { return IOChannel.RawVariable.FormattedAddress; }
        }
        [Display(Name = "Shared_SortedCopy", ResourceType = typeof(TabularView))]
        [DataGridColumn(DisplayNameParameter = "AnalogOutputs_SAN")]
        public string SANVariable
        {
            // Picks the sorted-copy output variable out of the channel's ZENRIMEX structure by
            // allocation type and shows its formatted address.
            get { return IOChannel.ZENRIMEXStructure.Variables[IECMemoryAllocationType.AnalogOutputsSortedCopyOfOutputs].FormattedAddress; }
        }
        [Display(Name = "Shared_ZENRIMEXTypeHoldingRegister", ResourceType = typeof(TabularView))]
        [DataGridColumn(DisplayNameParameter = "AnalogOutputs_SAN")]
        public string SANModbus
        {
            // The Modbus address of that same sorted-copy variable, rendered as text.
            get { return IOChannel.ZENRIMEXStructure.Variables[IECMemoryAllocationType.AnalogOutputsSortedCopyOfOutputs].ModbusAddress.ToString(); }
        }

        /// <summary>
        /// Whatever tag property changed, only FormattedTag is re-announced.
        /// </summary>
        private void Tag_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            OnPropertyChanged(nameof(FormattedTag));
        }
    }
}
