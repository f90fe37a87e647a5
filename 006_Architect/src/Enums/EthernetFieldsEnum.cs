namespace Architect.Enums
{
    /// <summary>
    /// The addressing fields of an Ethernet interface, in the order in which a duplicate address
    /// is reported on the later field.
    /// </summary>
    public enum EthernetFieldsEnum : int
    {
        /// <summary>
        /// The IP address (of PLC A, active, on a half-cluster network).
        /// </summary>
        IPAddress,

        /// <summary>
        /// The subnet mask.
        /// </summary>
        SubnetMask,

        /// <summary>
        /// The gateway.
        /// </summary>
        Gateway,

        /// <summary>
        /// The IP address of PLC A when it is not active.
        /// </summary>
        IpANonActive,

        /// <summary>
        /// The IP address of PLC B when it is active.
        /// </summary>
        IpBActive,

        /// <summary>
        /// The IP address of PLC B when it is not active.
        /// </summary>
        IpBNonActive
    }
}
