using System.Windows;
using System.Windows.Input;
using Architect.BaseObjects.Verifications;

namespace Architect
{
    /// <summary> A resource dictionary with styles for the application's data grids UI controls. </summary>
    public partial class DataGridResourcesDictionary : ResourceDictionary
    {
        #region Events
        /// <summary>
        /// Setting Handled rejects the typed text before it reaches the TextBox; only text input
        /// events are checked here.
        /// </summary>
        private void IntegerValues_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            e.Handled = !Validations.IsValidIntegerText(e.Text);
        }

        private void DecimalValues_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            // Decimal-value boxes accept only text that passes the IEC address check.
            e.Handled = !Validations.IsValidIECAddressText(e.Text);
        }

        private void StringValues_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            e.Handled = !Validations.IsValidText(e.Text);
        }
        #endregion
    }
}
