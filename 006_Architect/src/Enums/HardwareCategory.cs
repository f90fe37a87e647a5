namespace Architect.Enums
{
    /// <summary>
    /// Defines the hardware categories that device descriptions give their devices and interfaces.
    /// The values are the raw category numbers the code compares with (see <see cref="DeviceCategories"/>).
    /// </summary>
    public enum HardwareCategory : int
    {
        /// <summary>The Profibus DP master module or interface.</summary>
        ProfibusDpMaster = DeviceCategories.DPMasterCategory,

        /// <summary>The Profibus DP slave interface.</summary>
        ProfibusDP = DeviceCategories.DPSlaveCategory,

        /// <summary>The bus coupler of a Profibus slave device.</summary>
        Coupler = DeviceCategories.DPSlaveDeviceCategory,

        /// <summary>The head of a Ponto remote.</summary>
        PontoHead = 35,

        /// <summary>
        /// A Profibus master module on the controller's backplane, whose remotes the controller's
        /// project integrates.
        /// </summary>
        ProfibusBackplane = DeviceCategories.DPMasterCategory,

        /// <summary>The alive slot of a Ponto remote.</summary>
        AliveSlot = 37,

        /// <summary>Digital input modules.</summary>
        DigitalInput = DeviceCategories.DigitalIOInputCategory,

        /// <summary>Digital output modules.</summary>
        DigitalOutput = DeviceCategories.DigitalIOOutputCategory,

        /// <summary>Nexto Jet digital output modules.</summary>
        NextoJetDigitalOutput = 41121,

        /// <summary>Nexto Jet alarm modules.</summary>
        NextoJetAlarmModule = DeviceCategories.DigitalIOMiscCategory,

        /// <summary>Analog input modules.</summary>
        AnalogInput = DeviceCategories.AnalogIOInputCategory,

        /// <summary>Analog output modules.</summary>
        AnalogOutput = DeviceCategories.AnalogIOOutputCategory,

        /// <summary>Nexto Jet analog output modules.</summary>
        NextoJetAnalogOutput = 41221,

        /// <summary>Nexto Jet counter modules.</summary>
        NextoJetCounter = DeviceCategories.AnalogIOMiscCategory,

        /// <summary>Fieldbus modules (CAN, Profibus, Ethernet, Profinet).</summary>
        Fieldbus = 42000,

        /// <summary>CPU modules.</summary>
        Cpu = DeviceCategories.CpuModulesCategory,

        /// <summary>Ethernet modules.</summary>
        EthernetModule = DeviceCategories.EthernetModulesCategory,

        /// <summary>Power supply modules.</summary>
        PowerSupply = DeviceCategories.PowerSupplyModulesCategory,

        /// <summary>Power supply modules, as the rack rules name them.</summary>
        Psu = DeviceCategories.PowerSupplyModulesCategory,

        /// <summary>The Ethernet interface.</summary>
        Ethernet = DeviceCategories.EthernetConnectorCategory,

        /// <summary>The redundancy interface.</summary>
        Redundancy = DeviceCategories.RedundancyConnectorCategory,

        /// <summary>Generic supervisory stations.</summary>
        GenericSupervisoryStation = DeviceCategories.SupervisoryCategory
    }
}
