/*
 * Menu command for a DTM function that opens a document. Load builds one from a DocumentFunction,
 * using its label as caption (or a placeholder when the label is empty) and its descriptor as
 * tooltip. It then appends the command to the given group and returns it.
 */
using Fdt.Dtm.Functions;
using OEMFDTContainer.Runtime;
using FdtCore.Project;

namespace FdtCore.Commands
{
    public class DtmDocumentCommand : DtmFunctionCommand
    {
        private readonly IDTMListItem listItem;
        private readonly DocumentFunction functionItem;

        /// <summary>
        /// Passes an empty application id to the base, so GetDefaultParent and group merging never
        /// match document commands.
        /// </summary>
        public DtmDocumentCommand(string nameIdentifier, string tooltip, IDTMListItem listItem,
            DocumentFunction functionItem)
            : base(string.Empty, nameIdentifier, tooltip, listItem, functionItem)
        {
            this.listItem = listItem;
            this.functionItem = functionItem;
        }

        /// <summary>
        /// Unique Function ID
        /// </summary>
        public string FunctionId => functionItem.Document.PathOrUrl.OriginalString;

        internal static DtmDocumentCommand Load(IContainCommands currentGroup, IDTMListItem listItem, DocumentFunction documentFunction)
        {
            string tooltip = documentFunction.Descriptor;
            var command = new DtmDocumentCommand(string.IsNullOrEmpty(documentFunction.Label)
                    ? "### Empty Label In Function Item"
                    : documentFunction.Label,
                tooltip, listItem, documentFunction);

            // No duplicate check: loading the same document twice adds two commands.
            currentGroup.Commands.Add(command);

            return command;
        }
    }
}
