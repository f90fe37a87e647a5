using System.Windows;

namespace Architect.Crash
{
    /// <summary>
    /// Tells the user that the application must close after an unhandled exception; the report
    /// can be saved and a restart asked for before it closes.
    /// </summary>
    public partial class UnhandledExceptionDialog : Window
    {
        public UnhandledExceptionDialog()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Shown modally on the UI thread, since the exception may be reported from another thread.
        /// </summary>
        internal static void Open()
        {
            AsyncProvider.RunInUIThread(() => new UnhandledExceptionDialog().ShowDialog());
        }

        private void SaveReport_Click(object sender, RoutedEventArgs e)
        {
            ExceptionHandler.SaveUnhandledFiles();
        }

        private void Restart_Click(object sender, RoutedEventArgs e)
        {
            ExceptionHandler.MustRestart = true;
            Close();
        }
    }
}
