namespace Architect.Enums
{
    /// <summary>
    /// Defines the device network type.
    /// </summary>
    public enum NetworkType : int
    {
        /// <summary>
        /// The physical ethernet network.
        /// </summary>
        PhysicalEthernet,

        /// <summary>
        /// The physical profibus network.
        /// </summary>
        PhysicalProfibus,

        /// <summary>
        /// The physical redundancy module link.
        /// </summary>
        PhysicalRedundancyModuleLink,

        /// <summary>
        /// The physical redundancy control panel.
        /// </summary>
        PhysicalRedundancyControlPanel,

        /// <summary>
        /// The logical profibus.
        /// </summary>
        LogicalProfibus,

        /// <summary>
        /// The logical modbus.
        /// </summary>
        LogicalModbus,

        /// <summary>
        /// The logical redundancy module link.
        /// </summary>
        LogicalRedundancyModuleLink,

        /// <summary>
        /// The logical redundancy control panel.
        /// </summary>
        LogicalRedundancyControlPanel,

        /// <summary>
        /// The ethernet connector.
        /// </summary>
        EthernetConnector
    }
}
