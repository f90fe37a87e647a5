using System;
using System.Diagnostics.Tracing;
using System.Globalization;
using DataManagement.FdtData;
using FdtCore.Catalog;
using FdtCore.Commands.Templates;
using FdtCore.LogEvents;
using FdtCore.Project;
using FdtCore.ScanTopology;
using OEMFDTContainer.Runtime;
using OEMFDTContainer.Runtime.Callbacks;
using OEMFDTContainer.Runtime.Exceptions;
using LogEvent = OEMFDTContainer.Runtime.LogEvent;

namespace FdtCore
{
    /// <summary>
    /// Represents the primary environment object which handles the FDT Runtime, the Catalog and Communication.
    /// </summary>
    public class FdtEnvironment : FdtEnvironmentBase, IEnvironment, ILogEventListener, ICatalogProvider
    {
        #region Constructor

        /// <summary>
        /// Runs once before the first use of this type, so Loader.Load has completed before any
        /// environment exists.
        /// </summary>
        static FdtEnvironment()
        {
            Loader.Load();
        }

        protected FdtEnvironment()
        {
        }

        #endregion

        #region Properties

        /// <summary>
        /// Stores DTMs installed in the FDT installation folder with their information in Catalog.
        /// </summary>
        public DtmsCatalog Catalog { get; private set; }
        /// <summary>
        /// Stores projects, devices and networks created during this FDT session.
        /// </summary>
        public ProjectsManager ProjectsManager { get; private set; }
        /// <summary>
        /// Provides APIs to manage scanning of devices for a project.
        /// </summary>
	    public ScanManager ScanManager { get; private set; }

        /// <summary>
        /// Always Create. It is handed to DtmsCatalog, while the runtime catalog itself is opened
        /// with Open.
        /// </summary>
        private readonly DataAccessModeEnum dataAccessMode = DataAccessModeEnum.Create;
        internal DataAccessModeEnum DataAccessMode => dataAccessMode;

        #endregion

        #region Methods

        /// <summary>
        /// The constructor is protected, so callers outside derived types obtain a started
        /// environment through this method.
        /// </summary>
        public static FdtEnvironment Create(string frameworkConfigXmlPath, string fdtSchemaPath, string dtmCatalogFilePath)
        {
            FdtEnvironment fdtEnvir = new FdtEnvironment();
            fdtEnvir.Initialize(frameworkConfigXmlPath, fdtSchemaPath, dtmCatalogFilePath);
            return fdtEnvir;
        }

        #region Public

        /// <summary>
        /// Initializes the Environment services.
        /// The DTMs and Projects installed on the client's work area will populate this environment instance.
        /// </summary>
        public void Initialize(string frameworkConfigXmlPath, string fdtSchemaPath, string dtmCatalogFilePath)
        {
            // Order matters: the catalog is read from RuntimeFrame, which InitializeRuntime
            // creates and starts.
            InitializeRuntime(frameworkConfigXmlPath, fdtSchemaPath, dtmCatalogFilePath, this);
            InitializeCatalog();
            InitializeProjectsManager();
        }

        /// <summary>
        /// Request a shutdown to the Environment.
        /// </summary>
        /// <param name="force">Discard any pending data. Use it to force the shutdown."/></param>
        public bool Finalize(bool force = false)
        {
            try
            {
                // Projects are shut down while the runtime is still running. Requires Initialize
                // to have run, because a null ProjectsManager throws NullReferenceException, which
                // is not caught here.
                ProjectsManager.Shutdown();
                ShutdownRuntime(force);
                if (force)
                {
                    System.Diagnostics.Trace.WriteLine(string.Format(CultureInfo.InvariantCulture, "{0} WARNING: {1}", "FdtCore", "SHUTDOWN WAS FORCED!"));
                }
            }
            catch (RuntimeFrameException)
            {
                // Only these two exception types turn into false; any other exception propagates
                // to the caller.
                return false;
            }
            catch (InvalidOperationException)
            {
                return false;
            }

            return true;
        }
        #endregion

        #region DTM Log

        public void LogEvent(LogEvent eventData)
        {
            var dtmId = eventData.DtmId;
            // The device name is null when no project environment is open; the event is still
            // reported.
            var deviceName = ProjectsManager?.CurrentProjectEnvironment?.GetDeviceName(dtmId);
            LogProvider.Report(this, eventData, deviceName);
        }

        /// <summary>
        /// Receives e persists audit trail events.
        /// </summary>
        /// <param name="eventData">Audit trail event data.</param>
        public void NotifyAuditTrail(AuditTrailEvent eventData)
        {
            var dtmId = eventData.DtmId;
            var deviceName = ProjectsManager?.CurrentProjectEnvironment?.GetDeviceName(dtmId);
            LogProvider.Report(this, eventData, deviceName);
        }

        #endregion

        #region Internal

        /// <summary>
        /// ScanManager stays null until this is called; each call replaces the previous instance.
        /// </summary>
        internal void InitializeScanManager(ProjectEnvironment projectEnvironment)
        {
            ScanManager = ScanManager.Create(this, projectEnvironment);
        }

        private void InitializeCatalog()
        {
            IDTMCatalog dtmCatalog = RuntimeFrame.GetDTMCatalog(DataAccessModeEnum.Open, this);
            // Every catalog change rebuilds Catalog from a freshly fetched runtime catalog and
            // subscribes to that catalog's event.
            dtmCatalog.Events.Changed += DtmCatalog_Changed;
            Catalog = new DtmsCatalog(dtmCatalog, dataAccessMode);
        }

        private void DtmCatalog_Changed(object sender)
        {
            InitializeCatalog();
        }

        private void InitializeProjectsManager()
        {
            ProjectsManager = new ProjectsManager(this);
        }
        #endregion Internal

        #endregion
    }
}
