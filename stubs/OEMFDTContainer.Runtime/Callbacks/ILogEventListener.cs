// Stand-in for the FDT container runtime (OEMFDTContainer.Runtime): the log listener callback
// that the container calls with its events. Only the members the project uses.
namespace OEMFDTContainer.Runtime.Callbacks
{
    public interface ILogEventListener
    {
        void LogEvent(LogEvent eventData);
    }
}
