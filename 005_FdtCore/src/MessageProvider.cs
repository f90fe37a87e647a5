using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using Fdt.DataManagement.Types;
using FdtCore.Project;
using OEMFDTContainer.Runtime.Callbacks.DTMDialog;

namespace FdtCore
{
    /// <summary>
    /// Provides means to request message boxes to the main window.
    /// </summary>

    public static class MessageProvider
    {
        #region Public

        [SuppressMessage("Microsoft.Design", "CA1009:DeclareEventHandlersCorrectly", Justification = "TODO: Review and fix this warning ASAP.")]
        public static event ReportMessageEventHandler ReportMessage;

        /// <summary>
        /// Every type other than Error and Request, including Exclamation and Information, gets the
        /// generic message text.
        /// </summary>
        public static string GetText(MessageTypeEnum type)
        {
            switch (type)
            {
                case MessageTypeEnum.Error:
                    return Properties.Resources.Shared_DeviceReportedError;
                case MessageTypeEnum.Request:
                    return Properties.Resources.Shared_DeviceReportedRequest;
                default:
                    return Properties.Resources.Shared_DeviceReportedMessage;
            }
        }

        /// <summary>
        /// BlockedUnspecified and any value not listed both get the generic text.
        /// </summary>
        public static string GetOperationBlockedText(DeviceRemovePermission permission)
        {
            switch (permission)
            {
                case DeviceRemovePermission.BlockedDtmIsNotInCatalog:
                    return Properties.Resources.Shared_CannotRemoveDtmIsNotInCatalog;
                case DeviceRemovePermission.BlockedWhileConnected:
                    return Properties.Resources.MessageProvider_CannotRemoveDtmConnected;
                case DeviceRemovePermission.BlockedWhileBusy:
                    return Properties.Resources.MessageProvider_CannotRemoveDtmBusy;
                case DeviceRemovePermission.BlockedWhileUIOpen:
                    return Properties.Resources.MessageProvider_CannotRemoveDtmOpenUI;
                case DeviceRemovePermission.BlockedUnspecified:
                default:
                    return Properties.Resources.Shared_CannotRemoveDtmGeneric;
            }
        }

        #endregion

        #region Internal

        /// <summary>
        /// Defaults to an error icon and an OK button, and returns whatever result the handler
        /// chooses.
        /// </summary>
        public static MessageBoxResult Report(object sender, NetworkItem item, string title, string text, string detail = "", MessageBoxImage icon = MessageBoxImage.Hand, MessageBoxButton buttons = MessageBoxButton.OK)
        {
            ReportMessageEventArgs e = new ReportMessageEventArgs(item, title, text, detail, icon, buttons);
            return OnReportMessage(sender, e);
        }

        /// <summary>
        /// Covers every WPF MessageBoxResult value, so indexing with a dialog result cannot miss.
        /// </summary>
        internal static Dictionary<MessageBoxResult, ResultMessageEnum> ResultConverter { get; } =
            new Dictionary<MessageBoxResult, ResultMessageEnum>
            {
                { MessageBoxResult.None, ResultMessageEnum.None },
                { MessageBoxResult.OK, ResultMessageEnum.Ok },
                { MessageBoxResult.Cancel, ResultMessageEnum.Cancel },
                { MessageBoxResult.Yes, ResultMessageEnum.Yes },
                { MessageBoxResult.No, ResultMessageEnum.No }
            };

        /// <summary>
        /// Information maps to Asterisk, which has the same value as MessageBoxImage.Information.
        /// Indexing with a type not listed throws KeyNotFoundException.
        /// </summary>
        internal static Dictionary<MessageTypeEnum, MessageBoxImage> IconConverter { get; } =
            new Dictionary<MessageTypeEnum, MessageBoxImage>
            {
                { MessageTypeEnum.Exclamation, MessageBoxImage.Exclamation },
                { MessageTypeEnum.Information, MessageBoxImage.Asterisk },
                { MessageTypeEnum.Request, MessageBoxImage.Question },
                { MessageTypeEnum.Error, MessageBoxImage.Hand }
            };

        /// <summary>
        /// Indexing with a button set not listed throws KeyNotFoundException.
        /// </summary>
        internal static Dictionary<MessageButtonsEnum, MessageBoxButton> ButtonConverter { get; } =
            new Dictionary<MessageButtonsEnum, MessageBoxButton>
            {
                { MessageButtonsEnum.Ok, MessageBoxButton.OK },
                { MessageButtonsEnum.OkCancel, MessageBoxButton.OKCancel },
                { MessageButtonsEnum.YesNo, MessageBoxButton.YesNo },
                { MessageButtonsEnum.YesNoCancel, MessageBoxButton.YesNoCancel }
            };

        #endregion

        private static MessageBoxResult OnReportMessage(object sender, ReportMessageEventArgs e)
        {
            // Without a subscriber nobody answers, which gives None. With several handlers, only
            // the last one's result is returned.
            return ReportMessage?.Invoke(sender, e) ?? MessageBoxResult.None;
        }
    }
}
