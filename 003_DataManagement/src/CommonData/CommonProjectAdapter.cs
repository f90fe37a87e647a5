/*
 * Opens, saves and archives a project's common data (its id and name) through the saving context
 * chosen by the shared ConnectionContext. Each operation's errors are raised as a
 * DataHandlingError event. Open or Save must run before GetName, GetId or Finalize, because they
 * create the persistency object those methods read and set the location that Finalize archives.
 * Every public operation ends by calling ReportErrors on the context it used.
 */
namespace DataManagement.CommonData
{
    using System;

    using PersistencyContexts;

    public class CommonProjectAdapter
    {
        private readonly ConnectionContext connectionContext;

        private CommonProjectPersistency persistency;
        private string fullProjectLocation;

        public CommonProjectAdapter()
        {
            this.connectionContext = ConnectionContext.GetCurrent();
        }

        public event DataHandlingErrorEventHandler DataHandlingError;

        public bool Open(ProjectSummary projectSummary)
        {
            this.connectionContext.Update(projectSummary);
            // A remote environment wins over the local one; with no remote, the local environment
            // decides which saving context opens the project.
            string environmentId = projectSummary.RemoteEnvironment?.EnvironmentId ?? projectSummary.LocalEnvironment.EnvironmentId;
            ISavingContext savingContext = this.connectionContext.GetContext(environmentId);
            bool result = savingContext.Open(projectSummary.ProjectId, projectSummary.PathOfProject);

            if (result)
            {
                // Repositories come from the remote environment or, without one, from the latest
                // server, not from the local environment that chose the saving context.
                string repositoryId = projectSummary.RemoteEnvironment?.EnvironmentId ?? this.connectionContext.LatestServer.EnvironmentId;
                DatabaseRepositories repositories = this.connectionContext.GetRepositories(repositoryId);
                this.fullProjectLocation = projectSummary.PathOfProject;

                this.persistency = new CommonProjectPersistency(
                    projectSummary.ProjectId,
                    projectSummary.ProjectName,
                    repositories);

                // The load result is discarded, and the location is then set from whatever id the
                // persistency holds afterwards.
                _ = savingContext.LoadObject<CommonProjectPersistency, CommonProjectRecord>(
                    projectSummary.ProjectId, this.persistency);
                savingContext.SetLocation(this.persistency.GetData().GetId(), this.fullProjectLocation);
            }

            // Runs whether or not the open succeeded, so a failed open still raises
            // DataHandlingError if the context recorded details.
            this.ReportErrors(savingContext, projectSummary.Connection);

            return result;
        }

        public bool Finalize()
        {
            ISavingContext savingContext = this.connectionContext.GetCurrentContext();
            bool result = savingContext.Archive(this.fullProjectLocation);

            this.ReportErrors(savingContext, this.connectionContext.Connection);

            return result;
        }

        public bool Save(Guid projectId, string projectLocation, string projectName, string previousDirectoryName, string newDirectoryName)
        {
            this.fullProjectLocation = projectLocation;

            ISavingContext currentSavingContext = this.connectionContext.GetCurrentContext();
            currentSavingContext.UpdateDirectory(projectId, previousDirectoryName, newDirectoryName);
            currentSavingContext.SetLocation(projectId, this.fullProjectLocation);

            DatabaseRepositories currentRepositories = this.connectionContext.GetCurrentRepositories();
            // A fresh persistency built from the given id and name replaces the one Open created,
            // so a later GetName returns this name.
            this.persistency = new CommonProjectPersistency(projectId, projectName, currentRepositories);

            bool result = currentSavingContext.SaveObject<CommonProjectPersistency, CommonProjectRecord>(
                projectId, this.persistency);

            this.ReportErrors(currentSavingContext, this.connectionContext.Connection);

            return result;
        }

        public string GetName()
        {
            return this.persistency.GetData().GetName();
        }

        public Guid GetId()
        {
            return this.persistency.GetData().GetId();
        }

        internal void ReportErrors(ISavingContext context, ConnectionStrategy connection)
        {
            // Only ErrorDetails decides: a context with an ErrorMessage but empty details raises
            // nothing.
            if (!string.IsNullOrEmpty(context.ErrorDetails))
            {
                this.DataHandlingError?.Invoke(this, new DataHandlingErrorEventArgs(context.ErrorMessage, context.ErrorDetails, connection));
            }
        }
    }
}
