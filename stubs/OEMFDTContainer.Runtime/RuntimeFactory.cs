// Stand-in for the FDT container runtime (OEMFDTContainer.Runtime): the entry point that creates
// the runtime frame, the frame itself, the environment it is started with and the projects it
// opens. Only the members the project uses.
using System;
using OEMFDTContainer.Runtime.Callbacks;

namespace OEMFDTContainer.Runtime
{
    public static class RuntimeFactory
    {
        /// <param name="configuration">The framework configuration XML text.</param>
        public static IRuntimeFrame CreateRuntimeFrame(string configuration)
        {
            return new RuntimeFrame(configuration);
        }
    }

    public interface IRuntimeFrame
    {
        void Start(IEnvironment environment, UserInformation userInformation, ILogEventListener logEventListener);

        void DisposeRequest(bool force);

        IDTMCatalog GetDTMCatalog(DataAccessModeEnum dataAccessMode, ILogEventListener logEventListener);

        IFrameProject CreateProject(string projectName, IEnvironment projectEnvironment, ILogEventListener logEventListener);

        /// <summary>
        /// Returns null when the project cannot be had in the requested mode; projectUsers then
        /// names those who hold it.
        /// </summary>
        IFrameProject OpenProject(string projectName, IEnvironment projectEnvironment, DataAccessModeEnum dataAccessMode, out UserInformation[] projectUsers, ILogEventListener logEventListener);
    }

    /// <summary>
    /// The callback categories the frame application hands to the runtime; null where it offers
    /// none.
    /// </summary>
    public interface IEnvironment
    {
        IDBAdapter2 Database { get; }

        IEnvironmentGui EnvironmentGui { get; }

        IDTMCallbackInterceptor CallbackInterceptor { get; }
    }

    public interface IFrameProject
    {
        string ProjectName { get; }

        DataAccessModeEnum DataAccessMode { get; }

        IDTMList DTMs { get; }

        ITopology Topology { get; }

        ICustomAttributes CustomAttributes { get; }

        FrameProjectEvents Events { get; }

        void SaveProject(bool saveAs);

        void DisposeRequest(bool force);
    }

    /// <summary>
    /// Named text attributes kept with a project or a DTM.
    /// </summary>
    public interface ICustomAttributes
    {
        string this[string name] { get; set; }

        bool Exists(string name);

        void Add(string name, string value, bool persistent);
    }

    public delegate void ProgressEventHandler(object sender, ProgressEventArgs e);

    public class FrameProjectEvents
    {
        public event ProgressEventHandler Progress;

        internal void OnProgress(object sender, ProgressEventArgs.ProgressType type, int progress, bool show)
        {
            Progress?.Invoke(sender, new ProgressEventArgs(type, progress, show));
        }
    }

    public class ProgressEventArgs : EventArgs
    {
        public ProgressEventArgs(ProgressType progressingType, int progress, bool show)
        {
            ProgressingType = progressingType;
            Progress = progress;
            Show = show;
        }

        public enum ProgressType
        {
            ProjectOpen,
            ProjectClose,
            ProjectReOpen,
            ProjectSave,
            BuildCatalog,
            AddDtm,
            UploadTopology,
            DownloadTopology,
            AddFixedDevice,
            DeviceUpload,
            DeviceDownload,
            DeviceSignalReception
        }

        public ProgressType ProgressingType { get; }

        /// <summary>Percent done.</summary>
        public int Progress { get; }

        /// <summary>False when the operation has ended and its progress is hidden.</summary>
        public bool Show { get; }
    }
}
