/*
 * Helpers for running work on the thread pool, marshalling work onto the WPF dispatcher, and
 * waiting until the dispatcher goes idle.
 */
using System;
using System.Threading.Tasks;
using System.Windows;

namespace Architect
{
    public static class AsyncProvider
    {
        public static async void Run(Action action)
        {
            // Run returns to its caller at this await, so the action runs on the thread pool while
            // the caller continues.
            await Task.Run(action).ConfigureAwait(false);
        }

        public static void RunInUIThread(Action action)
        {
            if (Application.Current is null)
            {
                return;
            }

            if (Application.Current.Dispatcher.CheckAccess())
            {
                action();
                return;
            }

            // From any other thread this call blocks until the dispatcher has run the action.
            Application.Current.Dispatcher.Invoke(action);
        }

        public static void WaitContextIdle()
        {
            Application.Current.Dispatcher.BeginInvoke(new Action(() => { }), System.Windows.Threading.DispatcherPriority.ContextIdle).Wait();
        }
    }
}
