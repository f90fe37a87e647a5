// Stand-in for the FDT container runtime (OEMFDTContainer.Runtime): the icons and bitmaps of the
// DTM catalogue that the database adapter stores. Only the members the project uses.
using System;
using System.Drawing;
using System.Runtime.Serialization;

namespace OEMFDTContainer.Runtime.Callbacks
{
    public class DTMCatalogIcon
    {
        public DTMCatalogIcon(Guid typeInfoId, string id, Icon icon)
        {
            TypeInfoId = typeInfoId;
            Id = id;
            Icon = icon;
        }

        /// <summary>The device type the icon belongs to.</summary>
        public Guid TypeInfoId { get; }

        public string Id { get; }

        public Icon Icon { get; }
    }

    public class DtmCatalogBitmap
    {
        public DtmCatalogBitmap(FdtImageId bitmapId, Bitmap bitmap)
        {
            BitmapId = bitmapId;
            Bitmap = bitmap;
        }

        public FdtImageId BitmapId { get; }

        public Bitmap Bitmap { get; }
    }

    /// <summary>
    /// Identifies a catalogue bitmap; equal when the ids are equal.
    /// </summary>
    [DataContract]
    public sealed class FdtImageId : IEquatable<FdtImageId>
    {
        public FdtImageId(string id)
        {
            Id = id;
        }

        [DataMember]
        public string Id { get; private set; }

        public bool Equals(FdtImageId other)
        {
            return other != null && string.Equals(Id, other.Id, StringComparison.Ordinal);
        }

        public override bool Equals(object obj)
        {
            return Equals(obj as FdtImageId);
        }

        public override int GetHashCode()
        {
            return Id == null ? 0 : Id.GetHashCode();
        }
    }
}
