/*
 * Runs topology scans for network items and turns the findings into an optional topology update.
 * Create hooks the manager to the topology's ScanRequested event. A request for an item that
 * passes catalog validation drives an ItemScanner, whose events fill Result, reload commands and
 * end the scan. On finish, results are filtered against the catalog and problems are reported. The
 * scanner is then dropped, and if devices were found, ResultsAvailable subscribers may ask for the
 * selection to be applied.
 */
using System;
using System.Linq;
using FdtCore.Catalog;
using FdtCore.Project;
using FdtCore.Properties;

namespace FdtCore.ScanTopology
{
	public class ScanManager
	{
		private readonly ICatalogProvider catalogProvider;
		private readonly ProjectEnvironment projectEnvironment;

		internal ScanManager(ICatalogProvider catalogProvider, ProjectEnvironment projectEnvironment)
		{
			this.catalogProvider = catalogProvider;
			this.projectEnvironment = projectEnvironment;
		}

		public event ScanResultsEventHandler ResultsAvailable;

		public ItemResult Result { get; private set; }

		internal static ScanManager Create(ICatalogProvider catalogProvider, ProjectEnvironment projectEnvironment)
		{
			var scanManager = new ScanManager(catalogProvider, projectEnvironment);
			projectEnvironment.NetworkTopology.ScanRequested += scanManager.NetworkTopology_ScanRequested;
			return scanManager;
		}

		private void StartCancelScan(NetworkItem itemToScan)
		{
			// A scanner is built, and Result replaced, only when none is active; a request while
			// one exists calls Execute on that same scanner and keeps the current Result.
			if (currentScanner == null)
			{
				Result = new ItemResult(itemToScan);
				currentScanner = new ItemScanner();
				currentScanner.ResultFound += Scanner_ResultFound;
				currentScanner.StepChanged += Scanner_StepChanged;
				currentScanner.Finished += Scanner_Finished;
			}

			currentScanner.Execute(itemToScan);
		}

		private void FilterResults()
		{
			// Each device result is filtered against the catalog before RemoveUnnecessaryResults
			// prunes the set.
			foreach (var deviceResult in Result.DeviceResults)
			{
				deviceResult.Filter(catalogProvider.Catalog);
			}

			Result.RemoveUnnecessaryResults();
		}

		private ItemScanner currentScanner;

		private void NetworkTopology_ScanRequested(object sender, EventArgs e)
		{
			if (sender is NetworkItem itemToScan)
			{
				if (!itemToScan.ValidateItemInCatalog())
				{
					return;
				}

				StartCancelScan(itemToScan);
			}
		}

		private void Scanner_ResultFound(object sender, ResultFoundEventArgs e)
		{
			Result.AddResult(e.ChannelId, e.ScanResult);
		}

		private void Scanner_StepChanged(object sender, EventArgs e)
		{
			projectEnvironment.NetworkTopology.LoadCommands();
		}

		private void Scanner_Finished(object sender, EventArgs e)
		{
			FilterResults();

			if (ValidateResults())
			{
				OnResultsAvailable();
			}
		}

		private void OnResultsAvailable()
		{
			var args = new ScanResultsEventArgs();
			ResultsAvailable?.Invoke(this, args);

			// Handlers run synchronously and may set ApplySelection, which starts false, so
			// nothing changes unless a handler opts in; otherwise the update runs through
			// AsyncProvider.
			if (args.ApplySelection)
			{
				AsyncProvider.Run(() =>
				{
					AutomatedTopology.Update(projectEnvironment, Result);
				});
			}
		}

		private bool ValidateResults()
		{
			var allFoundItems = Result.DeviceResults.SelectMany(deviceResult => deviceResult.Items, (deviceResult, item) => item);
			var errorTitle = currentScanner.ErrorMessageTitle;
			var errorText = currentScanner.ErrorMessage;
			// Either a failed-scan count or a scanner error message counts as an error.
			var anyError = currentScanner.FailedScans > 0 || !string.IsNullOrEmpty(currentScanner.ErrorMessage);
			var anyDevice = allFoundItems.Any();

			// Errors alongside found devices only warn; the method still returns true, so the
			// results are offered.
			if (anyError && anyDevice)
			{
				MessageProvider.Report(this, null,
					string.IsNullOrEmpty(errorTitle)? Resources.ScanManager_ErrorScanning : errorTitle,
					string.IsNullOrEmpty(errorText) ? Resources.ScanManager_OneOrMoreChannelsErrors : errorText,
					"",
					System.Windows.MessageBoxImage.Exclamation,
					System.Windows.MessageBoxButton.OK);
			}

			if (!anyDevice)
			{
				// With no devices, an error turns the information notice into an exclamation with
				// a channel-error detail.
				var detail = anyError ? Resources.ScanManager_OneOrMoreChannelsErrors : string.Empty;
				var icon = anyError ? System.Windows.MessageBoxImage.Exclamation : System.Windows.MessageBoxImage.Information;

				MessageProvider.Report(this, null,
					string.IsNullOrEmpty(errorTitle) ? Resources.ScanManager_NoResults : errorTitle,
					string.IsNullOrEmpty(errorText) ? Resources.ScanManager_NoDevicesToAdd : errorText,
					detail,
					icon,
					System.Windows.MessageBoxButton.OK);
			}
			
			// Cleared after its messages are read, so the next request builds a fresh scanner and
			// Result.
			currentScanner = null;

			return anyDevice;
		}

		public delegate void ScanResultsEventHandler(object sender, ScanResultsEventArgs e);
	}

	public class ScanResultsEventArgs : EventArgs
	{
		public ScanResultsEventArgs()
		{
		}

		public bool ApplySelection { get; set; } = false;
	}
}
