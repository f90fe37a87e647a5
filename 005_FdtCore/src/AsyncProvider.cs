using System;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Threading;

namespace FdtCore
{
    public static class AsyncProvider
    {
        /// <summary>
        /// Fire and forget: the caller cannot await completion, and an exception from action is not
        /// returned to it.
        /// </summary>
        public static async void Run(Action action)
        {
            await Task.Run(action).ConfigureAwait(false);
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
