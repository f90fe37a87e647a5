using System;
using System.Diagnostics.CodeAnalysis;

namespace FdtCore
{
    /// <summary>
    /// Title and Filter are fixed at construction; Path is filled in by the event handler.
    /// </summary>
    public class FileEventArgs : EventArgs
    {
        public FileEventArgs(string title, string filter, FileOperation operation)
        {
            Title = title;
            Filter = filter;
            Operation = operation;
        }

        public string Title { get; }
        public string Filter { get; }
        public string Path { get; set; }
        public FileOperation Operation { get; set; }
    }

    public static class FileProvider
    {
        #region Public

        [SuppressMessage("Microsoft.Design", "CA1009:DeclareEventHandlersCorrectly", Justification = "TODO: Review and fix this warning ASAP.")]
        public static event FileEventHandler FileRequired;

        #endregion

        #region Internal

        /// <summary>
        /// Uses the dialog filter format, a description and a pattern separated by a vertical bar.
        /// </summary>
        internal const string XmlFilter = "XML File|*.xml";

        internal static string Request(object sender, string title, string filter, FileOperation operation)
        {
            FileEventArgs e = new FileEventArgs(title, filter, operation);
            // Returns an empty string when the handler returns false, whatever Path holds.
            return OnFileRequired(sender, e) ? e.Path : string.Empty;
        }

        #endregion Internal

        private static bool OnFileRequired(object sender, FileEventArgs e)
        {
            // Without a subscriber no file is chosen. With several handlers, only the last one's
            // result is returned.
            return FileRequired?.Invoke(sender, e) ?? false;
        }
    }
}
