using System.Windows;
using System.Windows.Media;
using Architect.FrameworkExtensions;
using Architect.Properties;
using System.Globalization;

namespace Architect.LogMessages
{
    public class LogEntry
    {
        const string ResourcePrefix = "LogEntry_{0}";

        private readonly MessageBoxImage severity;
        private readonly string origin;

        #region Constructor
        public LogEntry(MessageBoxImage severity, string timestamp, string origin,
                        string device, string text)
        {
            this.severity = severity;
            SeverityIdentifier = this.severity.ToString();

            Timestamp = timestamp;
            this.origin = origin;

            Device = device;
            Text = text;
        }
        #endregion

        #region Properties
        public ImageSource SeverityIcon { get { return SystemIconsExtensions.MessagesIcons[severity]; } }
        public string SeverityIdentifier { get; }
        public string SeverityName
        {
            get { return Resources.ResourceManager.GetString(string.Format(CultureInfo.InvariantCulture, ResourcePrefix, SeverityIdentifier), CultureInfo.CurrentCulture) ?? SeverityIdentifier; }
        }
        public string Timestamp { get; }
        public string Origin
        {
            get { return Resources.ResourceManager.GetString(string.Format(CultureInfo.InvariantCulture, ResourcePrefix, origin), CultureInfo.CurrentCulture) ?? origin; }
        }
        public string Device { get; }
        public string Text { get; }
        public string EntryContent
        {
            get
            {
                return string.Format(CultureInfo.CurrentCulture, "{0}\t{1}\t{2}\t{3}\t{4}",
                                     SeverityName, Timestamp, Origin, Device, Text);

            }
        }

        #endregion


        public bool Find(string searchText)
        {
            var entryContentUpper = EntryContent.ToUpper(CultureInfo.CurrentCulture);
            return string.IsNullOrWhiteSpace(searchText)
                || entryContentUpper.Contains(searchText.ToUpper(CultureInfo.CurrentCulture));
        }
    }
}
