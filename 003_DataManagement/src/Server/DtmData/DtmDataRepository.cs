/*
 * Exposes DTM data as a repository by passing each call to a DtmDataPostgreAdapter built on the
 * given database context. Results and failure reporting are the adapter's: false on failed writes,
 * and null or a partial list on failed reads, with details on the context.
 */
using DataManagement.CommandDescription;
using System;
using System.Collections.Generic;

namespace DataManagement.Server.DtmData
{
    internal class DtmDataRepository : IFilterDataRepository<DtmDataItem>, IDeleteDataRepository
    {
        private readonly DtmDataPostgreAdapter commandsAdapter;

        /// <summary>
        /// Each repository owns its adapter and therefore its own connection factory.
        /// </summary>
        internal DtmDataRepository(IDatabaseContext context)
        {
            this.commandsAdapter = new DtmDataPostgreAdapter(context);
        }

        public bool Save(Guid dtmId, DtmDataItem item)
        {
            return this.commandsAdapter.ExecuteSave(dtmId, item);
        }

        public DtmDataItem Get(Guid itemId)
        {
            throw new NotImplementedException("Not required by this application at the moment.");
        }

        public DtmDataItem Get(Guid dtmId, string key)
        {
            return this.commandsAdapter.ExecuteGet(dtmId, key);
        }

        public List<DtmDataItem> GetAll(Guid dtmId)
        {
            return this.commandsAdapter.ExecuteGetAll(dtmId);
        }

        public bool Remove(Guid itemId)
        {
            return this.commandsAdapter.ExecuteDelete(itemId);
        }

        public bool RemoveAll(Guid dtmId)
        {
            return this.commandsAdapter.ExecuteDeleteAll(dtmId);
        }

        public bool InitializeDatabase()
        {
            return this.commandsAdapter.Initialize();
        }

    }
}
