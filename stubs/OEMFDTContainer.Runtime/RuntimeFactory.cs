// Stand-in for the FDT container runtime (OEMFDTContainer.Runtime): the entry point that creates
// the runtime frame.
namespace OEMFDTContainer.Runtime
{
    public static class RuntimeFactory
    {
    }
}
