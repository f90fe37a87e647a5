// Stand-in for the FDT container runtime (OEMFDTContainer.Runtime): namespaces of the runtime that
// the project imports but takes no type from. A namespace exists only with a type in it, so each
// holds an empty internal marker.
namespace OEMFDTContainer.Runtime.RecordData
{
    internal static class NamespaceMarker
    {
    }
}
