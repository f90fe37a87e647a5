/*
 * Turns the runtime's DTM catalogue into a sorted list of entries and builds four groupings of
 * that list once, in the constructor; the queries then filter the same list by protocol ids.
 * StartUpdate and StopUpdate pass through to the runtime catalogue and show or clear a
 * long-operation indicator. The runtime catalogue's Changed event clears the indicator and raises
 * UpdateFinished. Failures are reported through MessageProvider rather than thrown, except
 * exceptions from the runtime other than RuntimeFrameException.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Fdt.Dtm;
using FdtCore.Properties;
using OEMFDTContainer.Runtime;
using OEMFDTContainer.Runtime.Exceptions;

namespace FdtCore.Catalog
{
    /// <summary>
    /// The DTM catalogue of the runtime as entries, grouped by DTM type, vendor, protocol and
    /// device classification, and its update. An instance shows the catalogue as it was when it
    /// was built; the environment builds a new one when the catalogue changes.
    /// </summary>
    public class DtmsCatalog
    {
        /// <summary>
        /// Resource keys for the DTM type names; a type missing from this table falls back to its
        /// enum name through GetText.
        /// </summary>
        private static readonly Dictionary<DtmCategory, string> DtmTypeKeys = new Dictionary<DtmCategory, string>
        {
            { DtmCategory.Device, "DtmType_DeviceDTM" },
            { DtmCategory.CompactDevice, "DtmType_ModuleDTM" },
            { DtmCategory.CompositeDevice, "DtmType_CompositeDeviceDTM" },
            { DtmCategory.Gateway, "DtmType_GatewayDTM" },
            { DtmCategory.Communication, "DtmType_CommunicationDTM" },
            { DtmCategory.BlockTypeManager, "DtmType_BlockTypeManager" },
        };

        private readonly IDTMCatalog dtmCatalog;
        private readonly DataAccessModeEnum dataAccessMode;
        private readonly List<CatalogEntry> entries;

        public DtmsCatalog(IDTMCatalog dtmCatalog, DataAccessModeEnum dataAccessMode)
        {
            this.dtmCatalog = dtmCatalog;
            this.dataAccessMode = dataAccessMode;
            // The list is sorted by name in the current culture, then by version ordinally, and
            // GroupBy keeps this order inside each subgroup.
            entries = dtmCatalog.CatalogData.DeviceTypeInfos
                .Select(deviceType => new CatalogEntry(deviceType))
                .OrderBy(entry => entry.Name, StringComparer.CurrentCulture)
                .ThenBy(entry => entry.Version, StringComparer.Ordinal)
                .ToList();

            // An entry can fall into several subgroups. Protocols use the required ones and fall
            // back to the supported ones only when none are required. A classification is looked
            // up as "DeviceClassification_" plus its value, with the raw value as fallback, and a
            // null or empty list gives the "not specified" text.
            Groups = new List<CatalogGroup>
            {
                CreateGroup(Resources.CatalogGroups_DevicesTypes, entry => new[] { GetText(DtmTypeKeys.TryGetValue(entry.OriginalData.DTMType, out string key) ? key : null, entry.OriginalData.DTMType.ToString()) }),
                CreateGroup(Resources.CatalogGroups_Vendors, entry => new[] { entry.Vendor }),
                CreateGroup(Resources.CatalogGroups_Protocols, entry => (entry.OriginalData.RequiredProtocols.Any() ? entry.OriginalData.RequiredProtocols : entry.OriginalData.SupportedProtocols).Select(protocol => protocol.ProtocolName)),
                CreateGroup(Resources.CatalogGroups_DevicesClassification, entry => entry.OriginalData.DeviceClassifications?.Any() == true
                    ? entry.OriginalData.DeviceClassifications.Select(classification => GetText("DeviceClassification_" + classification, classification))
                    : new[] { Resources.DeviceClassification_notSpecified }),
            };

            // Every later Changed event of the runtime catalogue reaches DtmCatalog_Changed.
            dtmCatalog.Events.Changed += DtmCatalog_Changed;
        }

        /// <summary>
        /// Raised when an update has rebuilt the catalogue.
        /// </summary>
        public event EventHandler UpdateFinished;

        public List<CatalogGroup> Groups { get; }

        /// <summary>
        /// Builds a new list on each read, in the entries' sorted order.
        /// </summary>
        public IEnumerable<CatalogEntry> CommunicationDtms => entries.Where(entry => entry.IsCommunicationDtm).ToList();

        public bool IsUpdateRequired => dtmCatalog.IsUpdateRequired;

        public bool IsUpdateRunning => dtmCatalog.IsUpdateRunning;

        /// <summary>
        /// Only a catalogue opened for writing can be updated.
        /// </summary>
        public bool CanUpdate => dataAccessMode > DataAccessModeEnum.ReadOnly;

        /// <summary>
        /// The entries that can go on the environment's own communication channels.
        /// </summary>
        public IEnumerable<CatalogEntry> GetSupportedByEnvironment(IFrameProject project)
        {
            // Only root nodes that are communication channels count; duplicate protocols are
            // harmless, because GetRequiring only tests membership.
            return GetRequiring(project.Topology.RootNodes.OfType<ICommChannelNode>().SelectMany(channel => channel.SupportedProtocols));
        }

        /// <summary>
        /// The entries that can go below the DTM: those requiring a protocol it supports.
        /// </summary>
        public IEnumerable<CatalogEntry> GetSupportedDtms(IDTMListItem listItem)
        {
            return GetRequiring(listItem.DTMTypeInfo.SupportedProtocols);
        }

        public List<MatchingDeviceResult> GetMatchingDeviceResults(GeneralDeviceIdentificationInfo identification)
        {
            // Asks the live runtime catalogue, so the result is not limited to the entries of this
            // instance.
            return dtmCatalog.GetMatchingDeviceResults(identification);
        }

        public IEnumerable<DTMCatalogData.DeviceTypeInfoEntry> GetTypesByProtocol(Guid protocolId)
        {
            // Only required protocols are tested, so an entry that merely supports the protocol is
            // not returned.
            return entries.Select(entry => entry.OriginalData)
                .Where(deviceType => deviceType.RequiredProtocols.Any(protocol => protocol.ProtocolId == protocolId))
                .ToList();
        }

        /// <summary>
        /// Starts searching the installed DTMs; UpdateFinished follows when the catalogue is
        /// rebuilt. The user is told when an update runs already or the catalogue cannot be
        /// written.
        /// </summary>
        public void StartUpdate()
        {
            // This check comes first, so a start while an update runs reports the running update
            // rather than a write error.
            if (IsUpdateRunning)
            {
                ReportError(Resources.DtmsCatalog_UpdateAlreadyProgress);
                return;
            }

            if (!CanUpdate)
            {
                ReportError(Resources.DtmsCatalog_CannotSaveCatalog);
                return;
            }

            // The indicator is shown before the runtime starts; it is cleared by
            // DtmCatalog_Changed, by StopUpdate or in the catch below.
            LongOperationProvider.Update(this, true, LongOperationWaiter.CatalogUpdateGuid, Resources.LongOperation_BuildingCatalog);
            try
            {
                dtmCatalog.StartUpdate();
            }
            catch (RuntimeFrameException)
            {
                LongOperationProvider.Update(this, false, LongOperationWaiter.CatalogUpdateGuid);
                ReportError(Resources.DtmsCatalog_MissingKeyComponent);
            }
        }

        /// <summary>
        /// Stops a running update, which leaves the catalogue as it was.
        /// </summary>
        public void StopUpdate()
        {
            // With no update running, this calls nothing and leaves the indicator as it is.
            if (!IsUpdateRunning)
            {
                return;
            }

            dtmCatalog.StopUpdate();
            // Clears the indicator; UpdateFinished is raised only from DtmCatalog_Changed.
            LongOperationProvider.Update(this, false, LongOperationWaiter.CatalogUpdateGuid);
        }

        private static string GetText(string key, string fallback)
        {
            // A null key skips the lookup, and GetString returns null for a missing resource, so,
            // for example, a DtmCategory not in DtmTypeKeys shows its enum name.
            return (key == null ? null : Resources.ResourceManager.GetString(key, CultureInfo.CurrentCulture)) ?? fallback;
        }

        private CatalogGroup CreateGroup(string name, Func<CatalogEntry, IEnumerable<string>> subGroupNames)
        {
            // Distinct stops an entry from appearing twice in one subgroup. For example, an entry
            // with protocols A and B ends up in both subgroup A and subgroup B, and the subgroups
            // are sorted by name.
            return new CatalogGroup(name, entries
                .SelectMany(entry => subGroupNames(entry).Distinct(), (entry, subGroupName) => new { entry, subGroupName })
                .GroupBy(item => item.subGroupName)
                .OrderBy(subGroup => subGroup.Key, StringComparer.CurrentCulture)
                .Select(subGroup => new CatalogSubGroup(subGroup.Key, subGroup.Select(item => item.entry))));
        }

        private List<CatalogEntry> GetRequiring(IEnumerable<BusCategory> protocols)
        {
            var protocolIds = protocols.Select(protocol => protocol.ProtocolId).ToList();
            // An entry matches when any of its required protocols is among the ids, so an entry
            // that requires none never matches.
            return entries.Where(entry => entry.OriginalData.RequiredProtocols.Any(protocol => protocolIds.Contains(protocol.ProtocolId))).ToList();
        }

        private void ReportError(string text)
        {
            MessageProvider.Report(this, null, Resources.DtmsCatalog_UpdatingError, text);
        }

        private void DtmCatalog_Changed(object sender)
        {
            // Clears the indicator on any catalogue change, whether or not this instance started
            // the update.
            LongOperationProvider.Update(this, false, LongOperationWaiter.CatalogUpdateGuid);
            UpdateFinished?.Invoke(this, EventArgs.Empty);
        }
    }
}
