/*
 * Wraps one device operation of a network item as a menu command. The caption comes from a
 * resource keyed by the operation, and the command is visible only when the item offers that
 * operation. Executing it calls the delegate the item stores for that operation. While this
 * operation is the running long operation, the caption switches to a cancel form, so the same
 * entry can stop it.
 */
using System.Globalization;
using FdtCore.Project;
using FdtCore.Properties;

namespace FdtCore.Commands
{
    public class DeviceCommand : CommandObject
    {
        private readonly NetworkItem networkItem;

        public DeviceCommand(DeviceOperation operation, NetworkItem networkItem) : base(operation.ToString())
        {
            this.networkItem = networkItem;
            Operation = operation;
            // Resource key built from the enum name, for example Connect gives
            // "DeviceCommand_ConnectName".
            NameIdentifier = string.Format(CultureInfo.InvariantCulture, "DeviceCommand_{0}Name", operation);
        }

        /// <summary>
        /// Specifies which device operation will be executed when the command is executed.
        /// </summary>
        public DeviceOperation Operation { get; set; }

        /// <inheritdoc />
        public override string Name
        {
            get
            {
                // Falls back to the raw key when the resources hold no entry, so the caption is
                // never null.
                string caption = Resources.ResourceManager.GetString(NameIdentifier, CultureInfo.CurrentCulture) ?? NameIdentifier;
                if (LongOperation.DeviceOperation == Operation)
                {
                    return string.Format(CultureInfo.CurrentCulture, Resources.Shared_CancelCommandName, caption);
                }
                return caption;
            }
        }

        /// <inheritdoc />
        public override bool IsVisible => networkItem.Operations.ContainsKey(Operation);

        /// <inheritdoc />
        public override bool CanExecute(object parameter)
        {
            switch (Operation)
            {
                case DeviceOperation.Connect:
                    // Connect needs the item to be idle, not online and not yet ready for
                    // communication.
                    return !networkItem.IsBusy
                           && !networkItem.IsOnline && !networkItem.ReadyForCommunication;
                case DeviceOperation.Disconnect:
                    return !networkItem.IsOffline;
                case DeviceOperation.StartDtm:
                case DeviceOperation.StartDevice:
                    return true;
                // The running operation stays enabled: a second request cancels it.
                default:
                    return !networkItem.IsBusy || LongOperation.DeviceOperation == Operation;
            }
        }

        /// <inheritdoc />
        public override void Execute(object parameter)
        {
            // Indexing throws KeyNotFoundException when the item does not offer this operation;
            // IsVisible tests the same key.
            networkItem.Operations[Operation]();
        }
    }
}
