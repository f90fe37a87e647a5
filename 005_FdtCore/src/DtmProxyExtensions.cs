using System;
using System.Collections.Generic;
using System.Linq;
using DataManagement.FdtData;
using OEMFDTContainer.Runtime;
using Fdt;

namespace FdtCore
{
    /// <summary>
    /// Extension methods to assist in the manipulation of Device Type Managers.
    /// </summary>
    public static class DtmProxyExtensions
    {
        #region Methods

        /// <summary>
        /// Yields a channel once for each pair of supported and required protocols with equal
        /// ProtocolId, so one channel can appear several times. The query is deferred and reads
        /// CommChannels only when enumerated.
        /// </summary>
        internal static IEnumerable<ICommChannelProxy> GetCompatibleChannels(this IDTMProxy dtmProxy, BusCategory[] requiredProtocols)
        {
            #region Channels supporting specific Bus Protocols

            IEnumerable<ICommChannelProxy> channelForBusProtocol =
                from ICommChannelProxy channelProxy in dtmProxy.CommChannels.Cast<ICommChannelProxy>()
                from BusCategory supported in channelProxy.SupportedProtocols.Cast<BusCategory>()
                from BusCategory required in requiredProtocols
                where required.ProtocolId.Equals(supported.ProtocolId)
                select channelProxy;

            return channelForBusProtocol;
            #endregion
        }

        #endregion
    }
}
