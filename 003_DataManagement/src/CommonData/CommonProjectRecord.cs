/*
 * Holds a project's id and name and reads or writes them as a ProjectItem through the project
 * repository supplied by SetServerContext.
 */
namespace DataManagement.CommonData
{
    using System;
    using System.Runtime.Serialization;

    using Server;

    [DataContract(Name = "CommonProjectRecord")]
    internal class CommonProjectRecord
    {
        /// <summary>
        /// Only the id is serialized; the name and the repository are not restored on
        /// deserialization and must come from Load and SetServerContext.
        /// </summary>
        [DataMember]
        private Guid projectId;
        private string projectName;
        private IProjectRepository<ProjectItem, ProjectSummary> projectRepository;

        public CommonProjectRecord(Guid projectId)
        {
            this.projectId = projectId;
        }

        public CommonProjectRecord(Guid projectId, string projectName)
        {
            this.projectId = projectId;
            this.projectName = projectName;
        }

        internal void SetServerContext(DatabaseRepositories repositories)
        {
            this.projectRepository = repositories.Projects;
        }

        internal void Load()
        {
            // Needs SetServerContext first; the held name is replaced by the stored item's name.
            ProjectItem item = this.projectRepository.Get(this.projectId);
            this.projectName = item.Name;
        }

        internal bool Save()
        {
            return this.projectRepository.Save(this.projectId, new ProjectItem(this.projectId, this.projectName));
        }

        internal string GetName()
        {
            return this.projectName;
        }

        internal Guid GetId()
        {
            return this.projectId;
        }
    }
}
