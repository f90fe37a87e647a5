// Stand-in for the FDT container runtime (OEMFDTContainer.Runtime): namespaces of the runtime that
// the project imports but takes no type from. A namespace exists only with a type in it, so each
// holds an empty internal marker.
namespace OEMFDTContainer.Runtime.RecordData
{
    internal static class NamespaceMarker
    {
    }
}

namespace OEMFDTContainer.Runtime.ValueData
{
    internal static class NamespaceMarker
    {
    }
}

namespace OEMFDTContainer.Runtime.Parameter.NonForGui
{
    internal static class NamespaceMarker
    {
    }
}

namespace OEMFDTContainer.Runtime.ComponentInterfaces
{
    internal static class NamespaceMarker
    {
    }
}

namespace Fdt.GUI
{
    internal static class NamespaceMarker
    {
    }
}

namespace Fdt.Interfaces
{
    internal static class NamespaceMarker
    {
    }
}

namespace Fdt.DataManagement.Types
{
    internal static class NamespaceMarker
    {
    }
}
