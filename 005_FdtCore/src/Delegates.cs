using System.Windows;
using FdtCore.Project;

namespace FdtCore
{
    /// <summary>
    /// The file dialog a file request asks for.
    /// </summary>
    public enum FileOperation
    {
        Open,
        Save
    }

    /// <summary>
    /// Returns true when the handler has put a chosen file in the arguments' Path.
    /// </summary>
    public delegate bool FileEventHandler(object sender, FileEventArgs e);

    public delegate void LongOperationEventHandler(object sender, LongOperationEventArgs e);

    /// <summary>
    /// Shows the message to the user and returns the button chosen.
    /// </summary>
    public delegate MessageBoxResult ReportMessageEventHandler(object sender, ReportMessageEventArgs e);
}

namespace FdtCore.LogEvents
{
    public delegate void LogEventHandler(object sender, LogEventArgs e);
}
