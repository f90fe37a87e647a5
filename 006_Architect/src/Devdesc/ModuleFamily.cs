using Architect.Enums;

namespace Architect.Devdesc
{
    /// <summary>
    /// Connector categories (the moduleType of a Connector) that the device description reader looks for.
    /// </summary>
    public enum ModuleFamily : int
    {
        /// <summary>
        /// The Profibus DP slave connector of a remote head, which lists the modules the head accepts.
        /// </summary>
        DP_Slave = DeviceCategories.DPSlaveCategory
    }
}
