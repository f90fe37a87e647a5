using System;
using System.Collections.Generic;
using System.Linq;
using System.Collections.ObjectModel;

using Architect.LogMessages;
using Architect.BaseObjects;

namespace Architect.TableSources.Log
{
    /// <summary>
    /// Generates and handles the table corresponding to the application log.
    /// </summary>
    public class Tab : TabBase
    {
        #region Fields

        /// <summary>
        /// Held as typed; setting it through the property always triggers a full refilter.
        /// </summary>
        private string searchText;

        #endregion

        #region Public Properties

        /// <summary>
		///     Gets or sets the search text.
		/// </summary>
		public string SearchText
        {
            get
            {
                return this.searchText;
            }

            // Every assignment, even to the same value, clears the rows and reloads the matching
            // entries from the log manager.
            set
            {
                this.searchText = value;
                this.FilterItems();
            }
        }

        /// <summary>
        /// One filter per severity seen in the log. They are created disabled, and while none is
        /// enabled every severity is shown.
        /// </summary>
        public ObservableCollection<Filter> Filters { get; } = new ObservableCollection<Filter>();

        /// <summary>
        /// Rows bound to the grid. They are only modified inside UI-thread callbacks, and
        /// ProcessRows keeps them at no more than MaxRows.
        /// </summary>
        public ObservableCollection<Item> Rows { get; } = new ObservableCollection<Item>();

        /// <summary>
        /// Entries waiting to become rows. The log event handler and FilterItems add to it, and
        /// ProcessRows drains it.
        /// </summary>
        public List<LogEntry> UnprocessedEntries { get; } = new List<LogEntry>();

        #endregion

        #region Constants

        /// <summary>
        /// Cap on both the visible rows and the entries requested from the log manager when
        /// refiltering.
        /// </summary>
        private const int MaxRows = 200;

        #endregion

        #region Public Methods

        /// <summary>
        ///     Initializes this table
        /// </summary>
		public void Initialize()
        {
            // Subscribes without unsubscribing, so calling this twice would handle each log event
            // twice.
            LogManager.Instance.EntryAdded += this.LogManager_EntryAdded;
            LogManager.Instance.EntriesReset += this.LogManager_EntriesReset;
        }

        /// <summary>
        ///     Resets the contents of this table, deleting everything
        /// </summary>
        public void Reset()
        {
            // Filters are rebuilt first so the refilter triggered by the next line sees every
            // severity present in the log.
            this.SetGroupFilters();
            // Going through the property refills UnprocessedEntries with the unfiltered newest
            // entries.
            this.SearchText = string.Empty;

            // Raised explicitly because the setter does not notify the view.
            this.OnPropertyChanged("SearchText");
            this.ProcessRows();
        }

        /// <summary>
        ///     Processes the last entries to be shown
        /// </summary>
        public void ProcessRows()
        {
            // Nothing is drawn during a long operation; pending entries stay queued until a later
            // call.
            if (LongOperation.Instance.IsRunning || this.UnprocessedEntries.Count == 0)
            {
                return;
            }

            // Keeps only the newest MaxRows entries. For example, with 350 pending entries 150 are
            // skipped and 200 remain. With fewer than 200 the skip count is negative, so every
            // entry is kept.
            List<LogEntry> entriesToProcess;
            lock (this.UnprocessedEntries)
            {
                var entriesToConvert = this.UnprocessedEntries.Skip(this.UnprocessedEntries.Count - MaxRows).ToList();
                entriesToProcess = new List<LogEntry>(entriesToConvert);
                // Cleared before the UI callback runs, so entries added meanwhile are left for the
                // next call.
                this.UnprocessedEntries.Clear();
            }

            AsyncProvider.RunInUIThread(() =>
            {
                foreach (var logEntry in entriesToProcess)
                {
                    // Drops the oldest row before each add, so the grid never grows past MaxRows
                    // even across several calls.
                    this.VerifyMaxRowsLimit();

                    Item item = new Item
                    {
                        LogEntry = logEntry
                    };

                    this.Rows.Add(item);
                }

                // Renumbers after removals so row IDs stay 0-based and contiguous.
                this.ProcessItemsIdsAndProperties();
            });
        }

        /// <summary>
        ///     Filters the items that should be displayed
        /// </summary>
        public void FilterItems()
        {
            // Rows are cleared before the new entries are queued. The rows are rebuilt only when
            // ProcessRows runs.
            this.ClearRows();
            var filteredQueue = LogManager.Instance.GetFilteredQueue(MaxRows, this.Filters.ToList(), this.SearchText);
            // Enumerates a copy of the returned queue.
            lock (this.UnprocessedEntries)
            {
                foreach (LogEntry logEntry in filteredQueue.ToList())
                {
                    this.UnprocessedEntries.Add(logEntry);
                }
            }
        }

        /// <summary>
        ///     Clears the rows.
        /// </summary>
        private void ClearRows()
        {
            lock (this.UnprocessedEntries)
            {
                this.UnprocessedEntries.Clear();
            }

            AsyncProvider.RunInUIThread(() =>
            {
                this.Rows.Clear();
            });
        }

        #endregion

        #region Actions

        /// <summary>
        ///     Determines whether to the specified entry is to add.
        /// </summary>
        /// <param name="entry">The log entry.</param>
        /// <returns>
        ///   <c>true</c> if the specified entry is to add; otherwise, <c>false</c>.
        /// </returns>
        private bool IsEntryToAdd(LogEntry entry)
        {
            // The search text is checked before severity, so an entry that fails the search is
            // rejected whatever the filters say.
            if (!entry.Find(this.SearchText))
            {
                return false;
            }

            // With no filter enabled, every severity passes.
            if (!this.Filters.Any(filter => filter.Enabled))
            {
                return true;
            }

            foreach (Filter filter in this.Filters)
            {
                if (filter.Enabled && filter.Equals(entry.SeverityIdentifier))
                {
                    return true;
                }
            }

            return false;
        }

        private void SetGroupFilters()
        {
            // Works on a copy of the manager's queue rather than the live queue.
            var logEntryQueue = new List<LogEntry>(LogManager.Instance.LogEntryQueue);
            foreach (var entry in logEntryQueue)
            {
                // Adds at most one filter per severity identifier.
                if (!this.Filters.Any(filter => filter.Equals(entry.SeverityIdentifier)))
                {
                    // Each new filter is added on the UI thread, where the check is repeated, so a
                    // severity gets one filter even when the check above runs again before the add.
                    AsyncProvider.RunInUIThread(() =>
                    {
                        // New filters start disabled, so discovering a severity never hides any
                        // rows.
                        if (!this.Filters.Any(filter => filter.Equals(entry.SeverityIdentifier)))
                        {
                            this.Filters.Add(new Filter(entry.SeverityIdentifier, entry.SeverityName, false));
                        }
                    });
                }
            }
        }

        /// <summary>
        ///     Adjusts the given items IDs and TagDescription
        ///     Done because a filter can clear the collection, and this situation can give wrong IDs,
        ///     and then (when analyzing double clicks) throw an exception that will crash the system.
        /// </summary>
        private void ProcessItemsIdsAndProperties()
        {
            // Numbers a snapshot of the rows in their current order, oldest first.
            var items = this.Rows.ToList();
            int ID = 0;

            // The header width depends on the row count, so it is recomputed after every batch.
            this.RowHeaderWidth = RowHeaderDefinitions.GetRowHeaderWidth(items.Count);

            foreach (var item in items)
            {
                item.Id = ID++;
                item.RowHeaderWidth = this.RowHeaderWidth;

                item.NotifyIDProperties();
            }

            this.OnPropertyChanged("RowHeaderWidth");
        }

        /// <summary>
        ///     Verifies the limit of rows and remove one if needed
        /// </summary>
        private void VerifyMaxRowsLimit()
        {
            // Uses >= because it runs before an add, so the count afterwards is at most MaxRows.
            if (this.Rows.Count >= MaxRows)
            {
                var firstItem = this.Rows.First();
                this.Rows.Remove(firstItem);
            }
        }

        #endregion

        #region Events

        /// <summary>
        ///     Logs the manager entry added.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="EventArgs" /> instance containing the event data.</param>
        private void LogManager_EntryAdded(object sender, EventArgs e)
        {
            this.SetGroupFilters();
            // Assumes the entry that raised the event is the last one in the queue.
            var entry = LogManager.Instance.LogEntryQueue.Last();

            if (this.IsEntryToAdd(entry))
            {
                // Only queued here. It appears in the grid when ProcessRows is next called.
                lock (this.UnprocessedEntries)
                {
                    this.UnprocessedEntries.Add(entry);
                }
            }
        }

        private void LogManager_EntriesReset(object sender, EventArgs e)
        {
            // Filters are dropped as well because the severities they came from are gone. Reset or
            // new entries rebuild them.
            this.ClearRows();
            this.Filters.Clear();
        }

        #endregion
    }
}
