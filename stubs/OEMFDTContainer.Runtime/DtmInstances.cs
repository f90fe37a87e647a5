// Stand-in for the FDT container runtime (OEMFDTContainer.Runtime): the DTM instances of a project,
// in memory, with their proxies and communication channels. No DTM runs: an instance keeps its tag,
// bus address and state; connecting, transfers and scans act on the stand-in devices of the data
// file, and a user interface is a window the project environment's GUI callback opens.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Xml.Linq;
using System.Xml.Serialization;
using Fdt;
using Fdt.Communication;
using Fdt.Dtm.Functions;
using Fdt.Frame.ImportExport;
using Jigfdt.Fdt100;
using OEMFDTContainer.Runtime.Callbacks;
using OEMFDTContainer.Runtime.Exceptions;

namespace OEMFDTContainer.Runtime
{
    internal class DtmList : IDTMList
    {
        private static readonly XmlSerializer TypeSerializer = new XmlSerializer(typeof(DTMCatalogData.DeviceTypeInfoEntry));

        private readonly FrameProject project;
        private readonly List<DtmListItem> items = new List<DtmListItem>();

        internal DtmList(FrameProject project)
        {
            this.project = project;
        }

        public DTMListEvents Events { get; } = new DTMListEvents();

        internal IEnumerable<DtmListItem> Items => items.ToList();

        public IDTMListItem this[string dtmId] => items.FirstOrDefault(item => item.DTMID == dtmId);

        public bool Contains(string dtmId)
        {
            return this[dtmId] != null;
        }

        public IDTMListItem AddDtm(TypeInfoProvider typeInfoProvider)
        {
            if (InstalledDtms.Find(typeInfoProvider.DeviceType) == null)
            {
                throw new DTMNotInstalledException("The DTM " + typeInfoProvider.Name + " is not installed.");
            }

            return Add(Guid.NewGuid().ToString(), typeInfoProvider.DeviceType, typeInfoProvider.Name);
        }

        /// <param name="force">False asks the DTM to release first, which a DTM that is not installed cannot.</param>
        public void RemoveDTM(string dtmId, bool force)
        {
            DtmListItem item = (DtmListItem)this[dtmId] ?? throw new RuntimeFrameException("The project holds no DTM " + dtmId + ".");
            if (!force && !item.IsInstalled)
            {
                throw new DTMStartException("The DTM " + item.TAG + " cannot be started.");
            }

            item.Close();
            items.Remove(item);
            if (project.Topology.AllNodes.Contains(dtmId))
            {
                project.Tree.RemoveNode(dtmId);
            }
        }

        public TypeInfoProvider GetTypeInfoProvider(DtmNode dtmNode)
        {
            return TypeInfoProvider.Create(dtmNode.DeviceType ?? throw new DTMNotInstalledException("The node names no device type."));
        }

        public IEnumerator<IDTMListItem> GetEnumerator()
        {
            return items.Cast<IDTMListItem>().ToList().GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        internal DtmListItem Add(string dtmId, DTMCatalogData.DeviceTypeInfoEntry deviceType, string tag)
        {
            DtmListItem item = deviceType.SupportedFDTVersion >= FDTVersion.FdtVersion2
                ? new Fdt2DtmListItem(project, dtmId, deviceType)
                : new DtmListItem(project, dtmId, deviceType);
            item.Tag = tag;
            items.Add(item);
            return item;
        }

        /// <summary>Recreates a DTM from the engineering data it was saved or exported with.</summary>
        internal DtmListItem Restore(string dtmId, byte[] engineeringData, string tag = null)
        {
            XElement data = XElement.Parse(Encoding.UTF8.GetString(engineeringData));
            var deviceType = (DTMCatalogData.DeviceTypeInfoEntry)TypeSerializer.Deserialize(data.Elements().First().CreateReader());
            DtmListItem item = Add(dtmId, deviceType, tag ?? (string)data.Attribute("Tag"));
            item.Address = (string)data.Attribute("Address");
            return item;
        }

        internal static byte[] GetEngineeringData(DtmListItem item)
        {
            var type = new XDocument();
            using (System.Xml.XmlWriter writer = type.CreateWriter())
            {
                TypeSerializer.Serialize(writer, item.DeviceType);
            }

            var data = new XElement("Dtm", new XAttribute("Tag", item.TAG), type.Root);
            if (item.Address != null)
            {
                data.Add(new XAttribute("Address", item.Address));
            }

            return Encoding.UTF8.GetBytes(data.ToString());
        }
    }

    internal class DtmListItem : IDTMListItem
    {
        private readonly List<IEnvironmentWindow> windows = new List<IEnvironmentWindow>();
        private DTMStateEnum onlineState = DTMStateEnum.DTMStateNotOpen;
        private int openProxies;
        private CancellationTokenSource transfer;

        internal DtmListItem(FrameProject project, string dtmId, DTMCatalogData.DeviceTypeInfoEntry deviceType)
        {
            Project = project;
            DTMID = dtmId;
            DeviceType = deviceType;
            Functions = InstalledDtms.Find(deviceType)?.CreateFunctions();
        }

        public string DTMID { get; }

        public string TAG => Tag;

        /// <summary>
        /// NotRunning when the type is not installed; otherwise the online state, or Loaded while a
        /// proxy or a window is open.
        /// </summary>
        public DTMStateEnum DTMState => !IsInstalled ? DTMStateEnum.DTMState_NotRunning
            : onlineState != DTMStateEnum.DTMStateNotOpen ? onlineState
            : openProxies > 0 || windows.Any() ? DTMStateEnum.DTMStateLoaded : DTMStateEnum.DTMStateNotOpen;

        public TypeInfoProvider DTMTypeInfo => TypeInfoProvider.Create(DeviceType);

        public ICustomAttributes CustomAttributes { get; } = new CustomAttributes();

        public bool IsInstalled => InstalledDtms.Find(DeviceType) != null;

        internal FrameProject Project { get; }

        internal DTMCatalogData.DeviceTypeInfoEntry DeviceType { get; }

        internal string Tag { get; set; }

        internal string Address { get; set; }

        internal FunctionInfo Functions { get; }

        internal bool IsGuiOpened => windows.Any();

        internal InstalledType InstalledType => InstalledDtms.Find(DeviceType);

        /// <summary>
        /// The container the DTM calls, through the project environment's interceptor when it has
        /// one.
        /// </summary>
        internal IFdtContainer Container
        {
            get
            {
                var container = new DtmContainer(this);
                return Project.Environment.CallbackInterceptor?.GetEnvironment(DTMID, container) ?? container;
            }
        }

        internal bool IsDataSetLocked { get; set; }

        public IDTMProxy OpenDTM()
        {
            if (!IsInstalled)
            {
                throw new DTMNotInstalledException("The DTM " + Tag + " is not installed.");
            }

            Interlocked.Increment(ref openProxies);
            return new DtmProxy(this);
        }

        public BusCategory[] GetActiveProtocols()
        {
            return DeviceType.RequiredProtocols;
        }

        public IBaseAddress GetCustomBusAddress(Guid protocolId)
        {
            return Address == null || !DeviceType.RequiredProtocols.Any(protocol => protocol.ProtocolId == protocolId) ? null : new BaseAddress(Address);
        }

        internal byte[] GetEngineeringData()
        {
            return DtmList.GetEngineeringData(this);
        }

        internal void ReleaseProxy()
        {
            Interlocked.Decrement(ref openProxies);
        }

        internal void SetTag(string tag)
        {
            Tag = tag;
            Project.DtmList.Events.OnChanged(this, DTMID, false);
        }

        internal void SetState(DTMStateEnum state)
        {
            onlineState = state;
            Project.DtmList.Events.OnStateChanged(this, DTMID, DTMState);
        }

        /// <summary>Asks the project environment's GUI callback for a window, as a DTM opening its user interface does.</summary>
        internal void OpenWindow(string caption, string functionId, bool isDefault)
        {
            IEnvironmentWindow window = null;
            var callback = new WindowCallback(() => window, closed => windows.Remove(closed));
            window = Project.Environment.EnvironmentGui?.OpenWindow(DTMID, caption, functionId, isDefault, false, false, true, callback);
            if (window == null)
            {
                throw new DTMException("No window could be opened for the DTM " + Tag + ".");
            }

            windows.Add(window);
            if (window is IEnvironmentWindowExtended extended)
            {
                DtmUserInterface.Add(extended, this, caption);
            }
        }

        internal void CloseWindows()
        {
            foreach (IEnvironmentWindow window in windows.ToList())
            {
                window.CloseWindow();
                windows.Remove(window);
            }
        }

        /// <summary>Closes the windows, ends a transfer and goes offline, as before the DTM is released.</summary>
        internal void Close()
        {
            CloseWindows();
            transfer?.Cancel();
            onlineState = DTMStateEnum.DTMStateNotOpen;
        }

        internal void GoOnline()
        {
            if (onlineState < DTMStateEnum.DTMStateOnline)
            {
                SetState(DTMStateEnum.DTMStateOnline);
            }
        }

        internal void GoOffline(bool force)
        {
            if (transfer != null && !force)
            {
                throw new DTMOfflineRequestException("The DTM " + Tag + " is transferring data.");
            }

            transfer?.Cancel();
            SetState(DTMStateEnum.DTMStateNotOpen);
        }

        /// <summary>
        /// Runs in the background, as a DTM's transfer does: the state shows the transfer, progress
        /// is reported half way, and the finished event follows once the call has returned.
        /// </summary>
        internal void StartTransfer(bool upload)
        {
            if (onlineState < DTMStateEnum.DTMStateOnline)
            {
                throw new DTMOnlineRequestException("The DTM " + Tag + " is not connected.");
            }

            if (transfer != null)
            {
                throw new InvalidOperationException("The DTM " + Tag + " is already transferring data.");
            }

            var cancellation = new CancellationTokenSource();
            transfer = cancellation;
            SetState(DTMStateEnum.DTMStateOnlineDataTransfer);
            Task.Run(async () =>
            {
                await Task.Delay(100).ConfigureAwait(false);
                if (!cancellation.IsCancellationRequested)
                {
                    Project.DtmList.Events.OnProgress(this, DTMID, 50, string.Empty);
                    await Task.Delay(100).ConfigureAwait(false);
                }

                bool success = !cancellation.IsCancellationRequested;
                if (success)
                {
                    Transfer(upload);
                }

                transfer = null;
                if (onlineState == DTMStateEnum.DTMStateOnlineDataTransfer)
                {
                    SetState(DTMStateEnum.DTMStateOnline);
                }

                Project.DtmList.Events.OnTransferFinished(this, DTMID, upload, success);
            });
        }

        internal bool CancelTransfer()
        {
            CancellationTokenSource running = transfer ?? throw new InvalidOperationException("The DTM " + Tag + " is not transferring data.");
            running.Cancel();
            return true;
        }

        /// <summary>A download writes the tag to the stand-in device; an upload reads back what the device holds.</summary>
        private void Transfer(bool upload)
        {
            Dictionary<string, string> deviceTags = Project.Frame.DeviceTags;
            lock (deviceTags)
            {
                if (!upload)
                {
                    deviceTags[DTMID] = Tag;
                }
                else if (deviceTags.TryGetValue(DTMID, out string deviceTag) && deviceTag != Tag)
                {
                    Tag = deviceTag;
                    Project.DtmList.Events.OnChanged(this, DTMID, true);
                }
            }
        }

        private sealed class BaseAddress : IBaseAddress
        {
            internal BaseAddress(string address)
            {
                DisplayAddress = address;
            }

            public string DisplayAddress { get; }
        }

        private sealed class WindowCallback : IEnvironmentWindowCallback
        {
            private readonly Func<IEnvironmentWindow> window;
            private readonly Action<IEnvironmentWindow> closed;

            internal WindowCallback(Func<IEnvironmentWindow> window, Action<IEnvironmentWindow> closed)
            {
                this.window = window;
                this.closed = closed;
            }

            /// <summary>The frame asks to close the window; the DTM agrees unless the window refuses.</summary>
            public void CloseRequest(bool forceClose)
            {
                IEnvironmentWindow current = window();
                if (current != null && (forceClose || current.OnDtmCloseRequest()))
                {
                    current.CloseWindow();
                    closed(current);
                }
            }
        }
    }

    internal class Fdt2DtmListItem : DtmListItem, IFdt2DTMListItem
    {
        internal Fdt2DtmListItem(FrameProject project, string dtmId, DTMCatalogData.DeviceTypeInfoEntry deviceType) : base(project, dtmId, deviceType)
        {
        }

        /// <summary>The stand-in's DTMs are running as soon as they are created.</summary>
        public void WaitForRunningState()
        {
        }
    }

    internal class DtmProxy : IFDT12xDTMProxy
    {
        private readonly DtmListItem item;
        private bool isDisposed;

        internal DtmProxy(DtmListItem item)
        {
            this.item = item;
            CommChannels = new FdtList<ICommChannelProxy>();
            foreach (InstalledChannel channel in item.InstalledType.Channels)
            {
                CommChannels.Add(new CommChannelProxy(item, channel));
            }
        }

        public string TAG
        {
            get => item.Tag;
            set => item.SetTag(value);
        }

        public FDTVersion FdtVersion => item.DeviceType.SupportedFDTVersion;

        public SupportedTransfer SupportedOnlineTransfer => item.InstalledType.Transfer;

        public bool IsGUIOpened => item.IsGuiOpened;

        public FdtList<ICommChannelProxy> CommChannels { get; }

        public FunctionInfo DTMFunctions => item.Functions;

        /// <summary>Gives each child without an address the lowest free address on its channel.</summary>
        public void SetChildBusAddresses(string[] childDtmIds)
        {
            TopologyTree.Node node = item.Project.Tree.Find(item.DTMID);
            foreach (string childId in childDtmIds)
            {
                TopologyTree.Node child = item.Project.Tree.Find(childId);
                var childItem = (DtmListItem)item.Project.DTMs[childId];
                if (child == null || childItem == null || childItem.Address != null)
                {
                    continue;
                }

                string channelId = child.GetCommChannelID(item.DTMID);
                var usedAddresses = new HashSet<string>(node.Children.Where(other => other.GetCommChannelID(item.DTMID) == channelId)
                    .Select(other => ((DtmListItem)item.Project.DTMs[other.NodeID])?.Address).Where(used => used != null));
                int free = 1;
                while (usedAddresses.Contains(free.ToString()))
                {
                    free++;
                }

                childItem.Address = free.ToString();
                item.Project.DtmList.Events.OnChanged(this, childId, true);
            }
        }

        public void SetBusAddress(bool showDialog, BusAddress busAddress)
        {
            item.Address = busAddress.BusAddressString;
            item.Project.DtmList.Events.OnChanged(this, item.DTMID, true);
        }

        public void CloseAllGUIs()
        {
            item.CloseWindows();
        }

        public void ExecuteDefaultFunction()
        {
            item.OpenWindow(item.Tag, string.Empty, true);
        }

        public void ExecuteFunction(FunctionItem function)
        {
            item.OpenWindow(item.Tag + " - " + function.Label, function.Label, false);
        }

        public void GoOnline(ConnectMode connectMode)
        {
            item.GoOnline();
        }

        public void GoOffline(bool force)
        {
            item.GoOffline(force);
        }

        public void UploadParameters()
        {
            item.StartTransfer(true);
        }

        public void DownloadParameters()
        {
            item.StartTransfer(false);
        }

        public bool CancelOperation()
        {
            return item.CancelTransfer();
        }

        /// <summary>Writes the DTM's data to its record in the project.</summary>
        public void Save()
        {
            item.Container.SaveRequest(item.DTMID);
        }

        public void Dispose()
        {
            if (!isDisposed)
            {
                isDisposed = true;
                item.ReleaseProxy();
            }
        }
    }

    internal class CommChannelProxy : ICommChannelProxy
    {
        private readonly DtmListItem item;
        private readonly InstalledChannel channel;
        private CancellationTokenSource scan;

        internal CommChannelProxy(DtmListItem item, InstalledChannel channel)
        {
            this.item = item;
            this.channel = channel;
        }

        public string ChannelID => channel.Id;

        public string ChannelLabel => channel.Label;

        public BusCategory[] SupportedProtocols => channel.Protocols;

        /// <summary>
        /// Finds, in the background, the stand-in devices of the data file on this channel's bus that
        /// use the requested protocol, and reports them as an FDT 1.2 scan result.
        /// </summary>
        public void Scan(ScanRequest request, ScanProgressEventHandler progress, ScanFinishedEventHandler finished)
        {
            if (!channel.Protocols.Any(protocol => protocol.ProtocolId == request.ProtocolId))
            {
                throw new DTMScanRequestException("The channel " + channel.Label + " does not support the protocol.");
            }

            var cancellation = new CancellationTokenSource();
            scan = cancellation;
            Task.Run(async () =>
            {
                await Task.Delay(100).ConfigureAwait(false);
                progress?.Invoke(this, item.DTMID, 50);
                await Task.Delay(100).ConfigureAwait(false);
                if (cancellation.IsCancellationRequested)
                {
                    return;
                }

                scan = null;
                finished(this, item.DTMID, new Fdt12xScanResult
                {
                    ResultState = ScanResult.resultStateEnum.succeeded,
                    ScanIdentificationInfos = channel.Devices.Where(device => new Guid(device.ProtocolID.Value) == request.ProtocolId).ToArray(),
                });
            });
        }

        /// <summary>A cancelled scan reports no result.</summary>
        public bool CancelScan()
        {
            CancellationTokenSource running = scan ?? throw new InvalidOperationException("No scan is running on the channel " + channel.Label + ".");
            running.Cancel();
            scan = null;
            return true;
        }

        public void Dispose()
        {
            scan?.Cancel();
        }
    }

    /// <summary>
    /// The container side of a DTM: a save request writes the DTM's data to its project record.
    /// </summary>
    internal class DtmContainer : IFdtContainer
    {
        private readonly DtmListItem item;

        internal DtmContainer(DtmListItem item)
        {
            this.item = item;
        }

        public bool SaveRequest(string systemTag)
        {
            item.Project.SaveDtm(item, item.Project.IsDtmSaved(item.DTMID));
            return true;
        }

        public bool LockDataSet(string systemTag)
        {
            bool wasLocked = item.IsDataSetLocked;
            item.IsDataSetLocked = true;
            return !wasLocked;
        }

        public bool UnlockDataSet(string systemTag)
        {
            bool wasLocked = item.IsDataSetLocked;
            item.IsDataSetLocked = false;
            return wasLocked;
        }

        public string GetXmlSchemaPath()
        {
            return item.Project.Frame.SchemaPath;
        }
    }
}
