namespace Architect.Enums
{
    /// <summary>
    /// Defines the new project type.
    /// </summary>
    public enum NewProjectType : int
    {
        /// <summary>
        /// The new empty project.
        /// </summary>
        NewEmptyProject = 0,

        /// <summary>
        /// New project with CPU.
        /// </summary>
        NewProjectWithCpu = 1,

        /// <summary>
        /// New project with SCADA.
        /// </summary>
        NewProjectWithScada = 2,

        /// <summary>
        /// New project with CPU and SCADA.
        /// </summary>
        NewProjectWithCpuAndScada = 3
    }
}
