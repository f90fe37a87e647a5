/*
 * Describes a folder of projects on disk and builds paths and summaries from it. Each project
 * lives in a subfolder named after the project file without its extension, and the project and
 * object files sit inside that subfolder. Only ProjectsPath is a data member, so a copy restored
 * by the data contract serializer has no extensions; ConnectionContext fills those in from its
 * latest local environment.
 */
using System;
using System.IO;
using System.Runtime.Serialization;

namespace DataManagement
{
    [DataContract]
    public class LocalEnvironment
    {
        /// <summary>
        /// The projects path doubles as the id, so two environments count as the same exactly when
        /// their paths match.
        /// </summary>
        public string EnvironmentId => this.ProjectsPath;

        [DataMember]
        public string ProjectsPath { get; private set; }

        public string ProjectExtension { get; private set; }

        public string ObjectExtension { get; private set; }

        /// <summary>
        /// Example: ProjectsPath C:\Projects and projectName Plant.prj give C:\Projects\Plant;
        /// GetPathAndName then gives C:\Projects\Plant\Plant.prj.
        /// </summary>
        public string GetProjectPath(string projectName)
        {
            return Path.Combine(ProjectsPath, Path.GetFileNameWithoutExtension(projectName));
        }

        public string GetPathAndName(string projectName)
        {
            return Path.Combine(GetProjectPath(projectName), projectName);
        }

        internal static LocalEnvironment Create(string projectsPath, string projectExtension, string objectExtension)
        {
            return new LocalEnvironment
            {
                ProjectsPath = projectsPath,
                ProjectExtension = projectExtension,
                ObjectExtension = objectExtension
            };
        }

        internal string GetObjectFileName(string objectName)
        {
            // The extension is appended as is, so any dot has to be part of ObjectExtension.
            return objectName + ObjectExtension;
        }

        internal string GetObjectPathAndName(string projectName, string objectName)
        {
            return Path.Combine(GetProjectPath(projectName), GetObjectFileName(objectName));
        }

        internal ProjectSummary CreateSummary(Guid projectId, string projectName, string fullLocalPath, DateTime lastAccessTime)
        {
            return new ProjectSummary(
                projectId,
                projectName,
                ConnectionStrategy.Local,
                fullLocalPath,
                lastAccessTime,
                this);
        }

        /// <summary>
        /// Uses Guid.Empty as the project id.
        /// </summary>
        internal ProjectSummary CreateSummary(string projectName, string fullLocalPath, DateTime lastAccessTime)
        {
            return CreateSummary(Guid.Empty, projectName, fullLocalPath, lastAccessTime);
        }
    }
}
