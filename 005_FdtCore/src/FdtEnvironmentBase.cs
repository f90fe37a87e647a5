using System;
using Fdt.Interfaces;
using DataManagement.FdtData;
using OEMFDTContainer.Runtime;
using OEMFDTContainer.Runtime.Callbacks;

namespace FdtCore
{
    /// <summary>
    /// Represents the basic environment, responsible to interface the runtime
    /// with the data management layer.
    /// </summary>
    public abstract class FdtEnvironmentBase : IEnvironment
    {
        /// <summary>
        /// The runtime is always started as a root user in the offline phase.
        /// </summary>
        private readonly UserInformation defaultUser = new UserInformation() {UserRole = UserRoleEnum.Root, OperationPhase = OperationPhaseEnum.Offline};
        #region Properties

        /// <summary>
        /// Represents the FDT Runtime, which is a singleton.
        /// </summary>
        public IRuntimeFrame RuntimeFrame { get; protected set; }
        /// <summary>
        /// Represents the data provider, which is a database wrapper.
        /// </summary>
        public IDBAdapter2 Database { get; protected set; }
        /// <summary>
        /// GUI callback category for environment management of GUI.
        /// </summary>
        public IEnvironmentGui EnvironmentGui { get; private set; }
        /// <summary>
        /// Communication callback category for environment management of DTM comm. channels.
        /// </summary>
        public IEnvironmentCommChannels EnvironmentCommChannels { get; private set; }
        /// <summary>
        /// Concurrency callback category for environment management of multi user access.
        /// </summary>
        public IMultiUserEnvironment MultiUserEnvironment { get; private set; }
        /// <summary>
        /// Callback Interceptor for Callbacks from DTM to Environment.
        /// </summary>
        public IDTMCallbackInterceptor CallbackInterceptor { get; private set; }
        /// <summary>
        /// Callback category for CLR extensions in FDTCommServerPlus and ASAM-ODXCommServer.
        /// </summary>
        public IClrExtensionManager ClrExtensionManager { get; private set; }
        /// <summary>
        /// Callback for register a custom bus address value provider on all or specific DTM(s).
        /// </summary>
        public ICustomBusAddressProvider CustomBusAddressProvider { get; private set; }

        internal IFdtFrameAdapter FdtFrameAdapter { get; set; }
        internal string ConfigurationPath { get; private set; }
        internal string CatalogPath { get; private set; }
        internal string FdtSchemaPath { get; private set; }
        #endregion

        #region DTM Runtime

        /// <summary>
        /// Database is assigned before Start, so it is already set when the runtime receives this
        /// environment.
        /// </summary>
        protected void InitializeRuntime(string frameworkConfigXmlPath, string fdtSchemaPath, string dtmCatalogFilePath, ILogEventListener logEventListener, bool isMinimalRuntime = false)
        {
            ConfigurationPath = frameworkConfigXmlPath;
            FdtSchemaPath = fdtSchemaPath;
            CatalogPath = dtmCatalogFilePath;

            // Both adapter kinds are built from the same catalog file; only the minimal flag
            // chooses between them.
            FdtFrameAdapter = isMinimalRuntime ? FdtFrameAdapterFactory.CreateMinimalAdapter(dtmCatalogFilePath) : FdtFrameAdapterFactory.Create(dtmCatalogFilePath);
            Database = FdtFrameAdapter;

            // The configuration comes from frameworkConfigXmlPath, or the embedded default, with
            // its schema directory replaced by fdtSchemaPath.
            RuntimeFrame = RuntimeFactory.CreateRuntimeFrame(FdtConfigurationLoader.GetConfigurationText(frameworkConfigXmlPath, fdtSchemaPath));
            RuntimeFrame.Start(this, defaultUser, logEventListener);
        }

        /// <summary>
        /// If DisposeRequest throws, the references below stay set. Calling this before
        /// InitializeRuntime or a second time only clears references that are already null.
        /// </summary>
        protected void ShutdownRuntime(bool force = false)
        {
            RuntimeFrame?.DisposeRequest(force);
            RuntimeFrame = null;
            FdtFrameAdapter = null;
            Database = null;
        }

        #endregion DTM Runtime
    }
}
