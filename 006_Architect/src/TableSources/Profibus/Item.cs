/*
 * Describes one row of a tabular view of Profibus slave modules, combining a master module, a
 * slave connection and a remote module into address columns. Fixed start bytes come from the
 * master module's memory allocations. The running offsets for bit and word data, raw diagnostics
 * and alarm bits are stored per row. InitializeFirstItemValues fills those offsets for the first
 * row, and UpdateItemValues fills each later row from the row before it, so rows must be processed
 * in order, each after its predecessor. The Initial and DataRange columns then read the stored
 * offsets and format them as IEC addresses.
 */
namespace Architect.TableSources.Profibus
{
    using Architect.ArchitectureLevels.DeviceComponents;
    using Architect.Enums;
    using Architect.FrameworkExtensions.DataAnnotations;
    using Architect.IECLanguageManager;
    using Architect.Networks;
    using Architect.Properties;
    using System;
    using System.Linq;
    using System.ComponentModel.DataAnnotations;
    using ArchitectureLevels;

    public class Item : ItemBase
    {
        private ProductModel module;

        /// <summary>
        /// Master module whose memory allocations supply the start bytes below and whose first
        /// protocol instance names the network.
        /// </summary>
        [DataGridColumn(IsVisible = false)]
        public PlcModule MasterModule { get; set; }

        /// <summary>
        /// Connection that holds the slave address as text.
        /// </summary>
        [DataGridColumn(IsVisible = false)]
        public ProfibusConnection SlaveConnection { get; set; }

        /// <summary>
        /// Module on the slave side whose channel counts, diagnostic size and alarm tags size the
        /// areas of this row.
        /// </summary>
        [DataGridColumn(IsVisible = false)]
        public PlcModule RemoteModule { get; set; }

        #region Read Only Fields
        /// <summary>
        /// Each start byte in this region is the master module's allocation start for one memory
        /// section, or -1 when no master module is set. InitializeFirstItemValues copies the input,
        /// output and diagnostic start bytes into the first row's offsets. The five alarm start
        /// bytes are added to the relative alarm bytes in the QXAlarmRange columns.
        /// </summary>
        [DataGridColumn(IsVisible = false)]
        public int InputsStartByte => this.MasterModule?.GetAllocationStartByte(IECMemoryAllocationType.ProfibusNetworksDigitalAndAnalogInputs) ?? -1;

        [DataGridColumn(IsVisible = false)]
        public int OutputsStartByte => this.MasterModule?.GetAllocationStartByte(IECMemoryAllocationType.ProfibusNetworksDigitalAndAnalogOutputs) ?? -1;

        [DataGridColumn(IsVisible = false)]
        public int DiagnosticStartByte => this.MasterModule?.GetAllocationStartByte(IECMemoryAllocationType.ProfibusNetworksSlaveAndModulesDiagnostics) ?? -1;

        [DataGridColumn(IsVisible = false)]
        public int AlarmEPTStartByte => this.MasterModule?.GetAllocationStartByte(IECMemoryAllocationType.ProfibusAlarmsEPT) ?? -1;

        [DataGridColumn(IsVisible = false)]
        public int AlarmEPBStartByte => this.MasterModule?.GetAllocationStartByte(IECMemoryAllocationType.ProfibusAlarmsEPB) ?? -1;

        [DataGridColumn(IsVisible = false)]
        public int AlarmBYPStartByte => this.MasterModule?.GetAllocationStartByte(IECMemoryAllocationType.ProfibusAlarmsBYP) ?? -1;

        [DataGridColumn(IsVisible = false)]
        public int AlarmEBSStartByte => this.MasterModule?.GetAllocationStartByte(IECMemoryAllocationType.ProfibusAlarmsEBS) ?? -1;

        [DataGridColumn(IsVisible = false)]
        public int AlarmRECStartByte => this.MasterModule?.GetAllocationStartByte(IECMemoryAllocationType.ProfibusAlarmsREC) ?? -1;

        /// <summary>
        /// Name of the master's first protocol instance when it is a ProfibusConnection; null when
        /// it is another kind or there is none; empty when there is no master module.
        /// </summary>
        [Display(Name = "Shared_ProfibusNetwork", ResourceType = typeof(TabularView))]
        [DataGridColumn(IsReadOnly = true)]
        public string Network => this.MasterModule != null ? (this.MasterModule.ProtocolInstances.FirstOrDefault() as ProfibusConnection)?.Name : string.Empty;

        /// <summary>
        /// Parses the slave connection's address text and yields -1 when it is not a whole number,
        /// so "5" gives 5 and "" gives -1. SlaveConnection is read without a null check, so it must
        /// be set first.
        /// </summary>
        [Display(Name = "Shared_SlaveAddress", ResourceType = typeof(TabularView))]
        public int SlaveAddress
        {
            get
            {
                int value;

                if (int.TryParse(this.SlaveConnection.SlaveAddress, out value))
                {
                    return value;
                }

                return -1;
            }
        }

        /// <summary>
        /// Null, shown as an empty cell, when there is no remote module, when its rack slot is
        /// negative or when it is virtual; otherwise the rack slot.
        /// </summary>
        [Display(Name = "Shared_Slot", ResourceType = typeof(TabularView))]
        public int? Slot
        {
            get
            {
                if (RemoteModule == null)
                    return null;

                if (RemoteModule.RackSlot < 0 || RemoteModule.IsVirtual)
                    return null;

                return RemoteModule.RackSlot;
            }
        }

        /// <summary>
        /// The getter comes from RemoteModule and falls back to ProductModel.None when none is set.
        /// </summary>
        [Display(Name = "Shared_Module", ResourceType = typeof(TabularView))]
        [DataGridColumn(IsReadOnly = true)]
        public ProductModel Module
        {
            get => this.RemoteModule?.ProductModel ?? ProductModel.None;

            set => this.module = value;
        }

        /// <summary>
        /// Shows the stored LastIX offset, but only for an I/O module whose input bit count is not
        /// negative; otherwise null.
        /// </summary>
        [Display(Name = "Profibus_InitialDataVariable", ResourceType = typeof(TabularView))]
        [DataGridColumn(DisplayNameParameter = "%IX")]
        public int? InitialIXDataVariable
        {
            get
            {
                if (!DeviceHelper.IsIOModule(this.RemoteModule) || this.RemoteModule.InputBitsQuantity < 0)
                {
                    return null;
                }

                return this.LastIX;
            }
        }

        /// <summary>
        /// Hidden column that reads the byte address of the module's first digital input channel
        /// directly, instead of the computed offset. First throws when the module has no digital
        /// input channel.
        /// </summary>
        [Display(Name = @"Initial IX 2")]
        [DataGridColumn(IsVisible = false)]
        public int? InitialIX2
        {
            get
            {
                if (!DeviceHelper.IsIOModule(this.RemoteModule) || this.RemoteModule.InputBitsQuantity < 0)
                {
                    return null;
                }

                return this.RemoteModule.Channels.First((IOChannel channel) => (channel.ChannelType == IOChannelType.DigitalInput)).RawVariable.Address.Value.AddressByte;
            }
        }

        /// <summary>
        /// Same rule as the %IX column, using the input word count and LastIW.
        /// </summary>
        [Display(Name = "Profibus_InitialDataVariable", ResourceType = typeof(TabularView))]
        [DataGridColumn(DisplayNameParameter = "%IW")]
        public int? InitialIWDataVariable
        {
            get
            {
                if (!DeviceHelper.IsIOModule(this.RemoteModule) || this.RemoteModule.InputWordsQuantity < 0)
                {
                    return null;
                }

                return this.LastIW;
            }
        }

        /// <summary>
        /// Same rule as the %IX column, using the output bit count and LastQX.
        /// </summary>
        [Display(Name = "Profibus_InitialDataVariable", ResourceType = typeof(TabularView))]
        [DataGridColumn(DisplayNameParameter = "%QX")]
        public int? InitialQXDataVariable
        {
            get
            {
                if (!DeviceHelper.IsIOModule(this.RemoteModule) || this.RemoteModule.OutputBitsQuantity < 0)
                {
                    return null;
                }

                return this.LastQX;
            }
        }

        /// <summary>
        /// Output counterpart of InitialIX2, reading the first digital output channel; it throws
        /// when there is none.
        /// </summary>
        [Display(Name = @"Initial QX 2")]
        [DataGridColumn(IsVisible = false)]
        public int? InitialQX2
        {
            get
            {
                if (!DeviceHelper.IsIOModule(this.RemoteModule) || this.RemoteModule.OutputBitsQuantity < 0)
                {
                    return null;
                }

                return this.RemoteModule.Channels.First((IOChannel channel) => (channel.ChannelType == IOChannelType.DigitalOutput)).RawVariable.Address.Value.AddressByte;
            }
        }

        /// <summary>
        /// Same rule as the %IX column, using the output word count and LastQW.
        /// </summary>
        [Display(Name = "Profibus_InitialDataVariable", ResourceType = typeof(TabularView))]
        [DataGridColumn(DisplayNameParameter = "%QW")]
        public int? InitialQWDataVariable
        {
            get
            {
                if (!DeviceHelper.IsIOModule(this.RemoteModule) || this.RemoteModule.OutputWordsQuantity < 0)
                {
                    return null;
                }

                return this.LastQW;
            }
        }

        /// <summary>
        /// Byte where this row's raw diagnostics start. The two initialization methods set it from
        /// the master's diagnostic start and from the diagnostic sizes of earlier rows.
        /// </summary>
        [Display(Name = "Profibus_InitialQBRawDiagnosticsVariable", ResourceType = typeof(TabularView))]
        [DataGridColumn(IsReadOnly = true)]
        public int InitialQBRawDiagnosticsVariable { get; set; }

        /// <summary>
        /// Hidden column with the diagnostic start byte the remote module reports itself, or -1
        /// without a module.
        /// </summary>
        [Display(Name = "Diag Byte 2")]
        [DataGridColumn(IsVisible = false)]
        public int DiagByte2 => RemoteModule?.DiagnosticStartByte ?? -1;

        [Display(Name = "Profibus_DataRange", ResourceType = typeof(TabularView))]
        [DataGridColumn(DisplayNameParameter = "%IX")]
        public string IXDataRange
        {
            get
            {
                // Zero input bits also give an empty string here, so InitialIXDataVariable is only
                // read when there is at least one bit.
                if (!DeviceHelper.IsIOModule(this.RemoteModule) || this.RemoteModule.InputBitsQuantity <= 0)
                {
                    return string.Empty;
                }

                // The range covers whole bytes from bit 0 to bit 7. With 16 bits starting at byte
                // 4, the range runs from byte 4 bit 0 to byte 5 bit 7. A partly used last byte is
                // included in full.
                return IECAddress.FormatRange(
                    new IECAddress(IECMemorySectionType.I, this.InitialIXDataVariable.Value, 0),
                    new IECAddress(IECMemorySectionType.I, this.InitialIXDataVariable.Value + ((this.RemoteModule.InputBitsQuantity + 7) / 8) - 1, 7),
                    IECDataType.BOOL);
            }
        }

        [Display(Name = "Profibus_DataRange", ResourceType = typeof(TabularView))]
        [DataGridColumn(DisplayNameParameter = "%IW")]
        public string IWDataRange
        {
            get
            {
                if (!DeviceHelper.IsIOModule(this.RemoteModule) || this.RemoteModule.InputWordsQuantity < 0)
                {
                    return string.Empty;
                }

                // Each word takes 2 bytes and the end address is the last word's first byte, so 3
                // words from byte 10 run from 10 to 14.
                return IECAddress.FormatRange(
                    new IECAddress(IECMemorySectionType.I, this.InitialIWDataVariable.Value),
                    new IECAddress(IECMemorySectionType.I, this.InitialIWDataVariable.Value + (this.RemoteModule.InputWordsQuantity * 2) - 2),
                    IECDataType.WORD);
            }
        }

        [Display(Name = "Profibus_DataRange", ResourceType = typeof(TabularView))]
        [DataGridColumn(DisplayNameParameter = "%QX")]
        public string QXDataRange
        {
            get
            {
                if (!DeviceHelper.IsIOModule(this.RemoteModule) || this.RemoteModule.OutputBitsQuantity <= 0)
                {
                    return string.Empty;
                }

                // Same whole-byte layout as IXDataRange, placed in the output section.
                return IECAddress.FormatRange(
                    new IECAddress(IECMemorySectionType.Q, this.InitialQXDataVariable.Value, 0),
                    new IECAddress(IECMemorySectionType.Q, this.InitialQXDataVariable.Value + ((this.RemoteModule.OutputBitsQuantity + 7) / 8) - 1, 7),
                    IECDataType.BOOL);
            }
        }

        [Display(Name = "Profibus_DataRange", ResourceType = typeof(TabularView))]
        [DataGridColumn(DisplayNameParameter = "%QW")]
        public string QWDataRange
        {
            get
            {
                if (!DeviceHelper.IsIOModule(this.RemoteModule) || this.RemoteModule.OutputWordsQuantity < 0)
                {
                    return string.Empty;
                }

                // Same 2-byte word layout as IWDataRange, placed in the output section.
                return IECAddress.FormatRange(
                    new IECAddress(IECMemorySectionType.Q, this.InitialQWDataVariable.Value),
                    new IECAddress(IECMemorySectionType.Q, this.InitialQWDataVariable.Value + (this.RemoteModule.OutputWordsQuantity * 2) - 2),
                    IECDataType.WORD);
            }
        }

        [Display(Name = "Profibus_QBRawDiagnosticsDataRange", ResourceType = typeof(TabularView))]
        public string QBRawDiagnosticsDataRange
        {
            get
            {
                // Needs a remote module; a diagnostic size of 0 or less gives an empty string.
                if (this.RemoteModule.DiagnosticSize <= 0)
                {
                    return string.Empty;
                }

                // Byte range of this row's raw diagnostics: a start of 20 with 4 bytes covers 20
                // to 23.
                return IECAddress.FormatRange(
                    new IECAddress(IECMemorySectionType.Q, this.InitialQBRawDiagnosticsVariable),
                    new IECAddress(IECMemorySectionType.Q, this.InitialQBRawDiagnosticsVariable + this.RemoteModule.DiagnosticSize - 1),
                    IECDataType.BYTE);
            }
        }

        /// <summary>
        /// Each alarm column adds the same relative start and end byte and bit to one section's
        /// start byte. With an EPT start of 100, a start at byte 1 bit 5 and an end at byte 2 bit
        /// 3, the range runs from byte 101 bit 5 to byte 102 bit 3. A row without alarm tags shows
        /// an empty string.
        /// </summary>
        [Display(Name = "Shared_AlarmRange", ResourceType = typeof(TabularView))]
        [DataGridColumn(DisplayNameParameter = "EPT")]
        public string QXAlarmRangeEPT => this.AlarmTagsQuantity <= 0 ? string.Empty : IECAddress.FormatRange(new IECAddress(IECMemorySectionType.Q, this.AlarmEPTStartByte + this.AlarmsStartByte, this.AlarmsStartBit), new IECAddress(IECMemorySectionType.Q, this.AlarmEPTStartByte + this.AlarmsEndByte, this.AlarmsEndBit), IECDataType.BOOL);

        /// <summary>
        /// Same relative alarm offsets as the EPT column, placed in the EPB section.
        /// </summary>
        [Display(Name = "Shared_AlarmRange", ResourceType = typeof(TabularView))]
        [DataGridColumn(DisplayNameParameter = "EPB")]
        public string QXAlarmRangeEPB => this.AlarmTagsQuantity <= 0 ? string.Empty : IECAddress.FormatRange(new IECAddress(IECMemorySectionType.Q, this.AlarmEPBStartByte + this.AlarmsStartByte, this.AlarmsStartBit), new IECAddress(IECMemorySectionType.Q, this.AlarmEPBStartByte + this.AlarmsEndByte, this.AlarmsEndBit), IECDataType.BOOL);

        /// <summary>
        /// Same relative alarm offsets, placed in the BYP section.
        /// </summary>
        [Display(Name = "Shared_AlarmRange", ResourceType = typeof(TabularView))]
        [DataGridColumn(DisplayNameParameter = "BYP")]
        public string QXAlarmRangeBYP => this.AlarmTagsQuantity <= 0 ? string.Empty : IECAddress.FormatRange(new IECAddress(IECMemorySectionType.Q, this.AlarmBYPStartByte + this.AlarmsStartByte, this.AlarmsStartBit), new IECAddress(IECMemorySectionType.Q, this.AlarmBYPStartByte + this.AlarmsEndByte, this.AlarmsEndBit), IECDataType.BOOL);

        /// <summary>
        /// Same relative alarm offsets, placed in the EBS section.
        /// </summary>
        [Display(Name = "Shared_AlarmRange", ResourceType = typeof(TabularView))]
        [DataGridColumn(DisplayNameParameter = "EBS")]
        public string QXAlarmRangeEBS => this.AlarmTagsQuantity <= 0 ? string.Empty : IECAddress.FormatRange(new IECAddress(IECMemorySectionType.Q, this.AlarmEBSStartByte + this.AlarmsStartByte, this.AlarmsStartBit), new IECAddress(IECMemorySectionType.Q, this.AlarmEBSStartByte + this.AlarmsEndByte, this.AlarmsEndBit), IECDataType.BOOL);

        /// <summary>
        /// Same relative alarm offsets, placed in the REC section.
        /// </summary>
        [Display(Name = "Shared_AlarmRange", ResourceType = typeof(TabularView))]
        [DataGridColumn(DisplayNameParameter = "REC")]
        public string QXAlarmRangeREC => this.AlarmTagsQuantity <= 0 ? string.Empty : IECAddress.FormatRange(new IECAddress(IECMemorySectionType.Q, this.AlarmRECStartByte + this.AlarmsStartByte, this.AlarmsStartBit), new IECAddress(IECMemorySectionType.Q, this.AlarmRECStartByte + this.AlarmsEndByte, this.AlarmsEndBit), IECDataType.BOOL);

        /// <summary>
        /// Each channel count is -1 when there is no remote module. It is 0 when the module reports
        /// a negative count, so a module without that kind of data adds no bytes when the
        /// initialization methods advance the offsets.
        /// </summary>
        [Display(Name = "Shared_ChannelsQuantity", ResourceType = typeof(TabularView))]
        [DataGridColumn(IsReadOnly = true, DisplayNameParameter = "%IX")]
        public int IXChannelsQuantity => this.RemoteModule == null ? -1 : (this.RemoteModule.InputBitsQuantity < 0 ? 0 : this.RemoteModule.InputBitsQuantity);

        [Display(Name = "Shared_ChannelsQuantity", ResourceType = typeof(TabularView))]
        [DataGridColumn(IsReadOnly = true, DisplayNameParameter = "%IW")]
        public int IWChannelsQuantity => this.RemoteModule == null ? -1 : (this.RemoteModule.InputWordsQuantity < 0 ? 0 : this.RemoteModule.InputWordsQuantity);

        [Display(Name = "Shared_ChannelsQuantity", ResourceType = typeof(TabularView))]
        [DataGridColumn(IsReadOnly = true, DisplayNameParameter = "%QX")]
        public int QXChannelsQuantity => this.RemoteModule == null ? -1 : (this.RemoteModule.OutputBitsQuantity < 0 ? 0 : this.RemoteModule.OutputBitsQuantity);

        [Display(Name = "Shared_ChannelsQuantity", ResourceType = typeof(TabularView))]
        [DataGridColumn(IsReadOnly = true, DisplayNameParameter = "%QW")]
        public int QWChannelsQuantity => this.RemoteModule == null ? -1 : (this.RemoteModule.OutputWordsQuantity < 0 ? 0 : this.RemoteModule.OutputWordsQuantity);

        /// <summary>
        /// The module's diagnostic byte count, or -1 without a remote module.
        /// </summary>
        [Display(Name = "Profibus_DiagnosticsQBSize", ResourceType = typeof(TabularView))]
        [DataGridColumn(IsReadOnly = true)]
        public int DiagnosticSize => this.RemoteModule?.DiagnosticSize ?? -1;

        /// <summary>
        /// Number of alarm tags, or -1 when there is no remote module or it has no tag list.
        /// UpdateItemValues treats -1 as a row that adds no alarm bits.
        /// </summary>
        [Display(Name = "Profibus_AlarmsQXSize", ResourceType = typeof(TabularView))]
        [DataGridColumn(IsReadOnly = true)]
        public int AlarmTagsQuantity => this.RemoteModule?.AlarmTags == null ? -1 : this.RemoteModule.AlarmTags.Count;

        /// <summary>
        /// Relative bit index of this row's last alarm: a start of 5 with 3 tags gives 7. With no
        /// tag list it is -1; with an empty list it is one less than the start.
        /// </summary>
        [Display(Name = "Alarms End Address")]
        [DataGridColumn(IsReadOnly = true, IsVisible = false)]
        public int AlarmsRelativeEndAddress => this.AlarmTagsQuantity >= 0 ? (this.AlarmsAccumulatedBits + this.AlarmTagsQuantity) - 1 : -1;

        /// <summary>
        /// Relative bit index where this row's alarms start, counted from the start of each alarm
        /// section across all earlier rows.
        /// </summary>
        [Display(Name = "Profibus_AlarmsQXAccumulatedBits", ResourceType = typeof(TabularView))]
        [DataGridColumn(IsReadOnly = true)]
        public int AlarmsAccumulatedBits { get; set; }

        /// <summary>
        /// Hidden column showing the remote module's own accumulated-bit value; RemoteModule is
        /// read without a null check.
        /// </summary>
        [Display(Name = "Accumulated Bits 2")]
        [DataGridColumn(IsVisible = false)]
        public int AlarmsAccumulatedBits2 => this.RemoteModule.AlarmsAccumulatedBits;

        /// <summary>
        /// Start bit 0 to 7 within AlarmsStartByte, taken as AlarmsAccumulatedBits % 8.
        /// </summary>
        [Display(Name = "Shared_AlarmsQXStartType", ResourceType = typeof(TabularView))]
        [DataGridColumn(IsReadOnly = true, DisplayNameParameter = "Bit")]
        public int AlarmsStartBit { get; set; }

        /// <summary>
        /// Start byte relative to each alarm section's start, the accumulated bits divided by 8, so
        /// bit 13 is byte 1, bit 5.
        /// </summary>
        [Display(Name = "Shared_AlarmsQXStartType", ResourceType = typeof(TabularView))]
        [DataGridColumn(IsReadOnly = true, DisplayNameParameter = "Byte")]
        public int AlarmsStartByte { get; set; }

        /// <summary>
        /// End bit within AlarmsEndByte, taken as AlarmsRelativeEndAddress % 8.
        /// </summary>
        [Display(Name = "Shared_AlarmsQXEndType", ResourceType = typeof(TabularView))]
        [DataGridColumn(IsReadOnly = true, DisplayNameParameter = "Bit")]
        public int AlarmsEndBit { get; set; }

        /// <summary>
        /// End byte relative to each alarm section's start, AlarmsRelativeEndAddress divided by 8.
        /// </summary>
        [Display(Name = "Shared_AlarmsQXEndType", ResourceType = typeof(TabularView))]
        [DataGridColumn(IsReadOnly = true, DisplayNameParameter = "Byte")]
        public int AlarmsEndByte { get; set; }

        /// <summary>
        /// Byte where this row's %IX bits start. The first row takes the master's input start, and
        /// later rows continue after the previous row's word inputs.
        /// </summary>
        [Display(Name = "Profibus_LastMemoryArea", ResourceType = typeof(TabularView))]
        [DataGridColumn(DisplayNameParameter = "%IX", IsReadOnly = true)]
        
        public int LastIX { get; set; }

        /// <summary>
        /// Byte where this row's %IW words start, directly after the whole bytes of its bit inputs.
        /// </summary>
        [Display(Name = "Profibus_LastMemoryArea", ResourceType = typeof(TabularView))]
        [DataGridColumn(DisplayNameParameter = "%IW", IsReadOnly = true)]
        public int LastIW { get; set; }

        /// <summary>
        /// Byte where this row's %QX bits start, following the same chaining as LastIX in the
        /// output section.
        /// </summary>
        [Display(Name = "Profibus_LastMemoryArea", ResourceType = typeof(TabularView))]
        [DataGridColumn(DisplayNameParameter = "%QX", IsReadOnly = true)]
        public int LastQX { get; set; }

        /// <summary>
        /// Byte where this row's %QW words start, directly after the whole bytes of its bit
        /// outputs.
        /// </summary>
        [Display(Name = "Profibus_LastMemoryArea", ResourceType = typeof(TabularView))]
        [DataGridColumn(DisplayNameParameter = "%QW", IsReadOnly = true)]
        public int LastQW { get; set; }
        #endregion

        /// <summary>
        /// Sets the offsets of the first row, starting the alarm bits at 0 and the input, output
        /// and diagnostic areas at the master module's start bytes.
        /// </summary>
        internal void InitializeFirstItemValues()
        {
            // Must be set first, because AlarmsRelativeEndAddress, which gives the end bit and
            // byte, is computed from it.
            this.AlarmsAccumulatedBits = 0;
            this.AlarmsStartBit = this.AlarmsAccumulatedBits % 8;
            // Decimal division followed by Truncate rounds toward zero, which for counts of 0 or
            // more equals integer division, so 13 bits give byte 1.
            this.AlarmsStartByte = Convert.ToInt32(Math.Truncate((this.AlarmsAccumulatedBits / (decimal)8)));
            // With 10 alarm tags the relative end is 9, giving byte 1, bit 1. With an empty list
            // the end is -1, giving bit -1 and byte 0, but the range columns then show nothing.
            this.AlarmsEndBit = this.AlarmsRelativeEndAddress % 8;
            this.AlarmsEndByte = Convert.ToInt32(Math.Truncate((this.AlarmsRelativeEndAddress / (decimal)8)));
            // Bit inputs of the first row start at the master's input start byte, or at -1 without
            // a master.
            this.LastIX = this.InputsStartByte;
            // Word inputs follow the bit inputs of the same module, measured in whole bytes. With
            // 12 input bits, 2 bytes are reserved, the second one holding the last 4 bits.
            this.LastIW = this.LastIX + ((this.IXChannelsQuantity + 7) / 8);
            // Outputs use the same layout as inputs, starting at the master's output start byte.
            this.LastQX = this.OutputsStartByte;
            this.LastQW = this.LastQX + ((this.QXChannelsQuantity + 7) / 8);
            // The first row's raw diagnostics start at the master's diagnostic start byte.
            this.InitialQBRawDiagnosticsVariable = this.DiagnosticStartByte;
        }

        /// <summary>
        /// Continues the offsets from previousObject, which must already have its own offsets set,
        /// so rows are updated in order starting after the first.
        /// </summary>
        internal void UpdateItemValues(Item previousObject)
        {
            // The alarms continue right after the previous row's last bit. If the previous row
            // ends at relative bit 4, this row starts at bit 5, which is byte 0, bit 5. When the
            // previous row has no alarm list, this row starts where the previous row started.
            this.AlarmsAccumulatedBits = previousObject.AlarmTagsQuantity >= 0 ? previousObject.AlarmsRelativeEndAddress + 1 : previousObject.AlarmsAccumulatedBits;
            // Start and end bit and byte are derived as in InitializeFirstItemValues, now from the
            // continued bit count.
            this.AlarmsStartBit = this.AlarmsAccumulatedBits % 8;
            this.AlarmsStartByte = Convert.ToInt32(Math.Truncate((this.AlarmsAccumulatedBits / (decimal)8)));
            this.AlarmsEndBit = this.AlarmsRelativeEndAddress % 8;
            this.AlarmsEndByte = Convert.ToInt32(Math.Truncate((this.AlarmsRelativeEndAddress / (decimal)8)));
            // Bit inputs start after the previous row's word inputs, at 2 bytes per word, so a
            // previous LastIW of 6 with 3 words gives 12.
            this.LastIX = previousObject.LastIW + (previousObject.IWChannelsQuantity * 2);
            // The word offset follows from this row's own bit count, as for the first row.
            this.LastIW = this.LastIX + ((this.IXChannelsQuantity + 7) / 8);
            // Outputs chain the same way, after the previous row's output words.
            this.LastQX = previousObject.LastQW + (previousObject.QWChannelsQuantity * 2);
            this.LastQW = this.LastQX + ((this.QXChannelsQuantity + 7) / 8);
            // Raw diagnostics continue after the previous row's block: a previous start of 20 with
            // 4 bytes gives 24, while a previous size of 0 or less keeps 20.
            // previousObject.RemoteModule is read without a null check.
            this.InitialQBRawDiagnosticsVariable = previousObject.RemoteModule.DiagnosticSize > 0 ? (previousObject.InitialQBRawDiagnosticsVariable + previousObject.RemoteModule.DiagnosticSize) : previousObject.InitialQBRawDiagnosticsVariable;
        }
    }
}
