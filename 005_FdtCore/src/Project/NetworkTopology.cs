using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.Linq;
using System.Windows;
using OEMFDTContainer.Runtime;
using OEMFDTContainer.Runtime.Callbacks;
using OEMFDTContainer.Runtime.Exceptions;
using FdtCore.Commands;
using FdtCore.ImportExport;
using Fdt.GUI;
using FdtCore.Properties;
using Licensing;

namespace FdtCore.Project
{
    /// <summary>
    /// Represents the class with all the operations related to the network.
    /// </summary>
    public class NetworkTopology : BaseObject
    {
        #region Members
        private readonly Dictionary<string, NetworkItem> addedItems;
        private readonly Dictionary<string, NetworkItem> removedItems;
        private const string RootGuid = "E65CF6A7-337D-4BD4-A540-C9D963C7D3D8";
        private const string EnvironmentNetworkGuid = "D80E59AA-F3F4-4D14-8213-3D7BD9984343";
        private NetworkItem selectedItem;
        private NetworkItem environmentNode;
        private ITopology topology;
        // Indicates that the removal of the item is being validated.
        // Necessary in the case of the user keeps pressing the "delete" key,
        // in order not to cause stack overflow.
        private bool isValidatingRemoval;
        #endregion

        #region Events
        /// <summary>
        /// Handles the edit tag.
        /// </summary>
        [SuppressMessage("Microsoft.Design", "CA1009:DeclareEventHandlersCorrectly",
            Justification = "TODO: Review and fix this warning ASAP.")]
        public static event EditTagEventHandler EditTagRequested;
        /// <summary>
        /// Handles the change of only one item.
        /// </summary>
        public event EventHandler ItemsChanged;
        /// <summary>
        /// Handles the change (addition or removal) of any item from the topology.
        /// </summary>
        public event EventHandler TopologyChanged;

        internal event EventHandler ScanRequested;
        internal event EventHandler ImportRequested;
        internal event EventHandler ExportRequested;
        #endregion

        /// <summary>
        /// Identifies the supported operations for the topology.
        /// </summary>
        public CommandsGroup AllowedCommands { get; private set; }
        /// <summary>
        /// Identifies the valid operations and how they can be invoked.
        /// </summary>
        public Dictionary<TopologyOperation, Action> Operations { get; private set; }
        /// <summary>
        /// Gets all the parent items.
        /// </summary>
        public Dictionary<string, NetworkItem> Parents { get; private set; }
        /// <summary>
        /// Gets all the items with it's childens (if any) in a hierarchical relationship.
        /// </summary>
        public Dictionary<string, ObservableCollection<NetworkItem>> Items { get; private set; }
        /// <summary>
        /// Gets only the root nodes (this is, the DTM's directly added to the communication module).
        /// </summary>
        public ObservableCollection<NetworkItem> RootChildren { get { return this.Items[RootGuid]; } }
        /// <summary>
        /// Gets or sets the selected item.
        /// </summary>
        /// <value>
        /// The selected item.
        /// </value>
        /// <remarks>
        /// Necessary in order to enable the correct allowed operations in the 
        /// selected item.
        /// </remarks>
        public NetworkItem SelectedItem
        {
            get
            {
                return selectedItem;
            }

            set
            {
                selectedItem = value;
                // When selected the item, gets the commands available for that item.
                OnPropertyChanged("SelectedItem");
                // The commands are reloaded on every assignment, even when the same item is
                // assigned again.
                LoadCommands();
            }
        }
        /// <summary>
        /// Specifies whether there are any changes present in the topology.
        /// </summary>
        public bool HasChanged { get; private set; }
        /// <summary>
        /// Specifies the environment node.
        /// </summary>
        internal NetworkItem EnvironmentNode { get { return environmentNode; } }
        /// <summary>
        /// Specifies the Topology object.
        /// </summary>
        internal ITopology Topology { get { return topology; } }

        internal ExportTopology ExportTopology { get; private set; }


        #region Constructors
        private NetworkTopology()
        {
            this.addedItems = new Dictionary<string, NetworkItem>();
            this.removedItems = new Dictionary<string, NetworkItem>();
            this.Items = new Dictionary<string, ObservableCollection<NetworkItem>>
                            {
                                { RootGuid, new ObservableCollection<NetworkItem>()},
                                { EnvironmentNetworkGuid, new ObservableCollection<NetworkItem>()}
                            };
            this.ExportTopology = ExportTopology.Create(this);
            this.Parents = new Dictionary<string, NetworkItem>();
            var service = LicensingContext.Service;
            // The licensing service keeps a reference to this instance through the handler, and
            // the commands are rebuilt whenever the license changes.
            service.LicenseUpdated += Service_LicenseUpdated;
        }
        #endregion

        /// <summary>
        /// Creates the topology instance and its items.
        /// </summary>
        /// <param name="commChannels">The communication channels.</param>
        /// <param name="project">The frame project.</param>
        public static NetworkTopology Create(IEnvironmentCommChannels commChannels, IFrameProject project)
        {
            // topology is set before any item is added, because the later steps and the removal
            // methods read it.
            var result = new NetworkTopology { topology = project.Topology };
            // When commChannels is null, no environment node is created and EnvironmentNode stays
            // null.
            result.AddEnvironmentItem(commChannels, project.DTMs, project.Topology.RootNodes);
            // AddAllChildren only takes DTM nodes, so channel nodes at the root are skipped here.
            // Their children were already added under the environment node by AddEnvironmentItem.
            result.AddAllChildren(project.DTMs, project.Topology.RootNodes, null);
            result.LoadOperations();
            result.LoadCommands();
            return result;
        }

        /// <summary>
        /// Searchs the parents items with the specified search text.
        /// </summary>
        /// <param name="searchText">The search text.</param>
        /// <returns>The found items.</returns>
        public IEnumerable<NetworkItem> SearchItems(string searchText)
        {
            // A null, empty or whitespace search returns every item in Parents.
            if (String.IsNullOrWhiteSpace(searchText))
            {
                return Parents.Values;
            }

            // Both sides are upper-cased with the invariant culture, so the match ignores case and
            // the current culture.
            return from item in Parents.Values
                   where item.Name.ToUpper(CultureInfo.InvariantCulture).Contains(searchText.ToUpper(CultureInfo.InvariantCulture))
                   select item;
        }

        /// <summary>
        /// Adds a single item to the topology.
        /// </summary>
        /// <param name="listItem">The list item.</param>
        /// <param name="nodeItem">The node item.</param>
        /// <param name="parent">The parent.</param>
        public NetworkItem AddItem(IDTMListItem listItem, ITopologyNode nodeItem, NetworkItem parent)
        {
            // Items with no parent, or whose parent has no DTMID, are filed under RootGuid and end
            // up in RootChildren.
            string parentId = parent?.ListItem?.DTMID ?? RootGuid;
            var item = new NetworkItem(this, parent, listItem, nodeItem);

            // Only items with a DTMID get entries in Parents and Items. Items without one can be
            // listed under a parent but never hold children, be searched or be renamed through
            // Parents.
            if (!string.IsNullOrEmpty(listItem?.DTMID))
            {
                SetItemAsParent(item);
            }

            // ReSharper disable once ImplicitlyCapturedClosure
            AsyncProvider.RunInUIThread(() =>
            {
                // The insert runs on the UI thread because the ObservableCollection is bound to
                // the view. Callers get the item back at once, and the insert may happen after
                // AddItem has returned.
                AddItemSorted(parentId, item);
            });

            return item;
        }

        /// <summary>
        /// Gets the item path.
        /// </summary>
        /// <param name="itemId">The tree node to get the name.</param>
        /// <returns>The string containing the path of the item in the topology.</returns>
        public string GetItemPath(string itemId)
        {
            if (itemId == null)
            {
                return Environment.MachineName;
            }

            var parent = Parents[itemId];
            // This recurses up through ParentId until it reaches null, which yields the machine
            // name. For example, HOST -> Gateway -> Sensor. Every id on the chain must be in
            // Parents, or the indexer throws KeyNotFoundException.
            return string.Join(" -> ", GetItemPath(parent.ParentId), parent.Name);
        }

        /// <summary>
        /// Adds all child nodes to the selected item.
        /// </summary>
        /// <param name="dtmList">The DTM list.</param>
        /// <param name="children">The child nodes.</param>
        /// <param name="item">The item.</param>
        public void AddAllChildren(IDTMList dtmList, ITopologyNodeCollection children, NetworkItem item)
        {
            foreach (ITopologyNode child in children)
            {
                if (child is IDTMTopologyNode) // DTM node.
                {
                    string nodeId = child.NodeID;
                    // Topology nodes whose DTM is not in the list are skipped together with their
                    // whole subtree.
                    IDTMListItem listItem = dtmList[nodeId];
                    if (listItem == null)
                    {
                        continue;
                    }

                    var netItem = AddItem(listItem, child, item);
                    // Depth first: the children of a node are attached under the item just created
                    // for that node.
                    AddAllChildren(dtmList, child.ChildNodes, netItem);
                }
            }
        }
        /// <summary>
        /// Removes the item.
        /// </summary>
        /// <param name="nodeId">The node identifier.</param>
        public void RemoveItem(string nodeId, string parentId)
        {
            // When the node is unknown, nothing is removed from a child list, but the Items and
            // Parents entries below are still dropped.
            if (Parents.TryGetValue(nodeId, out NetworkItem item))
            {
                string parentGuid = parentId ?? RootGuid;
                if (Items.TryGetValue(parentGuid, out ObservableCollection<NetworkItem> children))
                {
                    AsyncProvider.RunInUIThread(() => children.Remove(item));
                }
            }

            Items.Remove(nodeId);
            Parents.Remove(nodeId);
            // A non-null parentId must still be a key in Parents, or this throws. Assigning
            // SelectedItem also reloads the commands.
            SelectedItem = parentId != null
                ? this.Parents[parentId]
                : null;
        }

        /// <summary>
        /// Clears the changed state of all the items in the topology.
        /// </summary>
        public void ClearChangedState()
        {
            foreach (var item in Parents.Values)
            {
                item.HasChanged = false;
            }

            HasChanged = false;
            // Clearing both sets resets what the Is* checks report as added or removed.
            addedItems.Clear();
            removedItems.Clear();
        }

        /// <summary>
        /// Resets the state of all the commands present int the network exlporer.
        /// </summary>
        /// <param name="selectedGroup">The selected group.</param>
        public void ResetCommandsStates(CommandsGroup selectedGroup)
        {
            if (!AllowedCommands.Equals(selectedGroup))
            {
                AllowedCommands.IsSelected = false;
            }

            this.SelectedItem?.ResetCommandsStates(selectedGroup);
        }

        /// <summary>
        /// Removes the DTM
        /// </summary>
        public void RemoveDtm()
        {
            AsyncProvider.Run(RemoveDtmAsync);
        }

        /// <summary>
        /// Copies the DTM.
        /// </summary>
        public void CopyDtm()
        {
            MessageBox.Show("COPY " + selectedItem?.Name);
        }

        /// <summary>
        /// Cuts the DTM.
        /// </summary>
        public void CutDtm()
        {
            MessageBox.Show("CUT " + selectedItem?.Name);
        }

        /// <summary>
        /// Pastes the DTM.
        /// </summary>
        public void PasteDtm()
        {
            MessageBox.Show("PASTE " + selectedItem?.Name);
        }

        /// <summary>
        /// Edits the tag.
        /// </summary>
        public void EditTag()
        {
            // Returns without doing anything while a long operation runs.
            if (LongOperation.IsRunning)
            {
                // might be executed by keyboard shortcut while blocked
                return;
            }

            string oldName = selectedItem.Name;
            string newName = OnEditTagRequested();
            // This comparison is case-sensitive, so a rename that only changes letter case still
            // counts as a change and marks the item.
            if (!string.Equals(newName, oldName, StringComparison.InvariantCulture))
            {
                selectedItem.Name = newName;
                selectedItem.HasChanged = true;
                OnItemsChanged();
            }
        }

        /// <summary>
        /// Determines whether [is unique name] [the specified new name].
        /// </summary>
        /// <param name="newName">The new name.</param>
        /// <returns></returns>
        public bool IsUniqueName(NetworkItem editingItem, string newName)
        {
            // This check ignores case, unlike the change test in EditTag, and the item being
            // edited is excluded so that it does not clash with its own name.
            return !Parents.Values.Any(item =>
                String.Equals(newName, item.Name, StringComparison.InvariantCultureIgnoreCase)
                && !item.Equals(editingItem));
        }

        /// <summary>
        /// Starts the scanning process in the selected node.
        /// </summary>
        public void StartScan()
        {
            // The sender is the selected item (possibly null), whereas import and export send this
            // topology.
            OnScanRequested(SelectedItem, EventArgs.Empty);
        }

        /// <summary>
        /// Starts the import process in the selected node.
        /// </summary>
        public void StartImport()
        {
            OnImportRequested(this, EventArgs.Empty);
        }

        /// <summary>
        /// Starts the export process in the selected node.
        /// </summary>
        public void StartExport()
        {
            OnExportRequested(this, EventArgs.Empty);
        }

        internal void LoadCommands()
        {
            this.AllowedCommands = TopologyCommands.Load(this);
            OnPropertyChanged("AllowedCommands");
        }

        internal void NotifyItemChanged(string dtmId)
        {
            if (Parents.TryGetValue(dtmId, out NetworkItem item))
            {
                item.HasChanged = true;
                OnItemsChanged();
            }
        }

        /// <summary>
        /// True when the id has left Parents and is recorded as removed.
        /// </summary>
        internal bool IsParentDeleted(string dtmId)
        {
            return !Parents.ContainsKey(dtmId) && removedItems.ContainsKey(dtmId);
        }

        /// <summary>
        /// True when the id is unknown both as a current item and as a removed one.
        /// </summary>
        internal bool IsItemAddedInParallel(string dtmId)
        {
            return !Parents.ContainsKey(dtmId) && !removedItems.ContainsKey(dtmId);
        }

        /// <summary>
        /// True when the id exists and was not recorded as added since the last ClearChangedState.
        /// </summary>
        internal bool IsNotNewItem(string dtmId)
        {
            return Parents.ContainsKey(dtmId) && !addedItems.ContainsKey(dtmId);
        }

        internal bool IsNotDeletedAlready(string dtmId)
        {
            return Parents.ContainsKey(dtmId) && !removedItems.ContainsKey(dtmId);
        }

        /// <summary>
        /// Child windows and nodes are handled before their parent. The list is copied because the
        /// collection may change during the recursion.
        /// </summary>
        internal void SynchronizeDeletedItem(string dtmId)
        {
            void CloseDtmGUI(IDTMListItem listItem)
            {
                // A DTM is only opened to close its windows when its state differs from the enum
                // default. A DTM that is not installed is ignored here.
                if (listItem.DTMState != default(DTMStateEnum))
                {
                    try
                    {
                        using (var proxy = listItem.OpenDTM())
                        {
                            if (proxy.IsGUIOpened)
                            {
                                proxy.CloseAllGUIs();
                            }
                        }
                    }
                    catch (DTMNotInstalledException)
                    {
                    }
                }
            }

            // close nested windows first
            foreach (var child in Items[dtmId].ToList())
            {
                SynchronizeDeletedItem(child.ListItem.DTMID);
            }

            var item = Parents[dtmId];
            CloseDtmGUI(item.ListItem);

            // The topology is only changed when it still holds the node.
            if (topology.AllNodes.Contains(item.NodeItem.NodeID))
            {
                topology.RemoveDTM(item.NodeItem.NodeID, item.ParentId, false);
            }
            // Dictionary.Add throws when the same id is recorded twice before ClearChangedState.
            removedItems.Add(dtmId, item);
        }

        internal void UpdateAddedItems(string dtmId)
        {
            // This throws if the id is missing from Parents or is already recorded as added.
            addedItems.Add(dtmId, Parents[dtmId]);
        }

        #region Event Handling
        private void Service_LicenseUpdated(object sender, EventArgs e)
        {
            LoadCommands();
        }

        #endregion

        #region Private methods
        /// <summary>
        /// Loads the allowed operations in this instance.
        /// </summary>
        /// <returns></returns>
        private void LoadOperations()
        {
            Operations = new Dictionary<TopologyOperation, Action>
            {
                { TopologyOperation.RemoveDtm, RemoveDtm },
                { TopologyOperation.Copy, () => { } },
                { TopologyOperation.Cut, () => { } },
                { TopologyOperation.Paste, () => { } },
                { TopologyOperation.EditTag, EditTag },
                { TopologyOperation.ScanItem, StartScan },
                { TopologyOperation.Export, StartExport },
                { TopologyOperation.Import, StartImport },
            };
        }

        private void RemoveDtmAsync()
        {
            // The dialog result is written inside the UI-thread callback and read after it. The
            // default Yes only stands if no answer was stored.
            MessageBoxResult resultType = MessageBoxResult.Yes;

            // Validation runs before the wait indicator is shown, so a blocked removal never shows
            // it.
            if (!CanRemoveItem(selectedItem))
            {
                return;
            }

            LongOperationProvider.Update(this, true, LongOperationWaiter.RemoveDtmGuid, Resources.LongOperation_RemovingDtm, -1);

            AsyncProvider.RunInUIThread(() =>
            {
                // A different confirmation text is used when the item has children, since they are
                // deleted with it.
                var message = selectedItem.HasChildren ? Resources.NetworkTopology_ConfirmDeleteParentMessage : Resources.NetworkTopology_ConfirmDeleteChildMessage;
                resultType = MessageProvider.Report(this, null, Resources.NetworkTopology_DeleteMessageTitle, message, string.Empty, MessageBoxImage.Question, MessageBoxButton.YesNo);
            });

            if (resultType != MessageBoxResult.Yes)
            {
                // When the user declines, the indicator is cleared and the commands are restored,
                // as the finally block does on the other path.
                LongOperationProvider.Update(this, false, LongOperationWaiter.RemoveDtmGuid, string.Empty, -1);
                LoadCommands();
                return;
            }

            try
            {
                // to not update the communication module here
                // because we would have to check if this node
                // has already been deleted from the contextual
                // method
                this.RemoveItemAndChildren(selectedItem);
                OnItemsChanged();
            }
            catch (TopologyValidateRemoveException)
            {
                string message = string.Format(CultureInfo.CurrentCulture, "{0}{1}", Resources.Shared_CannotRemoveDtmBase, Resources.Shared_CannotRemoveDtmGeneric);
                MessageProvider.Report(this, null, Resources.NetworkTopology_ErrorRemovingDtm, message, string.Empty, MessageBoxImage.Error, MessageBoxButton.OK);
            }
            finally
            {
                LongOperationProvider.Update(this, false, LongOperationWaiter.RemoveDtmGuid, string.Empty, -1);
                LoadCommands();
            }
        }

        private bool CanRemoveItem(NetworkItem item)
        {
            // The flag rejects re-entrant calls while a validation and its message are still
            // pending.
            if (isValidatingRemoval)
            {
                // the user keeps pressing delete; this prevents more calls in
                // rapid sequence
                return false;
            }

            isValidatingRemoval = true;
            DeviceRemovePermission result = DeviceRemovePermission.Allowed;

            result = ValidateRemove(item);

            if (result != DeviceRemovePermission.Allowed)
            {
                string contents = string.Format(CultureInfo.CurrentCulture, "{0}{1}", Resources.Shared_CannotRemoveDtmBase, MessageProvider.GetOperationBlockedText(result));
                MessageProvider.Report(this, null, Resources.NetworkTopology_ErrorRemovingDtm, contents, string.Empty, MessageBoxImage.Information, MessageBoxButton.OK);
                // The flag is reset on both return paths so that later removals are not blocked.
                isValidatingRemoval = false;
                return false;
            }

            isValidatingRemoval = false;
            return true;
        }

        private DeviceRemovePermission ValidateRemove(NetworkItem item)
        {
            // An item that is not in the catalog is blocked without asking the topology.
            if (!item.IsInCatalog)
            {
                // no need to call adapter function
                return DeviceRemovePermission.BlockedDtmIsNotInCatalog;
            }

            // Children are validated first, depth first, and the first child that is not allowed
            // decides the result.
            foreach (var child in item.Children)
            {
                // if the first child cannot be removed the others are ignored
                // in case of additional error validation it should be changed
                DeviceRemovePermission permission = ValidateRemove(child);
                if (permission != DeviceRemovePermission.Allowed)
                {
                    return permission;
                }
            }

            // Note let the adapter validates DTM removal
            bool canBeRemoved = true;
            try
            {
                canBeRemoved = topology.ValidateRemoveDTM(item.NodeItem.NodeID, item.ParentId);
            }
            catch (DTMNotInstalledException)
            {
                // not installed: block removal
                canBeRemoved = false;
            }

            return item.GetPermission(canBeRemoved);
        }

        private void RemoveItemAndChildren(NetworkItem item)
        {
            string dtmId = item.ListItem.DTMID;

            // remove first all sub childs!
            foreach (NetworkItem netItem in Items[dtmId].ToList())
            {
                RemoveItemAndChildren(netItem);
            }

            topology.RemoveDTM(item.NodeItem.NodeID, item.ParentId, true);
            // This throws if the id is already recorded as removed.
            removedItems.Add(dtmId, item);
        }

        private void SetItemAsParent(NetworkItem itemToSet)
        {
            // Both checks make the call idempotent for an id that is already registered.
            if (!this.Parents.ContainsKey(itemToSet.ListItem.DTMID))
            {
                this.Parents.Add(itemToSet.ListItem.DTMID, itemToSet);
            }

            if (!this.Items.ContainsKey(itemToSet.ListItem.DTMID))
            {
                this.Items.Add(itemToSet.ListItem.DTMID, new ObservableCollection<NetworkItem>());
            }
        }

        private void AddItemSorted(string parentId, NetworkItem itemToAdd)
        {
            // The children of each parent stay ordered by GetIndexToAdd as long as every insert
            // goes through here.
            int indexToAdd = GetIndexToAdd(parentId, itemToAdd);

            if (indexToAdd >= 0) //we found where to insert it
            {
                Items[parentId].Insert(indexToAdd, itemToAdd);
            }
            else
            {
                Items[parentId].Add(itemToAdd); //add to the end
            }

            OnTopologyChanged();
        }

        private int GetIndexToAdd(string parentId, NetworkItem itemToAdd)
        {
            bool AddNodeAfter(NetworkItem item1, NetworkItem item2)
            {
                // look for all the items on its sublevel and order by channel, 
                // and then by node name (nsli list)
                int channelComp = string.CompareOrdinal(item1.Channel, item2.Channel);
                int nameComp = string.CompareOrdinal(item1.Name, item2.Name);

                // A true result means the new item goes after the existing one. Items sort by
                // Channel, then by Name, both ordinal, and equal keys go after existing ones. With
                // existing A/K, A/M, B/C, a new A/M skips the first two and is inserted at index
                // 2, before B/C.
                return channelComp < 0 || (channelComp == 0 && nameComp <= 0);
            }

            // -1 means no existing item sorts after the new one, so the caller appends it. An
            // empty collection also yields -1.
            int index = -1; //where to insert?
            foreach (NetworkItem item in Items[parentId]) //for each existing item
            {
                // if we need to put the node after the item, we move to the next child
                if (AddNodeAfter(item, itemToAdd))
                {
                    continue;
                }

                //we found it! the new node goes before this one
                index = Items[parentId].IndexOf(item);
                break;
            }

            return index;
        }

        private void AddEnvironmentItem(IEnvironmentCommChannels commChannels, IDTMList dtmList, ITopologyNodeCollection rootNodes)
        {
            if (commChannels == null)
            {
                return;
            }

            environmentNode = new NetworkItem(this, "Environment Network");
            // The environment node is filed under its own key, not under RootGuid, so it never
            // appears in RootChildren.
            AddItemSorted(EnvironmentNetworkGuid, environmentNode);

            AddAllEnvironmentItems(dtmList, rootNodes, environmentNode);
        }

        private void AddAllEnvironmentItems(IDTMList dtmList, ITopologyNodeCollection rootNodes, NetworkItem environmentNode)
        {
            foreach (ITopologyNode child in rootNodes)
            {
                // Only children of communication channel nodes are placed under the environment
                // node.
                if (child is ICommChannelNode) //channel node
                {
                    AddAllChildren(dtmList, child.ChildNodes, environmentNode);
                }
            }
        }

        private void OnScanRequested(object sender, EventArgs e)
        {
            this.ScanRequested?.Invoke(sender, e);
        }
        private void OnImportRequested(object sender, EventArgs e)
        {
            this.ImportRequested?.Invoke(sender, e);
        }
        private void OnExportRequested(object sender, EventArgs e)
        {
            this.ExportRequested?.Invoke(sender, e);
        }

        private string OnEditTagRequested()
        {
            // Only the return value of the last handler is used, because this is a multicast
            // delegate with a return type.
            return NetworkTopology.EditTagRequested(this.selectedItem, EventArgs.Empty);
        }

        private void OnTopologyChanged()
        {
            this.TopologyChanged?.Invoke(this, EventArgs.Empty);
        }

        private void OnItemsChanged()
        {
            // HasChanged is set before the event is raised, so handlers already see it as true.
            this.HasChanged = true;
            this.ItemsChanged?.Invoke(this, EventArgs.Empty);
        }
        #endregion

        #region Delegates
        /// <summary>
        /// Defines the format of the method that handles the edition of a tag.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The event arguments.</param>
        /// <returns></returns>
        public delegate string EditTagEventHandler(object sender, EventArgs e);
        #endregion
    }
}
