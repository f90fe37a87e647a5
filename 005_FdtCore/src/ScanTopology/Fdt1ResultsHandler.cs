namespace FdtCore.ScanTopology
{
    using FdtCore.Catalog;
    using OEMFDTContainer.Runtime;
    using System.Collections.Generic;
    using System.Linq;

    /// <summary>
    /// Contains the logic to deal with DTM-ident results and the correct
    /// number of devices that need to appear in Scan Topology.
    /// </summary>
    internal static class Fdt1ResultsHandler
    {
        /// <summary>
        /// Gets the collection of results from the FDT server.
        /// </summary>
        /// <param name="scanResult">Abstract FDT scan result.</param>
        /// <returns>Collection of scan identification results.</returns>
        internal static ScanIdentificationInfo[] ProcessResult(ScanResult scanResult)
        {
            // Any result that is not an FDT 1.2.x result, or that carries no identification list,
            // yields an empty array rather than null, so callers can always iterate.
            if (scanResult is Fdt12xScanResult fdt12xResult && fdt12xResult.ScanIdentificationInfos != null)
            {
                return fdt12xResult.ScanIdentificationInfos;
            }

            return new ScanIdentificationInfo[]
            {
            };
        }

        /// <summary>
        /// Filters the catalog to find element confomable with the DTM-ident result.
        /// </summary>
        /// <param name="catalog">DTM catalog.</param>
        /// <param name="deviceIdentification">Result of the scan result.</param>
        /// <returns>Element colection available in DTM catalog.</returns>
        internal static IEnumerable<ScanCatalogEntry> Filter(DtmsCatalog catalog, GeneralDeviceIdentificationInfo deviceIdentification)
        {
            List<MatchingDeviceResult> devices = catalog.GetMatchingDeviceResults(deviceIdentification);

            // Only results that match the device are kept here; if any exist they are offered
            // alone and the generic fallback below is skipped.
            IEnumerable<FilteringResults> filteringResult = devices.Where(device => device is Fdt1MatchingDeviceResult)
                .Select(device => new { device, fd1Device = device as Fdt1MatchingDeviceResult })
                .Select(c => new { eg = c, catalogDevice = c.fd1Device.IdentificationFromCatalog })
                .Where(c => c.eg.fd1Device.ResultRating != ResultRatingEnum.FdtMatchDeviceNoMatch)
                .Select(c => new FilteringResults(c.eg.fd1Device, c.catalogDevice.DeviceTypes));

            if (filteringResult.Any())
            {
                return GenerateScanItems(filteringResult);
            }

            return GetGenericResults(catalog, devices);
        }

        private static IEnumerable<ScanCatalogEntry> GetGenericResults(DtmsCatalog catalog, List<MatchingDeviceResult> devices)
        {
            // Results with no catalog identification are dropped here, since DeviceTypes is read
            // from that identification.
            IEnumerable<FilteringResults> dtmIdentResults = devices.Where(device => device is Fdt1MatchingDeviceResult)
                .Select(device => new { device, fd1Device = device as Fdt1MatchingDeviceResult })
                .Where(c => c.fd1Device.IdentificationFromCatalog != null)
                .Select(c => new { eg = c, catalogDevice = c.fd1Device.IdentificationFromCatalog })
                .Select(c => new FilteringResults(c.eg.fd1Device, c.catalogDevice.DeviceTypes));

            // Every FDT1 result carries the same scanned identification, so the first one gives the
            // protocol. Without any, there is nothing to offer.
            Fdt1MatchingDeviceResult singleFdt1Result = devices
                .Where(device => device is Fdt1MatchingDeviceResult)
                .Select(device => device as Fdt1MatchingDeviceResult)
                .FirstOrDefault();

            if (singleFdt1Result == null)
            {
                return Enumerable.Empty<ScanCatalogEntry>();
            }

            // Every catalog type registered for the scanned protocol is added as a generic
            // candidate next to the DTM-ident matches.
            System.Guid protocolId = new System.Guid(singleFdt1Result.IdentificationFromScanning.ProtocolID.Value);

            IEnumerable<FilteringResults> deviceTypeResults = catalog.GetTypesByProtocol(protocolId)
                .Select(deviceType => new FilteringResults(singleFdt1Result, deviceType));

            return GenerateScanItems(dtmIdentResults.Concat(deviceTypeResults));
        }

        private static IEnumerable<ScanCatalogEntry> GenerateScanItems(IEnumerable<FilteringResults> results)
        {
            // The second OrderBy re-sorts the whole sequence by Name; because the sort is stable,
            // version-descending order only survives among entries with equal names.
            IOrderedEnumerable<FilteringResults> orderedResults = results.OrderByDescending(result => result.DeviceType.Version).OrderBy(result => result.DeviceType.Name);

            foreach (var result in orderedResults)
            {
                // Yielding keeps this lazy, so the catalog is queried again each time the sequence
                // is enumerated.
                yield return new ScanCatalogEntry(result.DeviceType, result.Fdt1Result);
            }
        }

        private class FilteringResults
        {
            internal FilteringResults(Fdt1MatchingDeviceResult result, DTMCatalogData.DeviceTypeInfoEntry deviceType)
            {
                this.Fdt1Result = result;
                this.DeviceType = deviceType;
            }

            internal Fdt1MatchingDeviceResult Fdt1Result { get; set; }

            internal DTMCatalogData.DeviceTypeInfoEntry DeviceType { get; set; }
        }
    }
}
