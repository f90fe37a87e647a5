namespace Architect.Enums
{
    using Architect.FrameworkExtensions.DataAnnotations;
    using Architect.Properties;

    /// <summary>
    /// Defines the verification error type.
    /// </summary>
    public enum VerificationErrorType : int
    {
        /// <summary>
        /// The full device backpack.
        /// </summary>
        [EnumDescription("Verification_BusIsFull", typeof(Resources))]
        BusIsFull = 0,

        /// <summary>
        /// The cannot insert modules of different families.
        /// </summary>
        [EnumDescription("Verification_CannotInsertDifferentFamilyModules", typeof(Resources))]
        CannotInsertDifferentFamilyModules = 1,

        /// <summary>
        /// The cannot insert fieldbus on I/O modules.
        /// </summary>
        [EnumDescription("Verification_CannotInsertFieldbusOnIO", typeof(Resources))]
        CannotInsertFieldbusOnIO = 2,

        /// <summary>
        /// The peak backpack external consumption.
        /// </summary>
        [EnumDescription("Verification_Consumption", typeof(Resources))]
        Consumption = 3,

        /// <summary>
        /// The incompatible device on backpack.
        /// </summary>
        [EnumDescription("Verification_IncompatibleModule", typeof(Resources))]
        IncompatibleModule = 4,

        /// <summary>
        /// The locked device.
        /// </summary>
        [EnumDescription("Verification_LockedDevice", typeof(Resources))]
        LockedDevice = 5,

        /// <summary>
        /// The maximum number ethernet.
        /// </summary>
        [EnumDescription("Verification_MaximumNumberEthernet", typeof(Resources))]
        MaximumNumberEthernet = 6,

        /// <summary>
        /// The maximum number of I/Os.
        /// </summary>
        [EnumDescription("Verification_MaximumNumberIOs", typeof(Resources))]
        MaximumNumberIOs = 7,

        /// <summary>
        /// The maximum number of profibus master.
        /// </summary>
        [EnumDescription("Verification_MaximumNumberProfibusMaster", typeof(Resources))]
        MaximumNumberProfibusMaster = 8,

        /// <summary>
        /// The no compatible devices with backpack.
        /// </summary>
        [EnumDescription("Verification_NoCompatibleDevices", typeof(Resources))]
        NoCompatibleDevices = 9,

        /// <summary>
        /// The incompatible device on the rack.
        /// </summary>
        [EnumDescription("Verification_UncompatibleRack", typeof(Resources))]
        IncompatibleRack = 10,

        /// <summary>
        /// The modules incompatible with feature.
        /// </summary>
        [EnumDescription("Verification_ModulesIncompatibleWithFeature", typeof(Resources))]
        ModulesIncompatibleWithFeature = 11
    }
}
