/*
 * Builds the command menus for a network item from its DTM's function list. Load returns an empty
 * sequence when the proxy has no DTM functions. Otherwise it creates one command per device
 * operation, a standard menu filled from a template, and an additional-functions submenu placed
 * last inside that menu. It then walks the DTM function tree and places each document, executable
 * function and function group. The standard menu and the additional-functions command are stored
 * in static fields that the placement helpers read, so those helpers rely on Load having set them
 * first, and each Load call replaces the previous ones.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Fdt.Dtm.Functions;

using OEMFDTContainer.Runtime;

using FdtCore.Project;
using static FdtCore.Commands.Templates.Loader;
using FdtApplicationId = Fdt.ApplicationId;

namespace FdtCore.Commands
{
    internal static class DeviceCommands
    {
        /// <summary>
        /// Standard menu of the latest Load call; GetDefaultParent searches its commands for a
        /// matching application id.
        /// </summary>
        private static CommandsGroup standardMenuGroup;
        /// <summary>
        /// Submenu inside the standard menu; it receives top-level documents and any top-level
        /// executable or group whose application id has no template entry.
        /// </summary>
        private static CommandObject additionalFunctions;

        /// <summary>
        /// Flattens a function tree depth-first, yielding only leaf items and never the groups
        /// themselves. For example [A, Group[B, Group[C]], D] yields A, B, C, D lazily in that
        /// order.
        /// </summary>
        internal static IEnumerable<FunctionItem> GetAllFunctionItems(Fdt.FdtList<FunctionItem> items)
        {
            foreach (FunctionItem functionItem in items)
            {
                if (functionItem is FunctionGroup group)
                {
                    foreach (FunctionItem child in GetAllFunctionItems(group.FunctionItems))
                    {
                        yield return child;
                    }

                    continue;
                }

                yield return functionItem;
            }
        }

        /// <summary>
        /// Load command objects into a <see cref="CommandsGroup"/>.
        /// </summary>
        /// <param name="networkItem">Network item whose commands shall be loaded</param>
        /// <param name="functionProxy">Communication channel proxy that contains device functions</param>
        /// <returns>Menu command that holds the network item commands</returns>
        internal static IEnumerable<CommandsGroup> Load(NetworkItem networkItem, IProxyBaseFunctions functionProxy)
        {
            if (functionProxy.DTMFunctions == null)
            {
                return Enumerable.Empty<CommandsGroup>();
            }

            // Holds one command for every DeviceOperation value; DeviceCommand.IsVisible hides
            // those the item does not offer.
            var operationGroup = new CommandsGroup("CommandsGroup_OperationName", string.Empty);

            // Create special commands from device operations.
            operationGroup.Commands.AddRange(CreateOperationCommands(networkItem));

            // Create standard commands from default functions.
            standardMenuGroup = new CommandsGroup(StandardMenuTemplate.Caption, StandardMenuTemplate.ToolTip);
            // Template children that carry an AppId act as markers that GetDefaultParent matches
            // against function application ids.
            standardMenuGroup.Commands.AddRange(CreateDefaultCommands(StandardMenuTemplate, networkItem.ListItem));
            additionalFunctions = new DtmFunctionCommand(string.Empty, DtmFunctionsTemplate.Caption, DtmFunctionsTemplate.ToolTip, networkItem.ListItem);
            additionalFunctions.Commands.AddRange(CreateDefaultCommands(DtmFunctionsTemplate, networkItem.ListItem));
            // Added after the template commands, so additional functions is the last entry of the
            // standard menu.
            standardMenuGroup.Commands.Add(additionalFunctions);

            // LoadFunctions adds commands into these two groups or their nested commands and never
            // appends a new group to this list.
            var deviceCommands = new List<CommandsGroup>
                {
                    operationGroup,
                    standardMenuGroup
                };

            // Create custom device commands from device functions.
            LoadFunctions(deviceCommands, networkItem.ListItem, functionProxy.DTMFunctions);

            return deviceCommands;
        }

        private static IEnumerable<DeviceCommand> CreateOperationCommands(NetworkItem networkItem)
        {
            // One command per enum value, in the order GetEnumValues returns them (sorted by
            // underlying value).
            foreach (var operation in typeof(DeviceOperation).GetEnumValues().Cast<DeviceOperation>())
            {
                yield return new DeviceCommand(operation, networkItem);
            }
        }

        private static IEnumerable<DtmFunctionCommand> CreateDefaultCommands(Templates.CommandTemplate template, OEMFDTContainer.Runtime.IDTMListItem listItem)
        {
            foreach (Templates.CommandTemplate childTemplate in template.Items)
            {
                // Only StandardMenuTemplate children carry an application id; other template kinds
                // give a null id.
                string id = (childTemplate as Templates.StandardMenuTemplate)?.AppId;
                yield return new DtmFunctionCommand(id, childTemplate.Caption, childTemplate.ToolTip, listItem);
            }
        }

        /// <summary>
        /// Loads a <see cref="FunctionInfo"/> to <see cref="DtmDocumentCommand"/>:
        ///  - 'Document'-based function items
        ///  - Function groups containing 'Document'-based function items
        /// </summary>
        /// <param name="listItem">DTM list item whose function items get loaded</param>
        /// <param name="deviceFunction">Container for function items</param>
        private static void LoadFunctions(List<CommandsGroup> groups, OEMFDTContainer.Runtime.IDTMListItem listItem, FunctionInfo deviceFunction)
        {
            // A DTM without function items adds nothing beyond the operation and template
            // commands.
            if (deviceFunction.FunctionItems != null)
            {
                LoadFunctions(groups, listItem, deviceFunction.FunctionItems);
            }
        }

        /// <summary>
        /// Loads a list of <see cref="FunctionItem"/> to <see cref="DtmFunctionCommand"/>:
        ///  - 'Document'-based function items
        ///  - Function groups containing 'Document'-based function items
        /// </summary>
        /// <param name="listItem">DTM list item whose function items get loaded</param>
        /// <param name="functionItems">List of function items</param>
        /// <param name="parent">Command group or '<see langword="null"/>'</param>
        private static void LoadFunctions(List<CommandsGroup> groups, OEMFDTContainer.Runtime.IDTMListItem listItem, Fdt.FdtList<FunctionItem> functionItems, IContainCommands parent = null)
        {
            // Function item kinds other than these three are skipped.
            foreach (FunctionItem functionItem in functionItems)
            {
                // Handle 'Document' FunctionItems
                if (functionItem is DocumentFunction documentFunction)
                {
                    // With no enclosing group, documents always land in additional functions;
                    // inside a group they stay in that group's command.
                    DtmDocumentCommand.Load(parent ?? additionalFunctions, listItem, documentFunction);
                }
                else if (functionItem is ExecutableFunction executableFunction)
                {
                    LoadExecutableFunction(listItem, executableFunction, parent);
                }
                else if (functionItem is FunctionGroup functionGroup)
                {
                    LoadFunctionGroup(groups, listItem, functionGroup, parent);
                }
            }
        }

        private static void LoadExecutableFunction(OEMFDTContainer.Runtime.IDTMListItem listItem, ExecutableFunction executableFunction, IContainCommands parent)
        {
            IContainCommands actualParent = parent;
            // Top-level executables go to the standard menu when a template command shares their
            // application id, otherwise to additional functions.
            if (parent == null)
            {
                actualParent = GetDefaultParent(executableFunction.ApplicationId);
            }

            // Passes the enum member name as text, or an empty string when the function has no
            // application id.
            string appId = executableFunction.ApplicationId.HasValue
                ? Enum.GetName(typeof(FdtApplicationId), executableFunction.ApplicationId)
                : string.Empty;

            DtmFunctionCommand.Load(actualParent, appId, listItem, executableFunction);
        }

        private static void LoadFunctionGroup(List<CommandsGroup> groups, OEMFDTContainer.Runtime.IDTMListItem listItem, FunctionGroup functionGroup, IContainCommands parent)
        {
            // Caption preference: application id, then label, then the placeholder text when both
            // are empty.
            string idString = functionGroup.ApplicationId.HasValue
                ? functionGroup.ApplicationId.ToString()
                : functionGroup.Label;
            string moniker = string.IsNullOrEmpty(idString) ? "### Empty Label In Function Item" : idString;

            IContainCommands setParent = parent ?? GetDefaultParent(functionGroup.ApplicationId);

            CommandObject existingGroup = null;
            if (functionGroup.ApplicationId.HasValue)
            {
                // A group with an application id merges into an existing command with the same id
                // in the target parent, so several groups with one id share one submenu. Groups
                // without an id always get a new command, even when labels repeat.
                existingGroup = setParent.Commands.Find(c => c is DtmFunctionCommand dtmCommand
                                                             && Enum.TryParse(dtmCommand.AppId,
                                                                 out FdtApplicationId id)
                                                             && id == functionGroup.ApplicationId);
            }

            if (existingGroup == null)
            {
                existingGroup = new CommandObject(moniker);
                setParent.Commands.Add(existingGroup);
            }
            
            // Recurses with the group's command as parent, so nested items never fall back to the
            // default parents.
            LoadFunctions(groups, listItem, functionGroup.FunctionItems, existingGroup);
        }

        /// <summary>
        /// Returns the standard menu itself, not the matching template command.
        /// </summary>
        private static IContainCommands GetDefaultParent(FdtApplicationId? applicationId)
        {
            // A null application id never equals a parsed id, and an empty or unparsable AppId
            // fails TryParse, so both cases fall through to additional functions.
            if (standardMenuGroup.Commands.Any(c => c is DtmFunctionCommand f
                                                      && Enum.TryParse(f.AppId, out FdtApplicationId id)
                                                      && id == applicationId))
            {
                return standardMenuGroup;
            }
            return additionalFunctions;
        }
    }
}
