using System;
using System.Diagnostics;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Threading;

namespace FdtCore
{
    public static class AsyncProvider
    {
        /// <summary>
        /// Fire and forget: the caller cannot await completion, and an exception from action is not
        /// returned to it. It goes to the caller's synchronization context, as on the UI thread,
        /// where the program reports it; a caller without one, as a worker thread, gets it traced,
        /// since it would otherwise end the process.
        /// </summary>
        public static async void Run(Action action)
        {
            var callerContext = SynchronizationContext.Current;
            try
            {
                await Task.Run(action).ConfigureAwait(false);
            }
            catch (Exception ex) when (callerContext == null)
            {
                Trace.TraceError(ex.ToString());
            }
        }

        public static void RunInUIThread(Action action)
        {
            // Without a WPF Application, for example during shutdown, the action is skipped
            // silently.
            if (Application.Current == null)
            {
                return;
            }

            // On the UI thread the action runs inline instead of going through Invoke.
            if (Application.Current.Dispatcher.CheckAccess())
            {
                action();
                return;
            }

            Application.Current.Dispatcher.Invoke(action);
        }

        public static void WaitContextIdle()
        {
            Application.Current.Dispatcher
                .BeginInvoke(new Action(() => { }), DispatcherPriority.ContextIdle, null)
                .Wait();
        }
    }
}
