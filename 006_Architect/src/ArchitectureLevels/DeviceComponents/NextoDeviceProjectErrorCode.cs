namespace Architect.ArchitectureLevels.DeviceComponents
{
    using Architect.FrameworkExtensions.DataAnnotations;
    using Architect.Properties;

    /// <summary>
    /// Defines the exit codes with which the PLC programming tool's project scripts report a
    /// failed creation or update. Each description may use {0} for the tool name and {1} for the
    /// half-cluster redundancy text (see <see cref="NextoDeviceProject.GetErrorDetails"/>).
    /// </summary>
    public enum NextoDeviceProjectErrorCode : int
    {
        /// <summary>
        /// The script failed for a reason it does not tell.
        /// </summary>
        [EnumDescription("CreateOrUpdateProject_DetailGenericError", typeof(Resources))]
        GenericError = 1,

        /// <summary>
        /// The project's devices do not fit the license of the project.
        /// </summary>
        [EnumDescription("CreateOrUpdateProject_DetailInvalidCpuForLicense", typeof(Resources))]
        InvalidCpuForLicense = 2,

        /// <summary>
        /// The half-cluster redundancy of the project and of the rack differ.
        /// </summary>
        [EnumDescription("CreateOrUpdateProject_DetailInvalidHalfClusterForLicense", typeof(Resources))]
        InvalidHalfClusterForLicense = 3,
    }
}
