/*
 * Adapts a project record to the persistence interface by forwarding server load, server save and
 * file updates to it, along with a shared saving-context summary. The constructor records whether
 * the connection differs from the project's last save, then switches the project to the summary's
 * server repositories. RestoreData acts only after such a switch, pulling flushed data back into
 * memory.
 */
using System;

namespace DataManagement.FdtData
{
    internal class FdtPersistency : IPersistData<ProjectRecord>
    {
        private readonly ProjectRecord fdtProject;
        private readonly Guid projectId;
        private readonly SavingContextSummary summary;

        public FdtPersistency() { }

        internal FdtPersistency(Guid projectId, ProjectRecord fdtProject, SavingContextSummary summary) : this()
        {
            this.projectId = projectId;
            this.fdtProject = fdtProject;
            this.summary = summary;

            this.summary.SetConnectionChanged(this.fdtProject.LastSaveSummary);
            this.fdtProject.SetServerContext(this.summary.ServerRepositories);
        }

        public string ObjectName => "FdtData";

        public void RestoreData()
        {
            if (!summary.HasConnectionChanged)
            {
                return;
            }

            // When the last save went to the server, the project is first pointed back at that
            // save's repositories and then restores its flushed data.
            if (fdtProject.LastSaveSummary.Connection == ConnectionStrategy.Server)
            {
                fdtProject.SetServerContext(fdtProject.LastSaveSummary.ServerRepositories);
            }

            fdtProject.RestoreFlushedData();
        }

        public void LoadServer()
        {
            fdtProject.Load(summary);
        }

        public bool SaveServer()
        {
            return fdtProject.Save(summary);
        }

        public void SetData(ProjectRecord projectFromFile)
        {
            fdtProject.Update(summary, projectFromFile);
        }

        public ProjectRecord GetData()
        {
            return fdtProject;
        }
    }
}
