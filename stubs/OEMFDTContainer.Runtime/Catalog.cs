// Stand-in for the FDT container runtime (OEMFDTContainer.Runtime): the DTM catalogue, the device
// types it holds, and the scan results and device matches it answers with. Only the members the
// project uses, and those a catalogue needs to be read and updated.
using System.Collections.Generic;
using Fdt.Datatypes;
using Fdt.Dtm;

namespace OEMFDTContainer.Runtime
{
    public delegate void DTMCatalogChangedEventHandler(object sender);

    public class DTMCatalogEvents
    {
        /// <summary>Raised when the content of the catalogue has changed, as after an update.</summary>
        public event DTMCatalogChangedEventHandler Changed;

        internal void OnChanged(object sender)
        {
            Changed?.Invoke(sender);
        }
    }

    /// <summary>
    /// The device types of the installed DTMs, as last found by an update.
    /// </summary>
    public interface IDTMCatalog
    {
        DTMCatalogEvents Events { get; }

        DTMCatalogData CatalogData { get; }

        /// <summary>True when the installed DTMs differ from those the catalogue holds.</summary>
        bool IsUpdateRequired { get; }

        bool IsUpdateRunning { get; }

        /// <summary>Searches the installed DTMs in the background; Changed follows when done.</summary>
        void StartUpdate();

        void StopUpdate();

        /// <summary>The catalogue's device types rated against an identification found by a scan.</summary>
        List<MatchingDeviceResult> GetMatchingDeviceResults(GeneralDeviceIdentificationInfo identification);
    }

    /// <summary>
    /// The catalogue content; serialisable with XmlSerializer.
    /// </summary>
    public class DTMCatalogData
    {
        public List<DeviceTypeInfoEntry> DeviceTypeInfos { get; set; } = new List<DeviceTypeInfoEntry>();

        public class DeviceTypeInfoEntry
        {
            public string Name { get; set; }

            public string Vendor { get; set; }

            public string Version { get; set; }

            public string Date { get; set; }

            /// <summary>Identifies the device type among those of the catalogue.</summary>
            public string Identifier { get; set; }

            public FDTVersion SupportedFDTVersion { get; set; }

            public DtmCategory DTMType { get; set; }

            public BusCategory[] RequiredProtocols { get; set; }

            public BusCategory[] SupportedProtocols { get; set; }

            /// <summary>What the device measures or does, such as Pressure or RemoteIO.</summary>
            public string[] DeviceClassifications { get; set; }
        }
    }

    public class ScanResult
    {
        public enum resultStateEnum
        {
            succeeded,
            failed
        }

        public resultStateEnum ResultState { get; set; }
    }

    public class Fdt12xScanResult : ScanResult
    {
        public ScanIdentificationInfo[] ScanIdentificationInfos { get; set; }
    }

    public class GeneralDeviceIdentificationInfo
    {
        public IdentificationValue ProtocolID { get; set; }

        public IdentificationValue IdManufacturer { get; set; }

        public IdentificationValue IdDeviceType { get; set; }
    }

    /// <summary>A device found on a bus.</summary>
    public class ScanIdentificationInfo : GeneralDeviceIdentificationInfo
    {
        public string BusAddress { get; set; }

        public IdentificationValue IdDeviceTag { get; set; }
    }

    /// <summary>A device type of the catalogue as identification.</summary>
    public class CatalogIdentificationInfo : GeneralDeviceIdentificationInfo
    {
        public DTMCatalogData.DeviceTypeInfoEntry DeviceTypes { get; set; }
    }

    public enum ResultRatingEnum
    {
        FdtMatchDeviceNoMatch,

        /// <summary>The device type's vendor and name are those the device reports.</summary>
        FdtMatchDeviceExact
    }

    public class MatchingDeviceResult
    {
    }

    public class Fdt1MatchingDeviceResult : MatchingDeviceResult
    {
        public GeneralDeviceIdentificationInfo IdentificationFromScanning { get; set; }

        public CatalogIdentificationInfo IdentificationFromCatalog { get; set; }

        public ResultRatingEnum ResultRating { get; set; }
    }
}
