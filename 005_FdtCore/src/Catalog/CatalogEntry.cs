using System;
using System.Collections.Generic;
using System.Linq;
using Fdt.Dtm;
using OEMFDTContainer.Runtime;

namespace FdtCore.Catalog
{
    /// <summary>
    /// A device type of the DTM catalogue, as the views show it.
    /// </summary>
    public class CatalogEntry
    {
        public CatalogEntry(DTMCatalogData.DeviceTypeInfoEntry originalData)
        {
            OriginalData = originalData;
        }

        public DTMCatalogData.DeviceTypeInfoEntry OriginalData { get; }

        public string Name => OriginalData.Name;

        public string Version => OriginalData.Version;

        public string Date => OriginalData.Date;

        public string Vendor => OriginalData.Vendor;

        /// <summary>The FDT version the DTM supports, e.g. "1.2".</summary>
        public string FdtVersion => OriginalData.SupportedFDTVersion == FDTVersion.FdtVersion1 ? "1.2" : "2.0";

        /// <summary>Communication DTMs are the ones that go at the root of a topology.</summary>
        public bool IsCommunicationDtm => OriginalData.DTMType == DtmCategory.Communication;
    }

    /// <summary>
    /// A device type offered for a device found by a scan, with the match it comes from.
    /// </summary>
    public class ScanCatalogEntry : CatalogEntry
    {
        public ScanCatalogEntry(DTMCatalogData.DeviceTypeInfoEntry originalData, Fdt1MatchingDeviceResult originalResult) : base(originalData)
        {
            OriginalResult = originalResult;
        }

        public Fdt1MatchingDeviceResult OriginalResult { get; }

        /// <summary>True when the device type is the one the device reports, not only one of its protocol.</summary>
        public bool IsExactMatch => OriginalResult.ResultRating == ResultRatingEnum.FdtMatchDeviceExact;

        /// <summary>The name of the required protocol on which the device was found.</summary>
        public string RequiredProtocol
        {
            get
            {
                Guid protocolId = new Guid(OriginalResult.IdentificationFromScanning.ProtocolID.Value);
                return OriginalData.RequiredProtocols.FirstOrDefault(protocol => protocol.ProtocolId == protocolId)?.ProtocolName;
            }
        }
    }

    /// <summary>
    /// One way of grouping the catalogue, such as by vendor.
    /// </summary>
    public class CatalogGroup
    {
        public CatalogGroup(string name, IEnumerable<CatalogSubGroup> subGroups)
        {
            Name = name;
            SubGroups = subGroups.ToList();
        }

        public string Name { get; }

        public List<CatalogSubGroup> SubGroups { get; }
    }

    /// <summary>
    /// The entries of one group value, such as one vendor.
    /// </summary>
    public class CatalogSubGroup
    {
        public CatalogSubGroup(string name, IEnumerable<CatalogEntry> items)
        {
            Name = name;
            Items = items.ToList();
        }

        public string Name { get; }

        public List<CatalogEntry> Items { get; }
    }

    public interface ICatalogProvider
    {
        DtmsCatalog Catalog { get; }
    }
}
