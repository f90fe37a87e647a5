/*
 * Names the groups into which IEC memory allocations are gathered for display, each with a fixed
 * number from 0 to 35. Each member's description attribute names a resource key on TabularView,
 * made of the enum name, an underscore and the member name. IECMemory's constructor files its base
 * %I, %Q and %M areas and the Profibus and supervisory Modbus areas under groups of
 * MainMemoryGrouping. It files the per-channel Modbus areas under groups of ModbusGrouping.
 */
using Architect.FrameworkExtensions.DataAnnotations;
using Architect.Properties;

namespace Architect.Enums
{
    /// <summary>
    /// The groups in which the generic allocation table shows the IEC memory allocations; the
    /// description is the group name, looked up on TabularView.
    /// </summary>
    public enum IECMemoryAllocationGroupType
    {
        /// <summary>
        /// Holds the ten top-level areas of the default layout: three in %I, five in %Q (the
        /// diagnostics areas among them) and two in %M. Each is redundant, convertible to redundant
        /// or never redundant.
        /// </summary>
        [EnumDescription("IECMemoryAllocationGroupType_IQMRedundancy", typeof(TabularView))]
        IQMRedundancy = 0,

        [EnumDescription("IECMemoryAllocationGroupType_IQMOperandsAvailableAllocations", typeof(TabularView))]
        IQMOperandsAvailableAllocations = 1,

        [EnumDescription("IECMemoryAllocationGroupType_QPersistencySupervisoryModbusServerArea", typeof(TabularView))]
        QPersistencySupervisoryModbusServerArea = 2,

        [EnumDescription("IECMemoryAllocationGroupType_CpuAllocations", typeof(TabularView))]
        CpuAllocations = 3,

        [EnumDescription("IECMemoryAllocationGroupType_RedundancyLinkModuleAllocations", typeof(TabularView))]
        RedundancyLinkModuleAllocations = 4,

        [EnumDescription("IECMemoryAllocationGroupType_EthernetExpansionAllocations", typeof(TabularView))]
        EthernetExpansionAllocations = 5,

        /// <summary>
        /// In the default layout, three areas of 4096, 4096 and 2048 bytes, inside the redundant
        /// %I, redundant %Q and redundant diagnostics areas.
        /// </summary>
        [EnumDescription("IECMemoryAllocationGroupType_ProfibusMasterAllocations", typeof(TabularView))]
        ProfibusMasterAllocations = 6,

        [EnumDescription("IECMemoryAllocationGroupType_ProfibusCommands", typeof(TabularView))]
        ProfibusCommands = 7,

        /// <summary>
        /// Channel-variable group built with 64 bytes per bit area, so each of its five bit areas
        /// covers 512 channels; it has no register area.
        /// </summary>
        [EnumDescription("IECMemoryAllocationGroupType_ProfibusAlarmsSignals", typeof(TabularView))]
        ProfibusAlarmsSignals = 8,

        /// <summary>
        /// Holds the six supervisory Modbus server areas. Redundant %Q gets coils, input status,
        /// holding registers and input registers; never-redundant %Q gets coils and holding
        /// registers.
        /// </summary>
        [EnumDescription("IECMemoryAllocationGroupType_SupervisoryServerTCPModbusAllocations", typeof(TabularView))]
        SupervisoryServerTCPModbusAllocations = 9,

        [EnumDescription("IECMemoryAllocationGroupType_SupervisoryModbusTCPAvailableAllocations", typeof(TabularView))]
        SupervisoryModbusTCPAvailableAllocations = 10,

        [EnumDescription("IECMemoryAllocationGroupType_HSDNServerTCPModbusAllocations", typeof(TabularView))]
        HSDNServerTCPModbusAllocations = 11,

        [EnumDescription("IECMemoryAllocationGroupType_HSDNClientTCPModbusAllocations", typeof(TabularView))]
        HSDNClientTCPModbusAllocations = 12,

        [EnumDescription("IECMemoryAllocationGroupType_HSDNAlarms", typeof(TabularView))]
        HSDNAlarms = 13,

        [EnumDescription("IECMemoryAllocationGroupType_DNP3ServerTCPSNTPClientAllocations", typeof(TabularView))]
        DNP3ServerTCPSNTPClientAllocations = 14,

        [EnumDescription("IECMemoryAllocationGroupType_DNP3Points", typeof(TabularView))]
        DNP3Points = 15,

        [EnumDescription("IECMemoryAllocationGroupType_ClientMasterEthernetRTUModbusAllocations", typeof(TabularView))]
        ClientMasterEthernetRTUModbusAllocations = 16,

        [EnumDescription("IECMemoryAllocationGroupType_ModbusClientsMappingAlarms", typeof(TabularView))]
        ModbusClientsMappingAlarms = 17,

        [EnumDescription("IECMemoryAllocationGroupType_UserManualAllocations", typeof(TabularView))]
        UserManualAllocations = 18,

        /// <summary>
        /// Channel-variable group of eleven areas: four in input status, six in coils and TBO in
        /// input registers. With 16 bytes per bit area, TBO gets 16 × 8 × 2 = 256 bytes.
        /// </summary>
        [EnumDescription("IECMemoryAllocationGroupType_DigitalInputs", typeof(TabularView))]
        DigitalInputs = 19,

        /// <summary>
        /// Seven areas; the sorted copy of inputs is its one register area, 256 bytes like TBO.
        /// </summary>
        [EnumDescription("IECMemoryAllocationGroupType_AnalogInputs", typeof(TabularView))]
        AnalogInputs = 20,

        [EnumDescription("IECMemoryAllocationGroupType_VirtualDigitalInputs", typeof(TabularView))]
        VirtualDigitalInputs = 21,

        /// <summary>
        /// Four areas, all of them bit areas: SLO in input status; SLG, OV0 and OV1 in coils.
        /// </summary>
        [EnumDescription("IECMemoryAllocationGroupType_DigitalOutputs", typeof(TabularView))]
        DigitalOutputs = 22,

        /// <summary>
        /// A single area, the sorted copy of outputs in holding registers, at 256 bytes.
        /// </summary>
        [EnumDescription("IECMemoryAllocationGroupType_AnalogOutputsAllocations", typeof(TabularView))]
        AnalogOutputsAllocations = 23,

        [EnumDescription("IECMemoryAllocationGroupType_SupervisoryDigitalCommandsNonAutoReset", typeof(TabularView))]
        SupervisoryDigitalCommandsNonAutoReset = 24,

        [EnumDescription("IECMemoryAllocationGroupType_SupervisoryDigitalCommandsAutoReset", typeof(TabularView))]
        SupervisoryDigitalCommandsAutoReset = 25,

        [EnumDescription("IECMemoryAllocationGroupType_VirtualAnalogInputsAllocations", typeof(TabularView))]
        VirtualAnalogInputsAllocations = 26,

        [EnumDescription("IECMemoryAllocationGroupType_VirtualAnalogOutputsAllocations", typeof(TabularView))]
        VirtualAnalogOutputsAllocations = 27,

        [EnumDescription("IECMemoryAllocationGroupType_PIDLoopsAllocations", typeof(TabularView))]
        PIDLoopsAllocations = 28,

        [EnumDescription("IECMemoryAllocationGroupType_ClusterAlarmsSignals", typeof(TabularView))]
        ClusterAlarmsSignals = 29,

        [EnumDescription("IECMemoryAllocationGroupType_ClusterCommands", typeof(TabularView))]
        ClusterCommands = 30,

        [EnumDescription("IECMemoryAllocationGroupType_ClusterAnalogSignals", typeof(TabularView))]
        ClusterAnalogSignals = 31,

        [EnumDescription("IECMemoryAllocationGroupType_UserNonRedundantDigitalVariables", typeof(TabularView))]
        UserNonRedundantDigitalVariables = 32,

        [EnumDescription("IECMemoryAllocationGroupType_UserNonRedundantAnalogVariables", typeof(TabularView))]
        UserNonRedundantAnalogVariables = 33,

        /// <summary>
        /// Eleven areas, including PRESET in holding registers and TBO in input registers, 256
        /// bytes each.
        /// </summary>
        [EnumDescription("IECMemoryAllocationGroupType_AnalogInputsAlarmsPresets", typeof(TabularView))]
        AnalogInputsAlarmsPresets = 34,

        [EnumDescription("IECMemoryAllocationGroupType_MOSOOSBasicCodeGeneration", typeof(TabularView))]
        MOSOOSBasicCodeGeneration = 35,
    }
}
