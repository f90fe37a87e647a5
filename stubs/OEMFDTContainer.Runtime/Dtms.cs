// Stand-in for the FDT container runtime (OEMFDTContainer.Runtime): the DTMs of a project, their
// proxies and communication channels, and the device type information they are created from.
// Only the members the project uses.
using System;
using System.Collections.Generic;
using Fdt;
using Fdt.Dtm;
using Fdt.Dtm.Functions;

namespace OEMFDTContainer.Runtime
{
    /// <summary>
    /// State of a DTM instance, ordered from not running to transferring data online. The default
    /// value means the DTM cannot run, as when it is not installed.
    /// </summary>
    public enum DTMStateEnum
    {
        DTMState_NotRunning,
        DTMStateNotOpen,

        /// <summary>Open and offline; counts as closed like DTMStateNotOpen.</summary>
        DTMStateLoaded,
        DTMStateReady4Comm,
        DTMStateOnline,
        DTMStateOnlineDataTransfer
    }

    public enum ConnectMode
    {
        NormalOnline
    }

    public enum SupportedTransfer
    {
        None,
        Upload,
        Download,
        BothDirections
    }

    /// <summary>FDT version, ordered.</summary>
    public enum FDTVersion
    {
        FdtVersion1,
        FdtVersion2
    }

    public class CommunicationError
    {
        public CommunicationError(string description)
        {
            Description = description;
        }

        public string Description { get; }
    }

    /// <summary>A bus protocol, identified by its id.</summary>
    public class BusCategory
    {
        public Guid ProtocolId { get; set; }

        public string ProtocolName { get; set; }
    }

    public class BusAddress
    {
        public string BusAddressString { get; set; }
    }

    public interface IBaseAddress
    {
        string DisplayAddress { get; }
    }

    /// <summary>
    /// The device type a DTM is created from, read from its catalogue entry.
    /// </summary>
    public class TypeInfoProvider
    {
        private TypeInfoProvider(DTMCatalogData.DeviceTypeInfoEntry deviceType)
        {
            DeviceType = deviceType;
        }

        public DTMCatalogData.DeviceTypeInfoEntry DeviceType { get; }

        public string Name => DeviceType.Name;

        public string Vendor => DeviceType.Vendor;

        public string Version => DeviceType.Version;

        public string Date => DeviceType.Date;

        public string Identifier => DeviceType.Identifier;

        public FDTVersion SupportedFDTVersion => DeviceType.SupportedFDTVersion;

        public DtmCategory DTMType => DeviceType.DTMType;

        public BusCategory[] RequiredProtocols => DeviceType.RequiredProtocols;

        public BusCategory[] SupportedProtocols => DeviceType.SupportedProtocols;

        public static TypeInfoProvider Create(DTMCatalogData.DeviceTypeInfoEntry deviceType)
        {
            return new TypeInfoProvider(deviceType);
        }
    }

    public delegate void DTMEventHandler(object sender, string dtmId);

    public delegate void DTMErrorEventHandler(object sender, string dtmId, string message);

    public delegate void DTMStateChangedEventHandler(object sender, string dtmId, DTMStateEnum dtmState, CommunicationError error);

    public delegate void DTMProgressEventHandler(object sender, string dtmId, int progress, string message, bool show);

    public delegate void DTMTransferFinishedEventHandler(object sender, string dtmId, bool success);

    public class DTMListEvents
    {
        public event DTMErrorEventHandler DTMError;

        public event DTMEventHandler DTMChanged;

        public event DTMEventHandler DTMParameterChanged;

        public event DTMStateChangedEventHandler DTMStateChanged;

        public event DTMEventHandler DTMFunctionChanged;

        public event DTMProgressEventHandler DTMProgress;

        public event DTMTransferFinishedEventHandler DTMDownloadFinished;

        public event DTMTransferFinishedEventHandler DTMUploadFinished;

        internal void OnChanged(object sender, string dtmId, bool parameter)
        {
            (parameter ? DTMParameterChanged : DTMChanged)?.Invoke(sender, dtmId);
        }

        internal void OnStateChanged(object sender, string dtmId, DTMStateEnum state)
        {
            DTMStateChanged?.Invoke(sender, dtmId, state, null);
        }

        internal void OnProgress(object sender, string dtmId, int progress, string message)
        {
            DTMProgress?.Invoke(sender, dtmId, progress, message, true);
        }

        internal void OnTransferFinished(object sender, string dtmId, bool upload, bool success)
        {
            (upload ? DTMUploadFinished : DTMDownloadFinished)?.Invoke(sender, dtmId, success);
        }
    }

    /// <summary>
    /// The DTM instances of a project, keyed by DTM id.
    /// </summary>
    public interface IDTMList : IEnumerable<IDTMListItem>
    {
        /// <returns>The DTM, or null when the project holds no DTM with this id.</returns>
        IDTMListItem this[string dtmId] { get; }

        DTMListEvents Events { get; }

        bool Contains(string dtmId);

        IDTMListItem AddDtm(TypeInfoProvider typeInfoProvider);

        /// <param name="force">Removes the DTM without starting it first.</param>
        void RemoveDTM(string dtmId, bool force);

        TypeInfoProvider GetTypeInfoProvider(Fdt.Frame.ImportExport.DtmNode dtmNode);
    }

    public interface IDTMListItem
    {
        string DTMID { get; }

        string TAG { get; }

        DTMStateEnum DTMState { get; }

        TypeInfoProvider DTMTypeInfo { get; }

        ICustomAttributes CustomAttributes { get; }

        bool IsInstalled { get; }

        /// <summary>Opens the DTM; disposing the proxy releases it.</summary>
        IDTMProxy OpenDTM();

        BusCategory[] GetActiveProtocols();

        IBaseAddress GetCustomBusAddress(Guid protocolId);
    }

    public interface IFdt2DTMListItem : IDTMListItem
    {
        void WaitForRunningState();
    }

    public interface IProxyBaseFunctions
    {
        /// <summary>The functions the DTM offers; null when it offers none.</summary>
        FunctionInfo DTMFunctions { get; }

        /// <summary>Runs one of the DTM's functions, as a user interface it opens.</summary>
        void ExecuteFunction(FunctionItem function);
    }

    public interface IDTMProxy : IDisposable, IProxyBaseFunctions
    {
        string TAG { get; set; }

        FDTVersion FdtVersion { get; }

        SupportedTransfer SupportedOnlineTransfer { get; }

        bool IsGUIOpened { get; }

        FdtList<ICommChannelProxy> CommChannels { get; }

        void SetChildBusAddresses(string[] childDtmIds);

        void CloseAllGUIs();

        void ExecuteDefaultFunction();

        void GoOnline(ConnectMode connectMode);

        void GoOffline(bool force);

        void UploadParameters();

        void DownloadParameters();

        bool CancelOperation();

        void Save();
    }

    public interface IFDT12xDTMProxy : IDTMProxy
    {
        void SetBusAddress(bool showDialog, BusAddress busAddress);
    }

    public delegate void ScanProgressEventHandler(object sender, string dtmId, int progress);

    public delegate void ScanFinishedEventHandler(object sender, string dtmId, ScanResult result);

    public interface ICommChannelProxy : IDisposable
    {
        string ChannelID { get; }

        string ChannelLabel { get; }

        BusCategory[] SupportedProtocols { get; }

        /// <summary>Starts a scan; finished is called with the result.</summary>
        void Scan(Fdt.Communication.ScanRequest request, ScanProgressEventHandler progress, ScanFinishedEventHandler finished);

        bool CancelScan();
    }
}
