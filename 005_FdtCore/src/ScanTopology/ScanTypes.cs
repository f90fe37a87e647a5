namespace FdtCore.ScanTopology
{
    /// <summary>
    /// The steps of a scan.
    /// </summary>
    internal enum ScanStep
    {
        Initialize,
        Run,
        Cancel,
        Finalize
    }

    /// <summary>
    /// Where a scan stands; CancelBeforeNextStep means a cancel waits for the current channel.
    /// </summary>
    internal enum ScanStatus
    {
        Initializing,
        Scanning,
        CancelBeforeNextStep,
        Finalizing,
        Finalized
    }

    /// <summary>
    /// Whether a device found by a scan has a device type chosen for it.
    /// </summary>
    public enum ResultStatus
    {
        NotFound,
        DeviceSelected,
        MultipleExactMatches,
        DeviceUnselected
    }
}
