/*
 * Scans a network item one channel and protocol at a time through a small step table. Execute
 * validates and starts Initialize, which opens the item's DTM and hands off to Run. Run issues an
 * asynchronous scan request that calls back into CurrentChannelProtocol_ScanFinished. That
 * callback publishes the result through ResultFound, advances the channel and protocol indices and
 * runs Run again until the channels are exhausted. Finalize then disposes the DTM proxy and raises
 * Finished. CurrentStatus is shared with the cancel path, which sets CancelBeforeNextStep so that
 * the next requested step is rerouted to FinalizeScan.
 */
namespace FdtCore.ScanTopology
{
    using FdtCore.Commands;
    using FdtCore.Project;
    using FdtCore.Properties;
    using Fdt.Communication;
    using OEMFDTContainer.Runtime;
    using OEMFDTContainer.Runtime.Exceptions;
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Windows;

    internal class ItemScanner
    {
        private NetworkItem item;
        /// <summary>
        /// Opened in InitializeScan from the item's list entry and disposed in FinalizeScan unless
        /// isDisposeItemRequired has been cleared.
        /// </summary>
        private IDTMProxy itemProxy;
        private ICommChannelProxy currentChannel;
        /// <summary>
        /// Position in itemProxy.CommChannels; once it equals channelsQuantity, the next ScanAsync
        /// finalizes instead of scanning.
        /// </summary>
        private int currentChannelIndex;
        /// <summary>
        /// Position in the current channel's SupportedProtocols; reset to zero for each new
        /// channel.
        /// </summary>
        private int currentProtocolIndex;
        private int channelsQuantity;
        /// <summary>
        /// Cleared on the DTMNotInstalledException and RuntimeFrameException paths so that
        /// FinalizeScan leaves the item proxy alone. It is not set back to true by any later scan.
        /// </summary>
        private bool isDisposeItemRequired;

        internal ItemScanner()
        {
            this.LoadScanSteps();
            this.isDisposeItemRequired = true;
        }

        internal delegate void ResultFoundEventHandler(object sender, ResultFoundEventArgs e);

        internal event ResultFoundEventHandler ResultFound;

        internal event EventHandler StepChanged;

        internal event EventHandler Finished;

        /// <summary>
        /// Counts callbacks whose result was null or failed; this class only increments it.
        /// </summary>
        internal int FailedScans { get; set; }

        internal string ErrorMessageTitle { get; set; }

        internal string ErrorMessage { get; set; }

        private Dictionary<ScanStep, Action> ScanSteps { get; set; }

        private ScanStatus CurrentStatus { get; set; }

        /// <summary>
        /// A call made while this scan is already past its start becomes a cancel request inside
        /// ValidateScan. The same entry point therefore both starts and stops a scan.
        /// </summary>
        internal void Execute(NetworkItem itemToScan)
        {
            if (!this.ValidateScan())
            {
                return;
            }

            LongOperationProvider.Update(this, true, LongOperationWaiter.ScanItemGuid, LongOperation.GetStartingOperation<TopologyOperation>(TopologyOperation.ScanItem), -1);

            this.item = itemToScan;
            this.ExecuteScanStep(ScanStep.Initialize);
        }

        private void ExecuteScanStep(ScanStep step)
        {
            // A pending cancel overrides whatever step was asked for and runs FinalizeScan. This
            // is how a cancel requested between two protocol scans takes effect.
            if (this.CurrentStatus == ScanStatus.CancelBeforeNextStep)
            {
                this.ScanSteps[ScanStep.Cancel]();
            }
            else
            {
                this.ScanSteps[step]();
            }
        }

        private void LoadScanSteps()
        {
            // Cancel and Finalize share FinalizeScan, and Run only dispatches ScanAsync through
            // AsyncProvider, so each scan request starts off the calling thread.
            this.ScanSteps = new Dictionary<ScanStep, Action>()
            {
                { ScanStep.Initialize, this.InitializeScan },
                { ScanStep.Run, () => AsyncProvider.Run(this.ScanAsync) },
                { ScanStep.Cancel, this.FinalizeScan },
                { ScanStep.Finalize, this.FinalizeScan }
            };
        }

        /// <summary>
        /// Issues at most one scan request per call. The chain continues through the ScanFinished
        /// callback, which runs Run again, rather than through a loop here.
        /// </summary>
        private void ScanAsync()
        {
            void HandleError(string title, string message)
            {
                this.ErrorMessageTitle = title;
                this.ErrorMessage = message;
                this.ExecuteScanStep(ScanStep.Finalize);
            }

            void HandleAsyncError()
            {
                this.isDisposeItemRequired = false;
                this.ExecuteScanStep(ScanStep.Finalize);
            }

            void ExecuteCurrentScan()
            {
                ScanRequest request = new ScanRequest(this.currentChannel.SupportedProtocols[this.currentProtocolIndex].ProtocolId, ScanMode.FDT);
                this.currentChannel.Scan(request, null, this.CurrentChannelProtocol_ScanFinished);
            }

            try
            {
                // The cancel thread can set this flag after Run was dispatched, so it is checked
                // again before any request is sent.
                if (this.CurrentStatus == ScanStatus.CancelBeforeNextStep)
                {
                    return;
                }

                if (this.currentChannelIndex >= this.channelsQuantity)
                {
                    this.ExecuteScanStep(ScanStep.Finalize);
                    return;
                }

                // Marks the scan as active; the value is overwritten by CancelBeforeNextStep if a
                // cancel arrives while the request is pending.
                this.CurrentStatus = ScanStatus.Scanning;
                LongOperationProvider.Update(this, true, LongOperation.TopologyOperation.Value, 0, this.currentChannelIndex, this.channelsQuantity);
                ExecuteCurrentScan();
            }
            catch (DTMScanRequestException)
            {
                HandleError(Resources.ScanManager_ErrorScanning, Resources.ScanManager_CannotScanDevice);
            }
            catch (DTMFunctionNotSupportedException)
            {
                HandleError(Resources.ScanManager_ErrorScanning, Resources.ScanManager_CannotScanDevice);
            }
            catch (DTMOnlineRequestException)
            {
                HandleError(Resources.Shared_ConnectionError, Resources.Shared_CannotConnectDevice);
            }
            catch (RuntimeFrameException)
            {
                HandleAsyncError();
            }
        }

        /// <summary>
        /// Advances the protocol first, then the channel. For example, if channel 0 offers two
        /// protocols, (0,0) moves to (0,1) and then to (1,0), with channel 0 disposed. After the
        /// last channel, no new channel is fetched and the next ScanAsync finalizes.
        /// </summary>
        private void MoveToNextScan()
        {
            void MoveToNextChannel()
            {
                this.currentChannelIndex++;
                this.currentProtocolIndex = 0;
                this.currentChannel.Dispose();

                if (this.currentChannelIndex < this.channelsQuantity)
                {
                    this.currentChannel = this.itemProxy.CommChannels[this.currentChannelIndex];
                }
            }

            this.currentProtocolIndex++;

            if (this.currentProtocolIndex >= this.currentChannel.SupportedProtocols.Length)
            {
                MoveToNextChannel();
            }
        }

        /// <summary>
        /// Must run before Run, because it resets both indices and opens the DTM whose CommChannels
        /// the rest of the scan walks.
        /// </summary>
        private void InitializeScan()
        {
            this.currentChannelIndex = 0;
            this.currentProtocolIndex = 0;
            this.CurrentStatus = ScanStatus.Initializing;

            try
            {
                this.itemProxy = this.item?.ListItem?.OpenDTM();
                this.currentChannel = this.itemProxy.CommChannels[this.currentChannelIndex];
                this.channelsQuantity = this.itemProxy.CommChannels.Count();

                LongOperationProvider.Update(this, true, TopologyOperation.ScanItem, 0, 0, 0);

                this.OnStepChanged();
                this.ExecuteScanStep(ScanStep.Run);
            }
            catch (DTMNotInstalledException)
            {
                // The DTM was never opened, so FinalizeScan has no proxy to dispose.
                this.isDisposeItemRequired = false;
                this.ErrorMessageTitle = Resources.ScanManager_ErrorScanning;
                this.ErrorMessage = Resources.Shared_ExecutionFailedInternalDeviceError;
                this.ExecuteScanStep(ScanStep.Finalize);
            }
        }

        /// <summary>
        /// Both Cancel and Finalize land here and can be reached from the scan, callback and cancel
        /// paths. The status check skips a second entry once finalization has begun.
        /// </summary>
        private void FinalizeScan()
        {
            if (this.CurrentStatus == ScanStatus.Finalizing || this.CurrentStatus == ScanStatus.Finalized)
            {
                return;
            }

            this.CurrentStatus = ScanStatus.Finalizing;

            // Blocks until any CancelScanAsync still holding the cancel marker releases it, before
            // the proxy is disposed and Finished is raised.
            LongOperationWaiter.WaitWhileExists(LongOperationWaiter.CancelScanItemGuid);

            if (this.isDisposeItemRequired)
            {
                this.itemProxy.Dispose();
            }

            LongOperationProvider.Update(this, false, LongOperationWaiter.ScanItemGuid, string.Empty, -1);
            this.OnStepChanged();
            this.OnFinished();
            this.CurrentStatus = ScanStatus.Finalized;
        }

        /// <summary>
        /// Returns true only when no long operation is running. A different running operation
        /// blocks the scan, and a running item scan at zero progress gets a wait message. A running
        /// item scan with progress is switched to canceling and cancelled asynchronously.
        /// </summary>
        private bool ValidateScan()
        {
            bool isAnotherOperationRunning = LongOperation.TopologyOperation != TopologyOperation.ScanItem;
            if (LongOperation.IsRunning && isAnotherOperationRunning)
            {
                return false;
            }

            bool isScanningItem = LongOperation.IsRunning && !isAnotherOperationRunning;
            bool isDeviceScanned = LongOperation.Progress > 0;

            if (isScanningItem && !isDeviceScanned)
            {
                MessageProvider.Report(
                    this,
                    null,
                    Resources.Shared_WaitToCancel,
                    Resources.Shared_CannotCancelWhileStarting,
                    string.Empty,
                    MessageBoxImage.Asterisk,
                    MessageBoxButton.OK);

                return false;
            }
            else if (isScanningItem && isDeviceScanned)
            {
                LongOperationProvider.Update(this, true, LongOperationWaiter.ScanItemGuid, LongOperation.GetCancelingOperation<TopologyOperation>(TopologyOperation.ScanItem), -1);
                AsyncProvider.Run(this.CancelScanAsync);
                return false;
            }

            return true;
        }

        /// <summary>
        /// Publishes the cancel marker that FinalizeScan waits on, then asks the current channel to
        /// cancel. Both finalizing branches clear the marker first, because FinalizeScan would
        /// otherwise wait on this same call.
        /// </summary>
        private void CancelScanAsync()
        {
            void HandleError(string title, string message)
            {
                MessageProvider.Report(
                    this,
                    null,
                    title,
                    message,
                    string.Empty,
                    MessageBoxImage.Hand,
                    MessageBoxButton.OK);

                // Errors do not finalize directly; the flag makes the next step requested by the
                // scan callback run FinalizeScan.
                this.CurrentStatus = ScanStatus.CancelBeforeNextStep;
            }

            try
            {
                LongOperationWaiter.SetCurrentOperation(true, LongOperationWaiter.CancelScanItemGuid);

                if (this.currentChannel.CancelScan())
                {
                    this.currentChannel.Dispose();
                    LongOperationWaiter.SetCurrentOperation(false, LongOperationWaiter.CancelScanItemGuid);
                    this.ExecuteScanStep(ScanStep.Finalize);
                }
                else if (this.channelsQuantity > 1)
                {
                    // When the channel refuses and more than one channel exists, only the flag is
                    // set. The pending ScanFinished callback then skips its result, and its Run
                    // request is rerouted to FinalizeScan.
                    this.CurrentStatus = ScanStatus.CancelBeforeNextStep;
                }
                else
                {
                    this.currentChannel.Dispose();
                    LongOperationWaiter.SetCurrentOperation(false, LongOperationWaiter.CancelScanItemGuid);
                    this.ExecuteScanStep(ScanStep.Finalize);
                }
            }
            catch (DTMFunctionNotSupportedException)
            {
                HandleError(Resources.Shared_CancelingError, Resources.ScanManager_CancelNotSupported);
            }
            catch (InvalidOperationException)
            {
                HandleError(Resources.Shared_CancelingError, Resources.ScanManager_CannotCancelNoOperationActive);
            }
            catch (RuntimeFrameException)
            {
                HandleError(Resources.Shared_CancelingError, Resources.ScanManager_CannotCancelForChannel);
            }
            finally
            {
                LongOperationWaiter.SetCurrentOperation(false, LongOperationWaiter.CancelScanItemGuid);
            }
        }

        private void CurrentChannelProtocol_ScanFinished(object sender, string dtmId, ScanResult result)
        {
            // A null or failed result is counted here, and unless a cancel is pending it is still
            // published through ResultFound.
            if (result == null || result.ResultState == ScanResult.resultStateEnum.failed)
            {
                this.FailedScans++;
            }

            if (this.CurrentStatus != ScanStatus.CancelBeforeNextStep)
            {
                this.OnResultFound(new ResultFoundEventArgs(this.currentChannel.ChannelID, result));
                this.MoveToNextScan();
            }

            // Always requests Run; with a pending cancel, ExecuteScanStep turns this into
            // finalization.
            this.ExecuteScanStep(ScanStep.Run);
        }

        private void OnResultFound(ResultFoundEventArgs e)
        {
            this.ResultFound?.Invoke(this, e);
        }

        private void OnStepChanged()
        {
            this.StepChanged?.Invoke(this, EventArgs.Empty);
        }

        private void OnFinished()
        {
            this.Finished?.Invoke(this, EventArgs.Empty);
        }
    }
}
