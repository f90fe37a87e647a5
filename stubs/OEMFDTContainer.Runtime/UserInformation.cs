// Stand-in for the FDT container runtime (OEMFDTContainer.Runtime): the user who works with the
// runtime and the access modes for projects and catalogue. Only the members the project uses.
namespace OEMFDTContainer.Runtime
{
    public enum UserRoleEnum
    {
        Root
    }

    public enum OperationPhaseEnum
    {
        Offline
    }

    /// <summary>
    /// Access modes, weakest first: a stronger mode compares greater. The names the callers use for
    /// the same mode share one value; Create opens exclusively and Open shares read-write.
    /// </summary>
    public enum DataAccessModeEnum
    {
        ReadOnly = 1,
        DataAccessMode_ReadOnly = ReadOnly,
        DAM_READ_ONLY = ReadOnly,
        AccessModeRead = ReadOnly,

        ReadWrite = 2,
        DataAccessMode_ReadWrite = ReadWrite,
        Open = ReadWrite,

        /// <summary>Writing while others may only read.</summary>
        DAM_READ_WRITE_SHARED = 3,

        DataAccessMode_Exclusive = 4,
        Create = DataAccessMode_Exclusive,
        AccessModeWrite = DataAccessMode_Exclusive
    }

    public class UserInformation
    {
        public string UserName { get; set; }

        public string MachineInfo { get; set; }

        public UserRoleEnum UserRole { get; set; }

        public OperationPhaseEnum OperationPhase { get; set; }
    }
}
