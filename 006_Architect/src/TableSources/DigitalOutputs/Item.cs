namespace Architect.TableSources.DigitalOutputs
{
    using Architect.ArchitectureLevels.DeviceComponents;
    using Architect.Enums;
    using Architect.FrameworkExtensions.DataAnnotations;
    using Architect.Networks;
    using System.ComponentModel;
    using System.ComponentModel.DataAnnotations;
    using System.Linq;
    using System.Windows;

    /// <summary>
    /// Represents a row in <see cref="Tab"/> grid.
    /// </summary>
    /// <seealso cref="Architect.TableSources.ItemBase" />
    public class Item : ItemBase
    {
        /// <summary>
        /// Backing field for IOChannel, kept so the setter can subscribe to the channel's tag
        /// events when a channel is assigned.
        /// </summary>
        private ArchitectureLevels.DeviceComponents.IOChannel ioChannel;

        /// <summary>
        /// Gets or sets the master module.
        /// </summary>
        /// <value>
        /// The master module.
        /// </value>
        [DataGridColumn(IsVisible = false)]
        public PlcModule MasterModule { get; set; }

        /// <summary>
        /// Gets or sets the slave connection.
        /// </summary>
        /// <value>
        /// The slave connection.
        /// </value>
        [DataGridColumn(IsVisible = false)]
        public ProfibusConnection SlaveConnection { get; set; }

        /// <summary>
        /// Gets or sets the remote module.
        /// </summary>
        /// <value>
        /// The remote module.
        /// </value>
        [DataGridColumn(IsVisible = false)]
        public PlcModule RemoteModule { get; set; }

        /// <summary>
        /// Gets or sets the IO Channel.
        /// </summary>
        /// <value>
        /// The IO Channel.
        /// </value>
        [DataGridColumn(IsVisible = false)]
        public IOChannel IOChannel
        {
            get
            {
                return ioChannel;
            }

            set
            {
                ioChannel = value;
                // The row listens to the channel's tag so that FormattedTag refreshes in the grid
                // whenever the tag changes, including edits made outside this table. Assigning
                // null throws here, and assigning a different channel leaves the earlier tag's
                // handler attached.
                ioChannel.Tag.PropertyChanged += Tag_PropertyChanged;
            }
        }

        /// <summary>
        /// Gets or sets the tag root.
        /// </summary>
        /// <value>
        /// The tag root.
        /// </value>
        [Display(Name = "Shared_TagRoot", ResourceType = typeof(Architect.Properties.TabularView))]
        public string TagRoot
        {
            get
            {
                // Every column getter dereferences IOChannel, so a row must have its channel set
                // before the grid reads it.
                return IOChannel.Tag.Root;
            }

            set
            {
                IOChannel.Tag.Root = value;
                // Tag edits mark the slave's parent device as changed. The system, alarm group and
                // wiring setters below do not do this.
                SlaveConnection.ParentDevice.SetChanges();
            }
        }

        /// <summary>
        /// Gets the tag.
        /// </summary>
        /// <value>
        /// The tag.
        /// </value>
        [Display(Name = "Shared_Tag", ResourceType = typeof(Architect.Properties.TabularView))]
        public string FormattedTag
        {
            get
            {
                return IOChannel.Tag.FormattedTag;
            }
        }

        /// <summary>
        /// Gets or sets the tag description.
        /// </summary>
        /// <value>
        /// The tag description.
        /// </value>
        [Display(Name = "Shared_TagDescription", ResourceType = typeof(Architect.Properties.TabularView))]
        public string TagDescription
        {
            get
            {
                return IOChannel.Tag.Description;
            }

            set
            {
                IOChannel.Tag.Description = value;
                // Same as TagRoot: a description edit flags the parent device as changed.
                SlaveConnection.ParentDevice.SetChanges();
            }
        }

        /// <summary>
        /// Gets or sets the system group.
        /// </summary>
        /// <value>
        /// The system group.
        /// </value>
        [Display(Name = "Shared_System", ResourceType = typeof(Architect.Properties.TabularView))]
        public string SystemGroup
        {
            get
            {
                return IOChannel.SystemGroup;
            }

            set
            {
                IOChannel.SystemGroup = value;
            }
        }

        /// <summary>
        /// Gets or sets the alarm group.
        /// </summary>
        /// <value>
        /// The alarm group.
        /// </value>
        [Display(Name = "Shared_AlarmGroup", ResourceType = typeof(Architect.Properties.TabularView))]
        public string AlarmGroup
        {
            get
            {
                return IOChannel.AlarmGroup;
            }

            set
            {
                IOChannel.AlarmGroup = value;
            }
        }

        /// <summary>
        /// Gets or sets the electric project panel.
        /// </summary>
        /// <value>
        /// The electric project panel.
        /// </value>
        [Display(Name = "Shared_Panel", ResourceType = typeof(Architect.Properties.TabularView))]
        public string Panel
        {
            get
            {
                return IOChannel.ElectricProjectPanel;
            }

            set
            {
                IOChannel.ElectricProjectPanel = value;
            }
        }

        /// <summary>
        /// Gets or sets the electric project component.
        /// </summary>
        /// <value>
        /// The electric project component.
        /// </value>
        [Display(Name = "Shared_Component", ResourceType = typeof(Architect.Properties.TabularView))]
        public string Component
        {
            get
            {
                return IOChannel.ElectricProjectComponent;
            }

            set
            {
                IOChannel.ElectricProjectComponent = value;
            }
        }

        /// <summary>
        /// Gets or sets the electric project terminal block.
        /// </summary>
        /// <value>
        /// The electric project terminal block.
        /// </value>
        [Display(Name = "Shared_TerminalBlock", ResourceType = typeof(Architect.Properties.TabularView))]
        public string TerminalBlock
        {
            get
            {
                return IOChannel.ElectricProjectTerminalBlock;
            }

            set
            {
                IOChannel.ElectricProjectTerminalBlock = value;
            }
        }

        /// <summary>
        /// Gets or sets the electric project terminal.
        /// </summary>
        /// <value>
        /// The electric project terminal.
        /// </value>
        [Display(Name = "Shared_Terminal", ResourceType = typeof(Architect.Properties.TabularView))]
        public string Terminal
        {
            get
            {
                return IOChannel.ElectricProjectTerminal;
            }

            set
            {
                IOChannel.ElectricProjectTerminal = value;
            }
        }

        /// <summary>
        /// Gets the network.
        /// </summary>
        /// <value>
        /// The network.
        /// </value>
        [Display(Name = "Shared_ProfibusNetwork", ResourceType = typeof(Architect.Properties.TabularView))]
        public string Network
        {
            get
            {
                if (MasterModule != null)
                {
                    // Uses only the master module's first protocol instance. If there is none, or
                    // it is not a ProfibusConnection, the column shows null rather than empty
                    // text.
                    return (MasterModule.ProtocolInstances.FirstOrDefault() as ProfibusConnection)?.Name;
                }

                // Rows without a master module fall into one group with an empty network name,
                // because the tab groups rows by this property.
                return string.Empty;
            }
        }

        /// <summary>
        /// Gets the slave address.
        /// </summary>
        /// <value>
        /// The slave address.
        /// </value>
        [Display(Name = "Shared_SlaveAddress", ResourceType = typeof(Architect.Properties.TabularView))]
        public int SlaveAddress
        {
            get
            {
                // The slave address is stored as text. Anything that does not parse as an integer,
                // including null or an empty value, shows as -1 instead of failing the row. For
                // example, "12" shows 12 and "x" shows -1.
                if (int.TryParse(SlaveConnection.SlaveAddress, out int value))
                {
                    return value;
                }

                return -1;
            }
        }

        /// <summary>
        /// Gets the slot.
        /// </summary>
        /// <value>
        /// The slot.
        /// </value>
        [Display(Name = "Shared_Slot", ResourceType = typeof(Architect.Properties.TabularView))]
        public int Slot
        {
            get
            {
                // Requires RemoteModule to be set. Shows the module's rack slot on the remote
                // station.
                return RemoteModule.RackSlot;
            }
        }

        /// <summary>
        /// Gets the channel.
        /// </summary>
        /// <value>
        /// The channel.
        /// </value>
        [Display(Name = "Shared_Channel", ResourceType = typeof(Architect.Properties.TabularView))]
        public int Channel
        {
            get
            {
                // The channel number shown is the channel's Id.
                return IOChannel.Id;
            }
        }

        /// <summary>
        /// Gets the variable.
        /// </summary>
        /// <value>
        /// The variable.
        /// </value>
        [Display(Name = "Shared_UnsortedPhysicalVariable", ResourceType = typeof(Architect.Properties.TabularView))]
        [DataGridColumn(DisplayNameParameter = "DigitalOutputs_SDF")]
        public string SDFVariable
        {
            get
            {
                return IOChannel.RawVariable.FormattedAddress;
            }
        }

        /// <summary>
        /// Gets the variable.
        /// </summary>
        /// <value>
        /// The variable.
        /// </value>
        [Display(Name = "Shared_ZENRIMEXTypeVariable", ResourceType = typeof(Architect.Properties.TabularView))]
        [DataGridColumn(DisplayNameParameter = "IECMemoryAllocationType_SLG")]
        public string SLGVariable
        {
            get
            {
                // The indexer assumes the ZENRIMEX structure holds an entry for this allocation type.
                // Each ZENRIMEX column below reads one allocation type, either its formatted address
                // or its Modbus address.
                return IOChannel.ZENRIMEXStructure.Variables[IECMemoryAllocationType.DigitalOutputsSLG].FormattedAddress;
            }
        }

        /// <summary>
        /// Gets the modbus address.
        /// </summary>
        /// <value>
        /// The modbus address.
        /// </value>
        [Display(Name = "Shared_ZENRIMEXTypeCoil", ResourceType = typeof(Architect.Properties.TabularView))]
        [DataGridColumn(DisplayNameParameter = "IECMemoryAllocationType_SLG")]
        public string SLGModbus
        {
            get
            {
                // The Modbus address of the SLG variable, shown as text.
                return IOChannel.ZENRIMEXStructure.Variables[IECMemoryAllocationType.DigitalOutputsSLG].ModbusAddress.ToString();
            }
        }

        /// <summary>
        /// Gets the variable.
        /// </summary>
        /// <value>
        /// The variable.
        /// </value>
        [Display(Name = "Shared_ZENRIMEXTypeVariable", ResourceType = typeof(Architect.Properties.TabularView))]
        [DataGridColumn(DisplayNameParameter = "IECMemoryAllocationType_OV0")]
        public string OV0Variable
        {
            get
            {
                return IOChannel.ZENRIMEXStructure.Variables[IECMemoryAllocationType.DigitalOutputsOV0].FormattedAddress;
            }
        }

        /// <summary>
        /// Gets the modbus address.
        /// </summary>
        /// <value>
        /// The modbus address.
        /// </value>
        [Display(Name = "Shared_ZENRIMEXTypeCoil", ResourceType = typeof(Architect.Properties.TabularView))]
        [DataGridColumn(DisplayNameParameter = "IECMemoryAllocationType_OV0")]
        public string OV0Modbus
        {
            get
            {
                return IOChannel.ZENRIMEXStructure.Variables[IECMemoryAllocationType.DigitalOutputsOV0].ModbusAddress.ToString();
            }
        }

        /// <summary>
        /// Gets the variable.
        /// </summary>
        /// <value>
        /// The variable.
        /// </value>
        [Display(Name = "Shared_ZENRIMEXTypeVariable", ResourceType = typeof(Architect.Properties.TabularView))]
        [DataGridColumn(DisplayNameParameter = "IECMemoryAllocationType_OV1")]
        public string OV1Variable
        {
            get
            {
                return IOChannel.ZENRIMEXStructure.Variables[IECMemoryAllocationType.DigitalOutputsOV1].FormattedAddress;
            }
        }

        /// <summary>
        /// Gets the modbus address.
        /// </summary>
        /// <value>
        /// The modbus address.
        /// </value>
        [Display(Name = "Shared_ZENRIMEXTypeCoil", ResourceType = typeof(Architect.Properties.TabularView))]
        [DataGridColumn(DisplayNameParameter = "IECMemoryAllocationType_OV1")]
        public string OV1Modbus
        {
            get
            {
                return IOChannel.ZENRIMEXStructure.Variables[IECMemoryAllocationType.DigitalOutputsOV1].ModbusAddress.ToString();
            }
        }

        /// <summary>
        /// Gets the variable.
        /// </summary>
        /// <value>
        /// The variable.
        /// </value>
        [Display(Name = "Shared_ZENRIMEXTypeVariable", ResourceType = typeof(Architect.Properties.TabularView))]
        [DataGridColumn(DisplayNameParameter = "IECMemoryAllocationType_SLO")]
        public string SLOVariable
        {
            get
            {
                // For SLO, the column header uses the input-status resource name, while the other
                // Modbus columns use the coil name.
                return IOChannel.ZENRIMEXStructure.Variables[IECMemoryAllocationType.DigitalOutputsSLO].FormattedAddress;
            }
        }

        /// <summary>
        /// Gets the modbus address.
        /// </summary>
        /// <value>
        /// The modbus address.
        /// </value>
        [Display(Name = "Shared_ZENRIMEXTypeInputStatus", ResourceType = typeof(Architect.Properties.TabularView))]
        [DataGridColumn(DisplayNameParameter = "IECMemoryAllocationType_SLO")]
        public string SLOModbus
        {
            get
            {
                return IOChannel.ZENRIMEXStructure.Variables[IECMemoryAllocationType.DigitalOutputsSLO].ModbusAddress.ToString();
            }
        }

        /// <summary>
        /// Only FormattedTag is re-raised, because it is the only column derived from the tag that
        /// is not edited through this row.
        /// </summary>
        private void Tag_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            OnPropertyChanged(nameof(FormattedTag));
        }
    }
}
