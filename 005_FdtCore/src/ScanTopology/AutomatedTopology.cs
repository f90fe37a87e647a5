using System.Linq;
using OEMFDTContainer.Runtime;
using FdtCore.Properties;
using FdtCore.Project;

namespace FdtCore.ScanTopology
{
  /// <summary>
  /// Encapsulates a functions to update a specified topology using scan results.
  /// </summary>
  internal static class AutomatedTopology
  {
    #region PROPERTIES

    /// <summary>
    /// Set for the whole update and cleared in the finally block, so it resets even when adding a
    /// device throws.
    /// </summary>
    internal static bool IsRunning { get; set; }

    #endregion
    #region METHODS

    /// <summary>
    /// Update a topology using scan results.
    /// </summary>
    /// <param name="environment">The project environment.</param>
    /// <param name="result">The scan item result.</param>
    internal static void Update(ProjectEnvironment environment, ItemResult result)
    {
      IsRunning = true;

      LongOperationProvider.Update(environment, true, LongOperationWaiter.UpdateTopologyGuid, Resources.LongOperation_AddingDevices, -1, false);
      // Only results with a chosen catalog item are added, so the count and the index ignore
      // skipped entries.
      var devicesCount = result.DeviceResults.Count(r => r.SelectedItem != null);
      var index = 0;

      try
      {
        foreach (var deviceResult in result.DeviceResults)
        {

          if (deviceResult.SelectedItem == null)
          {
            continue;
          }

          // The text is one-based and the value is zero-based. For example, with 4 devices the
          // first shows item 1 of 4 at the value for 0 of 4.
          var progress = LongOperation.GetOperationProgress(Resources.LongOperation_AddingDevice, index + 1, devicesCount);
          var value = System.Convert.ToInt32(LongOperation.GetProgress(index, devicesCount));
          LongOperationProvider.Update(environment, true, LongOperationWaiter.UpdateTopologyGuid, progress, value, false);

          AddResult(environment, result.ScannedItem, deviceResult);
          index++;
        }
      }
      finally
      {
        // The container leaves the long-operation state even when adding a device fails.
        IsRunning = false;

        LongOperationProvider.Update(environment, false, LongOperationWaiter.UpdateTopologyGuid, string.Empty, -1, false);
      }
    }

    /// <summary>
    /// Add a scan item result to the topology.
    /// </summary>
    /// <param name="environment">The project environment.</param>
    /// <param name="parentItem">Represents the item where the scan was requested.</param>
    /// <param name="deviceResult">The device result to add in the topology.</param>
    private static void AddResult(ProjectEnvironment environment, NetworkItem parentItem, DeviceResult deviceResult)
    {
      var addedItem = environment.AddDtm(parentItem, deviceResult.Channel, deviceResult.SelectedItem);
      // A null result means the DTM was not added, and there is nothing to configure.
      if (addedItem != null)
      {
        UpdateConfiguration(addedItem, deviceResult);
      }
    }

    /// <summary>
    /// Updates the DTM configuration using information gather by scan process.
    /// </summary>
    /// <param name="addedItem">The item added to the topology.</param>
    /// <param name="deviceResult">The device result added to the topology.</param>
    private static void UpdateConfiguration(NetworkItem addedItem, DeviceResult deviceResult)
    {
      using (var dtmProxy = addedItem.ListItem.OpenDTM())
      {
        Fdt1UpdateHandler.Update(dtmProxy, deviceResult);
        // The tag and bus address are kept only after Save. Without it the changes would be lost
        // when the proxy is disposed.
        dtmProxy.Save();
      }
    }

    private static class Fdt1UpdateHandler
    {
      internal static void Update(IDTMProxy dtmProxy, DeviceResult deviceResult)
      {
        // Each cast in the chain may give null. Results that are not from a scan catalog entry
        // carry no identification and are left unchanged.
        var scanIdentification = (((deviceResult.SelectedItem as Catalog.ScanCatalogEntry)?.OriginalResult as Fdt1MatchingDeviceResult)?.IdentificationFromScanning) as ScanIdentificationInfo;
        if (scanIdentification is null)
        {
          return;
        }

        SetTag(dtmProxy, scanIdentification);
        SetBusAddress(dtmProxy, scanIdentification);
      }

      private static void SetTag(IDTMProxy dtmProxy, ScanIdentificationInfo scanIdentification)
      {
        // An empty scanned tag keeps the DTM's existing tag.
        if (string.IsNullOrEmpty(scanIdentification.IdDeviceTag.Value))
        {
          return;
        }

        dtmProxy.TAG = scanIdentification.IdDeviceTag.Value;
      }

      private static void SetBusAddress(IDTMProxy dtmProxy, ScanIdentificationInfo scanIdentification)
      {
        if (string.IsNullOrEmpty(scanIdentification.BusAddress))
        {
          return;
        }

        // Only proxies that implement IFDT12xDTMProxy accept a bus address. Others keep their
        // default address.
        if (!(dtmProxy is IFDT12xDTMProxy dtm))
        {
          return;
        }

        dtm.SetBusAddress(false, new BusAddress {BusAddressString = scanIdentification.BusAddress});
      }
    }

    #endregion
  }
}
