using System.Linq;
using Fdt.Dtm.Functions;
using FdtCore.Properties;
using OEMFDTContainer.Runtime;
using OEMFDTContainer.Runtime.Exceptions;

namespace FdtCore.Commands
{
    /// <summary>
    /// Menu command for a function of a DTM. A standard menu entry has an application id and no
    /// function until the DTM offers one with that id.
    /// </summary>
    public class DtmFunctionCommand : CommandObject
    {
        private readonly IDTMListItem listItem;

        public DtmFunctionCommand(string appId, string nameIdentifier, string tooltip, IDTMListItem listItem)
            : this(appId, nameIdentifier, tooltip, listItem, null)
        {
        }

        public DtmFunctionCommand(string appId, string nameIdentifier, string tooltip, IDTMListItem listItem, FunctionItem functionItem)
            : base(nameIdentifier)
        {
            AppId = appId;
            ToolTip = tooltip;
            this.listItem = listItem;
            FunctionItem = functionItem;
        }

        /// <summary>
        /// The name of the standard application, e.g. "Configuration"; empty for other functions.
        /// </summary>
        public string AppId { get; }

        public FunctionItem FunctionItem { get; private set; }

        /// <summary>Shown when it runs a function or holds a command that is shown.</summary>
        public override bool IsVisible => FunctionItem != null || base.IsVisible;

        public override bool CanExecute(object parameter)
        {
            return FunctionItem != null;
        }

        /// <summary>
        /// Runs the function in the DTM, which opens its user interface.
        /// </summary>
        public override void Execute(object parameter)
        {
            try
            {
                using (IDTMProxy dtmProxy = listItem.OpenDTM())
                {
                    dtmProxy.ExecuteFunction(FunctionItem);
                }
            }
            catch (DTMException)
            {
                ReportError();
            }
        }

        /// <summary>
        /// Gives an executable function to the standard entry with the same application id, or to
        /// a new command in the parent when there is none.
        /// </summary>
        internal static DtmFunctionCommand Load(IContainCommands parent, string appId, IDTMListItem listItem, ExecutableFunction function)
        {
            DtmFunctionCommand command = string.IsNullOrEmpty(appId)
                ? null
                : parent.Commands.OfType<DtmFunctionCommand>().FirstOrDefault(existing => existing.AppId == appId && existing.FunctionItem == null);

            if (command != null)
            {
                command.FunctionItem = function;
                return command;
            }

            command = new DtmFunctionCommand(appId, string.IsNullOrEmpty(function.Label) ? "### Empty Label In Function Item" : function.Label, function.Descriptor, listItem, function);
            parent.Commands.Add(command);
            return command;
        }

        private void ReportError()
        {
            MessageProvider.Report(this, null, Resources.DtmFunctionCommand_CommandError, Resources.DtmFunctionCommand_CannotExecuteCommand);
        }
    }
}
