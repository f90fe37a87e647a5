using System.Globalization;
using System.Windows;
using Architect.Dialogs;
using Architect.Enums;
using Architect.FrameworkExtensions;

namespace Architect.BaseObjects.Verifications
{
    /// <summary>
    /// Tells the user why a device refused a module.
    /// </summary>
    public static class VerificationError
    {
        /// <summary>
        /// Shows the message of an error type, formatted with its arguments.
        /// </summary>
        /// <param name="errorType">The error, whose description is the message.</param>
        /// <param name="arguments">The message's arguments, or null.</param>
        /// <param name="skip">True to show nothing, as for the redundancy modules that are added with their pair.</param>
        public static void ShowMessage(VerificationErrorType errorType, object[] arguments, bool skip)
        {
            ShowMessage(string.Format(CultureInfo.CurrentCulture, errorType.Description(), arguments ?? new object[0]), skip);
        }

        /// <summary>
        /// Shows a message, unless <paramref name="skip"/> is set.
        /// </summary>
        public static void ShowMessage(string message, bool skip)
        {
            if (!skip)
            {
                CustomMessageBox.Show(message, new ApplicationIdentification().Name, MessageBoxImage.Exclamation);
            }
        }
    }
}
