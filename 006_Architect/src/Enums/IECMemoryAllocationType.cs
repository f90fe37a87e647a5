/*
 * Names every kind of memory area that an allocation can belong to, giving each kind a fixed
 * integer code. The codes are grouped so that each family takes its own run of values, usually
 * starting at a multiple of ten. The families cover I, Q and M memory, cluster and CPU areas,
 * Profibus, Ethernet expansion, Modbus servers, clients and networks, DNP3, manual user areas,
 * physical and virtual inputs and outputs, PID loops, alarms and commands. Most members carry an
 * EnumDescription attribute that pairs a key string with the TabularView type, and many per-signal
 * members add a short code as a third argument. There are no methods or state; the numbers and
 * attribute arguments are the whole contract for any code that converts these members to or from
 * integers.
 */
using Architect.FrameworkExtensions.DataAnnotations;
using Architect.Properties;

namespace Architect.Enums
{
    /// <summary>
    /// Every member has an explicit value, so reordering the declarations changes no numbers, but
    /// renumbering a member changes what a cast from that integer yields. C# lets any int be cast
    /// to this type, so a value such as 4, in the gap after MemoryINeverRedundant, is representable
    /// yet matches no member.
    /// </summary>
    public enum IECMemoryAllocationType
    {
        /// <summary>
        /// None is the only member at zero, so a default-initialized field or a new array's
        /// elements read as None; unlike the members that follow, it has no EnumDescription.
        /// </summary>
        None = 0,

        [EnumDescription("IECMemoryAllocationType_MemoryIRedundant", typeof(TabularView))]
        MemoryIRedundant = 1,

        [EnumDescription("IECMemoryAllocationType_MemoryIConvertibleToRedundant", typeof(TabularView))]
        MemoryIConvertibleToRedundant = 2,

        [EnumDescription("IECMemoryAllocationType_MemoryINeverRedundant", typeof(TabularView))]
        MemoryINeverRedundant = 3,

        [EnumDescription("IECMemoryAllocationType_MemoryQRedundant", typeof(TabularView))]
        MemoryQRedundant = 10,

        [EnumDescription("IECMemoryAllocationType_MemoryQConvertibleToRedundant", typeof(TabularView))]
        MemoryQConvertibleToRedundant = 11,

        /// <summary>
        /// The two diagnostics members sit inside the Q run at 12 and 13, so a range test of 10 to
        /// 14 takes in Q diagnostics as well as the plain Q areas.
        /// </summary>
        [EnumDescription("IECMemoryAllocationType_MemoryQDiagnosticsRedundant", typeof(TabularView))]
        MemoryQDiagnosticsRedundant = 12,

        [EnumDescription("IECMemoryAllocationType_MemoryQDiagnosticsConvertibleToRedundant", typeof(TabularView))]
        MemoryQDiagnosticsConvertibleToRedundant = 13,

        [EnumDescription("IECMemoryAllocationType_MemoryQNeverRedundant", typeof(TabularView))]
        MemoryQNeverRedundant = 14,

        [EnumDescription("IECMemoryAllocationType_MemoryMRedundant", typeof(TabularView))]
        MemoryMRedundant = 20,

        [EnumDescription("IECMemoryAllocationType_MemoryMConvertibleToRedundant", typeof(TabularView))]
        MemoryMConvertibleToRedundant = 21,

        /// <summary>
        /// MemoryQPersistent is a Q area by name but has the value 30, outside the 10–14 run, so a
        /// check against that run alone leaves it out.
        /// </summary>
        [EnumDescription("IECMemoryAllocationType_MemoryQPersistent", typeof(TabularView))]
        MemoryQPersistent = 30,


        [EnumDescription("IECMemoryAllocationType_HalfClusterRedundancyPanelInputsAndFastDiagnostics", typeof(TabularView))]
        HalfClusterRedundancyPanelInputsAndFastDiagnostics = 40,

        [EnumDescription("IECMemoryAllocationType_HalfClusterRedundancyPanelOutputs", typeof(TabularView))]
        HalfClusterRedundancyPanelOutputs = 41,

        [EnumDescription("IECMemoryAllocationType_HalfClusterRedundancyAndModuleDiagnostics", typeof(TabularView))]
        HalfClusterRedundancyAndModuleDiagnostics = 42,

        [EnumDescription("IECMemoryAllocationType_CpuNormalDiagnostics", typeof(TabularView))]
        CpuNormalDiagnostics = 50,


        /// <summary>
        /// The key drops the ProfibusNetworks part of the member name, so 60 uses
        /// IECMemoryAllocationType_DigitalAndAnalogInputs, and the outputs at 62 do the same, while
        /// 61, 63, 64 and 65 keep Profibus in their keys.
        /// </summary>
        [EnumDescription("IECMemoryAllocationType_DigitalAndAnalogInputs", typeof(TabularView))]
        ProfibusNetworksDigitalAndAnalogInputs = 60,

        [EnumDescription("IECMemoryAllocationType_ProfibusNetworksMasterFastDiagnostics", typeof(TabularView))]
        ProfibusNetworksMasterFastDiagnostics = 61,

        [EnumDescription("IECMemoryAllocationType_DigitalAndAnalogOutputs", typeof(TabularView))]
        ProfibusNetworksDigitalAndAnalogOutputs = 62,

        [EnumDescription("IECMemoryAllocationType_ProfibusNetworksSlaveAndModulesDiagnostics", typeof(TabularView))]
        ProfibusNetworksSlaveAndModulesDiagnostics = 63,

        [EnumDescription("IECMemoryAllocationType_ProfibusNetworksMasterCommands", typeof(TabularView))]
        ProfibusNetworksMasterCommands = 64,

        [EnumDescription("IECMemoryAllocationType_ProfibusNetworksNormalDiagnostics", typeof(TabularView))]
        ProfibusNetworksNormalDiagnostics = 65,


        /// <summary>
        /// Ethernet expansion repeats the fast diagnostics, commands and normal diagnostics trio
        /// that Profibus networks has at 61, 64 and 65, but has no input or output members.
        /// </summary>
        [EnumDescription("IECMemoryAllocationType_EthernetExpansionFastDiagnostics", typeof(TabularView))]
        EthernetExpansionFastDiagnostics = 70,

        [EnumDescription("IECMemoryAllocationType_EthernetExpansionCommands", typeof(TabularView))]
        EthernetExpansionCommands = 71,

        [EnumDescription("IECMemoryAllocationType_EthernetExpansionNormalDiagnostics", typeof(TabularView))]
        EthernetExpansionNormalDiagnostics = 72,

        /// <summary>
        /// Supervisory server keys use a plain Modbus prefix, and several are reused further down:
        /// the key of 81 also labels 90, the key of 86 also labels 91, 101 and 124, and the key of
        /// 87 also labels 92, so a key alone does not identify a member.
        /// </summary>
        [EnumDescription("IECMemoryAllocationType_ModbusCoilsRedundant", typeof(TabularView))]
        SupervisoryModbusServerCoilsRedundant = 80,

        [EnumDescription("IECMemoryAllocationType_ModbusHoldingRegistersRedundant", typeof(TabularView))]
        SupervisoryModbusServerHoldingRegistersRedundant = 81,

        [EnumDescription("IECMemoryAllocationType_ModbusCoilsNeverRedundant", typeof(TabularView))]
        SupervisoryModbusServerCoilsNeverRedundant = 82,

        [EnumDescription("IECMemoryAllocationType_ModbusHoldingRegistersNeverRedundant", typeof(TabularView))]
        SupervisoryModbusServerHoldingRegistersNeverRedundant = 83,

        [EnumDescription("IECMemoryAllocationType_ModbusInputStatusRedundant", typeof(TabularView))]
        SupervisoryModbusServerInputStatusRedundant = 84,

        [EnumDescription("IECMemoryAllocationType_ModbusInputRegistersRedundant", typeof(TabularView))]
        SupervisoryModbusServerInputRegistersRedundant = 85,

        [EnumDescription("IECMemoryAllocationType_ModbusMappingDisable", typeof(TabularView))]
        SupervisoryModbusServerMappingsDisable = 86,

        [EnumDescription("IECMemoryAllocationType_ModbusDiagnostics", typeof(TabularView))]
        SupervisoryModbusServerDiagnostics = 87,

        /// <summary>
        /// The never redundant input areas of the supervisory server, and at 400 to 403 its
        /// internal areas; none has a TabularView key, so they show their member names.
        /// </summary>
        SupervisoryModbusServerInputContacts = 88,

        SupervisoryModbusServerInputRegisters = 89,



        /// <summary>
        /// Unlike the supervisory server at 80–89, the server at 90–92 has no coils, input status
        /// or input register members, only holding registers, mapping disable and diagnostics.
        /// </summary>
        [EnumDescription("IECMemoryAllocationType_ModbusHoldingRegistersRedundant", typeof(TabularView))]
        HSDNModbusServerHoldingRegisters = 90,

        [EnumDescription("IECMemoryAllocationType_ModbusMappingDisable", typeof(TabularView))]
        HSDNModbusServerMappingsDisable = 91,

        [EnumDescription("IECMemoryAllocationType_ModbusDiagnostics", typeof(TabularView))]
        HSDNModbusServerDiagnostics = 92,



        /// <summary>
        /// The client at 100–103 pairs with the Modbus networks at 120–126 through shared keys:
        /// ModbusMappingDisable labels 101 and 124, ModbusClientDiagnostics labels 102 and 125, and
        /// ModbusMappingDiagnostics labels 103 and 126.
        /// </summary>
        [EnumDescription("IECMemoryAllocationType_ModbusReadHoldingRegisters", typeof(TabularView))]
        HSDNModbusClientHoldingRegisters = 100,

        [EnumDescription("IECMemoryAllocationType_ModbusMappingDisable", typeof(TabularView))]
        HSDNModbusClientMappingsDisable = 101,

        [EnumDescription("IECMemoryAllocationType_ModbusClientDiagnostics", typeof(TabularView))]
        HSDNModbusClientDiagnostics = 102,

        [EnumDescription("IECMemoryAllocationType_ModbusMappingDiagnostics", typeof(TabularView))]
        HSDNModbusClientMappingsDiagnostics = 103,

        /// <summary>
        /// DNP3ServerBinaryInputs is alone in the 110 block; the only other DNP3 members are the
        /// point values at 370 and 371.
        /// </summary>
        [EnumDescription("IECMemoryAllocationType_DNP3BinaryInputs", typeof(TabularView))]
        DNP3ServerBinaryInputs = 110,


        /// <summary>
        /// These keys name only the direction and object kinds, without the ModbusNetworks part of
        /// the member name; the read members each combine two kinds, coils with input status at 121
        /// and holding with input registers at 123.
        /// </summary>
        [EnumDescription("IECMemoryAllocationType_CoilsToWrite", typeof(TabularView))]
        ModbusNetworksCoilsToWrite = 120,

        [EnumDescription("IECMemoryAllocationType_CoilsInputStatusToRead", typeof(TabularView))]
        ModbusNetworksCoilsAndInputStatusToRead = 121,

        [EnumDescription("IECMemoryAllocationType_HoldingRegistersToWrite", typeof(TabularView))]
        ModbusNetworksHoldingRegistersToWrite = 122,

        [EnumDescription("IECMemoryAllocationType_HoldingRegistersInputRegistersToRead", typeof(TabularView))]
        ModbusNetworksHoldingRegistersAndInputRegistersToRead = 123,

        [EnumDescription("IECMemoryAllocationType_ModbusMappingDisable", typeof(TabularView))]
        ModbusNetworksMappingsDisable = 124,

        [EnumDescription("IECMemoryAllocationType_ModbusClientDiagnostics", typeof(TabularView))]
        ModbusNetworksClientDiagnostics = 125,

        [EnumDescription("IECMemoryAllocationType_ModbusMappingDiagnostics", typeof(TabularView))]
        ModbusNetworksMappingsDiagnostics = 126,



        /// <summary>
        /// Key and member names diverge here: 133, ManualUserDiagnostics, uses the
        /// RedundantDiagnostics key, and the never redundant outputs come last at 134, after the
        /// diagnostics, rather than next to the redundant outputs at 132.
        /// </summary>
        [EnumDescription("IECMemoryAllocationType_RedundantInputs", typeof(TabularView))]
        ManualUserInputsRedundant = 130,

        [EnumDescription("IECMemoryAllocationType_NeverRedundantInputs", typeof(TabularView))]
        ManualUserInputsNeverRedundant = 131,

        [EnumDescription("IECMemoryAllocationType_RedundantOutputs", typeof(TabularView))]
        ManualUserOutputsRedundant = 132,

        [EnumDescription("IECMemoryAllocationType_RedundantDiagnostics", typeof(TabularView))]
        ManualUserDiagnostics = 133,

        [EnumDescription("IECMemoryAllocationType_NeverRedundantOutputs", typeof(TabularView))]
        ManualUserOutputsNeverRedundant = 134,


        /// <summary>
        /// From here on, most per-signal members pass a third argument that repeats the code at the
        /// end of the key, such as ESP for 140. Members whose keys differ from that code, such as
        /// the FMAN keys at 250–254 or the NeverRedundant keys at 320–324, still pass the plain
        /// code.
        /// </summary>
        [EnumDescription("IECMemoryAllocationType_ESP", typeof(TabularView),"ESP")]
        DigitalInputsESP = 140,

        /// <summary>
        /// EPT to TBO at 141–150 follow the same order as the virtual inputs at 170–179 and the
        /// alarm presets at 380–389, but one step later because ESP takes 140. For example, REC is
        /// 145 − 141 = 4 places in, matching 174 − 170 = 4, so converting between these families
        /// needs a different base value for each.
        /// </summary>
        [EnumDescription("IECMemoryAllocationType_EPT", typeof(TabularView),"EPT")]
        DigitalInputsEPT = 141,

        [EnumDescription("IECMemoryAllocationType_EPB", typeof(TabularView),"EPB")]
        DigitalInputsEPB = 142,

        [EnumDescription("IECMemoryAllocationType_BYP", typeof(TabularView),"BYP")]
        DigitalInputsBYP = 143,

        [EnumDescription("IECMemoryAllocationType_EBS", typeof(TabularView),"EBS")]
        DigitalInputsEBS = 144,

        [EnumDescription("IECMemoryAllocationType_REC", typeof(TabularView),"REC")]
        DigitalInputsREC = 145,

        [EnumDescription("IECMemoryAllocationType_BYM",typeof(TabularView),"BYM")]
        DigitalInputsBYM = 146,

        [EnumDescription("IECMemoryAllocationType_BYO", typeof(TabularView), "BYO")]
        DigitalInputsBYO = 147,

        [EnumDescription("IECMemoryAllocationType_AB2", typeof(TabularView),"AB2")]
        DigitalInputsAB2 = 148,

        [EnumDescription("IECMemoryAllocationType_RB2", typeof(TabularView), "RB2")]
        DigitalInputsRB2 = 149,

        [EnumDescription("IECMemoryAllocationType_TBO", typeof(TabularView), "TBO")]
        DigitalInputsTBO = 150,


        /// <summary>
        /// The sorted copy of inputs takes the block start 160 and passes EAN as its code, so the
        /// channel alarms start one value in, with EPT at 161, as the digital inputs do at 141.
        /// </summary>
        [EnumDescription("IECMemoryAllocationType_AnalogInputsSortedCopyOfInputs", typeof(TabularView),"EAN")]
        AnalogInputsSortedCopyOfInputs = 160,

        [EnumDescription("IECMemoryAllocationType_AnalogInputsChannelAlarmsEPT", typeof(TabularView),"EPT")]
        AnalogInputsChannelAlarmsEPT = 161,

        [EnumDescription("IECMemoryAllocationType_AnalogInputsChannelAlarmsEPB", typeof(TabularView),"EPB")]
        AnalogInputsChannelAlarmsEPB = 162,

        [EnumDescription("IECMemoryAllocationType_AnalogInputsChannelAlarmsBYP", typeof(TabularView),"BYP")]
        AnalogInputsChannelAlarmsBYP = 163,

        [EnumDescription("IECMemoryAllocationType_AnalogInputsChannelAlarmsEBS", typeof(TabularView),"EBS")]
        AnalogInputsChannelAlarmsEBS = 164,

        [EnumDescription("IECMemoryAllocationType_AnalogInputsChannelAlarmsREC", typeof(TabularView),"REC")]
        AnalogInputsChannelAlarmsREC = 165,

        /// <summary>
        /// The channel alarm run before this member covers only EPT, EPB, BYP, EBS and REC; the BYM
        /// to TBO codes of the digital input runs have no channel alarm member.
        /// </summary>
        [EnumDescription("IECMemoryAllocationType_AnalogInputsOMV", typeof(TabularView),"OMV")]
        AnalogInputsOMV = 166,


        /// <summary>
        /// The virtual run starts at its block value, with EPT at 170, and has no ESP member, so it
        /// holds ten members against the eleven physical digital inputs at 140–150.
        /// </summary>
        [EnumDescription("IECMemoryAllocationType_EPT", typeof(TabularView),"EPT")]
        VirtualDigitalInputsEPT = 170,

        [EnumDescription("IECMemoryAllocationType_EPB", typeof(TabularView),"EPB")]
        VirtualDigitalInputsEPB = 171,

        [EnumDescription("IECMemoryAllocationType_BYP", typeof(TabularView),"BYP")]
        VirtualDigitalInputsBYP = 172,

        [EnumDescription("IECMemoryAllocationType_EBS", typeof(TabularView),"EBS")]
        VirtualDigitalInputsEBS = 173,

        [EnumDescription("IECMemoryAllocationType_REC", typeof(TabularView),"REC")]
        VirtualDigitalInputsREC = 174,

        [EnumDescription("IECMemoryAllocationType_BYM", typeof(TabularView), "BYM")]
        VirtualDigitalInputsBYM = 175,

        [EnumDescription("IECMemoryAllocationType_BYO", typeof(TabularView), "BYO")]
        VirtualDigitalInputsBYO = 176,

        [EnumDescription("IECMemoryAllocationType_AB2", typeof(TabularView), "AB2")]
        VirtualDigitalInputsAB2 = 177,

        [EnumDescription("IECMemoryAllocationType_RB2", typeof(TabularView), "RB2")]
        VirtualDigitalInputsRB2 = 178,

        [EnumDescription("IECMemoryAllocationType_TBO", typeof(TabularView), "TBO")]
        VirtualDigitalInputsTBO = 179,

        /// <summary>
        /// The output codes SLG, OV0, OV1 and SLO at 190–193 share no code with the input runs, and
        /// 180–189 are left unused.
        /// </summary>
        [EnumDescription("IECMemoryAllocationType_SLG", typeof(TabularView),"SLG")]
        DigitalOutputsSLG = 190,

        [EnumDescription("IECMemoryAllocationType_OV0", typeof(TabularView), "OV0")]
        DigitalOutputsOV0 = 191,

        [EnumDescription("IECMemoryAllocationType_OV1", typeof(TabularView),"OV1")]
        DigitalOutputsOV1 = 192,

        [EnumDescription("IECMemoryAllocationType_SLO",typeof(TabularView),"SLO")]
        DigitalOutputsSLO = 193,

        /// <summary>
        /// Analog outputs at 200, the two command kinds at 210 and 220, and the virtual analog
        /// inputs and outputs at 230 and 240 each take a whole block of ten for one member; CMD
        /// goes with the NotAutomaticZero member and CMZ with the AutomaticZero one.
        /// </summary>
        [EnumDescription("IECMemoryAllocationType_AnalogOutputSortedCopyOfOutputs", typeof(TabularView),"SAN")]
        AnalogOutputsSortedCopyOfOutputs = 200,

        [EnumDescription("IECMemoryAllocationType_CMD", typeof(TabularView), "CMD")]
        DigitalCommandsNotAutomaticZero = 210,

        [EnumDescription("IECMemoryAllocationType_CMZ", typeof(TabularView),"CMZ")]
        DigitalCommandsAutomaticZero = 220,
        

        [EnumDescription("IECMemoryAllocationType_EAV", typeof(TabularView),"EAV")]
        VirtualAnalogInputs = 230,


        [EnumDescription("IECMemoryAllocationType_SAV", typeof(TabularView), "SAV")]
        VirtualAnalogOutputs = 240,

        /// <summary>
        /// PID loops span 250–273, the longest run in this enum: 250–254 are the five alarm codes
        /// with FMAN keys, and 255–273 are settings and values whose keys are short tags such as SP
        /// or KP, with no third argument; 274–279 stay unused before 280.
        /// </summary>
        [EnumDescription("IECMemoryAllocationType_FMANEPT", typeof(TabularView), "EPT")]
        PIDLoopsAlarmForcedToManualEPT = 250,

        [EnumDescription("IECMemoryAllocationType_FMANEPB", typeof(TabularView), "EPB")]
        PIDLoopsAlarmForcedToManualEPB = 251,

        [EnumDescription("IECMemoryAllocationType_FMANBYP", typeof(TabularView), "BYP")]
        PIDLoopsAlarmForcedToManualBYP = 252,

        [EnumDescription("IECMemoryAllocationType_FMANEBS", typeof(TabularView), "EBS")]
        PIDLoopsAlarmForcedToManualEBS = 253,

        [EnumDescription("IECMemoryAllocationType_FMANREC", typeof(TabularView), "REC")]
        PIDLoopsAlarmForcedToManualREC = 254,

        [EnumDescription("IECMemoryAllocationType_SelectAutomaticMode", typeof(TabularView))]
        PIDLoopsSelectAutomaticMode = 255,

        [EnumDescription("IECMemoryAllocationType_INPR", typeof(TabularView))]
        PIDLoopsInhibitProportional = 256,

        [EnumDescription("IECMemoryAllocationType_ININ", typeof(TabularView))]
        PIDLoopsInhibitIntegral = 257,

        [EnumDescription("IECMemoryAllocationType_INDE", typeof(TabularView))]
        PIDLoopsInhibitDerivative = 258,

        [EnumDescription("IECMemoryAllocationType_CDIR", typeof(TabularView))]
        PIDLoopsDirectOrReverseConfiguration = 259,

        [EnumDescription("IECMemoryAllocationType_DEER", typeof(TabularView))]
        PIDLoopsDerivativeByErrorOrPVConfiguration = 260,

        [EnumDescription("IECMemoryAllocationType_RESET", typeof(TabularView))]
        PIDLoopsResetErrorCode = 261,

        [EnumDescription("IECMemoryAllocationType_CASC", typeof(TabularView))]
        PIDLoopsSelectInputCascade = 262,

        [EnumDescription("IECMemoryAllocationType_BIAS", typeof(TabularView))]
        PIDLoopsOffset = 263,

        [EnumDescription("IECMemoryAllocationType_DEAD", typeof(TabularView))]
        PIDLoopsDeadband = 264,

        [EnumDescription("IECMemoryAllocationType_MVMN", typeof(TabularView))]
        PIDLoopsMinimumMVValue = 265,

        [EnumDescription("IECMemoryAllocationType_MVMX", typeof(TabularView))]
        PIDLoopsMaximumMVValue = 266,

        [EnumDescription("IECMemoryAllocationType_VMAN", typeof(TabularView))]
        PIDLoopsManualMVValue = 267,

        [EnumDescription("IECMemoryAllocationType_SP", typeof(TabularView))]
        PIDLoopsSetpoint = 268,

        [EnumDescription("IECMemoryAllocationType_MVV", typeof(TabularView))]
        PIDLoopsVirtualMVValue = 269,

        [EnumDescription("IECMemoryAllocationType_ERRCODE", typeof(TabularView))]
        PIDLoopsErrorCode = 270,

        [EnumDescription("IECMemoryAllocationType_KP", typeof(TabularView))]
        PIDLoopsProportionalGain = 271,

        [EnumDescription("IECMemoryAllocationType_TIN", typeof(TabularView))]
        PIDLoopsIntegrationTime = 272,

        [EnumDescription("IECMemoryAllocationType_TD", typeof(TabularView))]
        PIDLoopsDerivativeTime = 273,


        /// <summary>
        /// The Profibus, Modbus mapping and HSDN alarms at 280–284, 290–294 and 300–304 use exactly
        /// the keys and codes of the virtual inputs at 170–174. IECMemoryAllocationType_EPT alone
        /// labels six members, so only the integer value tells these areas apart.
        /// </summary>
        [EnumDescription("IECMemoryAllocationType_EPT", typeof(TabularView),"EPT")]
        ProfibusAlarmsEPT = 280,

        [EnumDescription("IECMemoryAllocationType_EPB", typeof(TabularView),"EPB")]
        ProfibusAlarmsEPB = 281,

        [EnumDescription("IECMemoryAllocationType_BYP", typeof(TabularView),"BYP")]
        ProfibusAlarmsBYP = 282,

        [EnumDescription("IECMemoryAllocationType_EBS", typeof(TabularView),"EBS")]
        ProfibusAlarmsEBS = 283,

        [EnumDescription("IECMemoryAllocationType_REC", typeof(TabularView),"REC")]
        ProfibusAlarmsREC = 284,


        [EnumDescription("IECMemoryAllocationType_EPT", typeof(TabularView),"EPT")]
        ModbusMappingsAlarmsEPT = 290,

        [EnumDescription("IECMemoryAllocationType_EPB", typeof(TabularView),"EPB")]
        ModbusMappingsAlarmsEPB = 291,

        [EnumDescription("IECMemoryAllocationType_BYP", typeof(TabularView),"BYP")]
        ModbusMappingsAlarmsBYP = 292,

        [EnumDescription("IECMemoryAllocationType_EBS", typeof(TabularView),"EBS")]
        ModbusMappingsAlarmsEBS = 293,

        [EnumDescription("IECMemoryAllocationType_REC", typeof(TabularView),"REC")]
        ModbusMappingsAlarmsREC = 294,



        [EnumDescription("IECMemoryAllocationType_EPT", typeof(TabularView),"EPT")]
        HSDNAlarmsEPT = 300,

        [EnumDescription("IECMemoryAllocationType_EPB", typeof(TabularView),"EPB")]
        HSDNAlarmsEPB = 301,

        [EnumDescription("IECMemoryAllocationType_BYP", typeof(TabularView),"BYP")]
        HSDNAlarmsBYP = 302,

        [EnumDescription("IECMemoryAllocationType_EBS", typeof(TabularView),"EBS")]
        HSDNAlarmsEBS = 303,

        [EnumDescription("IECMemoryAllocationType_REC", typeof(TabularView),"REC")]
        HSDNAlarmsREC = 304,


        /// <summary>
        /// ProfibusCommands at 310 uses the generic Commands key and is a separate member from the
        /// Profibus network commands at 64.
        /// </summary>
        [EnumDescription("IECMemoryAllocationType_Commands", typeof(TabularView))]
        ProfibusCommands = 310,


        /// <summary>
        /// Cluster alarms repeat the five alarm codes at 320–324 under their own NeverRedundant
        /// keys, then add the retentivity test at 325 with no code argument.
        /// </summary>
        [EnumDescription("IECMemoryAllocationType_NeverRedundantEPT", typeof(TabularView),"EPT")]
        ClusterAlarmsEPT = 320,

        [EnumDescription("IECMemoryAllocationType_NeverRedundantEPB", typeof(TabularView),"EPB")]
        ClusterAlarmsEPB = 321,

        [EnumDescription("IECMemoryAllocationType_NeverRedundantBYP", typeof(TabularView),"BYP")]
        ClusterAlarmsBYP = 322,

        [EnumDescription("IECMemoryAllocationType_NeverRedundantEBS", typeof(TabularView),"EBS")]
        ClusterAlarmsEBS = 323,

        [EnumDescription("IECMemoryAllocationType_NeverRedundantREC", typeof(TabularView),"REC")]
        ClusterAlarmsREC = 324,

        [EnumDescription("IECMemoryAllocationType_RetentivityTest", typeof(TabularView))]
        ClusterAlarmsRetentivityTest = 325,



        /// <summary>
        /// The regular commands use the CommandsNeverRedundant key rather than one matching their
        /// name, while the special commands at 331 keep a key that matches the member name.
        /// </summary>
        [EnumDescription("IECMemoryAllocationType_CommandsNeverRedundant", typeof(TabularView))]
        ClusterCommandsRegularCommands = 330,

        [EnumDescription("IECMemoryAllocationType_SpecialCommands", typeof(TabularView))]
        ClusterCommandsSpecialCommands = 331,



        [EnumDescription("IECMemoryAllocationType_AnalogSignals", typeof(TabularView))]
        ClusterAnalogSignals = 340,

        /// <summary>
        /// User digital and analog variables take one member per block at 350 and 360, and their
        /// keys drop both the User prefix and the NeverRedundant suffix of the member names.
        /// </summary>
        [EnumDescription("IECMemoryAllocationType_DigitalVariables", typeof(TabularView))]
        UserDigitalVariablesNeverRedundant = 350,

        [EnumDescription("IECMemoryAllocationType_AnalogVariables", typeof(TabularView))]
        UserAnalogVariablesNeverRedundant = 360,


        /// <summary>
        /// Current and previous cycle values sit on the adjacent values 370 and 371, so one is
        /// always one less than the other.
        /// </summary>
        [EnumDescription("IECMemoryAllocationType_DNP3PointCurrentValue", typeof(TabularView))]
        DNP3PointsCurrentCycleValue = 370,

        [EnumDescription("IECMemoryAllocationType_DNP3PointPreviousCycleValue", typeof(TabularView))]
        DNP3PointsPreviousCycleValue = 371,

        /// <summary>
        /// The alarm presets mirror the virtual digital inputs exactly at value minus 210: 380 EPT
        /// pairs with 170 EPT and 389 TBO with 179 TBO, with the same keys and codes. 390 PRESET
        /// has no counterpart in that run.
        /// </summary>
        [EnumDescription("IECMemoryAllocationType_EPT", typeof(TabularView),"EPT")]
        AnalogInputsAlarmsPresetsEPT = 380,

        [EnumDescription("IECMemoryAllocationType_EPB", typeof(TabularView),"EPB")]
        AnalogInputsAlarmsPresetsEPB = 381,

        [EnumDescription("IECMemoryAllocationType_BYP", typeof(TabularView),"BYP")]
        AnalogInputsAlarmsPresetsBYP = 382,

        [EnumDescription("IECMemoryAllocationType_EBS", typeof(TabularView),"EBS")]
        AnalogInputsAlarmsPresetsEBS = 383,

        [EnumDescription("IECMemoryAllocationType_REC", typeof(TabularView),"REC")]
        AnalogInputsAlarmsPresetsREC = 384,

        [EnumDescription("IECMemoryAllocationType_BYM", typeof(TabularView), "BYM")]
        AnalogInputsAlarmsPresetsBYM = 385,

        [EnumDescription("IECMemoryAllocationType_BYO", typeof(TabularView), "BYO")]
        AnalogInputsAlarmsPresetsBYO = 386,

        [EnumDescription("IECMemoryAllocationType_AB2", typeof(TabularView), "AB2")]
        AnalogInputsAlarmsPresetsAB2 = 387,

        [EnumDescription("IECMemoryAllocationType_RB2", typeof(TabularView), "RB2")]
        AnalogInputsAlarmsPresetsRB2 = 388,

        [EnumDescription("IECMemoryAllocationType_TBO", typeof(TabularView), "TBO")]
        AnalogInputsAlarmsPresetsTBO = 389,

        [EnumDescription("IECMemoryAllocationType_PRESET", typeof(TabularView), "PRESET")]
        AnalogInputsAlarmsPresetsPRESET = 390,

        /// <summary>
        /// These four are supervisory server areas by name, 400 and 401 holding registers and 402
        /// and 403 coils, but they lie far from the 80–89 supervisory run, so any check on that run
        /// alone leaves them out.
        /// </summary>
        SupervisoryModbusServerHoldingRegistersRedundantOMV = 400,

        SupervisoryModbusServerHoldingRegistersRedundantRCO = 401,

        SupervisoryModbusServerCoilsInternalPEPB = 402,

        SupervisoryModbusServerCoilsInternalPEPT = 403,
    }
}
