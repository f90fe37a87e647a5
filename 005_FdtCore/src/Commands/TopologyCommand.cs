using System.Globalization;
using FdtCore.Project;
using FdtCore.Properties;

namespace FdtCore.Commands
{
    public enum DeviceOperation
    {
        Connect,
        Disconnect,
        Upload,
        Download,
        StartDtm,
        StartDevice
    }

    public enum TopologyOperation
    {
        RemoveDtm,
        Copy,
        Cut,
        Paste,
        EditTag,
        ScanItem,
        Export,
        Import
    }

    /// <summary>
    /// Menu command for one topology operation; its caption is looked up from a resource key built
    /// from the operation name.
    /// </summary>
    public class TopologyCommand : CommandObject
    {
        private readonly NetworkTopology networkTopology;

        public TopologyCommand(TopologyOperation operation, NetworkTopology networkTopology) : base(operation.ToString())
        {
            this.networkTopology = networkTopology;
            Operation = operation;
            // E.g. Export gives the key "TopologyCommand_ExportName".
            NameIdentifier = string.Format(CultureInfo.InvariantCulture, "TopologyCommand_{0}Name", operation);
        }

        public TopologyOperation Operation { get; }

        /// <summary>
        /// While this operation is running, the caption becomes its cancel variant, as a second
        /// request cancels it.
        /// </summary>
        public override string Name => LongOperation.TopologyOperation == Operation
            ? string.Format(CultureInfo.CurrentCulture, Resources.Shared_CancelCommandName, base.Name)
            : base.Name;

        public override bool IsVisible => networkTopology.Operations.ContainsKey(Operation);

        /// <summary>
        /// Another running operation blocks the command. Export and import work on the whole
        /// topology when no device is selected; the others need a selected device, and a scan one
        /// that has channels.
        /// </summary>
        public override bool CanExecute(object parameter)
        {
            if (LongOperation.IsRunning && LongOperation.TopologyOperation != Operation)
            {
                return false;
            }

            NetworkItem item = networkTopology.SelectedItem;
            switch (Operation)
            {
                case TopologyOperation.Export:
                case TopologyOperation.Import:
                    return true;
                case TopologyOperation.ScanItem:
                    return item != null && !item.IsEnvironmentNode && !item.IsInstrument;
                default:
                    return item != null && !item.IsEnvironmentNode;
            }
        }

        public override void Execute(object parameter)
        {
            networkTopology.Operations[Operation]();
        }
    }
}
