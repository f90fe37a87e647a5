// Stand-in for the FDT container runtime (OEMFDTContainer.Runtime): the DTM types it takes as
// installed on this machine. They are read from the stand-in's data file,
// InstalledDtms/InstalledDtms.xml beside this assembly, with the channels of each type and the
// devices a scan finds on each channel's bus.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Fdt;
using Fdt.Datatypes;
using Fdt.Dtm;
using Fdt.Dtm.Functions;

namespace OEMFDTContainer.Runtime
{
    internal class InstalledChannel
    {
        public string Id { get; set; }

        public string Label { get; set; }

        public BusCategory[] Protocols { get; set; }

        public List<ScanIdentificationInfo> Devices { get; } = new List<ScanIdentificationInfo>();
    }

    internal class InstalledType
    {
        public DTMCatalogData.DeviceTypeInfoEntry Entry { get; set; }

        public SupportedTransfer Transfer { get; set; }

        public List<InstalledChannel> Channels { get; } = new List<InstalledChannel>();

        public List<XElement> Functions { get; } = new List<XElement>();

        /// <summary>A new list of the type's functions for each DTM instance.</summary>
        public FunctionInfo CreateFunctions()
        {
            var items = new FdtList<FunctionItem>();
            foreach (XElement function in Functions)
            {
                if (function.Name == "Document")
                {
                    items.Add(new DocumentFunction { Label = (string)function.Attribute("Label"), Document = new FunctionDocument { PathOrUrl = new Uri((string)function.Attribute("Path")) } });
                }
                else
                {
                    string applicationId = (string)function.Attribute("ApplicationId");
                    items.Add(new ExecutableFunction { Label = (string)function.Attribute("Label"), ApplicationId = applicationId == null ? (Fdt.ApplicationId?)null : (Fdt.ApplicationId)Enum.Parse(typeof(Fdt.ApplicationId), applicationId) });
                }
            }

            return new FunctionInfo { FunctionItems = items };
        }
    }

    internal static class InstalledDtms
    {
        private static readonly Lazy<List<InstalledType>> Types = new Lazy<List<InstalledType>>(Load);

        internal static string DataFile => Path.Combine(Path.GetDirectoryName(new Uri(typeof(InstalledDtms).Assembly.CodeBase).LocalPath), "InstalledDtms", "InstalledDtms.xml");

        internal static IEnumerable<InstalledType> All => Types.Value;

        /// <returns>The installed type with the entry's identifier, or null.</returns>
        internal static InstalledType Find(DTMCatalogData.DeviceTypeInfoEntry entry)
        {
            return entry == null ? null : Types.Value.FirstOrDefault(type => type.Entry.Identifier == entry.Identifier);
        }

        private static List<InstalledType> Load()
        {
            XElement root = XDocument.Load(DataFile).Root;
            Dictionary<string, BusCategory> protocols = root.Elements("Protocol").ToDictionary(
                protocol => (string)protocol.Attribute("Name"),
                protocol => new BusCategory { ProtocolName = (string)protocol.Attribute("Name"), ProtocolId = new Guid((string)protocol.Attribute("Id")) });

            BusCategory[] Protocols(XElement element, string name)
            {
                return ((string)element.Attribute(name) ?? string.Empty).Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries).Select(protocol => protocols[protocol]).ToArray();
            }

            var types = new List<InstalledType>();
            foreach (XElement dtm in root.Elements("Dtm"))
            {
                var type = new InstalledType
                {
                    Entry = new DTMCatalogData.DeviceTypeInfoEntry
                    {
                        Identifier = (string)dtm.Attribute("Identifier"),
                        Name = (string)dtm.Attribute("Name"),
                        Vendor = (string)dtm.Attribute("Vendor"),
                        Version = (string)dtm.Attribute("Version"),
                        Date = (string)dtm.Attribute("Date"),
                        SupportedFDTVersion = (FDTVersion)Enum.Parse(typeof(FDTVersion), (string)dtm.Attribute("FdtVersion")),
                        DTMType = (DtmCategory)Enum.Parse(typeof(DtmCategory), (string)dtm.Attribute("Category")),
                        RequiredProtocols = Protocols(dtm, "Requires"),
                        SupportedProtocols = Protocols(dtm, "Supports"),
                        DeviceClassifications = ((string)dtm.Attribute("Classifications") ?? string.Empty).Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries),
                    },
                    Transfer = (SupportedTransfer)Enum.Parse(typeof(SupportedTransfer), (string)dtm.Attribute("Transfer")),
                };

                foreach (XElement channelData in dtm.Elements("Channel"))
                {
                    var channel = new InstalledChannel { Id = (string)channelData.Attribute("Id"), Label = (string)channelData.Attribute("Label"), Protocols = Protocols(channelData, "Protocols") };
                    channel.Devices.AddRange(channelData.Elements("Device").Select(device => new ScanIdentificationInfo
                    {
                        BusAddress = (string)device.Attribute("Address"),
                        IdDeviceTag = new IdentificationValue { Value = (string)device.Attribute("Tag") },
                        IdManufacturer = new IdentificationValue { Value = (string)device.Attribute("Vendor") },
                        IdDeviceType = new IdentificationValue { Value = (string)device.Attribute("Type") },
                        ProtocolID = new IdentificationValue { Value = channel.Protocols[0].ProtocolId.ToString() },
                    }));
                    type.Channels.Add(channel);
                }

                type.Functions.AddRange(dtm.Elements().Where(element => element.Name == "Function" || element.Name == "Document"));
                types.Add(type);
            }

            return types;
        }
    }
}
