// Stand-in for the FDT container runtime (OEMFDTContainer.Runtime): the user interface a stand-in
// DTM puts in the window the frame application opens for it, which names the DTM and its type.
using System.Windows.Controls;
using OEMFDTContainer.Runtime.Callbacks;

namespace OEMFDTContainer.Runtime
{
    internal static class DtmUserInterface
    {
        internal static void Add(IEnvironmentWindowExtended window, DtmListItem item, string caption)
        {
            window.AddWPFControl(new TextBlock { Text = caption + " (" + item.DeviceType.Vendor + " " + item.DeviceType.Name + " " + item.DeviceType.Version + ")" });
        }
    }
}
