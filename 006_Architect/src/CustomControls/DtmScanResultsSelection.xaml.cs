/*
 * Shows a modal dialog in which the user picks a catalog entry for each device scan result, and
 * reports whether it closed with a true dialog result. The action button, found in the applied
 * template, asks for confirmation with the count of results that still have no selection, then
 * closes with true. List selection changes are written back to the bound DeviceResult only after
 * the list has loaded.
 */
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Architect.Dialogs;
using FdtCore.Catalog;
using FdtCore.ScanTopology;

namespace Architect.CustomControls
{
    /// <summary>
    ///     Interaction logic for DtmScanResultsSelection.xaml
    /// </summary>
    public partial class DtmScanResultsSelection
    {
        public DtmScanResultsSelection() { InitializeComponent(); }

        public static bool Open()
        {
            // The lambda writes this flag, and Open returns whatever it holds once RunInUIThread
            // returns.
            var hasOpened = false;

            AsyncProvider.RunInUIThread(() =>
            {
                var dtmScanResultsSelection = new DtmScanResultsSelection();
                // GetValueOrDefault maps a null dialog result to false, as does a plain cancel.
                hasOpened = dtmScanResultsSelection.ShowDialog().GetValueOrDefault();
            });

            return hasOpened;
        }

        public override void OnApplyTemplate()
        {
            if (GetTemplateChild("ActionButton") is Button actionButton) actionButton.Click += ActionButtonClick;

            base.OnApplyTemplate();
        }

        private void ActionButtonClick(object sender, RoutedEventArgs e)
        {
            // Counts the rows whose SelectedItem is still null; for example, three unselected
            // results out of five put 3 into the confirmation text.
            int notSelected = ChannelsList.Items.OfType<DeviceResult>().Count(result => result.SelectedItem == null);
            // Any answer other than OK returns here and leaves the dialog open.
            if (CustomMessageBox.Show(string.Format(CultureInfo.CurrentCulture, Properties.FdtFrame.DtmScanResultsSelection_ApplyAllSelectionsConfirmToContinue, notSelected),
                    Properties.FdtFrame.DtmScanResultsSelection_ApplyResults, string.Empty, Properties.Resources.DialogButton_Yes, Visibility.Visible,
                    Properties.Resources.DialogButton_No, MessageBoxImage.Exclamation) != MessageBoxResult.OK) return;

            // Setting DialogResult to true makes ShowDialog in Open return true.
            DialogResult = true;
            Close();
        }

        /// <summary>
        /// The user's choice of a device for a scan result; the selection a list shows when it
        /// appears is the result's own and is not a choice.
        /// </summary>
        private void Result_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (sender is ListBox list && list.IsLoaded && list.DataContext is DeviceResult result)
            {
                // A selected item that is not a CatalogEntry, or no selected item, is passed on as
                // null.
                result.UpdateSelected(list.SelectedItem as CatalogEntry);
            }
        }
    }
}
