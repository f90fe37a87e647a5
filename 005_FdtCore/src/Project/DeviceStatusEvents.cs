/*
 * Forwards device list events from the frame project to the network tree and to the long-operation
 * progress display. Create builds the instance around a project environment and attaches its
 * handlers at once, and Unregister detaches the same set. Most handlers look up the device id in
 * the topology's Parents lookup. They then store the item's new state, reload its commands, log an
 * error or route a progress report to whichever long operation is active.
 */
using FdtCore.LogEvents;
using OEMFDTContainer.Runtime;
using System;
using System.Windows;
using FdtCore.Properties;

namespace FdtCore.Project
{
    /// <summary>
    /// Class responsible for manage the events related to the device state
    /// </summary>
    public class DeviceStatusEvents
    {
        /// <summary>
        /// Shared with every handler: its FrameProject supplies the event source, and its
        /// NetworkTopology holds the items the events act on.
        /// </summary>
        private readonly ProjectEnvironment environment;

        /// <summary>
        /// Initializes a new instance of the <see cref="DeviceStatusEvents"/> class
        /// </summary>
        /// <param name="environment">The <see cref="ProjectEnvironment"/> object which indicates the current project environment</param>
        private DeviceStatusEvents(ProjectEnvironment environment)
        {
            this.environment = environment;
        }

        /// <summary>
        /// Creates a new instance of the <see cref="DeviceStatusEvents"/> class and registers its events
        /// </summary>
        /// <param name="environment">The <see cref="ProjectEnvironment"/> object which indicates the current project environment</param>
        /// <returns>A <see cref="DeviceStatusEvents"/> instance</returns>
        public static DeviceStatusEvents Create(ProjectEnvironment environment)
        {
            // The constructor is private, so this factory is the way to get an instance, and the
            // instance comes back already attached to the device events.
            DeviceStatusEvents deviceStatusEvents = new DeviceStatusEvents(environment);
            deviceStatusEvents.Register();

            return deviceStatusEvents;
        }

        /// <summary>
        /// Registers the events
        /// </summary>
        public void Register()
        {
            DTMListEvents listEvents = environment.FrameProject.DTMs.Events;

            listEvents.DTMError += DeviceEvents_Error;
            // Both the general change event and the parameter change event go to the same handler,
            // which only asks the topology to refresh the item.
            listEvents.DTMChanged += DeviceEvents_HasChanged;
            listEvents.DTMParameterChanged += DeviceEvents_HasChanged;
            listEvents.DTMStateChanged += DeviceEvents_StateChanged;
            listEvents.DTMFunctionChanged += DeviceEvents_FunctionChanged;
            listEvents.DTMProgress += DeviceEvents_ProgressChanged;
            listEvents.DTMDownloadFinished += DeviceEvents_DownloadFinished;
            listEvents.DTMUploadFinished += DeviceEvents_UploadFinished;
        }

        /// <summary>
        /// Unregisters the events
        /// </summary>
        public void Unregister()
        {
            DTMListEvents listEvents = environment.FrameProject.DTMs.Events;
#pragma warning disable S1121 // Assignments should not be made from within sub-expressions
            // The type pattern is false when the events object is null, so nothing is detached
            // then. This list must match Register so that every handler is removed.
            if (listEvents is DTMListEvents events)
            {
                events.DTMError -= DeviceEvents_Error;
                events.DTMChanged -= DeviceEvents_HasChanged;
                events.DTMParameterChanged -= DeviceEvents_HasChanged;
                events.DTMStateChanged -= DeviceEvents_StateChanged;
                events.DTMFunctionChanged -= DeviceEvents_FunctionChanged;
                events.DTMProgress -= DeviceEvents_ProgressChanged;
                events.DTMDownloadFinished -= DeviceEvents_DownloadFinished;
                events.DTMUploadFinished -= DeviceEvents_UploadFinished;
            }
#pragma warning restore S1121 // Assignments should not be made from within sub-expressions
        }

        /// <summary>
        /// Internal, unlike the other handlers. It passes only the device id on to the topology's
        /// change notification.
        /// </summary>
        internal void DeviceEvents_HasChanged(object sender, string dtmId)
        {
            environment.NetworkTopology.NotifyItemChanged(dtmId);
        }

        private void DeviceEvents_StateChanged(object sender, string dtmId, DTMStateEnum dtmState, CommunicationError error)
        {
            // The new state is stored only when the id is a known parent item. Any other id leaves
            // every item's state untouched.
            if (environment.NetworkTopology.Parents.TryGetValue(dtmId, out NetworkItem item))
            {
                item.ItemState = dtmState;
            }

            // A communication error is shown as an error message box with an OK button, with the
            // error's description as its text.
            if (!(error is null))
            {
                MessageProvider.Report(sender, item, Properties.Resources.Shared_DeviceMessage, error.Description, "", MessageBoxImage.Error, MessageBoxButton.OK);
            }
        }

        private void DeviceEvents_Error(object sender, string dtmId, string message)
        {
            // Errors for ids missing from the Parents lookup are dropped. Known ones are logged as
            // DTM log entries under the item's name.
            if(environment.NetworkTopology.Parents.TryGetValue(dtmId, out NetworkItem item))
            {
                LogProvider.Report(sender, LogEventTypeEnum.DtmLogEntry, item.Name, message);
            }
        }

        private void DeviceEvents_FunctionChanged(object sender, string dtmId)
        {
            // A function change makes the matching item reload its command list.
            if (environment.NetworkTopology.Parents.TryGetValue(dtmId, out NetworkItem selectedItem))
            {
                selectedItem.LoadCommands();
            }
        }

        private void DeviceEvents_ProgressChanged(object sender, string dtmId, int progress, string message, bool show)
        {
            // Progress goes by priority. An active device operation gets the plain progress value.
            // Failing that, an active topology operation is updated only while show is true.
            // Otherwise a progress update is sent with an empty Guid.
            if (environment.NetworkTopology.Parents.ContainsKey(dtmId))
            {
                if (LongOperation.DeviceOperation != null)
                {
                    LongOperationProvider.Update(this, show, LongOperation.DeviceOperation.Value, progress);
                }
                else if (LongOperation.TopologyOperation != null)
                {
                    if (show)
                    {
                        LongOperationProvider.Update(this, show, LongOperation.TopologyOperation.Value, progress, 0, 0);
                    }
                }
                else
                {
                    LongOperationProvider.Update(this, show, Guid.Empty, "", progress, false);
                }
            }
        }

        private void DeviceEvents_UploadFinished(object sender, string dtmId, bool success)
        {
            // The success flag is not read: completion always closes the upload operation by
            // passing show false and progress -1.
            LongOperationProvider.Update(this, false, LongOperationWaiter.UploadGuid, "", -1, false);
        }

        private void DeviceEvents_DownloadFinished(object sender, string dtmId, bool success)
        {
            // Same as upload finished, but for the download operation id.
            LongOperationProvider.Update(this, false, LongOperationWaiter.DownloadGuid, "", -1, false);
        }
    }
}
