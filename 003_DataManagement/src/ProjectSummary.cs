/*
 * Serializable record of a used project: its id, name, local or server connection, path and last
 * access time, plus the environment it came from. Each constructor sets only one of
 * LocalEnvironment and RemoteEnvironment and leaves the other null.
 * ConnectionContext.Update(ProjectSummary) relies on this to decide which environment to register,
 * checking RemoteEnvironment first.
 */
using System;
using System.Runtime.Serialization;

namespace DataManagement
{
    [DataContract]
    public class ProjectSummary
    {
        public ProjectSummary(Guid projectId, string projectName, ConnectionStrategy connection, string pathOfProject, DateTime lastAccessTime, LocalEnvironment localEnvironment)
        {
            ProjectId = projectId;
            ProjectName = projectName;
            Connection = connection;
            LocalEnvironment = localEnvironment;
            PathOfProject = pathOfProject;
            LastAccessTime = lastAccessTime;
        }

        /// <summary>
        /// For server projects, pathOfProject holds the server IP text, as
        /// RemoteEnvironment.CreateSummary passes it.
        /// </summary>
        public ProjectSummary(Guid projectId, string projectName, ConnectionStrategy connection, string pathOfProject, DateTime lastAccessTime, RemoteEnvironment remoteEnvironment)
        {
            ProjectId = projectId;
            ProjectName = projectName;
            Connection = connection;
            RemoteEnvironment = remoteEnvironment;
            PathOfProject = pathOfProject;
            LastAccessTime = lastAccessTime;
        }

        [DataMember]
        public Guid ProjectId { get; set; }

        [DataMember]
        public string ProjectName { get; set; }

        [DataMember]
        public ConnectionStrategy Connection { get; set; }

        [DataMember]
        public string PathOfProject { get; set; }

        [DataMember]
        public DateTime LastAccessTime { get; set; }

        [DataMember]
        public LocalEnvironment LocalEnvironment { get; set; }

        [DataMember]
        public RemoteEnvironment RemoteEnvironment { get; set; }
    }
}
