/*
 * Keeps a project's topology nodes by id and serves them to the FDT runtime by id string or by
 * position, remembering removed nodes until the server has deleted them. Remove parks a node in a
 * pending dictionary and drops it from the live one. At save time the owner reads pending ids
 * through GetToRemove and calls ConfirmRemoved for each deletion that succeeded. Only the live
 * dictionary is serialized.
 */
namespace DataManagement.FdtData
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Runtime.Serialization;

    using OEMFDTContainer.Runtime.Callbacks;

    [DataContract(Name = "TopologyRecordsContainer")]
    internal class TopologyNodesContainer : ITopologyTable2
    {
        [DataMember]
        private Dictionary<Guid, TopologyRecord> nodes;
        private Dictionary<Guid, TopologyRecord> nodesToRemove;

        internal TopologyNodesContainer()
        {
            this.nodes = new Dictionary<Guid, TopologyRecord>();
            this.nodesToRemove = new Dictionary<Guid, TopologyRecord>();
        }

        /// <summary>
        /// The pending set is not a data member and deserialization runs no constructor, so after
        /// loading a file it starts null; the getter creates it when first needed.
        /// </summary>
        private Dictionary<Guid, TopologyRecord> NodesToRemove
        {
            get
            {
                if (this.nodesToRemove == null)
                {
                    this.nodesToRemove = new Dictionary<Guid, TopologyRecord>();
                }

                return this.nodesToRemove;
            }
        }

        public ITopologyRecord2 this[string nodeId]
        {
            get
            {
                // A malformed id string and an id not in the live set both end as
                // InvalidItemException.
                try
                {
                    return this.nodes[new Guid(nodeId)];
                }
                catch (Exception)
                {
                    throw new InvalidItemException("Could not find the required node item");
                }
            }
        }

        public ITopologyRecord2 this[int index]
        {
            get
            {
                try
                {
                    // The index counts in dictionary enumeration order; anything outside
                    // 0..Count-1 is turned into InvalidItemException.
                    KeyValuePair<Guid, TopologyRecord> entry = this.nodes.ElementAt(index);

                    return entry.Value;
                }
                catch (Exception)
                {
                    throw new InvalidItemException("Could not find the required DTM item");
                }
            }
        }

        public ITopologyRecord2 Add(string nodeId)
        {
            Guid id = new Guid(nodeId);

            if (this.Exists(id))
            {
                throw new InvalidItemException("Item already exists");
            }

            // Nodes created through the runtime get only their id; the internal overload also sets
            // the data id read from the server.
            TopologyRecord newNode = new TopologyRecord(id);
            this.nodes.Add(id, newNode);

            return newNode;
        }

        public void Remove(string nodeId)
        {
            Guid id = new Guid(nodeId);
            if (!this.Exists(id))
            {
                throw new InvalidItemException("Item does not exist");
            }

            TopologyRecord record = this.nodes[id];
            if (record != null && record.IsLocked)
            {
                throw new InvalidLockStateException("The topology node was not unlocked before starting the operation");
            }

            // The node is parked for server deletion before it leaves the live set; removing the
            // same id again before a save replaces the parked entry for that id.
            this.NodesToRemove[id] = record;
            _ = this.nodes.Remove(id);
        }

        public int Count()
        {
            return this.nodes.Count;
        }

        /// <summary>
        /// Used when loading from the server; it skips the existence check, so a duplicate id
        /// throws ArgumentException from Dictionary.Add.
        /// </summary>
        internal TopologyRecord Add(Guid nodeId, Guid dataId)
        {
            TopologyRecord node = new TopologyRecord(nodeId, dataId);
            this.nodes.Add(nodeId, node);

            return node;
        }

        internal bool Exists(Guid nodeId)
        {
            return this.nodes.ContainsKey(nodeId);
        }

        internal void SetData(TopologyNodesContainer nodesFromFile)
        {
            // Live nodes become clones of the file container's nodes, independent of that
            // container; pending removals stay as they are.
            this.nodes = nodesFromFile.nodes.ToDictionary(entry => entry.Key, entry => (TopologyRecord)entry.Value.Clone());
        }

        internal IEnumerable<TopologyRecord> GetEnumerable()
        {
            // Yields lazily from the live dictionary, so changing the set before enumeration ends
            // throws.
            foreach (TopologyRecord record in this.nodes.Values)
            {
                yield return record;
            }
        }

        internal List<Guid> GetToRemove()
        {
            // A list copy lets callers confirm removals one by one while iterating it.
            return this.NodesToRemove.Values.Select(topologyRecord => topologyRecord.Id).ToList();
        }

        internal void ConfirmRemoved(Guid itemId)
        {
            _ = this.NodesToRemove.Remove(itemId);
        }
    }
}
