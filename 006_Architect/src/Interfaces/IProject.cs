using System;

namespace Architect
{
    /// <summary>
    /// A project saved as a file: the Cyrenia project and the controller projects it generates.
    /// </summary>
    public interface IProject
    {
        /// <summary>Gets the project identifier.</summary>
        Guid ProjectId { get; }

        /// <summary>Gets the project file name, with its extension.</summary>
        string ProjectName { get; }

        /// <summary>Gets the folder of the project file.</summary>
        string ProjectPath { get; }

        /// <summary>Gets the project name without its extension.</summary>
        string ProjectNameWithoutExtension { get; }

        /// <summary>Gets the complete path of the project file.</summary>
        string ProjectPathAndName { get; }

        /// <summary>Gets a value indicating whether the project file exists.</summary>
        bool FileExists { get; }
    }
}
