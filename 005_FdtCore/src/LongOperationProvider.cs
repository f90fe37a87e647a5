using System;
using Fdt.DataManagement.Types;
using FdtCore.Commands;
using FdtCore.Properties;
using OEMFDTContainer.Runtime.Callbacks.DTMDialog;
using static OEMFDTContainer.Runtime.ProgressEventArgs;

namespace FdtCore
{

    public class LongOperationEventArgs : EventArgs
    {
        /// <summary>
        /// show is exposed as IsRunning.
        /// </summary>
        public LongOperationEventArgs(bool show, Guid operationId, string operation, int progress, bool force)
        {
            IsRunning = show;
            OperationId = operationId;
            OperationRunning = operation;
            EventsProgress = progress;
            IsForced = force;
        }

        public bool IsRunning { get; }
        public Guid OperationId { get; }
        public string OperationRunning { get; }
        public int EventsProgress { get; }
        public bool IsForced { get; }
    }

    public static class LongOperationProvider
    {
        #region Public

        public static event LongOperationEventHandler ReportProgress;

        #endregion

        #region Internal

        /// <summary>
        /// The waiter list is updated first, so callers blocked in LongOperationWaiter see the
        /// change before handlers run. Empty text keeps the previous operation text, or the generic
        /// processing text when there is none.
        /// </summary>
        internal static void Update(object sender, bool show, Guid operationId, string operation = "", int progress = -1, bool force = false)
        {
            LongOperationWaiter.SetCurrentOperation(show, operationId);

            LongOperation.IsRunning = show;
            LongOperation.Progress = progress;
            LongOperation.OperationRunning = EvaluateOperation();
            // On stop the device and topology operations are cleared, so the next update starts
            // without them.
            if (!show)
            {
                LongOperation.DeviceOperation = null;
                LongOperation.TopologyOperation = null;
            }

            var e = new LongOperationEventArgs(show, operationId, LongOperation.OperationRunning, progress, force);
            OnLongOperationRequested(sender, e);

            #region Local Methods

            string EvaluateOperation()
            {
                if (string.IsNullOrEmpty(operation))
                {
                    return string.IsNullOrEmpty(LongOperation.OperationRunning)
                        ? Resources.LongOperation_Processing
                        : LongOperation.OperationRunning;
                }

                return operation;
            }

            #endregion
        }

        internal static void Update(object sender, bool show, Guid operationId, ProgressType operation, int progress = 0)
        {
            Update(sender, show, operationId, LongOperation.GetOperation(operation), progress);
        }

        /// <summary>
        /// Shows the starting text until progress is above zero. Guid.Empty leaves the waiter list
        /// unchanged.
        /// </summary>
        internal static void Update(object sender, bool show, DeviceOperation operation, int progress = 0)
        {
            LongOperation.DeviceOperation = operation;
            string text = progress > 0 ? LongOperation.GetOperation(operation) : LongOperation.GetStartingOperation(operation);
            Update(sender, show, Guid.Empty, text, progress);
        }

        internal static void Update(object sender, bool show, TopologyOperation operation, int progress = 0, int currentItem = 0, int total = 0)
        {
            LongOperation.TopologyOperation = operation;

            if (total > 0)
            {
                // currentItem is zero-based and is shown one-based, so item 2 of 5 is reported as
                // 3 of 5.
                int value = LongOperation.GetFilteredMinimumProgress(LongOperation.GetProgress(currentItem, total));
                int current = currentItem + 1;
                string text = LongOperation.GetOperation(operation, current, total);
                Update(sender, show, Guid.Empty, text, value);
                return;
            }

            // Progress without text keeps the last operation text.
            if (progress > 0)
            {
                Update(sender, show, Guid.Empty, "", progress);
                return;
            }

            // With no total, no progress and existing text, the call has no effect, whatever show
            // is.
            if (string.IsNullOrEmpty(LongOperation.OperationRunning))
            {
                Update(sender, show, Guid.Empty, LongOperation.GetStartingOperation(operation));
            }
        }

        #endregion

        private static void OnLongOperationRequested(object sender, LongOperationEventArgs e)
        {
            // Without subscribers nothing is reported, but the LongOperation state above is still
            // updated.
            ReportProgress?.Invoke(sender, e);
        }
    }
}
