namespace FdtCore.Project
{
    /// <summary>
    /// Whether a device may be removed from the topology, or why not.
    /// </summary>
    public enum DeviceRemovePermission
    {
        Allowed,
        BlockedDtmIsNotInCatalog,
        BlockedWhileConnected,
        BlockedWhileBusy,
        BlockedWhileUIOpen,
        BlockedUnspecified
    }
}
