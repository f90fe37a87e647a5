using OEMFDTContainer.Runtime.Callbacks;

namespace FdtCore.Project
{
    /// <summary>
    /// The view that hosts the windows of the DTMs' user interfaces.
    /// </summary>
    public interface IConfigurationContainer
    {
        /// <summary>
        /// Creates the window for a DTM of the topology; the window joins the container once it
        /// has content.
        /// </summary>
        IEnvironmentWindow CreateConfiguration(NetworkItem networkItem, IEnvironmentWindowCallback callback);

        void AddConfiguration(IEnvironmentWindow configuration);

        void RemoveConfiguration(IEnvironmentWindow configuration);
    }
}
