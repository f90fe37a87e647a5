/*
 * Immutable node record pairing an id with a data id; TopologyPostgreAdapter reads and writes it.
 */
using System;

namespace DataManagement.Server
{
    public class TopologyItem
    {
        public TopologyItem(Guid id, Guid dataId)
        {
            Id = id;
            DataId = dataId;
        }

        public Guid Id { get; }

        public Guid DataId { get; }
    }
}
