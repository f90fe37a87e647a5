using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Architect.BaseObjects.Verifications;
using Architect.Properties;

namespace Architect.CustomControls
{
    /// <summary>
    /// Control to view and modify the server connection options.
    /// </summary>
    public partial class ConnectionOptionControl : SideControl
    {
        /// <summary>
        /// Init instance, initializing control ready to be used.
        /// </summary>
        public ConnectionOptionControl()
        {
            this.InitializeComponent();
        }
        /// <summary>
        /// Swap the current visibility state of this control. from
        /// Visible to hidden or the reverse.
        /// </summary>
        public override void ShowOrHide()
        {
            // Only Collapsed and Visible are handled; a Hidden state leaves the control unchanged.
            if (Visibility == Visibility.Collapsed)
                this.Show();
            else
                if (Visibility == Visibility.Visible)
                    this.Hide();
        }

        /// <summary>
        /// Show the control and activate whether the server options is visible.
        /// </summary>
        public override void Show()
        {
            // The application flag is set before the view is reset, so the reset sees the options
            // as visible.
            ArchitectApplication.Instance.ShowServerOptions = true;
            Visibility = Visibility.Visible;
            ServerConfigurationView.Instance.ResetView();
        }

        /// <summary>
        /// Hide the control and deactivate whether the server options is visible.
        /// </summary>
        public override void Hide()
        {
            // Hide clears the same application flag that Show sets, keeping it in step with the
            // panel.
            Visibility = Visibility.Collapsed;
            ArchitectApplication.Instance.ShowServerOptions = false;
        }

        private void ServerPasswordText_PasswordChanged(object sender, RoutedEventArgs e)
        {
            // The SecurePassword is handed over on every change; the plain text is never read
            // here.
            ServerConfigurationView.Instance.SecureServerPassword = ServerPasswordText.SecurePassword;
        }

        private void SaveAndConnect_Click(object sender, RoutedEventArgs e)
        {
            ServerConfigurationView.Instance.SaveAndConnect();
        }

        private void ValidateConnection_Click(object sender, RoutedEventArgs e)
        {
            ServerConfigurationView.Instance.TestConnectionAsync();
        }

        private void IPTextBox_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            // Input is judged against the current text and the selection it would replace, so
            // typing over a selection is checked as the edit it becomes.
            e.Handled = !Validations.IsValidIPInput(ServerIPText.Text, e.Text, ServerIPText.SelectedText);
        }

        private void ServerPortText_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            // Filtering by key in PreviewKeyDown blocks non-digit keys before they reach the text
            // box.
            e.Handled = !Validations.IsNumbersOnly(e.Key);
        }
    }
}
