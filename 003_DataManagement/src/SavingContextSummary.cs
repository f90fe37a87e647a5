/*
 * Snapshot of where saving goes: the connection kind, the saving connection id and the server
 * repositories in use. SetConnectionChanged compares it with an earlier snapshot.
 */
using System;

namespace DataManagement
{
    internal class SavingContextSummary
    {
        internal SavingContextSummary(ConnectionStrategy connection, string savingConnectionId, DatabaseRepositories serverRepositories)
        {
            Connection = connection;
            SavedConnectionId = savingConnectionId;
            ServerRepositories = serverRepositories;
        }

        internal ConnectionStrategy Connection { get; }

        internal string SavedConnectionId { get; }

        internal DatabaseRepositories ServerRepositories { get; }

        internal bool HasConnectionChanged { get; private set; }

        internal void SetConnectionChanged(SavingContextSummary previousSaveSummary)
        {
            if (previousSaveSummary is null)
            {
                return;
            }

            // Ids are compared ignoring case, so C:\Projects and c:\projects count as unchanged;
            // with no previous snapshot the flag stays false.
            HasConnectionChanged = !previousSaveSummary.SavedConnectionId.Equals(SavedConnectionId, StringComparison.InvariantCultureIgnoreCase);
        }
    }
}
