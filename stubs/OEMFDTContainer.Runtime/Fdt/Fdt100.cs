// Stand-in for the FDT 1.x interfaces the FDT container runtime carries (Jigfdt.Fdt100): the
// frame-side interfaces a DTM calls back, as the project's tracer implements them, and the opaque
// DTM and BTM objects they hand out.
namespace Jigfdt.Fdt100
{
    /// <summary>
    /// Empty in this stub, so a DTM object can only be passed along here, unlike the FDT 1.x IDtm
    /// interface, which declares the methods a frame application calls on a DTM.
    /// </summary>
    public interface IDtm
    {
    }

    /// <summary>
    /// Empty in this stub as well, unlike the FDT 1.x IBtm interface, which declares the methods a
    /// frame application calls on a block type manager.
    /// </summary>
    public interface IBtm
    {
    }

    public interface IFdtContainer
    {
        bool SaveRequest(string systemTag);

        bool LockDataSet(string systemTag);

        bool UnlockDataSet(string systemTag);

        string GetXmlSchemaPath();
    }

    public interface IFdtDialog
    {
        string UserDialog(string systemTag, string userMessage);
    }

    public interface IDtmEvents
    {
        void OnParameterChanged(string systemTag, string parameter);

        void OnErrorMessage(string systemTag, string errorMessage);

        void OnProgress(string systemTag, string title, short percent, bool show);

        void OnUploadFinished(string invokeId, bool success);

        void OnDownloadFinished(string invokeId, bool success);

        void OnApplicationClosed(string invokeId);

        void OnFunctionChanged(string systemTag);

        void OnChannelFunctionChanged(string systemTag, string channelPath);

        void OnPrint(string systemTag, string functionCall);

        void OnNavigation(string systemTag);

        void OnOnlineStateChanged(string systemTag, bool onlineState);

        void OnPreparedToRelease(string systemTag);

        void OnPreparedToReleaseCommunication(string systemTag);

        void OnInvokedFunctionFinished(string invokeId, bool success);

        void OnScanResponse(string invokeId, string response);
    }

    public interface IDtmEvents2
    {
        void OnStateChanged(string systemTag, string xmldoc);
    }

    public interface IFdtActiveX
    {
        bool OpenActiveXControlRequest(string systemTag, string functionCall);

        bool CloseActiveXControlRequest(string invokeId);
    }

    public interface IFdtActiveX2
    {
        bool OpenDialogActiveXControlRequest(string systemTag, string functionCall);

        bool OpenChannelActiveXControlRequest(string channelPath, string functionCall);

        bool CloseChannelActiveXControlRequest(string invokeId);

        bool OpenDialogChannelActiveXControlRequest(string channelPath, string functionCall);
    }

    public interface IDtmAuditTrailEvents
    {
        bool OnStartTransaction(string systemTag);

        void OnAuditTrailEvent(string systemTag, string logEntry);

        bool OnEndTransaction(string systemTag);
    }

    public interface IFdtBulkData
    {
        string GetProjectRelatedPath(string systemTag);

        string GetInstanceRelatedPath(string systemTag);
    }

    public interface IFdtTopology
    {
        string GetParentNodes(string systemTag);

        string GetChildNodes(string systemTag, string channelPath);

        string CreateChild(string deviceType, string channelPath);

        bool DeleteChild(string systemTag, string channelPath);

        IDtm GetDtmForSystemTag(string systemTag);

        string GetDtmInfoList();

        bool MoveChild(string systemTag, string destinationchannelPath);

        bool ReleaseDtmForSystemTag(string systemTag);
    }

    public interface IFdtBtmTopology
    {
        string GetParentNodes(string systemTag);

        string GetChildNodes(string systemTag, string channelPath);

        string CreateChild(string deviceType, string channelPath);

        bool DeleteChild(string systemTag, string channelPath);

        IBtm GetBtmForSystemTag(string systemTag);

        string GetBtmInfoList();

        bool MoveChild(string systemTag, string destinationchannelPath);

        bool ReleaseBtmForSystemTag(string systemTag);
    }

    public interface IDtmScanEvents
    {
        void OnScanResponse(string invokeId, string response);

        void OnScanHardwareResponse(string invokeId, string response);
    }

    public interface IDtmRedundancyEvents
    {
        bool OnAddedRedundantChild(string systemTag, string channelPath);

        bool OnRemovedRedundantChild(string systemTag, string channelPath);
    }

    public interface IDtmSingleDeviceDataAccessEvents
    {
        void OnItemListResponse(string invokeId, string response);

        void OnDeviceItemListChanged(string systemTag);

        void OnReadResponse(string invokeId, string response);

        void OnWriteResponse(string invokeId, string response);
    }

    public interface IDtmSingleInstanceDataAccessEvents
    {
        void OnInstanceItemListChanged(string systemTag);
    }
}
