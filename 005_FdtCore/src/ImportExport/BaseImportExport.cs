using System;
using OEMFDTContainer.Runtime;

namespace FdtCore.ImportExport
{
  /// <summary>
  /// Encapsulates a base implementation for import and export operations
  /// </summary>
  public class BaseImportExport
  {
    #region EVENTS
    
    /// <summary>
    /// Raised after Initialize and Finalize so subscribers can reload the topology commands for the
    /// new running state.
    /// </summary>
    internal event EventHandler OperationStatusChanged;

    #endregion
    #region MEMBERS

    private int currentNode;
    private int totalNodes;

    #endregion
    #region PROPERTIES

    /// <summary>
    /// Represents if any error occurred during the import or export
    /// </summary>
    protected bool HasError { get; set; }

    /// <summary>
    /// Represents if a abort operation was requested.
    /// </summary>
    protected bool IsCancelRequested { get; set; }

    #endregion
    #region PROTECTED METHODS

    /// <summary>
    /// Initializes the process class with the correct information.
    /// </summary>
    /// <param name="totalItems">The total number of items that will be processed.</param>
    protected void Initialize(int totalItems)
    {
      // Every flag and counter is reset here, so one instance can run any number of operations in
      // turn.
      IsCancelRequested = false;
      HasError = false;
      currentNode = 0;
      totalNodes = totalItems;

      OnOperationStatusChanged();
    }

    /// <summary>
    /// Finalize the process class and update the containers to normal mode.
    /// </summary>
    /// <param name="operationId">The operation indentifier in course.</param>
    protected void Finalize(Guid operationId)
    {
      // The false flag returns the container to normal mode, and the empty text with -1 clears the
      // status and the progress value.
      LongOperationProvider.Update(this, false, operationId, string.Empty, -1, false);

      OnOperationStatusChanged();
    }

    /// <summary>
    /// Update the progress of operation.
    /// </summary>
    /// <param name="operation">The operation currently in progress.</param>
    protected void UpdateProgress(Commands.TopologyOperation operation)
    {
      // The counter is bumped even when cancel is requested, so it keeps matching the number of
      // nodes reported.
      currentNode++;
      // Progress is only pushed while below the total, so the last node never shows as complete
      // before Finalize resets the container.
      if (!IsCancelRequested && (currentNode < totalNodes))
      {
        LongOperationProvider.Update(this, true, operation, 0, currentNode, totalNodes);
      }
    }

    /// <summary>
    /// Validate if the command can be executed.
    /// </summary>
    /// <remarks>
    /// This validation is necessary to make sure that only one command is in execution.
    /// But must be able to cancel the execution in progress.
    /// </remarks>
    /// <param name="operationId">The operation indentifier in course.</param>
    /// <param name="operation">The operation to compare.</param>
    /// <returns>A value that indicates if the command can be run.</returns>
    protected bool Validate(Guid operationId, Commands.TopologyOperation operation)
    {
      // A running operation of another kind blocks this one, while one of the same kind is treated
      // as a cancel request.
      var runningOperationIs = LongOperation.TopologyOperation == operation;
      if (LongOperation.IsRunning && !runningOperationIs)
      {
        return false;
      }

      var cancelCommand = LongOperation.IsRunning && runningOperationIs;
      var commandProgress = LongOperation.Progress > 0;
      // A repeated request before any progress is ignored, so a cancel is never requested before
      // the engine has started reporting.
      if (cancelCommand && !commandProgress)
      {
        return false;
      }

      // After progress has begun, a repeated request marks the run as cancelled. The engine stops
      // when its next callback returns false.
      if (cancelCommand && commandProgress)
      {
        IsCancelRequested = true;

        // The command is obligated to update the container.
        LongOperationProvider.Update(
          this,
          true,
          operationId,
          LongOperation.GetCancelingOperation(operation),
          -1,
          false);

        // The cancel path returns false as well, so the request never starts a second run.
        return false;
      }

      return true;
    }
    
    /// <summary>
    /// Raises a change in operation status.
    /// </summary>
    protected void OnOperationStatusChanged()
    {
      OperationStatusChanged?.Invoke(this, EventArgs.Empty);
    }
    
    #endregion
  }
}
