/*
 * Modal window for picking a DTM channel. OnApplyTemplate hooks up the template's action and
 * cancel buttons, and the choice is reported through DialogResult, which is true only when the
 * selected item in ChannelsToSelect is a DtmChannel.
 */
using System.Windows;
using System.Windows.Controls;
using Architect.Properties;
using FdtCore.Project;

namespace Architect.CustomControls
{
    public partial class DtmChannelSelection : Window
    {
        public DtmChannelSelection()
        {
            InitializeComponent();
        }

        public override void OnApplyTemplate()
        {
            // Either button may be missing from the template, and a missing one is skipped.
            var actionButton = GetTemplateChild("ActionButton") as Button;
            if (actionButton != null)
                actionButton.Click += ActionButtonClick;

            var cancelButton = GetTemplateChild("CancelButton") as Button;
            if (cancelButton != null)
                cancelButton.Click += CancelButtonClick;

            base.OnApplyTemplate();
        }

        private void ActionButtonClick(object sender, RoutedEventArgs e)
        {
            // With no selection an information message is shown. A selected item that is not a
            // DtmChannel leaves the dialog open.
            if (ChannelsToSelect.SelectedItem != null)
            {
                if (ChannelsToSelect.SelectedItem is DtmChannel)
                {
                    // When the window was opened with ShowDialog, this value is what the caller
                    // receives.
                    this.DialogResult = true;
                    this.Close();
                }
            }
            else 
                Dialogs.CustomMessageBox.Show(Properties.FdtFrame.DtmChannelSelection_NoItemSelected, ArchitectApplication.Instance.ApplicationName, MessageBoxImage.Information);
        }

        private void CancelButtonClick(object sender, RoutedEventArgs e)
        {
            this.DialogResult = false;
            this.Close();
        }
    }
}
