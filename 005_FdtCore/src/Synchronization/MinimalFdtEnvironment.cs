/*
 * Runs a second, minimal FDT runtime built from the main environment's configuration, schema and
 * catalog paths, and uses it to read the stored state of a project read-only. Create initializes
 * the runtime. GetLatestProject opens the project and keeps it until CloseLatestProject disposes
 * it and releases its name from the frame adapter. Finalize shuts the runtime down. The project
 * environment is recreated on each GetLatestProject call and cleared on close.
 */
using System;

using OEMFDTContainer.Runtime;
using OEMFDTContainer.Runtime.Callbacks;
using OEMFDTContainer.Runtime.Exceptions;

using FdtCore.Project;

namespace FdtCore.Synchronization
{
    internal class MinimalFdtEnvironment : FdtEnvironmentBase, IEnvironment
    {
        private IFrameProject readonlyProject;
        internal ProjectEnvironment ProjectEnvironment { get; private set; }

        protected MinimalFdtEnvironment()
        {
        }

        internal static MinimalFdtEnvironment Create(FdtEnvironment mainEnvironment)
        {
            var instance = new MinimalFdtEnvironment();
            instance.Initialize(mainEnvironment.ConfigurationPath, mainEnvironment.FdtSchemaPath, mainEnvironment.CatalogPath);

            return instance;
        }

        internal void Initialize(string frameworkConfigXmlPath, string fdtSchemaPath, string dtmCatalogFilePath)
        {
            InitializeRuntime(frameworkConfigXmlPath, fdtSchemaPath, dtmCatalogFilePath, null, true);
        }

        internal bool Finalize()
        {
            try
            {
                // Runtime and invalid-operation failures during shutdown become a false result;
                // any other exception propagates.
                ShutdownRuntime(true);
            }
            catch (RuntimeFrameException)
            {
                return false;
            }
            catch (InvalidOperationException)
            {
                return false;
            }
            return true;
        }

        internal IFrameProject GetLatestProject(string projectIdentifier)
        {
            // Created before the existence check, so ProjectEnvironment is set even when null is
            // returned.
            ProjectEnvironment = ProjectEnvironment.Create(FdtFrameAdapter, EnvironmentCommChannels);
            if (!FdtFrameAdapter.Exists(projectIdentifier))
            {
                return null;
            }

            UserInformation[] auditTrailItems;
            // Audit trail items reported on opening are discarded.
            readonlyProject = RuntimeFrame.OpenProject(projectIdentifier, ProjectEnvironment, DataAccessModeEnum.ReadOnly, out auditTrailItems, null);
            return readonlyProject;
        }

        internal void CloseLatestProject()
        {
            // Nothing is open after a failed or missing open or a previous close, so the call does
            // nothing.
            if (readonlyProject == null)
            {
                return;
            }

            string projectName = readonlyProject.ProjectName;
            readonlyProject.DisposeRequest(false);
            FdtFrameAdapter.Release(projectName);
            ProjectEnvironment = null;
            readonlyProject = null;
        }
    }
}
