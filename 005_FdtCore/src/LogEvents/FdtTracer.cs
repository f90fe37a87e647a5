/*
 * Wraps one FDT container so that each call a DTM makes back into it is logged before and after it
 * is forwarded. Each explicit interface member casts the stored container to the interface it
 * implements and wraps the forwarded call in a lambda. It hands that lambda, its own reflected
 * name and its named argument values to one of the two ExecuteTraced overloads. Those overloads
 * write a start trace, run the lambda and write an end trace with any non-null result. On an
 * exception they log it, swallow it and return the default value. The start and end traces exist
 * only in builds where TRACE is defined; the exception logging is always compiled in.
 */
using Jigfdt.Fdt100;
using System;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace FdtCore.LogEvents
{
    /// <summary>
    /// This class is a proxy for a certain FDT/DTM. It wraps around a FDT/DTM instance and will log every interaction
    /// between the FDT/DTM and the FDT container.
    /// </summary>
    public sealed class FdtTracer : IFdtContainer, IFdtDialog, IDtmEvents, IDtmEvents2, IFdtActiveX,
        IFdtActiveX2, IDtmAuditTrailEvents, IFdtBulkData, IFdtTopology, IFdtBtmTopology, IDtmScanEvents,
        IDtmRedundancyEvents, IDtmSingleDeviceDataAccessEvents, IDtmSingleInstanceDataAccessEvents
    {
        /// <summary>
        /// Identifier of the wrapped DTM. It never appears in a log line itself; on every log entry
        /// it is passed to environment.GetDeviceName, and the entry is labelled with the device
        /// name that comes back.
        /// </summary>
        private readonly string dtmId;
        /// <summary>
        /// The real container that every call is forwarded to. Only the IFdtContainer type is
        /// required by the constructor. Every other interface is reached by a cast at call time,
        /// inside the traced lambda, so a container that lacks one of them throws only when that
        /// member is called, and the exception is handled by ExecuteTraced's catch.
        /// </summary>
        private readonly IFdtContainer originalFdtContainer;
        /// <summary>
        /// Used only to turn dtmId into a device name for log entries. The name is looked up again
        /// for each entry, not cached here.
        /// </summary>
        private readonly Project.ProjectEnvironment environment;

        /// <summary>
        /// Stores the three arguments as given, with no null checks.
        /// </summary>
        public FdtTracer(string dtmId, IFdtContainer fdtContainer, Project.ProjectEnvironment environment)
        {
            this.dtmId = dtmId;
            this.environment = environment;
            this.originalFdtContainer = fdtContainer;
        }

        /// <inheritdoc /> 
        bool IFdtContainer.SaveRequest(string systemTag)
        {
            // MethodBase.GetCurrentMethod is evaluated here as an argument, in this interface
            // member itself and not inside the lambda, so the traced name is that of this explicit
            // implementation, which carries the interface's qualified name rather than a generated
            // lambda name. If the forwarded call throws, the caller gets false.
            return ExecuteTraced(() => originalFdtContainer.SaveRequest(systemTag), MethodBase.GetCurrentMethod().Name,
                new FormattingParameter("systemTag", systemTag));
        }

        /// <inheritdoc /> 
        bool IFdtContainer.LockDataSet(string systemTag)
        {
            // As with SaveRequest, an exception in the container is logged and becomes a false
            // return, so false here does not tell a refused lock from one that threw.
            return ExecuteTraced(() => originalFdtContainer.LockDataSet(systemTag), MethodBase.GetCurrentMethod().Name,
                new FormattingParameter("systemTag", systemTag));
        }

        /// <inheritdoc /> 
        bool IFdtContainer.UnlockDataSet(string systemTag)
        {
            return ExecuteTraced(() => originalFdtContainer.UnlockDataSet(systemTag), MethodBase.GetCurrentMethod().Name,
                new FormattingParameter("systemTag", systemTag));
        }

        /// <inheritdoc /> 
        string IFdtContainer.GetXmlSchemaPath()
        {
            // No parameters are passed, so the start trace is "Calling" and the name with no
            // parenthesised list. A null path is left out of the end trace, which then looks the
            // same as the end trace of a void member.
            return ExecuteTraced(() => originalFdtContainer.GetXmlSchemaPath(), MethodBase.GetCurrentMethod().Name);
        }

        /// <inheritdoc /> 
        string IFdtDialog.UserDialog(string systemTag, string userMessage)
        {
            // The cast to IFdtDialog runs inside the lambda, so a container without that interface
            // throws InvalidCastException within ExecuteTraced's try. The exception is logged and
            // the caller receives null as the dialog result.
            return ExecuteTraced(() => ((IFdtDialog)originalFdtContainer).UserDialog(systemTag, userMessage), MethodBase.GetCurrentMethod().Name,
                new FormattingParameter("systemTag", systemTag), new FormattingParameter("userMessage", userMessage));
        }

        /// <inheritdoc /> 
        void IDtmEvents.OnParameterChanged(string systemTag, string parameter)
        {
            // Void members use the Action overload of ExecuteTraced, so the end trace never
            // carries a value, only the name.
            ExecuteTraced(() => ((IDtmEvents)originalFdtContainer).OnParameterChanged(systemTag, parameter), MethodBase.GetCurrentMethod().Name,
                new FormattingParameter("systemTag", systemTag), new FormattingParameter("parameter", parameter));
        }

        /// <inheritdoc /> 
        void IDtmEvents.OnErrorMessage(string systemTag, string errorMessage)
        {
            ExecuteTraced(() => ((IDtmEvents)originalFdtContainer).OnErrorMessage(systemTag, errorMessage), MethodBase.GetCurrentMethod().Name,
                new FormattingParameter("systemTag", systemTag), new FormattingParameter("errorMessage", errorMessage));
        }

        /// <inheritdoc /> 
        void IDtmEvents.OnProgress(string systemTag, string title, short percent, bool show)
        {
            // percent and show are boxed into FormattingParameter values and formatted with the
            // invariant culture. A call with 50 and true therefore traces its last two arguments
            // as "percent=50, show=True".
            ExecuteTraced(() => ((IDtmEvents)originalFdtContainer).OnProgress(systemTag, title, percent, show), MethodBase.GetCurrentMethod().Name,
                new FormattingParameter("systemTag", systemTag), new FormattingParameter("title", title),
                new FormattingParameter("percent", percent), new FormattingParameter("show", show));
        }

        /// <inheritdoc /> 
        void IDtmEvents.OnUploadFinished(string invokeId, bool success)
        {
            // invokeId is logged alongside success, so the start and end traces of a finished
            // upload can be matched in the log to the request with the same id.
            ExecuteTraced(() => ((IDtmEvents)originalFdtContainer).OnUploadFinished(invokeId, success), MethodBase.GetCurrentMethod().Name,
                new FormattingParameter("invokeId", invokeId), new FormattingParameter("success", success));
        }

        /// <inheritdoc /> 
        void IDtmEvents.OnDownloadFinished(string invokeId, bool success)
        {
            ExecuteTraced(() => ((IDtmEvents)originalFdtContainer).OnDownloadFinished(invokeId, success), MethodBase.GetCurrentMethod().Name,
                new FormattingParameter("invokeId", invokeId), new FormattingParameter("success", success));
        }

        /// <inheritdoc /> 
        void IDtmEvents.OnApplicationClosed(string invokeId)
        {
            ExecuteTraced(() => ((IDtmEvents)originalFdtContainer).OnApplicationClosed(invokeId), MethodBase.GetCurrentMethod().Name,
                new FormattingParameter("invokeId", invokeId));
        }

        /// <inheritdoc /> 
        void IDtmEvents.OnFunctionChanged(string systemTag)
        {
            ExecuteTraced(() => ((IDtmEvents)originalFdtContainer).OnFunctionChanged(systemTag), MethodBase.GetCurrentMethod().Name,
                new FormattingParameter("systemTag", systemTag));
        }

        /// <inheritdoc /> 
        void IDtmEvents.OnChannelFunctionChanged(string systemTag, string channelPath)
        {
            ExecuteTraced(() => ((IDtmEvents)originalFdtContainer).OnChannelFunctionChanged(systemTag, channelPath), MethodBase.GetCurrentMethod().Name,
                new FormattingParameter("systemTag", systemTag), new FormattingParameter("channelPath", channelPath));
        }

        /// <inheritdoc /> 
        void IDtmEvents.OnPrint(string systemTag, string functionCall)
        {
            ExecuteTraced(() => ((IDtmEvents)originalFdtContainer).OnPrint(systemTag, functionCall), MethodBase.GetCurrentMethod().Name,
                new FormattingParameter("systemTag", systemTag), new FormattingParameter("functionCall", functionCall));
        }

        /// <inheritdoc /> 
        void IDtmEvents.OnNavigation(string systemTag)
        {
            ExecuteTraced(() => ((IDtmEvents)originalFdtContainer).OnNavigation(systemTag), MethodBase.GetCurrentMethod().Name,
                new FormattingParameter("systemTag", systemTag));
        }

        /// <inheritdoc /> 
        void IDtmEvents.OnOnlineStateChanged(string systemTag, bool onlineState)
        {
            ExecuteTraced(() => ((IDtmEvents)originalFdtContainer).OnOnlineStateChanged(systemTag, onlineState), MethodBase.GetCurrentMethod().Name,
                new FormattingParameter("systemTag", systemTag), new FormattingParameter("onlineState", onlineState));
        }

        /// <inheritdoc /> 
        void IDtmEvents.OnPreparedToRelease(string systemTag)
        {
            ExecuteTraced(() => ((IDtmEvents)originalFdtContainer).OnPreparedToRelease(systemTag), MethodBase.GetCurrentMethod().Name,
                new FormattingParameter("systemTag", systemTag));
        }

        /// <inheritdoc /> 
        void IDtmEvents.OnPreparedToReleaseCommunication(string systemTag)
        {
            ExecuteTraced(() => ((IDtmEvents)originalFdtContainer).OnPreparedToReleaseCommunication(systemTag), MethodBase.GetCurrentMethod().Name,
                new FormattingParameter("systemTag", systemTag));
        }

        /// <inheritdoc /> 
        void IDtmEvents.OnInvokedFunctionFinished(string invokeId, bool success)
        {
            ExecuteTraced(() => ((IDtmEvents)originalFdtContainer).OnInvokedFunctionFinished(invokeId, success), MethodBase.GetCurrentMethod().Name,
                new FormattingParameter("invokeId", invokeId), new FormattingParameter("success", success));
        }

        /// <inheritdoc /> 
        void IDtmEvents.OnScanResponse(string invokeId, string response)
        {
            // IDtmEvents and IDtmScanEvents both declare OnScanResponse with this signature. The
            // two explicit implementations keep them apart, and their traced names differ by the
            // interface prefix even though both forward in the same way.
            ExecuteTraced(() => ((IDtmEvents)originalFdtContainer).OnScanResponse(invokeId, response), MethodBase.GetCurrentMethod().Name,
                new FormattingParameter("invokeId", invokeId), new FormattingParameter("response", response));
        }

        /// <inheritdoc /> 
        void IDtmEvents2.OnStateChanged(string systemTag, string xmldoc)
        {
            // The whole xmldoc string is written into the start trace, so a large state document
            // produces an equally large log line.
            ExecuteTraced(() => ((IDtmEvents2)originalFdtContainer).OnStateChanged(systemTag, xmldoc), MethodBase.GetCurrentMethod().Name,
                new FormattingParameter("systemTag", systemTag), new FormattingParameter("xmldoc", xmldoc));
        }

        /// <inheritdoc /> 
        bool IFdtActiveX.OpenActiveXControlRequest(string systemTag, string functionCall)
        {
            // The bool result is boxed, and it is never null, so the end trace always includes it,
            // for example "with return value True".
            return ExecuteTraced(() => ((IFdtActiveX)originalFdtContainer).OpenActiveXControlRequest(systemTag, functionCall), MethodBase.GetCurrentMethod().Name,
                new FormattingParameter("systemTag", systemTag), new FormattingParameter("functionCall", functionCall));
        }

        /// <inheritdoc /> 
        bool IFdtActiveX.CloseActiveXControlRequest(string invokeId)
        {
            return ExecuteTraced(() => ((IFdtActiveX)originalFdtContainer).CloseActiveXControlRequest(invokeId), MethodBase.GetCurrentMethod().Name,
                new FormattingParameter("invokeId", invokeId));
        }

        /// <inheritdoc /> 
        bool IFdtActiveX2.OpenDialogActiveXControlRequest(string systemTag, string functionCall)
        {
            return ExecuteTraced(() => ((IFdtActiveX2)originalFdtContainer).OpenDialogActiveXControlRequest(systemTag, functionCall), MethodBase.GetCurrentMethod().Name,
                new FormattingParameter("systemTag", systemTag), new FormattingParameter("functionCall", functionCall));
        }

        /// <inheritdoc /> 
        bool IFdtActiveX2.OpenChannelActiveXControlRequest(string channelPath, string functionCall)
        {
            return ExecuteTraced(() => ((IFdtActiveX2)originalFdtContainer).OpenChannelActiveXControlRequest(channelPath, functionCall), MethodBase.GetCurrentMethod().Name,
                new FormattingParameter("channelPath", channelPath), new FormattingParameter("functionCall", functionCall));
        }

        /// <inheritdoc /> 
        bool IFdtActiveX2.CloseChannelActiveXControlRequest(string invokeId)
        {
            return ExecuteTraced(() => ((IFdtActiveX2)originalFdtContainer).CloseChannelActiveXControlRequest(invokeId), MethodBase.GetCurrentMethod().Name,
                new FormattingParameter("invokeId", invokeId));
        }

        /// <inheritdoc /> 
        bool IFdtActiveX2.OpenDialogChannelActiveXControlRequest(string channelPath, string functionCall)
        {
            return ExecuteTraced(() => ((IFdtActiveX2)originalFdtContainer).OpenDialogChannelActiveXControlRequest(channelPath, functionCall), MethodBase.GetCurrentMethod().Name,
                new FormattingParameter("channelPath", channelPath), new FormattingParameter("functionCall", functionCall));
        }

        /// <inheritdoc /> 
        bool IDtmAuditTrailEvents.OnStartTransaction(string systemTag)
        {
            // If the container throws, the exception is logged and the transaction start is
            // reported to the DTM as false.
            return ExecuteTraced(() => ((IDtmAuditTrailEvents)originalFdtContainer).OnStartTransaction(systemTag), MethodBase.GetCurrentMethod().Name,
                new FormattingParameter("systemTag", systemTag));
        }

        /// <inheritdoc /> 
        void IDtmAuditTrailEvents.OnAuditTrailEvent(string systemTag, string logEntry)
        {
            // The full logEntry text is copied into the trace as the value after "logEntry=".
            ExecuteTraced(() => ((IDtmAuditTrailEvents)originalFdtContainer).OnAuditTrailEvent(systemTag, logEntry), MethodBase.GetCurrentMethod().Name,
                new FormattingParameter("systemTag", systemTag), new FormattingParameter("logEntry", logEntry));
        }

        /// <inheritdoc /> 
        bool IDtmAuditTrailEvents.OnEndTransaction(string systemTag)
        {
            return ExecuteTraced(() => ((IDtmAuditTrailEvents)originalFdtContainer).OnEndTransaction(systemTag), MethodBase.GetCurrentMethod().Name,
                new FormattingParameter("systemTag", systemTag));
        }

        /// <inheritdoc /> 
        string IFdtBulkData.GetProjectRelatedPath(string systemTag)
        {
            return ExecuteTraced(() => ((IFdtBulkData)originalFdtContainer).GetProjectRelatedPath(systemTag), MethodBase.GetCurrentMethod().Name,
                new FormattingParameter("systemTag", systemTag));
        }

        /// <inheritdoc /> 
        string IFdtBulkData.GetInstanceRelatedPath(string systemTag)
        {
            return ExecuteTraced(() => ((IFdtBulkData)originalFdtContainer).GetInstanceRelatedPath(systemTag), MethodBase.GetCurrentMethod().Name,
                new FormattingParameter("systemTag", systemTag));
        }

        /// <inheritdoc /> 
        string IFdtTopology.GetParentNodes(string systemTag)
        {
            // IFdtTopology and IFdtBtmTopology share this member name and signature. Each explicit
            // implementation casts to its own interface, so the container decides the two
            // separately and the traces name them separately.
            return ExecuteTraced(() => ((IFdtTopology)originalFdtContainer).GetParentNodes(systemTag), MethodBase.GetCurrentMethod().Name,
                new FormattingParameter("systemTag", systemTag));
        }

        /// <inheritdoc /> 
        string IFdtTopology.GetChildNodes(string systemTag, string channelPath)
        {
            return ExecuteTraced(() => ((IFdtTopology)originalFdtContainer).GetChildNodes(systemTag, channelPath), MethodBase.GetCurrentMethod().Name,
                new FormattingParameter("systemTag", systemTag), new FormattingParameter("channelPath", channelPath));
        }

        /// <inheritdoc /> 
        string IFdtTopology.CreateChild(string deviceType, string channelPath)
        {
            return ExecuteTraced(() => ((IFdtTopology)originalFdtContainer).CreateChild(deviceType, channelPath), MethodBase.GetCurrentMethod().Name,
                new FormattingParameter("deviceType", deviceType), new FormattingParameter("channelPath", channelPath));
        }

        /// <inheritdoc /> 
        bool IFdtTopology.DeleteChild(string systemTag, string channelPath)
        {
            return ExecuteTraced(() => ((IFdtTopology)originalFdtContainer).DeleteChild(systemTag, channelPath), MethodBase.GetCurrentMethod().Name,
                new FormattingParameter("systemTag", systemTag), new FormattingParameter("channelPath", channelPath));
        }

        /// <inheritdoc /> 
        IDtm IFdtTopology.GetDtmForSystemTag(string systemTag)
        {
            // The returned DTM is passed back as it is, not wrapped in another tracer. Its end
            // trace shows whatever string formatting of that object yields, and a null result,
            // including the default after an exception, adds no return value to the trace.
            return ExecuteTraced(() => ((IFdtTopology)originalFdtContainer).GetDtmForSystemTag(systemTag), MethodBase.GetCurrentMethod().Name,
                new FormattingParameter("systemTag", systemTag));
        }

        /// <inheritdoc /> 
        string IFdtTopology.GetDtmInfoList()
        {
            return ExecuteTraced(() => ((IFdtTopology)originalFdtContainer).GetDtmInfoList(), MethodBase.GetCurrentMethod().Name);
        }

        /// <inheritdoc /> 
        bool IFdtTopology.MoveChild(string systemTag, string destinationchannelPath)
        {
            return ExecuteTraced(() => ((IFdtTopology)originalFdtContainer).MoveChild(systemTag, destinationchannelPath), MethodBase.GetCurrentMethod().Name,
                new FormattingParameter("systemTag", systemTag), new FormattingParameter("destinationchannelPath", destinationchannelPath));
        }

        /// <inheritdoc /> 
        bool IFdtTopology.ReleaseDtmForSystemTag(string systemTag)
        {
            return ExecuteTraced(() => ((IFdtTopology)originalFdtContainer).ReleaseDtmForSystemTag(systemTag), MethodBase.GetCurrentMethod().Name,
                new FormattingParameter("systemTag", systemTag));
        }

        /// <inheritdoc /> 
        string IFdtBtmTopology.GetParentNodes(string systemTag)
        {
            return ExecuteTraced(() => ((IFdtBtmTopology)originalFdtContainer).GetParentNodes(systemTag), MethodBase.GetCurrentMethod().Name,
                new FormattingParameter("systemTag", systemTag));
        }

        /// <inheritdoc /> 
        string IFdtBtmTopology.GetChildNodes(string systemTag, string channelPath)
        {
            return ExecuteTraced(() => ((IFdtBtmTopology)originalFdtContainer).GetChildNodes(systemTag, channelPath), MethodBase.GetCurrentMethod().Name,
                new FormattingParameter("systemTag", systemTag), new FormattingParameter("channelPath", channelPath));
        }

        /// <inheritdoc /> 
        string IFdtBtmTopology.CreateChild(string deviceType, string channelPath)
        {
            return ExecuteTraced(() => ((IFdtBtmTopology)originalFdtContainer).CreateChild(deviceType, channelPath), MethodBase.GetCurrentMethod().Name,
                new FormattingParameter("deviceType", deviceType), new FormattingParameter("channelPath", channelPath));
        }

        /// <inheritdoc /> 
        bool IFdtBtmTopology.DeleteChild(string systemTag, string channelPath)
        {
            return ExecuteTraced(() => ((IFdtBtmTopology)originalFdtContainer).DeleteChild(systemTag, channelPath), MethodBase.GetCurrentMethod().Name,
                new FormattingParameter("systemTag", systemTag), new FormattingParameter("channelPath", channelPath));
        }

        /// <inheritdoc /> 
        IBtm IFdtBtmTopology.GetBtmForSystemTag(string systemTag)
        {
            // Same handling as GetDtmForSystemTag. The BTM object comes back unwrapped, and the
            // caller gets null if the forwarded call throws.
            return ExecuteTraced(() => ((IFdtBtmTopology)originalFdtContainer).GetBtmForSystemTag(systemTag), MethodBase.GetCurrentMethod().Name,
                new FormattingParameter("systemTag", systemTag));
        }

        /// <inheritdoc /> 
        string IFdtBtmTopology.GetBtmInfoList()
        {
            return ExecuteTraced(() => ((IFdtBtmTopology)originalFdtContainer).GetBtmInfoList(), MethodBase.GetCurrentMethod().Name);
        }

        /// <inheritdoc /> 
        bool IFdtBtmTopology.MoveChild(string systemTag, string destinationchannelPath)
        {
            return ExecuteTraced(() => ((IFdtBtmTopology)originalFdtContainer).MoveChild(systemTag, destinationchannelPath), MethodBase.GetCurrentMethod().Name,
                new FormattingParameter("systemTag", systemTag), new FormattingParameter("destinationchannelPath", destinationchannelPath));
        }

        /// <inheritdoc /> 
        bool IFdtBtmTopology.ReleaseBtmForSystemTag(string systemTag)
        {
            return ExecuteTraced(() => ((IFdtBtmTopology)originalFdtContainer).ReleaseBtmForSystemTag(systemTag), MethodBase.GetCurrentMethod().Name,
                new FormattingParameter("systemTag", systemTag));
        }

        /// <inheritdoc /> 
        void IDtmScanEvents.OnScanResponse(string invokeId, string response)
        {
            ExecuteTraced(() => ((IDtmScanEvents)originalFdtContainer).OnScanResponse(invokeId, response), MethodBase.GetCurrentMethod().Name,
                new FormattingParameter("invokeId", invokeId), new FormattingParameter("response", response));
        }

        /// <inheritdoc /> 
        void IDtmScanEvents.OnScanHardwareResponse(string invokeId, string response)
        {
            ExecuteTraced(() => ((IDtmScanEvents)originalFdtContainer).OnScanHardwareResponse(invokeId, response), MethodBase.GetCurrentMethod().Name,
                new FormattingParameter("invokeId", invokeId), new FormattingParameter("response", response));
        }

        /// <inheritdoc /> 
        bool IDtmRedundancyEvents.OnAddedRedundantChild(string systemTag, string channelPath)
        {
            // The bool result is forwarded unchanged. An exception in the container makes the DTM
            // see false.
            return ExecuteTraced(() => ((IDtmRedundancyEvents)originalFdtContainer).OnAddedRedundantChild(systemTag, channelPath), MethodBase.GetCurrentMethod().Name,
                new FormattingParameter("systemTag", systemTag), new FormattingParameter("channelPath", channelPath));
        }

        /// <inheritdoc /> 
        bool IDtmRedundancyEvents.OnRemovedRedundantChild(string systemTag, string channelPath)
        {
            return ExecuteTraced(() => ((IDtmRedundancyEvents)originalFdtContainer).OnRemovedRedundantChild(systemTag, channelPath), MethodBase.GetCurrentMethod().Name,
                new FormattingParameter("systemTag", systemTag), new FormattingParameter("channelPath", channelPath));
        }

        /// <inheritdoc /> 
        void IDtmSingleDeviceDataAccessEvents.OnItemListResponse(string invokeId, string response)
        {
            // The response string is logged in full in the start trace. The void overload adds
            // nothing to the end trace.
            ExecuteTraced(() => ((IDtmSingleDeviceDataAccessEvents)originalFdtContainer).OnItemListResponse(invokeId, response), MethodBase.GetCurrentMethod().Name,
                new FormattingParameter("invokeId", invokeId), new FormattingParameter("response", response));
        }

        /// <inheritdoc /> 
        void IDtmSingleDeviceDataAccessEvents.OnDeviceItemListChanged(string systemTag)
        {
            ExecuteTraced(() => ((IDtmSingleDeviceDataAccessEvents)originalFdtContainer).OnDeviceItemListChanged(systemTag), MethodBase.GetCurrentMethod().Name,
                new FormattingParameter("systemTag", systemTag));
        }

        /// <inheritdoc /> 
        void IDtmSingleDeviceDataAccessEvents.OnReadResponse(string invokeId, string response)
        {
            ExecuteTraced(() => ((IDtmSingleDeviceDataAccessEvents)originalFdtContainer).OnReadResponse(invokeId, response), MethodBase.GetCurrentMethod().Name,
                new FormattingParameter("invokeId", invokeId), new FormattingParameter("response", response));
        }

        /// <inheritdoc /> 
        void IDtmSingleDeviceDataAccessEvents.OnWriteResponse(string invokeId, string response)
        {
            ExecuteTraced(() => ((IDtmSingleDeviceDataAccessEvents)originalFdtContainer).OnWriteResponse(invokeId, response), MethodBase.GetCurrentMethod().Name,
                new FormattingParameter("invokeId", invokeId), new FormattingParameter("response", response));
        }

        /// <summary>
        /// Goes through the Action overload, like the other void members, so only the call, its
        /// systemTag and any exception reach the log.
        /// </summary>
        void IDtmSingleInstanceDataAccessEvents.OnInstanceItemListChanged(string systemTag)
        {
            ExecuteTraced(() => ((IDtmSingleInstanceDataAccessEvents)originalFdtContainer).OnInstanceItemListChanged(systemTag), MethodBase.GetCurrentMethod().Name,
                new FormattingParameter("systemTag", systemTag));
        }

        /// <summary>
        /// Because of the Conditional attribute, calls to this method and the evaluation of their
        /// arguments are left out entirely when TRACE is not defined. In such builds nothing is
        /// logged on the normal path.
        /// </summary>
        [Conditional("TRACE")]
        private void RegisterCallbackStart(string text, params FormattingParameter[] parameters)
        {
            // An empty params array, as from GetXmlSchemaPath, skips the parenthesised list, so
            // the text stays just the member name.
            if (parameters.Any())
            {
                // Each pair becomes "name=value" under the invariant culture. A null value is
                // formatted as an empty string, so a null systemTag shows as "systemTag=".
                var parameterValues = parameters.Select(parameter => string.Format(CultureInfo.InvariantCulture, "{0}={1}", parameter.Name, parameter.Value));
                var mergedValues = string.Join(", ", parameterValues);
                // For SaveRequest called with "T1", the text becomes the member name followed by "
                // (systemTag=T1)", and output then prefixes it with "Calling ".
                text = string.Format(CultureInfo.InvariantCulture, "{0} ({1})", text, mergedValues);
            }
            var output = string.Format(CultureInfo.InvariantCulture, "Calling {0}", text);
            // Logged at Trace level under the device name resolved for dtmId, with this tracer as
            // the reporting object.
            LogProvider.Report(this, OEMFDTContainer.Runtime.LogEventTypeEnum.Trace, environment.GetDeviceName(dtmId), output);
        }

        /// <summary>
        /// Compiled away like RegisterCallbackStart when TRACE is not defined. The end trace is
        /// written only after the callback has returned normally.
        /// </summary>
        [Conditional("TRACE")]
        private void RegisterCallbackEnd(string text, object returnValue = null)
        {
            // Only null is skipped. A false or 0 result is boxed and therefore still printed, so a
            // bool member returning false traces "with return value False", while a null string or
            // object result looks like a void return.
            if (returnValue != null)
            {
                text = string.Format(CultureInfo.InvariantCulture, "{0} with return value {1}", text, returnValue);
            }
            // The final line reads "Returned from " and the name, plus " with return value " and
            // the value when one was added.
            var output = string.Format(CultureInfo.InvariantCulture, "Returned from {0}", text);
            LogProvider.Report(this, OEMFDTContainer.Runtime.LogEventTypeEnum.Trace, environment.GetDeviceName(dtmId), output);
        }

        [SuppressMessage("Design", "CA1031:Do not catch general exception types", Justification = "Because we are intercepting routines from the FDTComponent while handling COM objects, we do not know which exceptions to handle for these operations.")]
        private void ExecuteTraced(Action callback, string callbackName, params FormattingParameter[] parameters)
        {
            // The start trace sits inside the try as well, so an exception while building or
            // reporting it is caught too, and the callback is then never run.
            try
            {
                RegisterCallbackStart(callbackName, parameters);
                callback();
                // Reached only if the callback did not throw, so an exception leaves a start trace
                // in the log with no matching end trace.
                RegisterCallbackEnd(callbackName);
            }
            catch (Exception e)
            {
                // The exception is logged with the device name and then swallowed. The DTM that
                // made the call never sees it.
                LogProvider.Report(this, e, environment.GetDeviceName(dtmId));
            }
        }

        [SuppressMessage("Design", "CA1031:Do not catch general exception types", Justification = "Because we are intercepting routines from the FDTComponent while handling COM objects, we do not know which exceptions to handle for these operations.")]
        private T ExecuteTraced<T>(Func<T> callback, string callbackName, params FormattingParameter[] parameters)
        {
            // On an exception this default is what the caller receives: false for the bool members
            // and null for the string, IDtm and IBtm members.
            T result = default;

            try
            {
                RegisterCallbackStart(callbackName, parameters);
                result = callback();
                // The result is boxed to object for formatting. A null result takes the null
                // branch in RegisterCallbackEnd and is not printed.
                RegisterCallbackEnd(callbackName, result);
            }
            catch (Exception e)
            {
                LogProvider.Report(this, e, environment.GetDeviceName(dtmId));
            }

            // Returns the callback's result unchanged on success, or the default value after a
            // logged exception.
            return result;
        }

        /// <summary>
        /// Holds one argument name and its value, boxed as object, for the start trace. Both are
        /// set once in the constructor and cannot be changed from outside the class.
        /// </summary>
        private class FormattingParameter
        {
            public FormattingParameter(string name, object value)
            {
                Name = name;
                Value = value;
            }

            public string Name { get; private set; }
            public object Value { get; private set; }
        }
    }
}
