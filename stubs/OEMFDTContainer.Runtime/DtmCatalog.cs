// Stand-in for the FDT container runtime (OEMFDTContainer.Runtime): the DTM catalogue. It keeps
// the device types as XML text in the catalogue record of the environment's database adapter; an
// update takes them from the installed DTM types of the stand-in's data file.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Xml.Serialization;
using OEMFDTContainer.Runtime.Callbacks;

namespace OEMFDTContainer.Runtime
{
    internal class DtmCatalog : IDTMCatalog
    {
        private static readonly XmlSerializer Serializer = new XmlSerializer(typeof(DTMCatalogData));

        private readonly IDTMCatalogRecord2 record;
        private readonly UserInformation user;
        private readonly ILogEventListener listener;
        private Task update;
        private volatile bool isUpdateRunning;
        private volatile bool isStopRequested;

        internal DtmCatalog(IDTMCatalogRecord2 record, UserInformation user, ILogEventListener listener)
        {
            this.record = record;
            this.user = user;
            this.listener = listener;
            string content = record.Load();
            CatalogData = string.IsNullOrEmpty(content) ? new DTMCatalogData() : (DTMCatalogData)Serializer.Deserialize(new StringReader(content));
        }

        public DTMCatalogEvents Events { get; } = new DTMCatalogEvents();

        public DTMCatalogData CatalogData { get; private set; }

        public bool IsUpdateRequired => !new HashSet<string>(CatalogData.DeviceTypeInfos.Select(Key)).SetEquals(InstalledDtms.All.Select(type => Key(type.Entry)));

        public bool IsUpdateRunning => isUpdateRunning;

        public void StartUpdate()
        {
            if (isUpdateRunning)
            {
                throw new InvalidOperationException("The catalogue is already being updated.");
            }

            isUpdateRunning = true;
            isStopRequested = false;
            update = Task.Run(() =>
            {
                var data = new DTMCatalogData();
                try
                {
                    foreach (InstalledType type in InstalledDtms.All)
                    {
                        if (isStopRequested)
                        {
                            return;
                        }

                        data.DeviceTypeInfos.Add(type.Entry);
                    }

                    Save(data);
                }
                catch (Exception e)
                {
                    listener?.LogEvent(new LogEvent(LogEventTypeEnum.Error, "DTM catalogue", "The catalogue could not be updated: " + e.Message));
                    return;
                }
                finally
                {
                    isUpdateRunning = false;
                }

                CatalogData = data;
                Events.OnChanged(this);
            });
        }

        public void StopUpdate()
        {
            isStopRequested = true;
            update?.Wait();
        }

        /// <summary>
        /// The device types of the protocol whose vendor and name are those the device reports rate
        /// as exact matches; when there is none, one result without a device type says so.
        /// </summary>
        public List<MatchingDeviceResult> GetMatchingDeviceResults(GeneralDeviceIdentificationInfo identification)
        {
            Guid protocolId = new Guid(identification.ProtocolID.Value);
            List<MatchingDeviceResult> results = CatalogData.DeviceTypeInfos
                .Where(entry => entry.RequiredProtocols.Any(protocol => protocol.ProtocolId == protocolId)
                                && string.Equals(entry.Vendor, identification.IdManufacturer?.Value, StringComparison.OrdinalIgnoreCase)
                                && string.Equals(entry.Name, identification.IdDeviceType?.Value, StringComparison.OrdinalIgnoreCase))
                .Select(entry => (MatchingDeviceResult)new Fdt1MatchingDeviceResult
                {
                    IdentificationFromScanning = identification,
                    IdentificationFromCatalog = new CatalogIdentificationInfo { ProtocolID = identification.ProtocolID, DeviceTypes = entry },
                    ResultRating = ResultRatingEnum.FdtMatchDeviceExact,
                })
                .ToList();

            if (results.Count == 0)
            {
                results.Add(new Fdt1MatchingDeviceResult { IdentificationFromScanning = identification, ResultRating = ResultRatingEnum.FdtMatchDeviceNoMatch });
            }

            return results;
        }

        private static string Key(DTMCatalogData.DeviceTypeInfoEntry entry)
        {
            return entry.Identifier + "/" + entry.Version;
        }

        private void Save(DTMCatalogData data)
        {
            if (!record.Lock(user, out UserInformation holder))
            {
                throw new InvalidOperationException("The catalogue record is locked by " + holder?.UserName + ".");
            }

            try
            {
                var content = new StringWriter();
                Serializer.Serialize(content, data);
                record.Save(content.ToString());
            }
            finally
            {
                record.Unlock();
            }
        }
    }
}
