/*
 * Handles a crash and packages diagnostic files for the user. HandleException stores the exception
 * in shared static state, disables the open windows, opens the crash dialog and starts the
 * application's crash shutdown. When that shutdown completes, all windows are closed and, if
 * MustRestart was set, the executable is launched again. SaveUnhandledFiles writes the log, system
 * details gathered through WMI queries and, once an exception has been stored, the exception
 * details to text files in the temp folder, then zips them to a path the user picks. Exception
 * details are only included when HandleException has run before SaveUnhandledFiles.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.Linq;
using System.Management;
using Architect.Properties;
using System.Windows;

namespace Architect.Crash
{
    internal static class ExceptionHandler
    {
        /// <summary>
        /// Read only when the crash shutdown completes, so it must be set before then to relaunch
        /// the application.
        /// </summary>
        internal static bool MustRestart { get; set; }

        private const string LogMessagesFile = "LogMessages.txt";
        private const string WindowsInfoFile = "WindowsInfo.txt";
        private const string ExceptionInfoFile = "ExceptionInfo.txt";
        /// <summary>
        /// Holds the exception last passed to HandleException. It stays null until then, which is
        /// why SaveUnhandledFiles checks it before adding the exception file.
        /// </summary>
        private static Exception Exception { get; set; }

        internal static void HandleException(Exception exception)
        {
            Exception = exception;

            // Existing windows are disabled so they take no further input while the crash is
            // handled.
            DisableAllWindows();

            UnhandledExceptionDialog.Open();

            // The handler is attached before CrashShutdown is called, so a completion raised
            // during that call still reaches it.
            ArchitectApplication.Instance.ShutdownCompleted += Instance_CrashShutdownCompleted;
            ArchitectApplication.Instance.CrashShutdown();
        }

        internal static void SaveUnhandledFiles()
        {
            // An empty or whitespace path ends the method before any file is written.
            var fileName = ExternalFiles.RequestPath(Properties.Resources.ExceptionHandler_SaveReport, "ZIP Files (*.zip)|*.zip");
            if (string.IsNullOrWhiteSpace(fileName)) { return; }

            // The system and exception lines are lazy iterators, so the WMI queries and the
            // exception fields are only read when WriteLines enumerates them below.
            var informationFiles = new List<InformationFile>()
            {
                new InformationFile(LogMessagesFile, Architect.LogMessages.LogManager.Instance.BuildContent()),
                new InformationFile(WindowsInfoFile, GetSystemInformation()),
            };

            if (Exception != null)
            {
                informationFiles.Add(new InformationFile(ExceptionInfoFile, GetExceptionInformation()));
            }

            // Each file goes to its FullPath in the temp folder, and the archive is then built
            // from those same paths.
            foreach (var file in informationFiles)
            {
                ExternalFiles.WriteLines(file.FullPath, file.Lines);
            }

            ExternalFiles.Archive(fileName, informationFiles.Select(file => file.FullPath).ToArray());
        }

        /// <summary>
        /// Runs once the application's crash shutdown has finished, because HandleException
        /// subscribes it just before starting that shutdown.
        /// </summary>
        private static void Instance_CrashShutdownCompleted(object sender, EventArgs args)
        {
            CloseAllWindows();

            if (MustRestart)
            {
                // Starts a new process from the location of the application's resource assembly,
                // which relaunches the program.
                Process.Start(Application.ResourceAssembly.Location);
            }
        }

        private static void DisableAllWindows()
        {
            void Disable()
            {
                foreach (Window window in Application.Current.Windows)
                {
                    window.IsEnabled = false;
                }
            }

            // Windows belong to the UI thread, so the loop is handed to that thread rather than
            // run on the caller's thread.
            AsyncProvider.RunInUIThread(Disable);
        }

        private static void CloseAllWindows()
        {
            void Close()
            {
                foreach (Window window in Application.Current.Windows)
                {
                    window.Close();
                }
            }

            // The loop is marshalled to the UI thread for the same reason as in DisableAllWindows.
            AsyncProvider.RunInUIThread(Close);
        }

        /// <summary>
        /// Sections appear in the order operating system, computer, processor, and each query runs
        /// only when its part of the sequence is enumerated.
        /// </summary>
        private static IEnumerable<string> GetSystemInformation() => OSInformation.Build()
            .Concat(ComputerInformation.Build())
            .Concat(ProcessorInformation.Build());

        /// <summary>
        /// Reads the shared Exception at enumeration time, so it shows whatever exception is stored
        /// when the file is written. The inner exception is formatted whole through its own string
        /// form, and the stack trace comes last.
        /// </summary>
        private static IEnumerable<string> GetExceptionInformation()
        {
            yield return InformationFile.FormatInformation(Properties.Resources.Shared_Message, Exception.Message);
            yield return InformationFile.FormatInformation(Properties.Resources.Shared_Origin, Exception.Source);
            if (Exception.InnerException != null)
            {
                yield return InformationFile.FormatInformation(Properties.Resources.ExceptionHandler_InnerException, Exception.InnerException);
            }
            yield return InformationFile.FormatInformation(Properties.Resources.ExceptionHandler_StackTrace, Exception.StackTrace);
        }

        private static class OSInformation
        {
            /// <summary>
            /// Each returned instance yields one block of lines; normally a single operating system
            /// instance is returned.
            /// </summary>
            private const string Query = "SELECT * FROM Win32_OperatingSystem";

            private const string VersionParameter = "Version";
            private const string ArchitectureParameter = "OSArchitecture";
            private const string ManufacturerParameter = "Manufacturer";

            internal static IEnumerable<string> Build()
            {
                // The searcher is disposed when the enumeration finishes or the enumerator is
                // disposed.
                using (var searcher = new ManagementObjectSearcher(Query))
                {
                    foreach (ManagementObject result in searcher.Get())
                    {
                        yield return InformationFile.FormatSeparator(Properties.Resources.ExceptionHandler_System);
                        yield return InformationFile.FormatInformation(Properties.Resources.ExceptionHandler_Version, result[VersionParameter]);
                        yield return InformationFile.FormatInformation(Properties.Resources.ExceptionHandler_Architecture, result[ArchitectureParameter]);
                        yield return InformationFile.FormatInformation(Properties.Resources.ExceptionHandler_Manufacturer, result[ManufacturerParameter]);
                    }
                }
            }
        }

        /// <summary>
        /// No separator is emitted here, so the memory and name lines appear directly under the
        /// preceding system block.
        /// </summary>
        private static class ComputerInformation
        {
            private const string Query = "SELECT * FROM Win32_ComputerSystem";

            private const string TotalPhysicalMemoryParameter = "TotalPhysicalMemory";
            private const string NameParameter = "Name";

            internal static IEnumerable<string> Build()
            {
                using (var searcher = new ManagementObjectSearcher(Query))
                {
                    foreach (ManagementObject result in searcher.Get())
                    {
                        // Converts bytes to gibibytes as a double. For example, 17179869184 bytes
                        // divided by 1024³ gives 16, which is formatted as "16.00 GB".
                        var memorySize = Convert.ToInt64(result[TotalPhysicalMemoryParameter], CultureInfo.CurrentCulture) / Math.Pow(1024, 3);
                        var formattedMemorySuze = string.Format(CultureInfo.CurrentCulture, "{0:F2} GB", memorySize);

                        yield return InformationFile.FormatInformation(Properties.Resources.ExceptionHandler_PhysicalMemory, formattedMemorySuze);
                        yield return InformationFile.FormatInformation(Properties.Resources.Shared_Name, result[NameParameter]);
                    }
                }
            }
        }

        /// <summary>
        /// Emits one block per processor instance that WMI returns, each with its own separator.
        /// </summary>
        private static class ProcessorInformation
        {
            private const string Query = "SELECT * FROM Win32_Processor";

            private const string NameParameter = "Name";
            private const string FamilyParameter = "Family";
            private const string ArchitectureParameter = "Architecture";
            private const string NumberOfCoresParameter = "NumberOfCores";
            private const string LoadPercentageParameter = "LoadPercentage";

            internal static IEnumerable<string> Build()
            {
                using (var searcher = new ManagementObjectSearcher(Query))
                {
                    foreach (ManagementObject result in searcher.Get())
                    {
                        // A load of 37 becomes "37%"; if the property is null, string.Format
                        // inserts nothing and only "%" remains.
                        var formattedPercentage = string.Format(CultureInfo.CurrentCulture, "{0}%", result[LoadPercentageParameter]);

                        yield return InformationFile.FormatSeparator(Properties.Resources.ExceptionHandler_Processor);
                        yield return InformationFile.FormatInformation(Properties.Resources.Shared_Name, result[NameParameter]);
                        yield return InformationFile.FormatInformation(Properties.Resources.ExceptionHandler_Family, result[FamilyParameter]);
                        yield return InformationFile.FormatInformation(Properties.Resources.ExceptionHandler_Architecture, result[ArchitectureParameter]);
                        yield return InformationFile.FormatInformation(Properties.Resources.ExceptionHandler_Cores, result[NumberOfCoresParameter]);
                        yield return InformationFile.FormatInformation(Properties.Resources.ExceptionHandler_CPU, formattedPercentage);
                    }
                }
            }
        }
    }
}
