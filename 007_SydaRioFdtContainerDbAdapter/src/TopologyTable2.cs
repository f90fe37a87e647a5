/*
 * Keeps a project's topology node records in a SortedList keyed by node ID, so the int indexer
 * returns records in key order rather than in the order they were added. Both indexers, Add and
 * Remove take the list's SyncRoot lock, while Count and DoesNodeIdExist read without it. Indexer
 * failures are rewrapped as the adapter's own exception types with the original kept inside. Add
 * and Remove refuse duplicate IDs, missing IDs and locked records.
 */
using System;
using OEMFDTContainer.Runtime.Callbacks;
using System.Collections;
using System.Collections.Generic;
using SydaRio.FdtContainer.DbAdapter.Exceptions;
using IndexOutOfRangeException = SydaRio.FdtContainer.DbAdapter.Exceptions.IndexOutOfRangeException;
using KeyNotFoundException = SydaRio.FdtContainer.DbAdapter.Exceptions.KeyNotFoundException;

namespace SydaRio.FdtContainer.DbAdapter
{
    /// <summary>
    /// Topology node records keyed by node ID in sorted order, with the same rules as DTMTable2.
    /// </summary>
    internal class TopologyTable2 : ITopologyTable2
    {
        /// <summary>
        /// Keys compare with the default string comparer, so positions follow key order: adding "B"
        /// then "A" makes this[0] the "A" record.
        /// </summary>
        private readonly SortedList<string, ITopologyRecord2> _topologyRecords;

        public TopologyTable2()
        {
            _topologyRecords = new SortedList<string, ITopologyRecord2>();
        }

        public ITopologyRecord2 this[string nodeId]
        {
            get
            {
                try
                {
                    // SortedList exposes SyncRoot only through its explicit ICollection
                    // implementation, hence the cast, and Add and Remove lock the same object.
                    lock (((ICollection)_topologyRecords).SyncRoot)
                    {
                        return _topologyRecords[nodeId];
                    }
                }
                catch (Exception masked)
                {
                    // Any failure, including a missing key or a null ID, is rewrapped with the
                    // original kept as the inner exception.
                    throw new KeyNotFoundException("Node ID", masked);
                }
            }
        }

        public ITopologyRecord2 this[int index]
        {
            get
            {
                try
                {
                    lock (((ICollection)_topologyRecords).SyncRoot)
                    {
                        // An index below 0 or at least Count makes Values throw, and the catch
                        // below rewraps that.
                        return _topologyRecords.Values[index];
                    }
                }
                catch (Exception masked)
                {
                    throw new IndexOutOfRangeException(
                        DbAdapterResource.IndexOutOfRangeExceptionTopologyRecordInTopologyTable, masked);
                }
            }
        }

        public ITopologyRecord2 Add(string nodeId)
        {
            lock (((ICollection)_topologyRecords).SyncRoot)
            {
                // The test runs inside the lock so two callers cannot both pass it for the same
                // ID, and a null ID makes ContainsKey throw here without wrapping.
                if (_topologyRecords.ContainsKey(nodeId))
                {
                    throw new AddTopologyRecordException(
                        DbAdapterResource.AddTopologyRecordExceptionTopologyRecordWithGivenIdAlreadyExists);
                }

                TopologyRecord2 topologyRecord = new TopologyRecord2(nodeId);
                _topologyRecords.Add(nodeId, topologyRecord);

                return topologyRecord;
            }
        }

        public void Remove(string nodeId)
        {
            lock (((ICollection)_topologyRecords).SyncRoot)
            {
                if (!_topologyRecords.ContainsKey(nodeId))
                {
                    throw new RemoveTopologyRecordException(
                        DbAdapterResource.RemoveTopologyRecordExceptionCouldNotRemoveANotExistingRecord);
                }

                // A locked node stays, as a locked DTM record does.
                if (_topologyRecords[nodeId].IsLocked)
                {
                    throw new RemoveLockedRecordException(
                        DbAdapterResource.RemoveLockedRecordExceptionLockedEntryCouldNotBeRemoved);
                }

                _topologyRecords.Remove(nodeId);
            }
        }

        public int Count()
        {
            // This read takes no lock, unlike the indexers, Add and Remove.
            return _topologyRecords.Count;
        }

        public bool DoesNodeIdExist(string nodeId)
        {
            // This read takes no lock either, and a null ID makes ContainsKey throw rather than
            // return false.
            return _topologyRecords.ContainsKey(nodeId);
        }
    }
}
