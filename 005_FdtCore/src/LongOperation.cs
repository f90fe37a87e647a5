/*
 * Turns progress types and operation enum values into localized status text, and exposes static
 * properties about the running long operation that all callers share. The enum-based helpers put
 * the value's name into a key template, look the key up with GetText, and fall back to the key
 * itself when no resource exists. GetProgress and GetFilteredMinimumProgress together turn
 * done/total counts into a whole percentage of at least 1.
 */
using FdtCore.Commands;
using OEMFDTContainer.Runtime;
using System;
using System.Globalization;

namespace FdtCore
{
    public static class LongOperation
	{
		/// <summary>
		/// The enum value's name fills the placeholder, so Upload gives
		/// "LongOperation_UploadDescriptionLower". The starting and canceling messages use this
		/// key.
		/// </summary>
		internal const string OperationDescriptionLowerTemplate = "LongOperation_{0}DescriptionLower";
		internal const string OperationProgressDescriptionTemplate = "LongOperation_{0}ProgressDescription";

		internal const int FixedProgress = 50;

		public static bool IsRunning { get; set; }
		public static int Progress { get; set; }
		public static string OperationRunning { get; set; }
		public static DeviceOperation? DeviceOperation { get; set; }
		public static TopologyOperation? TopologyOperation { get; set; }

		/// <summary>
		/// Device upload and download reuse the key-based lookup with the matching device
		/// operation. Close and reopen share one message. The topology, fixed-device and unknown
		/// types give an empty string.
		/// </summary>
		internal static string GetOperation(ProgressEventArgs.ProgressType operation)
		{
			switch (operation)
			{
				case ProgressEventArgs.ProgressType.ProjectOpen:
					return Properties.Resources.LongOperation_OpeningProject;
				case ProgressEventArgs.ProgressType.ProjectClose:
				case ProgressEventArgs.ProgressType.ProjectReOpen:
					return Properties.Resources.LongOperation_ClosingProject;
				case ProgressEventArgs.ProgressType.ProjectSave:
					return Properties.Resources.LongOperation_SavingProject;
				case ProgressEventArgs.ProgressType.BuildCatalog:
					return Properties.Resources.LongOperation_BuildingCatalog;
				case ProgressEventArgs.ProgressType.AddDtm:
					return Properties.Resources.LongOperation_AddingDtm;
				case ProgressEventArgs.ProgressType.UploadTopology:
					return string.Empty;
				case ProgressEventArgs.ProgressType.DownloadTopology:
					return string.Empty;
				case ProgressEventArgs.ProgressType.AddFixedDevice:
					return string.Empty;
				case ProgressEventArgs.ProgressType.DeviceUpload:
					return GetOperation(Commands.DeviceOperation.Upload);
				case ProgressEventArgs.ProgressType.DeviceDownload:
					return GetOperation(Commands.DeviceOperation.Download);
				case ProgressEventArgs.ProgressType.DeviceSignalReception:
					return Properties.Resources.LongOperation_Reporting;
				default:
					return string.Empty;
			}
		}

		/// <summary>
		/// For example, Download builds "LongOperation_DownloadProgressDescription", resolves it in
		/// the current culture, then formats args into its placeholders.
		/// </summary>
		internal static string GetOperation<T>(T operation, params object[] args)
		{
			var operationName = string.Format(CultureInfo.CurrentCulture, OperationProgressDescriptionTemplate, operation.ToString());
			return string.Format(CultureInfo.CurrentCulture, GetText(operationName), args);
		}

		internal static string GetCancelingOperation<T>(T operation)
		{
			var operationName = string.Format(CultureInfo.CurrentCulture, OperationDescriptionLowerTemplate, operation.ToString());
			return string.Format(CultureInfo.CurrentCulture, Properties.Resources.LongOperation_CancelingOperation, GetText(operationName));
		}

		internal static string GetStartingOperation<T>(T operation)
		{
			var operationName = string.Format(CultureInfo.CurrentCulture, OperationDescriptionLowerTemplate, operation.ToString());
			return string.Format(CultureInfo.CurrentCulture, Properties.Resources.LongOperation_StartingOperation, GetText(operationName));
		}

		internal static string GetOperationProgress(string messageTemplate, int done, int total)
		{
			return string.Format(CultureInfo.CurrentCulture, messageTemplate, done, total);
		}

		internal static double GetProgress(int done, int total)
		{
			// This is double division, so 3 of 12 gives 25.0, and a zero total yields infinity or
			// NaN without throwing.
			return done * 100.0 / total;
		}

		/// <summary>
		/// Anything below 1, including negatives, becomes 1. Otherwise Convert.ToInt32 rounds half
		/// to even, so 0.4 gives 1, 2.5 gives 2 and 3.5 gives 4.
		/// </summary>
		internal static int GetFilteredMinimumProgress(double calculatedProgress)
		{
			var minimumProgress = 1;

			if (!(calculatedProgress < minimumProgress))
			{
				return Convert.ToInt32(calculatedProgress);
			}
			return minimumProgress;
		}

		internal static string GetText(string resourceName)
		{
			// A missing resource returns its own key rather than null.
			return Properties.Resources.ResourceManager.GetString(resourceName, CultureInfo.CurrentCulture) ?? resourceName;
		}
	}
}
