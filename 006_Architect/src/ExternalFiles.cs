using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.IO.Compression;
using Architect.Properties;
using Microsoft.Win32;

namespace Architect
{
    /// <summary>
    /// Provides a set of methods to export files.
    /// </summary>
    public static class ExternalFiles
    {
        /// <summary>
        /// Txt files filter.
        /// </summary>
        internal const string TextFilter = "Text Files|*.txt";

        /// <summary>
        /// ZIP files filter.
        /// </summary>
        internal const string ZipFilter = "ZIP Files (*.zip)|*.zip";

        /// <summary>
        /// Gets a header for external files.
        /// </summary>
        public static string Header
        {
            get
            {
                var activeProject = ArchitectApplication.Instance.ActiveProject;
                // Both values fall back to the no-project text when the project or its name is
                // missing; the path is shown only together with a name.
                var projectName = string.IsNullOrEmpty(activeProject?.ProjectName) ? Resources.ExternalFiles_NoProject : activeProject.ProjectName;
                var projectPath = string.IsNullOrEmpty(activeProject?.ProjectName) ? Resources.ExternalFiles_NoProject : activeProject.ProjectPath;

                return string.Format(CultureInfo.CurrentCulture,
                    Resources.ExternalFiles_Header,
                    ArchitectApplication.Instance.ApplicationName,
                    ArchitectApplication.Instance.ApplicationVersion,
                    projectName,
                    projectPath,
                    DateTime.Now);
            }
        }

        /// <summary>
        /// Requests the path to save files.
        /// </summary>
        /// <param name="title">The title of the save path dialog.</param>
        /// <param name="filter">The filter to filter allowed extensions.</param>
        /// <returns>The selected path or empty string if no path is selected.</returns>
        public static string RequestPath(string title, string filter)
        {
            FileDialog saveDialog = new SaveFileDialog() { Title = title, Filter = filter, AddExtension = true };

            // ShowDialog returns bool?, so a cancelled or closed dialog yields an empty string,
            // which Archive treats as nothing to do.
            if (saveDialog.ShowDialog() == true)
            {
                return saveDialog.FileName;
            }

            return string.Empty;
        }

        /// <summary>
        /// Archives files in the specified path.
        /// </summary>
        /// <param name="path">The desired location where .zip file will be placed.</param>
        /// <param name="files">The collection of files to be archived in the path.</param>
        public static void Archive(string path, params string[] files)
        {
            if (files is null || string.IsNullOrWhiteSpace(path))
            {
                return;
            }

            // The save dialog has had the user confirm replacing an existing file.
            File.Delete(path);
            // ZipArchiveMode.Create fails when the file already exists, hence the delete above.
            using (ZipArchive archive = ZipFile.Open(path, ZipArchiveMode.Create))
            {
                foreach (string file in files)
                {
                    // Missing files are skipped. Each archived file is deleted afterwards, so the
                    // inputs are consumed. Entries use the bare file name, so same-named inputs
                    // from different folders produce duplicate entry names.
                    if (File.Exists(file))
                    {
                        archive.CreateEntryFromFile(file, Path.GetFileName(file));
                        File.Delete(file);
                    }
                }
            }
        }

        /// <summary>
        /// Writes lines to a file.
        /// </summary>
        internal static void WriteLines(string filePath, IEnumerable<string> lines)
        {
            // Overwrites an existing file; Header is the first line and is built at write time.
            using (var file = new StreamWriter(filePath))
            {
                file.WriteLine(Header);

                foreach (var line in lines)
                {
                    file.WriteLine(line);
                }
            }
        }
    }
}
