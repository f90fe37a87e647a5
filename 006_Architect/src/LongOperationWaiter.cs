/*
 * Keeps an ordered list of ids of running long operations, filled and emptied through
 * SetCurrentOperation, and lets a caller block until a given operation is first in that list or
 * the list is empty.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace Architect
{
    internal static class LongOperationWaiter
    {
        internal static readonly Guid CreateEmptyProjectGuid = new Guid("F3594EA5-6E28-4BD6-88A0-46C5CD358FB9");

        internal static readonly Guid LoadCatalogGuid = new Guid("E6FCDBCF-9DA1-4EB6-940A-2439B26FFA44");

        internal static readonly Guid LoadTagsGuid = new Guid("CCFFE5AF-AB7D-4114-915C-70C1461A41F5");

        internal static readonly Guid LoadLogGuid = new Guid("E73E90C3-5FF8-4548-B3BC-A3579984897B");

        internal static readonly Guid CloseDtmUiGuid = new Guid("C87C15F4-07EE-4E33-BC7C-BC8AE1264659");

        internal static readonly Guid SaveMessages = new Guid("A8FE825C-D5A0-41B1-B964-7C6E6FFBE6C6");

        private static readonly List<Guid> RunningOperations = new List<Guid>();

        internal static void Wait(Guid nextOperation)
        {
            if (RunningOperations.Count > 0)
            {
                Task.Run(() =>
                {
                    var runningOperation = FirstRunningOperation();

                    // FirstOrDefault yields Guid.Empty for an empty list, which ends the loop.
                    // Example: with [A, B] running, Wait(B) polls every millisecond until A is
                    // removed and B is first; Wait(C) with [A] returns once A is removed.
                    while (runningOperation != Guid.Empty && !runningOperation.Equals(nextOperation))
                    {
                        Thread.Sleep(1);
                        runningOperation = FirstRunningOperation();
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

        internal static void SetCurrentOperation(bool isRunning, Guid operationId)
        {
            // Guid.Empty is ignored, since it is also the value that means no operation is
            // running.
            if(operationId == Guid.Empty)
            {
                return;
            }

            lock (RunningOperations)
            {
                // An id is listed once however often it is started, and one stop removes it.
                if (isRunning && !RunningOperations.Contains(operationId))
                {
                    RunningOperations.Add(operationId);
                    return;
                }

                if (!isRunning && RunningOperations.Contains(operationId))
                {
                    RunningOperations.Remove(operationId);
                }
            }
        }
    }
}
