/*
 * Pairs a file name with the lines to be written for one crash report file and gives it a fixed
 * location in the temp folder. Its static helpers produce the two line shapes used in reports: a
 * section heading "--- title ---" and a "label: content" entry, both formatted with the current
 * culture.
 */
using System.Collections.Generic;
using System.Globalization;
using System.IO;

namespace Architect.Crash
{
    internal class InformationFile
    {
        internal const string SeparatorPattern = "--- {0} ---";
        internal const string InformationPattern = "{0}: {1}";

        internal InformationFile(string name, IEnumerable<string> lines)
        {
            Name = name;
            Lines = lines;
        }

        internal string Name { get; set; }

        internal IEnumerable<string> Lines { get; }

        /// <summary>
        /// Recomputed on every access from the temp folder and Name, so Name should be a plain file
        /// name.
        /// </summary>
        internal string FullPath => Path.Combine(Path.GetTempPath(), Name);

        internal static string FormatSeparator(string title)
        {
            return string.Format(CultureInfo.CurrentCulture, SeparatorPattern, title);
        }

        internal static string FormatInformation(string label, object content)
        {
            // Formats null content as an empty string, which gives a line such as "Name: ".
            return string.Format(CultureInfo.CurrentCulture, InformationPattern, label, content);
        }
    }
}
