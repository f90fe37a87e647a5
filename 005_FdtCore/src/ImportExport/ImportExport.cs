using System;
using System.IO;
using System.Linq;
using System.Windows;
using System.Xml.Serialization;
using Fdt.Dtm;
using Fdt.Datatypes;
using Fdt.Frame.ImportExport;
using Fdt.Interfaces;
using OEMFDTContainer.Runtime;
using OEMFDTContainer.Runtime.Exceptions;
using OEMFDTContainer.Runtime.Parameter.NonForGui;
using OEMFDTContainer.Runtime.ValueData;
using FdtCore.Commands;
using FdtCore.Project;
using FdtCore.Properties;

namespace FdtCore.ImportExport
{
  #region IMPORT

  /// <summary>
  /// Encapsulates an import process implementation for topology nodes.
  /// </summary>
  public class ImportTopology : BaseImportExport, ITopologyImportProgress2, ITopologyImportProgress
  {
    #region MEMBERS

    private readonly ProjectEnvironment environment;

    #endregion
    #region CONSTRUCTORS

    /// <summary>
    /// Private constructor to deliver the unique instance.
    /// </summary>
    /// <param name="environment">The project environment.</param>
    private ImportTopology(ProjectEnvironment environment)
    {
      this.environment = environment;
    }
    
    #endregion
    #region METHODS

    /// <summary>
    /// Provides a creation mechanism for a new instance of <see cref="ImportTopology"/> for a specific topology.
    /// </summary>
    /// <param name="environment">The project environment where the network topology is contained.</param>
    /// <returns>Returns a new instance of <see cref="ImportTopology"/>.</returns>
    public static ImportTopology Create(ProjectEnvironment environment)
    {
      var importCommand = new ImportTopology(environment);
      
      // Status changes reload the commands of the owning topology, so their enabled state follows
      // the operation.
      importCommand.OperationStatusChanged += (sender, e) =>
      {
        environment.NetworkTopology.LoadCommands();
      };

      environment.NetworkTopology.ImportRequested += importCommand.NetworkTopology_ImportRequested;

      return importCommand;
    }

    #endregion
    #region ITopologyImportProgress INTERFACE

    /// <summary>
    /// Is called when the import operation is started. The environment node and level 1 nodes are already imported.
    /// </summary>
    /// <param name="numberOfNodesToImport">The number of all imported nodes.</param>
    /// <returns>
    ///       <c>true</c> if the import engine is to import the level 2 nodes; otherwise, <c>false</c>
    ///       if the import operation is canceled.
    /// </returns>
    public bool ImportStart(int numberOfNodesToImport)
    {
      Initialize(numberOfNodesToImport);

      return true;
    }

    /// <summary>
    /// Called when a topology node is created during import. The level 2 nodes
    /// are imported here.
    /// </summary>
    /// <param name="importData">The import data set for one DTM node.</param>
    /// <param name="importedNode">Is the imported node.</param>
    /// <param name="dtmListItem">Is the created DtmListItem instance for this DTM.</param>
    /// <returns>
    ///       <c>true</c> if the topology import engine is to import next DTM node; otherwise, <c>false</c>.
    /// </returns>
    public bool ImportedNode(
      DtmNode importData,
      ITopologyNode importedNode,
      IDTMListItem dtmListItem)
    {
      // Recorded as added, as a DTM added by hand is, so the next save does not take it for one
      // another user deleted.
      environment.NetworkTopology.UpdateAddedItems(dtmListItem.DTMID);

      // Imported nodes do not advance progress, because ImportProgress already does that for each
      // node.
      return !IsCancelRequested;
    }

    /// <summary>
    /// Reports EnvironmentException that occurres during import of a DTM.
    /// </summary>
    /// <param name="importData">The import data set for one DTM node.</param>
    /// <param name="dtmTag">The DTM Tag for which import may not be possible.</param>
    /// <param name="dtmInfo">The DTM typeInfo.</param>
    /// <param name="occurredException">The occurred exception.</param>
    /// <returns>
    ///       <c>true</c> if the topology import engine is to proceed to import next DTM; otherwise, <c>false</c>.
    /// </returns>
    public bool ImportNodeError(
      DtmNode importData,
      string dtmTag,
      TypeInfoProvider dtmInfo,
      RuntimeFrameException occurredException)
    {
      // The failure is only recorded and reported once in ImportEnd, so the import can go on with
      // the next node.
      HasError = true;
      return !IsCancelRequested;
    }

    /// <summary>
    /// Progress indicator for a level 2 node import.
    /// </summary>
    /// <param name="percentage">The import progress for one DTM.</param>
    /// <param name="importData">The import data set for one DTM node.</param>
    /// <param name="dtmListItem">Is the created DtmListItem instance for this DTM.</param>
    /// <returns>
    ///       <c>true</c> if the topology import engine is to proceed; otherwise, <c>false</c>.
    /// </returns>
    public bool ImportProgress(int percentage, DtmNode importData, IDTMListItem dtmListItem)
    {
      UpdateProgress(TopologyOperation.Import);
      return !IsCancelRequested;
    }

    /// <summary>
    /// Is called when the import operation is finished.
    /// </summary>
    public void ImportEnd()
    {
      // A cancelled import skips the error summary but still finalizes.
      if (HasError && !IsCancelRequested)
      {
        MessageProvider.Report(this, null, Resources.Shared_ImportingError, Resources.ImportTopology_OneOrMoreDevicesErrors, string.Empty,
          MessageBoxImage.Exclamation, MessageBoxButton.OK);
      }

      Finalize(LongOperationWaiter.ImportTopologyGuid);
    }
    
    #endregion
    #region ASSYNC ACTION

    /// <summary>
    /// Import message handler.
    /// </summary>
    /// <param name="selectedItem">The selected network item.</param>
    /// <param name="topology">The runtime topology.</param>
    /// <param name="importData">The import data.</param>
    private void ImportAsync(NetworkItem selectedItem, ITopology topology, TopologyImportExport importData)
    {
      try
      {
        // ValidateFile has already rejected files with no nodes, so First always finds one. The
        // first node decides where the import may go.
        var environmentNode = importData.DtmNodes.First();
        var typeInfo = environment.FrameProject.DTMs.GetTypeInfoProvider(environmentNode);
      
        LongOperationProvider.Update(this, true, TopologyOperation.Import, 0, 0, 0);
      
        if ((selectedItem == null) || selectedItem.IsEnvironmentNode)
        {
          ImportRoot(typeInfo, topology, importData);
        }
        else
        {
          ImportNode(selectedItem, typeInfo, topology, importData);
        }
      }
      catch (RuntimeFrameException)
      {
        MessageProvider.Report(this, null, Resources.Shared_ImportingError, Resources.ImportTopology_OneOrMoreDevicesErrors, string.Empty,
          MessageBoxImage.Exclamation, MessageBoxButton.OK);

        Finalize(LongOperationWaiter.ImportTopologyGuid);
      }
    }

    private void ImportRoot(TypeInfoProvider typeInfo, ITopology topology, TopologyImportExport importData)
    {
      // The validators report to the user themselves, so on failure the code only leaves the
      // running state.
      if (!ImportValidator.ValidatePositionRoot(this, typeInfo))
      {
        LongOperationProvider.Update(this, false, LongOperationWaiter.ImportTopologyGuid, string.Empty, -1, false);
        return;
      }

      topology.Import(this, importData, null, null, false);
    }

    private void ImportNode(NetworkItem selectedItem, TypeInfoProvider typeInfo, ITopology topology, TopologyImportExport importData)
    {
      if (!ImportValidator.ValidatePositionNode(this, selectedItem.ListItem.DTMTypeInfo))
      {
        LongOperationProvider.Update(this, false, LongOperationWaiter.ImportTopologyGuid, string.Empty, -1, false);
        return;
      }

      // An empty channel id means there is no place to attach the imported nodes, so the import is
      // stopped.
      var channelId = selectedItem.GetChannelId(typeInfo);
      if (!ImportValidator.ValidateChannels(this, selectedItem, typeInfo) ||
          string.IsNullOrEmpty(channelId))
      {
        LongOperationProvider.Update(this, false, LongOperationWaiter.ImportTopologyGuid, string.Empty, -1, false);
        return;
      }

      // The imported nodes are attached under the selected node on the chosen channel. A root
      // import passes null for both.
      topology.Import(this, importData, selectedItem.NodeItem.NodeID, channelId, false);
    }

    #endregion
    #region EVENT HANDLERS

    /// <summary>
    /// Import message handler for a network item or the topology itself.
    /// </summary>
    /// <param name="sender">The network topology.</param>
    /// <param name="e">The event arguments.</param>
    private void NetworkTopology_ImportRequested(object sender, EventArgs e)
    {
      var topology = sender as NetworkTopology;
      // Unlike the export handler, this one has no null check on the sender, so the sender must be
      // a NetworkTopology.
      var selectedItem = topology.SelectedItem;

      if (selectedItem?.ValidateItemInCatalog() == false)
      {
        return;
      }

      if (!Validate(LongOperationWaiter.ImportTopologyGuid, TopologyOperation.Import))
      {
        return;
      }

      LongOperationProvider.Update(this, true, LongOperationWaiter.ImportTopologyGuid, LongOperation.GetStartingOperation(TopologyOperation.Import), -1, false);

      var filePath = FileProvider.Request(this, Resources.ImportValidator_ImportFromXml, "XML File|*.xml", FileOperation.Open);
      // Returns null for a cancelled dialog, an unreadable file or a file with no devices. In each
      // case the running state is cleared below.
      var importData = ImportValidator.ValidateFile(this, filePath);

      if (importData == null)
      {
        LongOperationProvider.Update(this, false, LongOperationWaiter.ImportTopologyGuid, string.Empty, -1, false);
        return;
      }

      // The file is read and checked on the calling thread. Only the import itself runs
      // asynchronously.
      AsyncProvider.Run(() => this.ImportAsync(selectedItem, topology.Topology, importData));
    }

    #endregion
  }
  
  /// <summary>
  /// Encapsulates functions to import a single node to a specific node identifier, or all topology nodes to the topology root.
  /// </summary>
  internal static class ImportValidator
  {
    #region FUNCTIONS

    /// <summary>
    /// Validate import for root node.
    /// </summary>
    /// <param name="sender">The caller container.</param>
    /// <param name="typeInfo">The type information for the target node.</param>
    /// <returns>Validate if the import can be processed</returns>
    internal static bool ValidatePositionRoot(object sender, TypeInfoProvider typeInfo)
    {
      // Channel and master types cannot sit at the topology root, so they are refused there.
      if (typeInfo.DTMType == DtmCategory.CommChannel || typeInfo.DTMType == DtmCategory.Master)
      {
        MessageProvider.Report(sender, null, Resources.Shared_ImportingError, Resources.ImportValidator_NotPossibleImportToPosition, string.Empty,
          MessageBoxImage.Hand, MessageBoxButton.OK);
        return false;
      }
      return true;
    }

    /// <summary>
    /// Validate import for an existing node.
    /// </summary>
    /// <param name="sender">The caller container.</param>
    /// <param name="typeInfo">The type information for the target node.</param>
    /// <returns>Validate if the import can be processed</returns>
    internal static bool ValidatePositionNode(object sender, TypeInfoProvider typeInfo)
    {
      // A device has no children, so nothing can be imported under one.
      if (typeInfo.DTMType == DtmCategory.Device)
      {
        MessageProvider.Report(sender, null, Resources.Shared_ImportingError, Resources.ImportValidator_NotPossibleImportToPosition, string.Empty,
          MessageBoxImage.Hand, MessageBoxButton.OK);
        return false;
      }
      return true;
    }

    /// <summary>
    /// Validate if the import is possible for selected DTM.
    /// </summary>
    /// <param name="sender">The caller container.</param>
    /// <param name="selectedItem">The selected DTM to validate.</param>
    /// <param name="typeInfo">The typeInfo instance for the selected DTM.</param>
    /// <returns>Validate if the import can be processed</returns>
    internal static bool ValidateChannels(object sender, NetworkItem selectedItem, TypeInfoProvider typeInfo)
    {
      // The DTM is opened only to query its channels, and the using block releases the proxy on
      // every path.
      using (var dtmProxy = selectedItem.ListItem.OpenDTM())
      {
        // The selected node needs at least one channel that supports a protocol the imported type
        // requires.
        if (!dtmProxy.GetCompatibleChannels(typeInfo.RequiredProtocols).Any())
        {
          MessageProvider.Report(sender, null, Resources.Shared_ImportingError, Resources.ImportValidator_NotPossibleImportToPosition, string.Empty,
            MessageBoxImage.Hand, MessageBoxButton.OK);
          return false;
        }
      }

      return true;
    }

    /// <summary>
    /// Validate if the import was successful evaluated.
    /// </summary>
    /// <param name="sender">The caller container.</param>
    /// <param name="filePath">The file path to import the data.</param>
    /// <returns>Validate if the import was successful evaluated.</returns>
    internal static TopologyImportExport ValidateFile(object sender, string filePath)
    {
      if (string.IsNullOrEmpty(filePath))
      {
        return null;
      }

      var importData = ImportExportFile.Read(filePath);
      if (importData == null)
      {
        MessageProvider.Report(sender, null, Resources.Shared_ImportingError, Resources.ImportValidator_SelectedFileInvalid, string.Empty,
          MessageBoxImage.Hand, MessageBoxButton.OK);
        return null;
      }

      if (!importData.DtmNodes.Any())
      {
        MessageProvider.Report(sender, null, Resources.Shared_ImportingError, Resources.ImportValidator_FileWithoutDevices, string.Empty,
          MessageBoxImage.Exclamation, MessageBoxButton.OK);
        return null;
      }

      return importData;
    }
    #endregion
  }

  #endregion
}
