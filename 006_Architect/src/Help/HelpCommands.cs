using System.Diagnostics;
using System.IO;
using Architect.Dialogs;
using Architect.Properties;
using System.Windows;
using System.Globalization;

namespace Architect.Help
{
    /// <summary>
    /// Opens the help manual either online or from the local help folder.
    /// </summary>
    public static class HelpCommands
    {
        public static void ShowOnlineHelp()
        {
            // The URL resource is a format string whose placeholder receives the application name;
            // the shell opens it with the default handler.
            Process.Start(string.Format(CultureInfo.InvariantCulture, Resources.HelpCommands_OnlineHelpUrl, ArchitectApplication.Instance.ApplicationIdentification.Name));
        }

        public static void ShowOfflineHelp()
        {
            // The manual's name is a format string that, like the online address, receives the
            // application name.
            var helpFilePath = Path.Combine(ArchitectApplication.HelpPath, string.Format(CultureInfo.InvariantCulture, Resources.HelpCommands_ManualName, ArchitectApplication.Instance.ApplicationIdentification.Name));

            void ShowErrorMessage()
            {
                // The texts name the manual's file, and the help folder beside the application.
                var fileName = Path.GetFileName(helpFilePath);
                var description = string.Format(CultureInfo.InvariantCulture, Resources.HelpCommands_CheckIfFileIsPresent, fileName, Path.GetFileName(ArchitectApplication.HelpPath));
                CustomMessageBox.Show(string.Format(CultureInfo.InvariantCulture, Resources.HelpCommands_NotPossibleOpenFile, fileName), string.Format(CultureInfo.InvariantCulture, Resources.HelpCommands_FailedOpenFile, fileName), description, MessageBoxImage.Error, MessageBoxButton.OK);
            }

            // Only Win32Exception, such as a missing file, shows the message; other exceptions
            // propagate.
            try
            {
                Process.Start(helpFilePath);
            }
            catch (System.ComponentModel.Win32Exception)
            {
                ShowErrorMessage();
            }

        }
    }
}
