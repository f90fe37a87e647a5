using System.Windows;
using Architect.LogMessages;
using Architect.TableSources.Log;

namespace Architect.CustomControls
{
    /// <summary>
    /// The log panel: the rows of <see cref="LogView"/>, refreshed while the panel is open, with
    /// search, severity filters and saving the log to a file.
    /// </summary>
    public partial class LogControl : SideControl
    {
        public LogControl()
        {
            InitializeComponent();
        }

        public override void Show()
        {
            ArchitectApplication.Instance.ShowLog = true;
            base.Show();
            LogView.Instance.ResetView();
        }

        public override void Hide()
        {
            LogView.Instance.StopUpdate();
            base.Hide();
            ArchitectApplication.Instance.ShowLog = false;
        }

        private void Filter_Click(object sender, RoutedEventArgs e)
        {
            LogView.Instance.Tab.FilterItems();
        }

        private void SaveLog_Click(object sender, RoutedEventArgs e)
        {
            LogManager.Instance.SaveFile();
        }
    }
}
