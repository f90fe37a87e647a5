using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace FdtCore
{
    /// <summary>
    /// Static class to coordinate long operation execution and buffering to avoid overlapping and hanging of operations.
    /// </summary>
    internal static class LongOperationWaiter
    {
        /// <summary>
        /// Fixed identifiers for each kind of long operation. Guid.Empty means no operation and is
        /// ignored by SetCurrentOperation.
        /// </summary>
        internal static readonly Guid CreateGuid = new Guid("0A14E7C2-51FD-4628-B372-DD625B83579C");
        internal static readonly Guid OpenGuid = new Guid("800D826C-ED65-476C-A426-3D4755482314");
        internal static readonly Guid SynchronizeGuid = new Guid("86EB68C7-FF35-4CF9-BDC0-871F260793FE");
        internal static readonly Guid SaveGuid = new Guid("A05E3853-663F-4BB6-A242-6006D0D5F857");
        internal static readonly Guid CloseGuid = new Guid("B3ABAEC5-DEBB-4927-9BD2-96FC7597011B");
        internal static readonly Guid AddDtmGuid = new Guid("2A0854B0-2D07-4D6F-BE27-AE678B1404F0");
        internal static readonly Guid RemoveDtmGuid = new Guid("6B63C600-7223-4421-8432-ED5D3DB01849");
        internal static readonly Guid CatalogUpdateGuid = new Guid("152E6662-BEC7-46AE-B553-BC7BECAE0326");
        internal static readonly Guid ConnectGuid = new Guid("25A247C7-3189-4DCB-94DE-4675406E5E64");
        internal static readonly Guid DisconnectGuid = new Guid("4F40EC0D-974B-478F-908B-0EF8480BA35A");
        internal static readonly Guid UploadGuid = new Guid("F58BB003-F107-4733-A425-CA57DE728A07");
        internal static readonly Guid DownloadGuid = new Guid("E5234FA4-EB2A-4624-A064-6C9AA3AD5D1B");
        internal static readonly Guid OpenDtmUiGuid = new Guid("D622C8FD-E197-4F3E-853E-F3D75D1CD581");
        internal static readonly Guid ScanItemGuid = new Guid("CBA85475-D9BD-4005-A3D8-2603FA21F4E5");
        internal static readonly Guid CancelScanItemGuid = new Guid("ADC5E1DC-FBD5-48E9-81A8-8B51C7603C2C");
        internal static readonly Guid UpdateTopologyGuid = new Guid("F14CE7AC-2A9C-40F8-8DD9-06F464661CDF");
        internal static readonly Guid ExportTopologyGuid = new Guid("e8323cd7-65a2-4cbf-8a1e-0597f267e54e");
        internal static readonly Guid ImportTopologyGuid = new Guid("9FB3F1B2-2512-4029-96FB-33EC8C763460");


        /// <summary>
        /// Entries are kept in start order without duplicates; the first entry is the operation
        /// allowed to proceed.
        /// </summary>
        private static readonly List<Guid> RunningOperations = new List<Guid>();


        /// <summary>
        /// Blocks the caller until nextOperation is first in the list or the list is empty.
        /// Example: with [Save, Open] running, Wait(Open) returns once Save is removed.
        /// </summary>
        internal static void Wait(Guid nextOperation)
        {
            if (RunningOperations.Count > 0)
            {
                Task
                    .Run(() =>
                    {
                        // FirstOrDefault on an empty list gives Guid.Empty, which ends the loop.
                        Guid operation = FirstRunningOperation();
                        while (operation != Guid.Empty && !operation.Equals(nextOperation))
                        {
                            // Polls about once per millisecond until the head of the list changes.
                            Thread.Sleep(1);
                            operation = FirstRunningOperation();
                        }
                    }).Wait();
            }
        }

        private static Guid FirstRunningOperation()
        {
            lock (RunningOperations)
            {
                return RunningOperations.FirstOrDefault();
            }
        }

        /// <summary>
        /// Blocks until runningOperation is no longer listed; it returns at once if it was never
        /// added.
        /// </summary>
        internal static void WaitWhileExists(Guid runningOperation)
        {
            if (RunningOperations.Count > 0)
            {
                Task
                    .Run(() =>
                    {
                        while (IsRunning(runningOperation))
                        {
                            Thread.Sleep(1);
                        }
                    }).Wait();
            }
        }

        /// <summary>
        /// Adds on start and removes on stop; repeating the same state for the same id has no
        /// effect.
        /// </summary>
        internal static void SetCurrentOperation(bool isRunning, Guid operationId)
        {
            if (operationId == Guid.Empty)
            {
                return;
            }

            lock (RunningOperations)
            {
                if (isRunning && !RunningOperations.Contains(operationId))
                {
                    RunningOperations.Add(operationId);
                }
                else if (!isRunning && RunningOperations.Contains(operationId))
                {
                    RunningOperations.Remove(operationId);
                }
            }
        }

        private static bool IsRunning(Guid operationId)
        {
            lock (RunningOperations)
            {
                return RunningOperations.Contains(operationId);
            }
        }
    }
}
