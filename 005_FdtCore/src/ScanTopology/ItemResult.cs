using System.Collections.Generic;
using OEMFDTContainer.Runtime;

namespace FdtCore.ScanTopology
{
  #region CLASSES

  /// <summary>
  /// Encapsulates the result of a network item verification
  /// </summary>
  public class ItemResult
  {
    #region CONSTRUCTOR

    /// <summary>
    /// Initializes a new instance of the <see cref="ItemResult" /> class.
    /// </summary>
    /// <param name="scannedItem">The scanned item.</param>
    internal ItemResult(Project.NetworkItem scannedItem)
    {
      ScannedItem = scannedItem;
      DeviceResults = new List<DeviceResult>();
    }

    #endregion
    #region PROPERTIES

    /// <summary>
    /// Gets the scanned item.
    /// </summary>
    public Project.NetworkItem ScannedItem { get; }

    /// <summary>
    /// Gets the list of device results.
    /// </summary>
    public List<DeviceResult> DeviceResults { get; set; }

    #endregion
    #region METHODS

    /// <summary>
    /// Adds a scan result to the item result.
    /// </summary>
    /// <param name="channelId">The channel identifier.</param>
    /// <param name="scanResult">The scan result.</param>
    internal void AddResult(string channelId, ScanResult scanResult)
    {
      // One scan result may hold several devices, and each one becomes its own DeviceResult on the
      // same channel.
      foreach (var device in Fdt1ResultsHandler.ProcessResult(scanResult))
      {
        DeviceResults.Add(new DeviceResult(channelId, this.ScannedItem, device));
      }
    }

    internal void RemoveUnnecessaryResults()
    {
      // Results with any item already in the topology are dropped, so an update never adds those
      // devices twice.
      this.DeviceResults.RemoveAll(result => result.IsAnyItemInTopology);
    }

    #endregion
  }

  #endregion
}
