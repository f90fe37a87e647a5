using Architect.CustomControls;
using Architect.Properties;
using Architect.Windows;
using IntegrationTools;
using System;
using System.CodeDom.Compiler;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Windows;
using System.Windows.Controls.Primitives;

namespace Architect
{
    /// <summary>
    /// Interaction logic for ActiveProjectWindow.xaml.
    /// </summary>
    /// <seealso cref="System.Windows.Window" />
    /// <seealso cref="System.Windows.Markup.IComponentConnector" />
    public partial class ActiveProjectWindow : Window
    {
        private static ActiveProjectWindow instance;

        /// <summary>
        /// Initializes a new instance of the <see cref="ActiveProjectWindow"/> class.
        /// </summary>
        public ActiveProjectWindow()
        {
            InitializeComponent();

            // Kept hidden until the startup dialog has been accepted. It is registered as the main
            // window right away.
            Visibility = Visibility.Hidden;
            Application.Current.MainWindow = this;

            // Subscribing here also creates the application singleton if it does not exist yet.
            ArchitectApplication.Instance.ApplicationLoaded += Instance_ApplicationLoaded;
            ArchitectApplication.Instance.ShutdownCompleted += Instance_ShutdownCompleted;
        }

        /// <summary>
        /// Gets the instance.
        /// </summary>
        public static ActiveProjectWindow Instance
        {
            get
            {
                if (instance == null)
                {
                    // The lookup runs on the UI thread. The result stays null if no such window is
                    // open.
                    AsyncProvider.RunInUIThread(() =>
                    {
                        instance = Application.Current.Windows.OfType<ActiveProjectWindow>().FirstOrDefault();
                    });
                }

                return instance;
            }
        }

        internal void SelectMenu(object sender)
        {
            MainMenu.SelectMenu(sender);
        }

        internal void ValidateMenu()
        {
            MainMenu.ValidateMenuCategories();
        }

        internal void UpdateLongOperationStatus()
        {
            AsyncProvider.RunInUIThread(() =>
            {
                TextOperation.UpdateLayout();
                AnimatedProgress.UpdateLayout();
            });
        }

        private void Application_Closing(object sender, CancelEventArgs e)
        {
            // The window closes only after a successful shutdown. Otherwise the close is cancelled
            // and an asynchronous shutdown starts.
            if (ArchitectApplication.Instance.ShutdownSuccessful)
            {
                return;
            }

            e.Cancel = true;
            ArchitectApplication.Instance.StartShutdown();
        }

        private void Instance_ShutdownCompleted(object sender, EventArgs e)
        {
            // This re-enters Application_Closing, which lets the close through only if
            // ShutdownSuccessful is set.
            Close();
        }

        private void Instance_ApplicationLoaded(object sender, EventArgs e)
        {
            FinishUIStartup();
        }

        private void FinishUIStartup()
        {
            bool? loadDialogOk = false;
            bool shutdown = false;
            // The dialog runs on the UI thread. The captured results are read after it returns.
            AsyncProvider.RunInUIThread(() =>
            {
                var startup = new Startup();
                loadDialogOk = startup.ShowDialog();
                WindowState = startup.WindowState;
                shutdown = !loadDialogOk.GetValueOrDefault();
            });

            // Cancelling or closing the startup dialog ends the application.
            if (shutdown)
            {
                Application.Current?.Shutdown();
                return;
            }

            ViewsContainer.SelectView(false, false, false, false, true, false);
            Visibility = Visibility.Visible;
        }
    }
}
