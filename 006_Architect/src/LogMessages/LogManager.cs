using System.Collections.Generic;
using System.Linq;
using Architect.BaseObjects;
using ActiveProjectChangedEventArgs = System.ComponentModel.PropertyChangedEventArgs;
using Architect.Properties;
using System;
using System.Windows;
using System.IO;
using System.Globalization;

namespace Architect.LogMessages
{
    public class LogManager
    {
        internal const string TimestampFormatter= "HH:mm:ss.fff";

        private static LogManager instance;
        public event EventHandler EntryAdded;
        public event EventHandler EntriesReset;

        private LogManager()
        {
            LogEntryQueue = new List<LogEntry>();
            ArchitectApplication.Instance.PropertyChanged += Application_PropertyChanged;
        }

        #region Public

        #region Properties
        public static LogManager Instance => instance ?? (instance = new LogManager());
        public List<LogEntry> LogEntryQueue { get; }
        #endregion

        public void AddLog(LogEntry entry)
        {
            LogEntryQueue.Add(entry);
            OnEntryAdded();
        }

        public void AddLog(Exception exception, string origin)
        {
            var exceptionMessage = string.Format(CultureInfo.CurrentCulture, "{0}: {1}", exception.GetType(), exception.Message);
            var entry = new LogEntry(MessageBoxImage.Error, GetTimestamp(), origin, null, exceptionMessage);
            LogEntryQueue.Add(entry);
            OnEntryAdded();
        }

        public void AddLog(string errorMessage, string origin)
        {
            var entry = new LogEntry(MessageBoxImage.Error, GetTimestamp(), origin, null, errorMessage);
            LogEntryQueue.Add(entry);
            OnEntryAdded();
        }


        public List<LogEntry> GetFilteredQueue(int entriesNumber, List<Filter> filters = null, string searchText = null)
        {
            var hasAnyGroupActive = filters?.Any(group => group.Enabled) == true;
            var searchTextIsEmpty = string.IsNullOrWhiteSpace(searchText);

            IEnumerable<LogEntry> finalQueue = LogEntryQueue.ToList().Cast<LogEntry>();
            if (!searchTextIsEmpty)
                finalQueue = finalQueue.Where(item => item.Find(searchText));

            if (hasAnyGroupActive)
                finalQueue = finalQueue.Where(item =>
                                    filters.Any(filter => filter.Enabled && filter.Equals(item.SeverityIdentifier)));

            return finalQueue.Skip(finalQueue.Count() - entriesNumber).ToList();
        }

        public void SaveFile()
        {
            LongOperation.Instance.Update(true, LongOperationWaiter.SaveMessages, Resources.LongOperation_SavingMessageLog, 0);
            var path = ExternalFiles.RequestPath(Resources.LogMessages_Save, "Text Files|*.txt");
            if (!string.IsNullOrEmpty(path))
            {
                using (var file = new StreamWriter(path))
                {
                    file.WriteLine(ExternalFiles.Header);
                    var temporaryContent = BuildContent();
                    int itemsNumber = temporaryContent.Count(), itemsIndex = 1;
                    foreach (string msg in temporaryContent)
                    {
                        LongOperation.Instance.Update(true, LongOperationWaiter.SaveMessages, "", itemsIndex * 100 / itemsNumber);
                        file.WriteLine(msg);
                        itemsIndex++;
                    }
                }
            }
            LongOperation.Instance.Update(false, LongOperationWaiter.SaveMessages, "", 0);
        }


        public IEnumerable<string> BuildContent()
        {
            var queueToVerify = new List<LogEntry>(LogEntryQueue);
            yield return string.Format(CultureInfo.CurrentCulture, "{0}\t{1}\t{2}\t{3}\t{4}",
                                        Resources.LogMessages_Severity, Resources.LogMessages_Time,
                                        Resources.Shared_Origin, Resources.LogMessages_Device,
                                        Resources.Shared_Message);
            foreach (var elem in queueToVerify)
                yield return elem.EntryContent;
            
        }
        #endregion

        #region Internal
        internal static string GetTimestamp()
        {
            return DateTime.Now.ToString(TimestampFormatter, CultureInfo.InvariantCulture);
        }
        #endregion

        #region Private

        void OnEntryAdded()
        {
            EntryAdded?.Invoke(this, EventArgs.Empty);
        }

        void OnEntriesReset()
        {
            EntriesReset?.Invoke(this, EventArgs.Empty);
        }

        void Application_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "ActiveProject")
            {
                LogEntryQueue.Clear();
                OnEntriesReset();
            }
        }
        #endregion
    }
}
