/*
 * Repository front for topology nodes over one database context. Save, GetAll, Remove, RemoveAll
 * and InitializeDatabase pass straight to a TopologyPostgreAdapter built in the constructor and
 * return its success flags and lists unchanged.
 */
using DataManagement.CommandDescription;
using System;
using System.Collections.Generic;

namespace DataManagement.Server.Topology
{
    internal class TopologyRepository : IDataRepository<TopologyItem>, IInitializableRepository, IDeleteDataRepository
    {
        private readonly IMultiDataCommands<TopologyItem> commandsAdapter;

        internal TopologyRepository(IDatabaseContext context)
        {
            commandsAdapter = new TopologyPostgreAdapter(context);
        }

        public bool Save(Guid projectId, TopologyItem item)
        {
            return commandsAdapter.ExecuteSave(projectId, item);
        }

        public TopologyItem Get(Guid nodeId)
        {
            throw new NotImplementedException("Implementation is not required for the application at the moment.");
        }

        public List<TopologyItem> GetAll(Guid projectId)
        {
            return commandsAdapter.ExecuteGetAll(projectId);
        }

        /// <summary>
        /// Removes a single node by its node id, not by project.
        /// </summary>
        public bool Remove(Guid itemId)
        {
            return commandsAdapter.ExecuteDelete(itemId);
        }

        /// <summary>
        /// Deletes every node of the given project through the adapter's delete-all template.
        /// </summary>
        public bool RemoveAll(Guid projectId)
        {
            return commandsAdapter.ExecuteDeleteAll(projectId);
        }

        public bool InitializeDatabase()
        {
            return commandsAdapter.Initialize();
        }
    }
}
