/*
 * Gives FdtFrameAdapter its disposal and its reaction to saving-context changes. Once
 * StartMonitoringSavingContext has subscribed, each SavingContextChanged event restores the named
 * project's FDT data through a new FdtPersistency built with the current saving summary.
 */
namespace DataManagement.FdtData
{
    using System;

    using DataManagement.PersistencyContexts;

    public partial class FdtFrameAdapter : IDisposable
    {
        public void Dispose()
        {
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }

        internal void StartMonitoringSavingContext()
        {
            this.connectionContext.SavingContextChanged += this.ConnectionContext_SavingContextChanged;
        }

        protected virtual void Dispose(bool dispose)
        {
            // Unsubscribes on both paths, so a disposed adapter no longer restores projects.
            this.connectionContext.SavingContextChanged -= this.ConnectionContext_SavingContextChanged;
            // On the disposing path the catalog record is disposed only if its type implements
            // IDisposable; a catalog that was never created is null and skipped.
            if (dispose)
            {
                (this.catalogRecord as IDisposable)?.Dispose();
            }
        }

        /// <summary>
        /// A project that is not open here (never opened, or released) has nothing to restore.
        /// </summary>
        private void Restore(Guid projectId)
        {
            if (!this.projects.TryGetValue(projectId, out ProjectRecord data))
            {
                return;
            }

            FdtPersistency persistency = new FdtPersistency(data.Id, data, this.connectionContext.GetSavingSummary());

            persistency.RestoreData();
        }

        private void ConnectionContext_SavingContextChanged(object sender, SavingContextChangedEventArgs e)
        {
            this.Restore(e.ProjectId);
        }
    }
}
