/*
 * Carries one channel's scan result, possibly null, with the id of the channel that produced it,
 * to ResultFound subscribers.
 */
namespace FdtCore.ScanTopology
{
    using OEMFDTContainer.Runtime;
    using System;

    internal class ResultFoundEventArgs : EventArgs
    {
        internal ResultFoundEventArgs(string channelId, ScanResult scanResult)
        {
            this.ChannelId = channelId;
            this.ScanResult = scanResult;
        }

        internal string ChannelId { get; }

        internal ScanResult ScanResult { get; }
    }
}
