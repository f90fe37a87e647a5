/*
 * Hosts a DTM's WPF user interface as a tab in the frame's configuration container and manages how
 * it closes. When the DTM passes in its WPF control, the tab stores it and registers itself with
 * the container, and CloseWindow later removes it on the UI thread. A close started by the DTM
 * (OnDtmCloseRequest) or by the frame (CloseRequest) locks frame operations and shows a progress
 * indicator. CloseWindow or a declined forced close releases both. CloseRequest runs in the
 * background, asks the DTM to close without force, and after a RuntimeFrameException asks the user
 * whether to force the close.
 */
using System;
using System.Windows;
using System.Windows.Forms;
using Architect.BaseObjects.Verifications;
using Architect.Dialogs;
using FdtCore;
using FdtCore.Project;
using OEMFDTContainer.Runtime;
using OEMFDTContainer.Runtime.Callbacks;
using OEMFDTContainer.Runtime.ComponentInterfaces;
using OEMFDTContainer.Runtime.Exceptions;
using FdtFrameResources = Architect.Properties.FdtFrame;
using UserControl = System.Windows.Controls.UserControl;
using MessageBox = System.Windows.MessageBox;
using Resources = Architect.Properties.Resources;

namespace Architect.CustomControls
{
    public class ConfigurationTab : IEnvironmentWindowExtended
    {
        /// <summary>
        /// Runtime callback for this window, used to ask the DTM to close, first without force and
        /// then, if the user agrees, with force.
        /// </summary>
        private readonly IEnvironmentWindowCallback windowCallback;
        /// <summary>
        /// Receives this tab in AddWPFControl and has it removed in CloseWindow.
        /// </summary>
        private readonly IConfigurationContainer parentContainer;
        /// <summary>
        /// True only while CloseWindow is removing the tab; it blocks a nested CloseWindow and
        /// makes CloseRequest ignore calls meanwhile.
        /// </summary>
        private bool removingControl;
        /// <summary>
        /// Set while an asynchronous close attempt runs, so further CloseRequest calls do nothing
        /// until it ends.
        /// </summary>
        private bool closeRequestExecuted;

        public ConfigurationTab(
            NetworkItem item,
            IEnvironmentWindowCallback callback,
            IConfigurationContainer parentContainer)
        {
            NetworkItem = item;
            windowCallback = callback;
            this.parentContainer = parentContainer;
        }

        public NetworkItem NetworkItem { get; private set; }

        public UIElement Control { get; private set; }

        public bool Sizable { get; set; }

        public object AddActiveXControl(string progId)
        {
            throw new InvalidOperationException("THIS OPERATION SHOULD NOT BE USED");
        }

        public void AddWinFormsControl(Control control)
        {
        }

        public void AddWPFControl(UIElement control)
        {
            // Stored before the tab is registered, so the container receives a tab that already
            // holds its control.
            Control = control;
            parentContainer.AddConfiguration(this);
        }

        public void RequestFocus()
        {
        }

        public void Resize(int height, int width)
        {
        }

        public bool OnDtmCloseRequest()
        {
            // Takes the lock and the indicator at 50, then waits for pending asynchronous work
            // before accepting the close by returning true; CloseWindow releases both.
            FdtFrame.LockOperations();
            LongOperation.Instance.Update(true, LongOperationWaiter.CloseDtmUiGuid, Resources.LongOperation_ClosingUI, 50);
            AsyncProvider.WaitContextIdle();
            return true;
        }

        public void CloseWindow()
        {
            if (removingControl)
            {
                return;
            }

            // Set before removal, so a CloseWindow call made while RemoveConfiguration runs
            // returns at once.
            removingControl = true;
            try
            {
                AsyncProvider.RunInUIThread(() =>
                {
                    parentContainer.RemoveConfiguration(this);
                });
            }
            finally
            {
                // Runs even if removal throws, so the lock and indicator taken when the close
                // began are always released here.
                removingControl = false;
                LongOperation.Instance.Update(false, LongOperationWaiter.CloseDtmUiGuid, string.Empty, 0);
                FdtFrame.UnlockOperations();
            }
        }

        /// <summary>
        /// Tries to close the DTM in the UI control
        /// Asynchronously.
        /// </summary>
        internal void CloseRequest()
        {
            // Ignored while removal or an earlier attempt is in progress.
            if (closeRequestExecuted || removingControl)
            {
                return;
            }

            // Held until CloseWindow runs or the user declines a forced close.
            FdtFrame.LockOperations();
            LongOperation.Instance.Update(true, LongOperationWaiter.CloseDtmUiGuid, Resources.LongOperation_ClosingUI, 50);
            // Runs the attempt away from the caller, so waiting for the context to go idle does
            // not block it.
            AsyncProvider.Run(TryCloseRequestAsync);
        }

        /// <summary>
        /// Tries to gracefully shuts down the instance and if the DTM
        /// cannot be closed, it forces a shut down.   
        /// </summary>
        private void TryCloseRequestAsync()
        {
            closeRequestExecuted = true;

            try
            {
                // Lets pending asynchronous work finish before the DTM is asked to close.
                AsyncProvider.WaitContextIdle();

                AsyncProvider.RunInUIThread(() =>
                {
                    // A normal close request made on the UI thread; if it throws
                    // RuntimeFrameException, the user is offered a forced close.
                    windowCallback.CloseRequest(false);
                });
            }
            catch (RuntimeFrameException)
            {
                TryForceCloseRequest();
            }
            finally
            {
                // Cleared whether the close succeeded, failed or was forced, so a tab left open can
                // be closed again.
                closeRequestExecuted = false;
            }
        }

        private void TryForceCloseRequest()
        {
            // Starts as OK and is overwritten by the dialog's result; only OK leads to a forced
            // close, and any other value releases the lock.
            var result = MessageBoxResult.OK;
            AsyncProvider.RunInUIThread(() =>
            {
                result = CustomMessageBox.Show(
                    FdtFrameResources.WindowCallback_ForceCloseConfirmation,
                    FdtFrameResources.WindowCallback_ErrorClosing,
                    string.Empty,
                    Resources.DialogButton_Yes,
                    Visibility.Visible,
                    Resources.DialogButton_No,
                    MessageBoxImage.Hand);
            });

            if (result == MessageBoxResult.OK)
            {
                windowCallback.CloseRequest(forceClose: true);
            }
            else
            {
                // Declined forced close: CloseWindow will not run, so lock and indicator are
                // released here.
                LongOperation.Instance.Update(false, LongOperationWaiter.CloseDtmUiGuid, string.Empty, 0);
                FdtFrame.UnlockOperations();
            }
        }
    }
}
