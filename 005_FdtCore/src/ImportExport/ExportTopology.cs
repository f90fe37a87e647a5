using FdtCore.Project;
using OEMFDTContainer.Runtime;
using OEMFDTContainer.Runtime.Exceptions;
using System;
using System.Windows;
using Fdt.Frame.ImportExport;
using FdtCore.Commands;
using FdtCore.Properties;
using OEMFDTContainer.Runtime.Parameter.NonForGui;

namespace FdtCore.ImportExport
{
  /// <summary>
  /// Encapsulates an export process implementation for topology nodes.
  /// </summary>
  public class ExportTopology : BaseImportExport, ITopologyExportProgress
  {
    #region MEMBERS

    private string filePath;

    #endregion
    #region CONSTRUCTORS

    /// <summary>
    /// Initializes a new instance of the <see cref="ExportTopology"/> class.
    /// </summary>
    public ExportTopology()
    {
    }

    #endregion
    #region METHODS

    /// <summary>
    /// Provides a creation mechanism for a new instance of <see cref="ExportTopology"/> for a specific topology.
    /// </summary>
    /// <param name="topology">The target topology.</param>
    /// <returns>Returns a new instance of <see cref="ExportTopology"/>.</returns>
    public static ExportTopology Create(NetworkTopology topology)
    {
      var exportCommand = new ExportTopology();

      // Each status change reloads the topology commands, so their enabled state follows the
      // running operation.
      exportCommand.OperationStatusChanged += (sender, e) =>
      {
        topology.LoadCommands();
      };

      topology.ExportRequested += exportCommand.NetworkTopology_ExportRequested;

      return exportCommand;
    }
    
    #endregion
    #region ITopologyExportProgress INTERFACE

    /// <summary>
    /// Is called with the produced export data from the domain for reporting. If this function returns false the export operation is stopped
    /// with an OperationCanceled exception.
    /// </summary>
    /// <param name="topologyNode">The exported topology node.</param>
    /// <param name="dtmListItem">The exported topology node.</param>
    /// <param name="dtmExportData">The produced export data for the environment node.</param>
    /// <returns>
    ///   <c>true</c> if the export engine to proceed with the export; otherwise, <c>false</c>.
    /// </returns>
    public bool ExportedNode(
      ITopologyNode topologyNode,
      IDTMListItem dtmListItem,
      DtmNode dtmExportData)
    {
      // Every exported node, good or failed, advances progress by one, and a false return stops
      // the export engine.
      UpdateProgress(TopologyOperation.Export);
      return !IsCancelRequested;
    }

    /// <summary>
    /// Is called when the export operation is finished with the final export data.
    /// </summary>
    /// <param name="exportData">The export data.</param>
    public void ExportEnd(TopologyImportExport exportData)
    {
      // A cancelled export writes no file and shows no message, but it still finalizes the
      // container.
      if (!IsCancelRequested)
      {
        if (HasError)
        {
          MessageProvider.Report(
            this,
            null,
            Resources.ExportTopology_ExportingError,
            Resources.ExportTopology_OneOrMoreDevicesErrors,
            string.Empty,
            MessageBoxImage.Exclamation,
            MessageBoxButton.OK);
        }

        // The file is written even when some devices failed. The warning above only tells the user
        // that some nodes had errors.
        ImportExportFile.Write(filePath, exportData);
      }

      Finalize(LongOperationWaiter.ExportTopologyGuid);
    }

    /// <summary>
    /// Provides a EnvironmentException that occurred during export of a DTM.
    /// </summary>
    /// <param name="topologyNode">The exported topology node.</param>
    /// <param name="dtmListItem">The exported topology node.</param>
    /// <param name="occurredException">The occurred exception.</param>
    /// <returns>
    ///   <c>true</c> If the export engine have to proceed with the export; otherwise, <c>false</c>.
    /// </returns>
    public bool ExportNodeError(
      ITopologyNode topologyNode,
      IDTMListItem dtmListItem,
      RuntimeFrameException occurredException)
    {
      // The error is remembered, and the node still counts toward progress, so the count reaches
      // the total.
      HasError = true;

      UpdateProgress(TopologyOperation.Export);

      return !IsCancelRequested;
    }

    /// <summary>
    /// Is called when the export operation is started. The environment node 
    /// is already exported as well as level 1 and DTM level 2 nodes.
    /// </summary>
    /// <param name="numberOfNodesToExport">The number of all exported nodes including the environments node too.</param>
    /// <returns>
    ///       <c>true</c> the operation is continued with next level 2 node to export; otherwise, <c>false</c> operation is canceled.
    /// </returns>
    public bool ExportStart(int numberOfNodesToExport)
    {
      // The node count given by the engine is the denominator for every later progress update.
      Initialize(numberOfNodesToExport);

      return true;
    }
    #endregion
    #region ASSYNC ACTION

    /// <summary>
    /// Export message handler
    /// </summary>
    /// <param name="startNodeId">The start node identifier.</param>
    /// <param name="exportAction">The export action to run.</param>
    private void ExportAsync(string startNodeId,
      Action<ITopologyExportProgress, string, bool> exportAction)
    {
      // A false result means another operation is running, a cancel was just requested, or a
      // repeat came before any progress. Nothing is started in those cases.
      if (!Validate(LongOperationWaiter.ExportTopologyGuid, TopologyOperation.Export))
      {
        return;
      }

      LongOperationProvider.Update(this, true, LongOperationWaiter.ExportTopologyGuid, LongOperation.GetStartingOperation(TopologyOperation.Export), -1, false);
      // The starting status is shown before the save dialog, so the operation counts as running
      // while the user picks a file.
      filePath = FileProvider.Request(this, Resources.ExportTopology_ExportToXml, "XML File|*.xml", FileOperation.Save);

      // A cancelled dialog must finalize, otherwise the container would stay in the starting
      // state.
      if (string.IsNullOrEmpty(filePath))
      {
        Finalize(LongOperationWaiter.ExportTopologyGuid);
        return;
      }

      // Zero totals put the progress display into the export state until ExportStart gives the
      // real count.
      LongOperationProvider.Update(this, true, TopologyOperation.Export, 0, 0, 0);
      
      exportAction.Invoke(this, startNodeId, false);
    }

    #endregion
    #region EVENT HANDLERS

    /// <summary>
    /// Export message handler for a network item or the topology itself.
    /// </summary>
    /// <param name="sender">The network topology.</param>
    /// <param name="e">The event arguments.</param>
    private void NetworkTopology_ExportRequested(object sender, EventArgs e)
    {
      var topology = sender as NetworkTopology;
      if (topology == null)
      {
        return;
      }

      var selectedItem = topology.SelectedItem;
      // The null-conditional means that with no selection the whole topology is exported, with a
      // null start node.
      if (selectedItem?.ValidateItemInCatalog() == false)
      {
        return;
      }

      var nodeId = selectedItem?.NodeItem.NodeID;

      // The export runs off the calling thread, and the engine reports back through the
      // ITopologyExportProgress callbacks.
      AsyncProvider.Run(() => this.ExportAsync(nodeId, topology.Topology.Export));
    }
    #endregion
  }
}
