using System;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Threading;

using Architect.Crash;

namespace Architect
{
    /// <summary> Interaction logic for App.xaml. </summary>
    public partial class App : Application
    {
        /// <summary> <see cref="OnStartup(StartupEventArgs)"/> Retrieves the startup arguments and validate the global exception handling. </summary>
        /// <param name="e"> <see cref="StartupEventArgs"/> The startup event data. </param>
        protected override void OnStartup(StartupEventArgs e)
        {
            // Attached before argument handling, so exceptions in the no-UI path are also
            // reported.
            DispatcherUnhandledException += App_DispatcherUnhandledException;
            TaskScheduler.UnobservedTaskException += TaskScheduler_UnobservedTaskException;

            // Arguments must match exactly, case included; "-noui" does not match.
            const string noUI = "-NoUI", createConfig = "-CreateConfig", createProjectsDir = "-CreateProjectsDir";
            bool WithoutUI() => e.Args.Contains(noUI);

            // Validate catalogued arguments in order to invoke the corresponding behavior based on user selection
            if (WithoutUI())
            {
                // Supports optional configuration creation
                if (e.Args.Contains(createConfig))
                {
                    ApplicationConfiguration.Instance.FirstTimeOpened = true; // In order to refresh the PublicDirectory
                    ApplicationConfiguration.Instance.Initialize();
                    ApplicationConfiguration.Instance.Save();
                }

                // Supports optional projects directory creation
                if (e.Args.Contains(createProjectsDir))
                {
                    ApplicationConfiguration.Instance.CreateProjectsDirectory();
                }

                // Shuts down the application after catalogued operations have been performed
                Shutdown();
            }
            else
            {
                // Application startup runs before the base class raises the Startup event.
                ArchitectApplication.Instance.Startup();
                base.OnStartup(e);
            }
        }

        private void App_DispatcherUnhandledException(object sender, DispatcherUnhandledExceptionEventArgs e)
        {
            // Marking the exception handled keeps the dispatcher running after it is reported.
            e.Handled = true; // By reporting, the application is expected to continue
            ExceptionHandler.HandleException(e.Exception);
        }

        private void TaskScheduler_UnobservedTaskException(object sender, UnobservedTaskExceptionEventArgs e)
        {
            // The exception is marked observed before it is reported, so it is not escalated
            // further.
            e.SetObserved(); // By reporting, the application is expected to continue
            ExceptionHandler.HandleException(e.Exception);
        }
    }
}
