/*
 * Builds and holds a controller's IEC memory map: three sections whose allocations nest as a tree,
 * plus two groupings that list the same allocations for display. The constructor lays out the
 * default areas first, then the Modbus channel-variable groups inside the supervisory areas. Each
 * change to an allocation's size or minimum address calls UpdateAddresses, which places every
 * section from byte 0 and announces new addresses only when everything fits. Allocation ids come
 * from one counter kept and serialized here. After loading, OnDeserialized binds the references
 * again and recomputes addresses, since start addresses are not stored.
 */
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;

using Architect.Enums;
using Architect.IECLanguageManager;

namespace Architect.MemoryAllocation
{
    /// <summary>
    /// The IEC memory map of a controller: its %I, %Q and %M sections with the areas in them, and
    /// the groups in which the generic allocation table shows them. The channel variables take
    /// their addresses from the areas of their allocation types (see ZENRIMEXStructure and
    /// Controller.FillVariablesAdresses).
    /// </summary>
    [DataContract]
    public class IECMemory
    {
        public const int InputsSize = 32768;
        public const int OutputsSize = 32768;
        public const int MarkersSize = 65536;

        [DataMember(Name = "Sections")]
        private List<IECMemorySection> sections = new List<IECMemorySection>();

        /// <summary>
        /// Serialized so that ids handed out after loading carry on from the saved value.
        /// </summary>
        [DataMember(Name = "LastAllocationId")]
        private long lastAllocationId;

        /// <summary>
        /// Builds the default layout. The supervisory Modbus server maps the channel variables in
        /// four %Q redundant areas, one per Modbus data type; inside them each channel variable
        /// type has its own area. The bit areas of a group share one size (one bit a channel); the
        /// register areas take two bytes a channel for the same number of channels.
        /// </summary>
        public IECMemory()
        {
            // AddSection binds each section to this memory before any allocation is created in it.
            var inputs = AddSection(IECMemorySectionType.I, InputsSize);
            var outputs = AddSection(IECMemorySectionType.Q, OutputsSize);
            var markers = AddSection(IECMemorySectionType.M, MarkersSize);
            // Both groupings must exist before AddGroup adds groups to them below.
            MainMemoryGrouping = new MainMemoryGrouping();
            ModbusGrouping = new ModbusGrouping();

            var areas = AddGroup(MainMemoryGrouping, IECMemoryAllocationGroupType.IQMRedundancy);
            // The areas kept in variables become the parents of the Profibus and supervisory areas
            // created further down.
            var inputsRedundant = areas.CreateAllocation(inputs, IECMemoryAllocationType.MemoryIRedundant, 8192, IECDataType.BYTE);
            areas.CreateAllocation(inputs, IECMemoryAllocationType.MemoryIConvertibleToRedundant, 8192, IECDataType.BYTE);
            areas.CreateAllocation(inputs, IECMemoryAllocationType.MemoryINeverRedundant, 8192, IECDataType.BYTE);
            // At 16384 bytes, this area hosts the 4096 bytes of Profibus outputs and the 512 + 512
            // + 1024 + 1024 = 3072 bytes of redundant supervisory areas.
            var outputsRedundant = areas.CreateAllocation(outputs, IECMemoryAllocationType.MemoryQRedundant, 16384, IECDataType.BYTE);
            areas.CreateAllocation(outputs, IECMemoryAllocationType.MemoryQConvertibleToRedundant, 2048, IECDataType.BYTE);
            var diagnosticsRedundant = areas.CreateAllocation(outputs, IECMemoryAllocationType.MemoryQDiagnosticsRedundant, 4096, IECDataType.BYTE);
            areas.CreateAllocation(outputs, IECMemoryAllocationType.MemoryQDiagnosticsConvertibleToRedundant, 2048, IECDataType.BYTE);
            // Hosts the never-redundant coils and holding registers, which take 512 + 1024 = 1536
            // of its 4096 bytes.
            var outputsNeverRedundant = areas.CreateAllocation(outputs, IECMemoryAllocationType.MemoryQNeverRedundant, 4096, IECDataType.BYTE);
            areas.CreateAllocation(markers, IECMemoryAllocationType.MemoryMRedundant, 32768, IECDataType.BYTE);
            areas.CreateAllocation(markers, IECMemoryAllocationType.MemoryMConvertibleToRedundant, 32768, IECDataType.BYTE);

            var profibus = AddGroup(MainMemoryGrouping, IECMemoryAllocationGroupType.ProfibusMasterAllocations);
            profibus.CreateAllocation(inputsRedundant, IECMemoryAllocationType.ProfibusNetworksDigitalAndAnalogInputs, 4096, IECDataType.BYTE);
            profibus.CreateAllocation(outputsRedundant, IECMemoryAllocationType.ProfibusNetworksDigitalAndAnalogOutputs, 4096, IECDataType.BYTE);
            profibus.CreateAllocation(diagnosticsRedundant, IECMemoryAllocationType.ProfibusNetworksSlaveAndModulesDiagnostics, 2048, IECDataType.BYTE);

            var supervisory = AddGroup(MainMemoryGrouping, IECMemoryAllocationGroupType.SupervisoryServerTCPModbusAllocations);
            // The four redundant Modbus areas kept here receive the channel-variable sub-areas
            // below, one sub-area per variable type.
            var coils = supervisory.CreateAllocationModbusMappings(outputsRedundant, IECMemoryAllocationType.SupervisoryModbusServerCoilsRedundant, 512, IECDataType.BOOL, new ModbusMappings { ModbusDataType = ModbusDataType.Coil });
            var inputStatus = supervisory.CreateAllocationModbusMappings(outputsRedundant, IECMemoryAllocationType.SupervisoryModbusServerInputStatusRedundant, 512, IECDataType.BOOL, new ModbusMappings { ModbusDataType = ModbusDataType.InputStatus });
            var holdingRegisters = supervisory.CreateAllocationModbusMappings(outputsRedundant, IECMemoryAllocationType.SupervisoryModbusServerHoldingRegistersRedundant, 1024, IECDataType.WORD, new ModbusMappings { ModbusDataType = ModbusDataType.HoldingRegister });
            var inputRegisters = supervisory.CreateAllocationModbusMappings(outputsRedundant, IECMemoryAllocationType.SupervisoryModbusServerInputRegistersRedundant, 1024, IECDataType.WORD, new ModbusMappings { ModbusDataType = ModbusDataType.InputRegister });
            supervisory.CreateAllocationModbusMappings(outputsNeverRedundant, IECMemoryAllocationType.SupervisoryModbusServerCoilsNeverRedundant, 512, IECDataType.BOOL, new ModbusMappings { ModbusDataType = ModbusDataType.Coil });
            supervisory.CreateAllocationModbusMappings(outputsNeverRedundant, IECMemoryAllocationType.SupervisoryModbusServerHoldingRegistersNeverRedundant, 1024, IECDataType.WORD, new ModbusMappings { ModbusDataType = ModbusDataType.HoldingRegister });

            // With 16 bytes per bit area, each of the ten bit areas covers 128 channels. TBO,
            // which is not BOOL, gets 16 × 8 × 2 = 256 bytes, two per channel.
            AddChannelVariablesGroup(IECMemoryAllocationGroupType.DigitalInputs, 16,
                new[] { (inputStatus, IECMemoryAllocationType.DigitalInputsEPT), (inputStatus, IECMemoryAllocationType.DigitalInputsEPB), (inputStatus, IECMemoryAllocationType.DigitalInputsEBS), (inputStatus, IECMemoryAllocationType.DigitalInputsAB2),
                        (coils, IECMemoryAllocationType.DigitalInputsESP), (coils, IECMemoryAllocationType.DigitalInputsBYP), (coils, IECMemoryAllocationType.DigitalInputsREC), (coils, IECMemoryAllocationType.DigitalInputsBYM), (coils, IECMemoryAllocationType.DigitalInputsBYO), (coils, IECMemoryAllocationType.DigitalInputsRB2),
                        (inputRegisters, IECMemoryAllocationType.DigitalInputsTBO) });
            AddChannelVariablesGroup(IECMemoryAllocationGroupType.AnalogInputs, 16,
                new[] { (inputStatus, IECMemoryAllocationType.AnalogInputsChannelAlarmsEPT), (inputStatus, IECMemoryAllocationType.AnalogInputsChannelAlarmsEPB), (inputStatus, IECMemoryAllocationType.AnalogInputsChannelAlarmsEBS),
                        (coils, IECMemoryAllocationType.AnalogInputsChannelAlarmsBYP), (coils, IECMemoryAllocationType.AnalogInputsChannelAlarmsREC), (coils, IECMemoryAllocationType.AnalogInputsOMV),
                        (inputRegisters, IECMemoryAllocationType.AnalogInputsSortedCopyOfInputs) });
            AddChannelVariablesGroup(IECMemoryAllocationGroupType.DigitalOutputs, 16,
                new[] { (inputStatus, IECMemoryAllocationType.DigitalOutputsSLO),
                        (coils, IECMemoryAllocationType.DigitalOutputsSLG), (coils, IECMemoryAllocationType.DigitalOutputsOV0), (coils, IECMemoryAllocationType.DigitalOutputsOV1) });
            AddChannelVariablesGroup(IECMemoryAllocationGroupType.AnalogOutputsAllocations, 16,
                new[] { (holdingRegisters, IECMemoryAllocationType.AnalogOutputsSortedCopyOfOutputs) });
            // At 64 bytes per bit area, each of the five alarm areas covers 512 channels.
            AddChannelVariablesGroup(IECMemoryAllocationGroupType.ProfibusAlarmsSignals, 64,
                new[] { (inputStatus, IECMemoryAllocationType.ProfibusAlarmsEPT), (inputStatus, IECMemoryAllocationType.ProfibusAlarmsEPB), (inputStatus, IECMemoryAllocationType.ProfibusAlarmsEBS),
                        (coils, IECMemoryAllocationType.ProfibusAlarmsBYP), (coils, IECMemoryAllocationType.ProfibusAlarmsREC) });
            AddChannelVariablesGroup(IECMemoryAllocationGroupType.AnalogInputsAlarmsPresets, 16,
                new[] { (inputStatus, IECMemoryAllocationType.AnalogInputsAlarmsPresetsEPT), (inputStatus, IECMemoryAllocationType.AnalogInputsAlarmsPresetsEPB), (inputStatus, IECMemoryAllocationType.AnalogInputsAlarmsPresetsEBS), (inputStatus, IECMemoryAllocationType.AnalogInputsAlarmsPresetsAB2),
                        (coils, IECMemoryAllocationType.AnalogInputsAlarmsPresetsBYP), (coils, IECMemoryAllocationType.AnalogInputsAlarmsPresetsREC), (coils, IECMemoryAllocationType.AnalogInputsAlarmsPresetsBYM), (coils, IECMemoryAllocationType.AnalogInputsAlarmsPresetsBYO), (coils, IECMemoryAllocationType.AnalogInputsAlarmsPresetsRB2),
                        (holdingRegisters, IECMemoryAllocationType.AnalogInputsAlarmsPresetsPRESET), (inputRegisters, IECMemoryAllocationType.AnalogInputsAlarmsPresetsTBO) });

            EnableMaintenanceOperationOverrides = true;
            MaintenanceOverrideSwitchAddress = new IECAddress(IECMemorySectionType.I, 0, 0);
            OperationOverrideSwitchAddress = new IECAddress(IECMemorySectionType.I, 0, 1);
        }

        /// <summary>
        /// A read-only view, so sections are added only through AddSection.
        /// </summary>
        public IReadOnlyList<IECMemorySection> Sections => sections;

        [DataMember]
        public MainMemoryGrouping MainMemoryGrouping { get; private set; }

        [DataMember]
        public ModbusGrouping ModbusGrouping { get; private set; }

        /// <summary>
        /// Whether the channels get the maintenance and operation override variables (BYM, BYO,
        /// AB2, RB2, TBO, OMV) and the MOS and OOS switches.
        /// </summary>
        [DataMember]
        public bool EnableMaintenanceOperationOverrides { get; set; }

        /// <summary>
        /// Not set by the constructor, so a new memory starts at Simplified, the value 0.
        /// </summary>
        [DataMember]
        public AnalogInputsChannelAlarmType AnalogInputsChannelAlarmType { get; set; }

        [DataMember]
        public IECAddress MaintenanceOverrideSwitchAddress { get; set; }

        [DataMember]
        public IECAddress OperationOverrideSwitchAddress { get; set; }

        public IECMemoryAllocation GetAllocation(long id)
        {
            // Only what lies inside the sections is searched, not the sections themselves; the
            // result is null when no allocation has the id.
            return sections.SelectMany(section => section.Descendants()).FirstOrDefault(allocation => allocation.Id == id);
        }

        /// <summary>
        /// The first allocation of the type in the section, or null.
        /// </summary>
        public IECMemoryAllocation GetAllocation(IECMemorySectionType sectionType, IECMemoryAllocationType allocationType)
        {
            // Only the first section of the type is searched; the null-conditional yields null
            // when there is none.
            return sections.FirstOrDefault(section => section.SectionType == sectionType)?.GetAllocation(allocationType);
        }

        /// <summary>
        /// The allocation of the child type inside the first one of the parent type, or null.
        /// </summary>
        public IECMemoryAllocation GetAllocation(IECMemorySectionType sectionType, IECMemoryAllocationType parentType, IECMemoryAllocationType childType)
        {
            // The child is looked up anywhere under that parent, not only among its direct
            // children.
            return GetAllocation(sectionType, parentType)?.GetAllocation(childType);
        }

        internal long NewAllocationId()
        {
            // The pre-increment makes the first id 1.
            return ++lastAllocationId;
        }

        /// <summary>
        /// Works out the addresses of every allocation and announces those that changed; false,
        /// announcing nothing, when an allocation ends past its parent or its section.
        /// </summary>
        internal bool UpdateAddresses()
        {
            // One shared entry per Modbus data type, passed through every Place call in section
            // and child order. Whatever PlaceMappings stores for a type is seen by the allocations
            // placed after it.
            var nextModbusAddresses = new Dictionary<ModbusDataType, int>();
            var fits = true;
            foreach (var section in sections)
            {
                // The &= operator calls Place for every section even after one fails, so every
                // section still gets its start addresses worked out.
                fits &= section.Place(0, section.EndAddress, nextModbusAddresses);
            }

            // Nothing is announced for a layout that does not fit. SetAndPlace then puts the old
            // value back and calls this again, so listeners see only layouts that fit.
            if (fits)
            {
                foreach (var allocation in sections.SelectMany(section => section.Descendants()))
                {
                    allocation.NotifyAddresses();
                }
            }

            return fits;
        }

        private IECMemorySection AddSection(IECMemorySectionType sectionType, int size)
        {
            var section = new IECMemorySection(sectionType, size);
            section.SetReferences(this);
            sections.Add(section);
            return section;
        }

        /// <summary>
        /// AddGroup only appends the group to the grouping's list; the section tree is built by the
        /// Create calls on the group.
        /// </summary>
        private static IECMemoryAllocationGroup AddGroup(AllocationGroupingBase grouping, IECMemoryAllocationGroupType groupType)
        {
            var group = new IECMemoryAllocationGroup(groupType);
            grouping.Groups.Add(group);
            return group;
        }

        /// <summary>
        /// Adds the areas of a group of channel variables to the supervisory areas of their Modbus
        /// data types: the bit areas, of the given size, follow one another's size; each register
        /// area keeps its own.
        /// </summary>
        private void AddChannelVariablesGroup(IECMemoryAllocationGroupType groupType, int bitsSize, (IECMemoryAllocationModbus area, IECMemoryAllocationType type)[] allocations)
        {
            // Channel-variable groups go to ModbusGrouping, unlike the groups built directly in
            // the constructor.
            var group = AddGroup(ModbusGrouping, groupType);
            foreach (var (area, type) in allocations)
            {
                var allocation = group.CreateSupervisorySubAllocation(area, type);
                // Register areas leave the group's size control and get two bytes for each of the
                // bitsSize × 8 channels; with bitsSize 16 that is 256 bytes.
                if (allocation.DataType != IECDataType.BOOL)
                {
                    group.ControlAllocationSize(allocation, false);
                    allocation.Size = bitsSize * 8 * 2;
                }
            }

            // Comes after the loop, so the size reaches only the areas still under the group's
            // control, the BOOL ones.
            group.SetControlledAllocationsSize(bitsSize);
        }

        /// <summary>
        /// DataContractSerializer does not run the constructor, and Parent, Memory and StartAddress
        /// are not serialized, so they are set up here.
        /// </summary>
        [OnDeserialized]
        private void OnDeserialized(StreamingContext context)
        {
            foreach (var section in sections)
            {
                section.SetReferences(this);
            }

            MainMemoryGrouping.SetReferences(this);
            ModbusGrouping.SetReferences(this);
            // Places everything again because start addresses are not stored; the result is not
            // checked here.
            UpdateAddresses();
        }
    }
}
