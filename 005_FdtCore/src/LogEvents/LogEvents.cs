/*
 * Turns log input of several kinds into LogEventArgs and raises the static ReportLog event: a
 * plain severity with text, a runtime log event, an audit trail entry or an exception. Each
 * overload maps its source to a MessageBoxImage severity and stamps the local time as text. The
 * sender is passed through unchanged to subscribers.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Windows;

using OEMFDTContainer.Runtime;
using OEMFDTContainer.Runtime.Callbacks;

namespace FdtCore.LogEvents
{
    public class LogEventArgs : EventArgs
    {
        public LogEventArgs(MessageBoxImage severity, string timestamp, string device, string text)
        {
            Severity = severity;
            Timestamp = timestamp;
            Device = device;
            Text = text;
        }

        private LogEventArgs()
        {
        }

        public MessageBoxImage Severity { get; }
        public string Timestamp { get; }
        public string Device { get; }
        public string Text { get; }
    }

    public static class LogProvider
    {
        /// <summary>
        /// With invariant culture this gives, for example, "14:05:09.123"; the date is not
        /// included.
        /// </summary>
        private const string TimestampFormatter = "HH:mm:ss.fff";

        /// <summary>
        /// The indexer throws KeyNotFoundException for a log type not listed here. DtmLogEntry maps
        /// to the same error icon as Error and FatalError.
        /// </summary>
        internal static Dictionary<LogEventTypeEnum, MessageBoxImage> SeverityConverter { get; }
            = new Dictionary<LogEventTypeEnum, MessageBoxImage>()
              {
                  {LogEventTypeEnum.Information, MessageBoxImage.Asterisk},
                  {LogEventTypeEnum.Detail, MessageBoxImage.Asterisk},
                  {LogEventTypeEnum.VerboseData, MessageBoxImage.Asterisk},
                  {LogEventTypeEnum.AuditTrail, MessageBoxImage.Asterisk},
                  {LogEventTypeEnum.Warning, MessageBoxImage.Exclamation},
                  {LogEventTypeEnum.Error, MessageBoxImage.Hand},
                  {LogEventTypeEnum.FatalError, MessageBoxImage.Hand},
                  {LogEventTypeEnum.Trace, MessageBoxImage.Asterisk},
                  {LogEventTypeEnum.DtmLogEntry, MessageBoxImage.Hand}
              };

        /// <summary>
        /// Static event: subscribed handlers stay referenced until they unsubscribe.
        /// </summary>
        public static event LogEventHandler ReportLog;

        internal static void Report(object sender, LogEventTypeEnum severity, string device, string text)
        {
            MessageBoxImage severityData = SeverityConverter[severity];
            string timestamp = GetTimestamp();
            var eventData = new LogEventArgs(severityData, timestamp, device, text);

            OnLogReported(sender, eventData);
        }

        internal static void Report(object sender, LogEvent eventData, string device)
        {
            MessageBoxImage severity = SeverityConverter[eventData.Type];
            string timestamp = GetTimestamp();
            var args = new LogEventArgs(severity, timestamp, device, eventData.Message);

            OnLogReported(sender, args);
        }

        internal static void Report(object sender, AuditTrailEvent eventData, string device)
        {
            // Audit trail entries are always reported as information, whatever their content.
            const MessageBoxImage severity = MessageBoxImage.Asterisk;
            string timestamp = GetTimestamp();
            var args = new LogEventArgs(severity, timestamp, device, eventData.Description);

            OnLogReported(sender, args);
        }

        internal static void Report(object sender, Exception exception, string device)
        {
            const MessageBoxImage severity = MessageBoxImage.Hand;
            string timestamp = GetTimestamp();
            // Full type name plus message, for example "System.IO.IOException: Disk full"; stack
            // trace and inner exceptions are not included.
            string errorMessage = string.Format(CultureInfo.InvariantCulture, "{0}: {1}", exception.GetType(), exception.Message);
            var eventData = new LogEventArgs(severity, timestamp, device, errorMessage);

            OnLogReported(sender, eventData);
        }

        private static string GetTimestamp()
        {
            // Local time, not UTC.
            return DateTime.Now.ToString(TimestampFormatter, CultureInfo.InvariantCulture);
        }

        private static void OnLogReported(object sender, LogEventArgs e)
        {
            // Without a subscriber the entry is dropped.
            ReportLog?.Invoke(sender, e);
        }
    }
}
