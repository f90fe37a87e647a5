/*
 * Immutable value holding an id, a descriptor and a key, all fixed at construction.
 */
using System;

namespace DataManagement.Server
{
    public class DtmDataItem
    {
        public DtmDataItem(Guid id, string descriptor, string key)
        {
            Id = id;
            Descriptor = descriptor;
            Key = key;
        }

        public Guid Id { get; }

        public string Descriptor { get; }

        public string Key { get; }
    }
}
