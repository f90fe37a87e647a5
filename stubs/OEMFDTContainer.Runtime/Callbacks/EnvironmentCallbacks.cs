// Stand-in for the FDT container runtime (OEMFDTContainer.Runtime): the callbacks the frame
// application implements for the runtime (user interface, multi-user, DTM callback interception)
// and the windows it hands out. Only the members the runtime or the project calls, and the types
// the project's own implementations of them name.
using System;
using System.Windows;
using Jigfdt.Fdt100;

namespace OEMFDTContainer.Runtime.Callbacks
{
    public delegate void CancelEventHandler(object sender, EventArgs e);

    public interface IEnvironmentGui
    {
        IEnvironmentWindow OpenWindow(string dtmId, string caption, string functionId, bool isDefaultOfflineWindow, bool isDefaultOnlineWindow, bool captionIsApplicationId, bool sizable, IEnvironmentWindowCallback callback);
    }

    public interface IEnvironmentDialog
    {
    }

    public interface IProgressUi
    {
    }

    /// <summary>
    /// A window the frame application opens for a DTM user interface.
    /// </summary>
    public interface IEnvironmentWindow
    {
        /// <summary>The DTM asks to close; false refuses.</summary>
        bool OnDtmCloseRequest();

        void CloseWindow();
    }

    public interface IEnvironmentWindowExtended : IEnvironmentWindow
    {
        void AddWPFControl(UIElement control);
    }

    /// <summary>
    /// The runtime's side of an open window.
    /// </summary>
    public interface IEnvironmentWindowCallback
    {
        void CloseRequest(bool forceClose);
    }

    public interface IMultiUserEnvironment
    {
    }

    /// <summary>
    /// Lets the frame application stand between a DTM and the container calls it makes.
    /// </summary>
    public interface IDTMCallbackInterceptor
    {
        IFdtContainer GetEnvironment(string dtmId, IFdtContainer fdtContainer);
    }

    public interface IDTMStatemachineManipulator
    {
    }

    public interface IEnvironmentCommChannels
    {
    }

    public interface IClrExtensionManager
    {
    }

    public interface ICustomBusAddressProvider
    {
    }
}

namespace OEMFDTContainer.Runtime.Callbacks.DTMDialog
{
    public enum MessageTypeEnum
    {
        Information,
        Exclamation,
        Request,
        Error
    }

    public enum MessageButtonsEnum
    {
        Ok,
        OkCancel,
        YesNo,
        YesNoCancel
    }

    public enum DefaultMessageButtonsEnum
    {
    }

    public enum ResultMessageEnum
    {
        None,
        Ok,
        Cancel,
        Yes,
        No
    }
}
