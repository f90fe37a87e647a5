/*
 * Implements the FDT runtime's database adapter: it creates, opens, saves and releases project
 * records kept in memory by id, and hands out a lazily created DTM catalog record. Opening and
 * saving go through the ConnectionContext's current saving context, with an FdtPersistency
 * wrapping the in-memory ProjectRecord. Project identifiers arrive as strings and must be GUIDs,
 * or the Guid constructor throws FormatException.
 */
namespace DataManagement.FdtData
{
    using System;
    using System.Collections.Generic;

    using OEMFDTContainer.Runtime;
    using OEMFDTContainer.Runtime.Callbacks;

    public partial class FdtFrameAdapter : IFdtFrameAdapter, IDBAdapter2
    {
        private readonly ConnectionContext connectionContext;
        private readonly Dictionary<Guid, ProjectRecord> projects;

        private readonly string catalogPath;
        private IDTMCatalogRecord2 catalogRecord;

        internal FdtFrameAdapter(string catalogPath)
        {
            this.catalogPath = catalogPath;

            this.projects = new Dictionary<Guid, ProjectRecord>();
            this.connectionContext = ConnectionContext.GetCurrent();
        }

        public IDTMCatalogRecord2 GetDtmCatalogRecord()
        {
            // Created on first request and reused afterwards; Dispose disposes it.
            if (this.catalogRecord == null)
            {
                this.catalogRecord = new DtmCatalogRecord(this.catalogPath);
            }

            return this.catalogRecord;
        }

        public IProjectRecord2 CreateNewProjectRecord(string projectIdentifier, UserInformation userInformation)
        {
            Guid id = new Guid(projectIdentifier);

            ProjectRecord newProject = new ProjectRecord(id);
            // An id already held, whether created or opened, makes Dictionary.Add throw
            // ArgumentException.
            this.projects.Add(id, newProject);

            return newProject;
        }

        public IProjectRecord2 GetProjectRecord(string projectIdentifier, UserInformation userInformation, DataAccessModeEnum dataAccessMode, out UserInformation[] competitiveUser)
        {
            // No competing users are ever reported.
            competitiveUser = null;
            Guid projectId = new Guid(projectIdentifier);

            if (!this.projects.ContainsKey(projectId))
            {
                // An empty record is registered first so the load below has an object to fill, and
                // that same instance is returned.
                this.projects.Add(projectId, new ProjectRecord(projectId));
            }

            FdtPersistency persistency = new FdtPersistency(projectId, this.projects[projectId], this.connectionContext.GetSavingSummary());
            // The load result is ignored, so the record is returned even if nothing was loaded.
            _ = this.connectionContext.GetCurrentContext().LoadObject<FdtPersistency, ProjectRecord>(
                projectId, persistency);

            return this.projects[projectId];
        }

        public void DeleteProjectRecord(string projectIdentifier)
        {
        }

        public void Save(string projectIdentifier)
        {
            Guid projectId = new Guid(projectIdentifier);

            // Throws KeyNotFoundException for a project that was not created or opened, or that
            // was released.
            ProjectRecord data = this.projects[projectId];
            FdtPersistency persistency = new FdtPersistency(projectId, data, this.connectionContext.GetSavingSummary());
            _ = this.connectionContext.GetCurrentContext().SaveObject<FdtPersistency, ProjectRecord>(
                projectId, persistency);
        }

        public void Release(string projectIdentifier)
        {
            Guid id = new Guid(projectIdentifier);
            _ = this.projects.Remove(id);
        }

        public bool Exists(string projectIdentifier)
        {
            Guid projectId = new Guid(projectIdentifier);

            // Asks the saving context rather than the in-memory dictionary, so a released project
            // can still exist.
            return this.connectionContext.GetCurrentContext().ObjectExists<FdtPersistency, ProjectRecord>(projectId);
        }
    }
}
