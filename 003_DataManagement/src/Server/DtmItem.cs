/*
 * Immutable pair of an id and a format id, both set only in the constructor.
 */
using System;

namespace DataManagement.Server
{
    public class DtmItem
    {
        public DtmItem(Guid id, Guid formatId)
        {
            Id = id;
            FormatId = formatId;
        }

        public Guid Id { get; }

        public Guid FormatId { get; }
    }
}
