namespace FdtCore.Project
{
  using System;
  using System.Collections.Generic;
  using System.Collections.ObjectModel;
  using System.Linq;
  using System.Windows;
  using FdtCore.Catalog;
  using FdtCore.Commands;
  using FdtCore.Properties;
  using Fdt;
  using Fdt.Dtm;
  using OEMFDTContainer.Runtime;
  using OEMFDTContainer.Runtime.Exceptions;

  /// <summary>
  /// Represents an item (node) of the connection tree (a device, a communication, a gateway or a module)
  /// installed in the FDT project.
  /// </summary>
  /// <seealso cref="FdtCore.Project.BaseObject"/>
  public class NetworkItem:BaseObject
  {
    #region Private members

    internal const string TagAttributeName = "FdtCoreTag";

    private const string TagDateFormat = "yyyyMMdd_hhmmssfff";

    private readonly NetworkTopology network;

    private DTMStateEnum itemState;

    private bool hasChanged;
    #endregion

    #region Delegates
    public delegate void ChannelSelectionEventHandler(object sender, ChannelSelectionEventArgs e);
    #endregion

    #region Constructors
    /// <summary>
    /// Initializes a new instance of the <see cref="NetworkItem"/> class.
    /// </summary>
    /// <param name="network">The <see cref="FdtCore.Project.NetworkTopology"/> the item belongs to.</param>
    /// <param name="parentItem">The parent item of this item in the corresponding network topology.</param>
    /// <param name="listItem">The DTM container list item representing this item.</param>
    /// <param name="nodeItem">The topology node item representing this item.</param>
    public NetworkItem(NetworkTopology network, NetworkItem parentItem, IDTMListItem listItem, ITopologyNode nodeItem)
    {
      this.network = network;
      this.ListItem = listItem;
      this.NodeItem = nodeItem;

      // A root item has no parent list item, so ParentId stays null. Channel relies on this to
      // return null for roots.
      this.ParentId = parentItem?.ListItem?.DTMID;

      this.AvailableChannels = new ObservableCollection<DtmChannel>();
      this.Operations = new Dictionary<DeviceOperation, Action>();
      this.CommandsGroups = new ObservableCollection<CommandsGroup>();

      // Operations and commands are loaded once at construction. Later, commands are reloaded
      // again on each ItemState change.
      this.LoadOperations();
      this.LoadCommands();
    }

    /// <summary>
    /// Initializes a new instance of the <see cref="NetworkItem" /> class representing a standalone device (i.e. not installed
    /// in the DTM container).
    /// </summary>
    /// <param name="network">The <see cref="FdtCore.Project.NetworkTopology"/> the item belongs to.</param>
    /// <param name="name">The name of the item in the network topology.</param>
    public NetworkItem(NetworkTopology network, string name)
    {
      this.network = network;
      this.Name = name;

      // A standalone item has no ListItem, so its operations and commands are left empty, and
      // members that read ListItem without a null check must not be used on it.
      this.AvailableChannels = new ObservableCollection<DtmChannel>();
      this.Operations = new Dictionary<DeviceOperation, Action>();
      this.CommandsGroups = new ObservableCollection<CommandsGroup>();
    }

    /// <summary>
    /// Occurs when a channel selection has to be made, because more than one channel is available for a new child
    /// being added to this item.
    /// </summary>
    public static event ChannelSelectionEventHandler ChannelSelectionRequested;
    #endregion

    #region Properties

    /// <summary>
    /// Gets the DTM container list item representing this item.
    /// </summary>
    public IDTMListItem ListItem { get; private set; }

    /// <summary>
    /// Gets the topology node item representing this item.
    /// </summary>
    public ITopologyNode NodeItem { get; private set; }

    /// <summary>
    /// Gets the <see cref="Fdt.Dtm.DtmCategory"/> of this item.
    /// </summary>
    public DtmCategory DtmType => this.ListItem.DTMTypeInfo.DTMType;

    /// <summary>
    /// Gets the identifier of this item's parent in the network topology (<c>null</c> if this is a root item).
    /// </summary>
    public string ParentId { get; private set; }

    /// <summary>
    /// Gets the name of the item in the network topology. This can be either the item's default tag or a custom one, if
    /// the tag was modified in topology specific project, using <see cref="FdtCore.Project.NetworkTopology.RenameItemCommand"/>.
    /// </summary>
    public string Name
    {
      get
      {
        if (this.ListItem != null)
        {
          if (!this.ListItem.CustomAttributes.Exists(TagAttributeName))
          {
            // The tag is created lazily on first read and stored with the flag set to true, so
            // every later read returns this same value. It is a timestamp in TagDateFormat,
            // formatted with the invariant culture so the digits do not change with the user's
            // locale.
            this.ListItem.CustomAttributes.Add(TagAttributeName, DateTime.Now.ToString(
              NetworkItem.TagDateFormat,
              System.Globalization.CultureInfo.InvariantCulture),
              true);
          }

          // Reached only once the attribute is known to exist, whether it was already there or was
          // just added above.
          return this.ListItem.CustomAttributes[TagAttributeName];
        }

        // A standalone item has no ListItem and therefore no stored tag, so its name reads as
        // empty here.
        return string.Empty;
      }

      set
      {
        // For a standalone item the value is not stored, but the change notification below is
        // still raised.
        if (this.ListItem != null)
        {
          if (this.ListItem.CustomAttributes.Exists(TagAttributeName))
          {
            this.ListItem.CustomAttributes[TagAttributeName] = value;
          }
          else
          {
            this.ListItem.CustomAttributes.Add(TagAttributeName, value, true);
          }
        }

        this.OnPropertyChanged(nameof(this.Name));
      }
    }

    /// <summary>
    /// Gets the operations that can be performed with this item.
    /// </summary>
    /// <value>
    /// The operations that can be performed with this item.
    /// </value>
    public Dictionary<DeviceOperation, Action> Operations { get; private set; }

    /// <summary>
    /// Gets the commands groups supported by this item.
    /// </summary>
    public ObservableCollection<CommandsGroup> CommandsGroups { get; private set; }

    /// <summary>
    /// Gets the available channels of this item. If this item has more than one of such channels and
    /// and another item is being added as a child to it, a channel must be selected from this list.
    /// </summary>
    public ObservableCollection<DtmChannel> AvailableChannels { get; private set; }

    /// <summary>
    /// Gets the children items of this item in the <see cref="FdtCore.Project.NetworkTopology"/>.
    /// </summary>
    public ObservableCollection<NetworkItem> Children => this.network.Items[this.ListItem.DTMID];

    /// <summary>
    /// Gets a value indicating whether this item has children items.
    /// </summary>
    public bool HasChildren => this.Children.Any();

    /// <summary>
    /// Gets the name of the item's type.
    /// </summary>
    public string TypeName => this.ListItem ?.DTMTypeInfo?.Name;

    /// <summary>
    /// Gets the vendor name for this item.
    /// </summary>
    public string Vendor => this.ListItem ?.DTMTypeInfo?.Vendor;

    /// <summary>
    /// Gets the topology address of the first available protocol of this item (if any).
    /// This reflects the underlaying DTM address (<see cref="IBaseAddress.DisplayAddress"/>).
    /// For more details, check <see cref="IDTMListItem.GetCustomBusAddress"/>.
    /// </summary>
    public string Address =>
        this.ListItem ?.GetActiveProtocols()
            ?.Select(protocol => this.ListItem.GetCustomBusAddress(protocol.ProtocolId)?.DisplayAddress)
            ?.FirstOrDefault();

    /// <summary>
    /// Gets the topology channel reference of this item (if any).
    /// </summary>
    public string Channel =>
        string.IsNullOrEmpty(this.ParentId) || !this.network.Items.ContainsKey(this.ParentId)
          ? null
          : (this.NodeItem as IDTMTopologyNode).GetCommChannelLabel(this.ParentId);

    /// <summary>
    /// Gets a value indicating whether this is an instrument (a device or a module).
    /// </summary>
    /// <value>
    ///   <c>true</c> if this instance is an instrument (a device or a module); otherwise, <c>false</c>.
    /// </value>
    public bool IsInstrument => this.IsDevice || this.IsModule;

    /// <summary>
    /// Gets a value indicating whether this is a device.
    /// <para>
    /// Devices are DTMs of type <see cref="Fdt.Dtm.DtmCategory.Device"/>.
    /// </para>
    /// </summary>
    /// <value>
    ///   <c>true</c> if this instance is a device; otherwise, <c>false</c>.
    /// </value>
    public bool IsDevice => this.DtmType == DtmCategory.Device;

    /// <summary>
    /// Gets a value indicating whether this is a module.
    /// <para>
    /// Modules are compact DTMs of type <see cref="Fdt.Dtm.DtmCategory.CompactDevice"/>.
    /// </para>
    /// </summary>
    /// <value>
    ///   <c>true</c> if this instance is a module; otherwise, <c>false</c>.
    /// </value>
    public bool IsModule => this.DtmType == DtmCategory.CompactDevice;

    /// <summary>
    /// Gets a value indicating whether this is a gateway.
    /// <para>
    /// Gateways are DTMs of type <see cref="Fdt.Dtm.DtmCategory.Gateway"/>.
    /// </para>
    /// </summary>
    /// <value>
    ///   <c>true</c> if this instance is a gateway; otherwise, <c>false</c>.
    /// </value>
    public bool IsGateway => this.DtmType == DtmCategory.Gateway;

    /// <summary>
    /// Gets a value indicating whether this is a communication block.
    /// <para>
    /// Communications blocks are DTMs of type <see cref="Fdt.Dtm.DtmCategory.Communication"/>.
    /// </para>
    /// </summary>
    /// <value>
    ///   <c>true</c> if this instance is a communication block; otherwise, <c>false</c>.
    /// </value>
    public bool IsCommunication => this.DtmType == DtmCategory.Communication;

    /// <summary>
    /// Gets a value indicating whether this is a block type manager.
    /// <para>
    /// Block type managers are DTMs of type <see cref="Fdt.Dtm.DtmCategory.BlockTypeManager"/>.
    /// </para>
    /// </summary>
    /// <value>
    ///   <c>true</c> if this instance is a block type manager; otherwise, <c>false</c>.
    /// </value>
    public bool IsBlockTypeManager => this.DtmType == DtmCategory.BlockTypeManager;

    /// <summary>
    /// Gets a value indicating whether this is environment node (not installed in the DTM container).
    /// </summary>
    /// <value>
    ///   <c>true</c> if this instance is environment node; otherwise, <c>false</c>.
    /// </value>
    public bool IsEnvironmentNode => this == this.network.EnvironmentNode;

    /// <summary>
    /// Gets a value indicating whether this item has a channel.
    /// </summary>
    public bool HasChannel => !string.IsNullOrEmpty(this.Channel);

    /// <summary>
    /// Gets a value indicating whether this item has an address.
    /// </summary>
    public bool HasAddress => !string.IsNullOrEmpty(this.Address);

    /// <summary>
    /// Gets a value indicating whether this item is currently installed in the DTM container<br/>
    /// Offline/Online projects mismatches will appear in this situation.
    /// </summary>
    public bool IsInCatalog => this.ListItem.IsInstalled;

    /// <summary>
    /// Gets a value indicating whether the item is busy.
    /// </summary>
    public bool IsBusy => this.ItemState == DTMStateEnum.DTMStateOnlineDataTransfer;

    /// <summary>
    /// Gets a value indicating whether the item can be part of an online operation.
    /// </summary>
    public bool ReadyForCommunication => this.ItemState == DTMStateEnum.DTMStateReady4Comm;

    /// <summary>
    /// Gets a value indicating whether the item is online.
    /// </summary>
    public bool IsOnline => this.ItemState == DTMStateEnum.DTMStateOnline;

    /// <summary>
    /// Gets a value indicating whether the item is offline.
    /// </summary>
    public bool IsOffline => !this.IsBusy && !this.IsOnline && !this.ReadyForCommunication;

    /// <summary>
    /// Gets a friendly description of this item, containing its name, a channel reference (if available)
    /// and its type name.
    /// </summary>
    public string Description
    {
      get
      {
        string channelLabel = this.Channel;

        // With a channel label "Ch1", a tag "T1" and a type "X", this gives "'T1' - [Ch1] - || X
        // ||". Without a channel the bracket part is left out. Without a list item the literal
        // "TAG" is shown.
        string channelInfo = string.IsNullOrEmpty(channelLabel)
            ? string.Empty
            : string.Format(System.Globalization.CultureInfo.CurrentCulture, "[{0}] - ", channelLabel);

        return $"'{this.ListItem?.TAG ?? "TAG"}' - {channelInfo}|| {this.ListItem?.DTMTypeInfo?.Name} ||";
      }
    }

    /// <summary>
    /// Gets a value indicating whether there were changes from the last time the project was saved to disk.
    /// </summary>
    public bool HasChanged
    {
      get => this.hasChanged;

      set
      {
        // The Name and Address notifications are raised as well, so bound views refresh them after
        // a save or a change.
        this.hasChanged = value;
        this.OnPropertyChanged(nameof(this.HasChanged));
        this.OnPropertyChanged(nameof(this.Name));
        this.OnPropertyChanged(nameof(this.Address));
      }
    }

    /// <summary>
    /// Gets or sets the current state of this item.
    /// </summary>
    public DTMStateEnum ItemState
    {
      get => this.itemState;

      set
      {
        this.itemState = value;
        this.OnPropertyChanged(nameof(this.ItemState));
        this.OnPropertyChanged(nameof(this.IsBusy));
        this.OnPropertyChanged(nameof(this.IsOnline));
        this.OnPropertyChanged(nameof(this.IsOffline));
        this.OnPropertyChanged(nameof(this.ReadyForCommunication));

        // Every state change rebuilds the command groups, except in the closed states handled in
        // LoadCommands.
        this.LoadCommands();
      }
    }
    #endregion

    #region Methods

    /// <summary>
    /// Returns a <see cref="System.String" /> that represents this instance.
    /// </summary>
    /// <returns>
    /// A <see cref="System.String" /> that represents this instance.
    /// </returns>
    public override string ToString()
    {
      return this.Description;
    }

    /// <summary>
    /// Gets the channel ID for the device.
    /// </summary>
    /// <param name="typeInfoProvider">the type info.</param>
    /// <returns>The channel ID.</returns>
    public string GetChannelId(TypeInfoProvider typeInfoProvider)
    {
      string channelId = string.Empty;

      using (IDTMProxy dtmProxy = this.ListItem.OpenDTM())
      {
        BusCategory[] requiredProtocols = typeInfoProvider.RequiredProtocols;
        // When the DTM has no channel compatible with the required protocols, the result stays
        // empty and AvailableChannels is not refreshed.
        if (dtmProxy.GetCompatibleChannels(requiredProtocols).Any())
        {
          channelId = this.GetChannelId(dtmProxy, requiredProtocols);
        }
      }

      return channelId;
    }

    /// <summary>
    /// Executes the default function of the DTM.
    /// </summary>
    public void ExecuteDefaultFunction()
    {
      // Nothing starts while a long operation is already running, or when the DTM is not installed
      // in the catalog.
      if (!this.ValidateItemInCatalog() || LongOperation.IsRunning)
      {
        return;
      }

      LongOperationProvider.Update(this, true, LongOperationWaiter.OpenDtmUiGuid, Resources.LongOperation_OpeningInterface, 50, true);
      AsyncProvider.Run(this.ExecuteDefaultFunctionAsync);
    }

    /// <summary>
    /// Connects this item.
    /// </summary>
    public void Connect()
    {
      // Connecting is skipped if the item is busy, online or already ready for communication.
      if (!this.ValidateItemInCatalog() || LongOperation.IsRunning || this.IsBusy || this.IsOnline || this.ReadyForCommunication)
      {
        return;
      }

      LongOperationProvider.Update(this, true, LongOperationWaiter.ConnectGuid, Resources.LongOperation_Connecting);
      AsyncProvider.Run(this.ConnectAsync);
    }

    /// <summary>
    /// Disconnects this item.
    /// </summary>
    public void Disconnect()
    {
      // Disconnecting is skipped when the item is already offline.
      if (!this.ValidateItemInCatalog() || LongOperation.IsRunning || this.IsOffline)
      {
        return;
      }

      LongOperationProvider.Update(this, true, LongOperationWaiter.DisconnectGuid, Resources.LongOperation_Disconnecting);
      AsyncProvider.Run(this.DisconnectAsync);
    }

    /// <summary>
    /// Uploads the parameters.
    /// </summary>
    public void Upload()
    {
      if (!this.ValidateUploadDownload(LongOperationWaiter.UploadGuid, DeviceOperation.Upload))
      {
        return;
      }

      LongOperationProvider.Update(this, true, LongOperationWaiter.UploadGuid, LongOperation.GetStartingOperation(DeviceOperation.Upload));
      AsyncProvider.Run(this.UploadAsync);
    }

    /// <summary>
    /// Downloads the parameters.
    /// </summary>
    public void Download()
    {
      if (!this.ValidateUploadDownload(LongOperationWaiter.DownloadGuid, DeviceOperation.Download))
      {
        return;
      }

      LongOperationProvider.Update(this, true, LongOperationWaiter.DownloadGuid, LongOperation.GetStartingOperation(DeviceOperation.Download));
      AsyncProvider.Run(this.DownloadAsync);
    }

    /// <summary>
    /// Determines whether a specified <see cref="CatalogEntry"/> can be added as child of this item.
    /// </summary>
    /// <param name="catalogEntry">The entry to evaluate.</param>
    /// <param name="supportedByEnvironment">Available items that can be installed, based on the running environment.</param>
    /// <returns><c>true</c> if the specified <see cref="CatalogEntry"/> can be added; otherwise, <c>false</c>.</returns>
    public bool CanAddChild(CatalogEntry catalogEntry, IEnumerable<CatalogEntry> supportedByEnvironment)
    {
      // Devices and modules never accept children. The environment node accepts only entries
      // supported by the running environment. Any other item accepts an entry if it supports at
      // least one of the protocols the entry requires.
      if (this.IsInstrument)
      {
        return false;
      }

      return this.IsEnvironmentNode
        ? supportedByEnvironment.Contains(catalogEntry)
        : this.SupportsAnyProtocol(catalogEntry);
    }

    /// <summary>
    /// Resets the <see cref="CommandsGroup"/> instances selection state, except for a specified
    /// group that must remain selected.
    /// </summary>
    /// <param name="selectedGroup">The selected <see cref="CommandsGroup"/> that must remain selected.</param>
    public void ResetCommandsStates(CommandsGroup selectedGroup)
    {
      foreach (CommandsGroup group in this.CommandsGroups)
      {
        // Every group except the given one is deselected. The given group keeps whatever selection
        // state it already had.
        if (!group.Equals(selectedGroup))
        {
          group.IsSelected = false;
        }
      }
    }
    #endregion

    // NetworkTopology is allowed to modify and access internal properties
    #region Internal members

    internal bool ValidateItemInCatalog()
    {
      if (!this.IsInCatalog)
      {
        MessageProvider.Report(this, this, Resources.Shared_DeviceMessage, Resources.Shared_ExecutionBlockedDtmIsNotInCatalog, string.Empty, MessageBoxImage.Hand, MessageBoxButton.OK);
        return false;
      }

      return true;
    }

    internal void LoadOperations()
    {
      try
      {
        using (IDTMProxy dtmProxy = this.ListItem.OpenDTM())
        {
          // Whether Upload and Download are offered depends on the transfer direction the DTM
          // reports. BothDirections enables both of them.
          bool uploadAndDownload = dtmProxy.SupportedOnlineTransfer == SupportedTransfer.BothDirections;
          bool canUpload = uploadAndDownload || dtmProxy.SupportedOnlineTransfer == SupportedTransfer.Upload;
          bool canDownload = uploadAndDownload || dtmProxy.SupportedOnlineTransfer == SupportedTransfer.Download;

          if (canUpload)
          {
            this.Operations.Add(DeviceOperation.Upload, this.Upload);
          }

          if (canDownload)
          {
            this.Operations.Add(DeviceOperation.Download, this.Download);
          }
        }

        // Connect and Disconnect are added only after the DTM was opened without error, so a DTM
        // that fails to open gets no operations.
        this.Operations.Add(DeviceOperation.Connect, this.Connect);
        this.Operations.Add(DeviceOperation.Disconnect, this.Disconnect);
      }
      catch (DTMException)
      {
        // A failure part way through could leave only some entries added. Clearing them all means
        // the item offers no operations at all rather than a partial set.
        this.Operations.Clear();
      }
    }

    internal void LoadCommands()
    {
      // This relies on the order of DTMStateEnum. NotOpen and the state right after it count as
      // closed, and once groups exist in a closed state they are not reloaded. In any other state
      // the groups are rebuilt on every call, which includes every ItemState change.
      if (this.ItemState <= DTMStateEnum.DTMStateNotOpen + 1 && this.CommandsGroups.Any())
      {
        return;
      }

      try
      {
        using (IDTMProxy dtmProxy = this.ListItem.OpenDTM())
        {
          // The collection is replaced rather than refilled, so bindings only see the new groups
          // through the notification raised at the end.
          this.CommandsGroups = new ObservableCollection<CommandsGroup>(DeviceCommands.Load(this, dtmProxy));
        }
      }
      catch (DTMException)
      {
        // If opening the DTM or loading its commands fails, the item is left with no command
        // groups. The notification below still runs, so the UI shows the empty list.
        this.CommandsGroups.Clear();
      }

      this.OnPropertyChanged(nameof(this.CommandsGroups));
    }

    internal DeviceRemovePermission GetPermission(bool validatedByTopology)
    {
      if (!validatedByTopology)
      {
        // This relies on the order of DTMStateEnum. Every state from Ready4Comm through Online
        // counts as connected.
        if (this.ItemState >= DTMStateEnum.DTMStateReady4Comm && this.ItemState <= DTMStateEnum.DTMStateOnline)
        {
          return DeviceRemovePermission.BlockedWhileConnected;
        }

        // Without topology validation, removal is never Allowed. Only the reason for the block
        // changes.
        return this.ItemState == DTMStateEnum.DTMStateOnlineDataTransfer
            ? DeviceRemovePermission.BlockedWhileBusy
            : DeviceRemovePermission.BlockedUnspecified;
      }

      // An item whose DTM is not open cannot have its UI open, so the proxy is not opened in that
      // case.
      if (this.ListItem.DTMState != DTMStateEnum.DTMStateNotOpen)
      {
        try
        {
          using (IDTMProxy dtmProxy = this.ListItem.OpenDTM())
          {
            if (dtmProxy.IsGUIOpened)
            {
              return DeviceRemovePermission.BlockedWhileUIOpen;
            }
          }
        }
        catch (DTMNotInstalledException)
        {
          return DeviceRemovePermission.BlockedUnspecified;
        }
      }

      // Removal is also blocked while a long operation is running for this item, even when no UI
      // is open.
      return LongOperation.IsRunning
          ? DeviceRemovePermission.BlockedUnspecified
          : DeviceRemovePermission.Allowed;
    }

    /// <summary>
    /// Checks recursively if this item contains another item that matches the specified channel,
    /// address and <see cref="CatalogEntry" />.
    /// </summary>
    /// <param name="searchedChannel">The channel reference to match.</param>
    /// <param name="searchedAddress">The address to match.</param>
    /// <param name="searchedProtocol">The protocol to match.</param>
    /// <param name="catalogEntry">The <see cref="CatalogEntry" /> for the sought item.</param>
    /// <returns>
    ///   <c>true</c> if it contains the sought item; otherwise, <c>false</c>.
    /// </returns>
    internal bool ContainsChild(string searchedChannel, string searchedAddress, string searchedProtocol, CatalogEntry catalogEntry)
    {
      TypeInfoProvider typeInfoProvider = TypeInfoProvider.Create(catalogEntry.OriginalData);

      // A child matches only if its channel, its address and its full DTM type all match. A child
      // with no channel or no address never matches. The scan reports channel ids, so the child's
      // channel id is compared, not its label.
      return this.Children.Where(
              item => searchedChannel.Equals(item.NodeItem.GetCommChannelID(this.ListItem.DTMID), StringComparison.CurrentCulture)
                      && searchedAddress.Equals(item.Address, StringComparison.CurrentCulture)
                      && ItemTypeMatches(item.ListItem.DTMTypeInfo)).Any();

      // The protocol check looks at the protocols required by the searched entry. The other checks
      // compare that entry's type info field by field with the child's type; strings are compared
      // ignoring case.
      bool ItemTypeMatches(TypeInfoProvider itemType)
        => typeInfoProvider.RequiredProtocols.Any(protocol => protocol.ProtocolName.Equals(searchedProtocol, StringComparison.InvariantCultureIgnoreCase))
        && typeInfoProvider.Vendor.Equals(itemType.Vendor, StringComparison.InvariantCultureIgnoreCase)
        && typeInfoProvider.Name.Equals(itemType.Name, StringComparison.InvariantCultureIgnoreCase)
        && typeInfoProvider.Version.Equals(itemType.Version, StringComparison.InvariantCultureIgnoreCase)
        && typeInfoProvider.Date.Equals(itemType.Date, StringComparison.InvariantCultureIgnoreCase)
        && typeInfoProvider.Identifier.Equals(itemType.Identifier, StringComparison.InvariantCultureIgnoreCase)
        && typeInfoProvider.SupportedFDTVersion.Equals(itemType.SupportedFDTVersion)
        && typeInfoProvider.DTMType.Equals(itemType.DTMType);
    }
    #endregion

    #region Event Methods

    private static void OnChannelSelectionRequested(object sender, ChannelSelectionEventArgs e)
    {
      // The event is static, so one handler serves every item. The sender tells the handler which
      // item is asking.
      ChannelSelectionRequested?.Invoke(sender, e);
    }
    #endregion

    #region Helper Methods

    private string GetChannelId(IDTMProxy dtmProxy, BusCategory[] requiredProtocols)
    {
      string channelId = string.Empty;

      // The count is taken from all communication channels of the DTM, before the compatible ones
      // are filtered into AvailableChannels.
      int numberCommChannels = dtmProxy.CommChannels.Count();

      // The channel lookup runs on the UI thread because the selection event can show UI to the
      // user. channelId is captured by this local function, so the value returned below is
      // whatever it assigned.
      void Channels()
      {
        this.UpdateChannels(dtmProxy, requiredProtocols);

        // With one channel it is picked without asking. With more than one, the handler of
        // ChannelSelectionRequested chooses. If no handler sets SelectedChannel, the result is
        // null.
        if (numberCommChannels == 1)
        {
          channelId = dtmProxy.CommChannels[0].ChannelID;
        }
        else if (numberCommChannels > 1)
        {
          ChannelSelectionEventArgs eventArgs = new ChannelSelectionEventArgs();
          NetworkItem.OnChannelSelectionRequested(this, eventArgs);

          channelId = eventArgs.SelectedChannel?.Id;
        }
      }

      AsyncProvider.RunInUIThread(Channels);

      return channelId;
    }

    private void UpdateChannels(IDTMProxy dtmProxy, BusCategory[] requiredProtocols)
    {
      // The list is cleared and refilled each time, so it only reflects the most recent channel
      // query.
      this.AvailableChannels.Clear();
      foreach (ICommChannelProxy channel in dtmProxy.GetCompatibleChannels(requiredProtocols))
      {
        var dtmChannel = new DtmChannel(channel.ChannelLabel, channel.ChannelID, this.GetDtmsAssigned(channel));
        this.AvailableChannels.Add(dtmChannel);
      }
    }

    private string GetDtmsAssigned(ICommChannelProxy channel)
    {
      var assignedDevices = from children in this.Children
                            where children.Channel.Equals(channel.ChannelLabel, StringComparison.InvariantCulture)
                            select children.TypeName;

      // The names of the assigned types are joined in parentheses, for example "(TypeA, TypeB)".
      // With no assigned child the result is an empty string.
      return assignedDevices.Any() ? $"({string.Join(", ", assignedDevices)})"
                                    : string.Empty;
    }

    private bool ValidateUploadDownload(Guid operationId, DeviceOperation operation)
    {
      // If this item is already running the same operation, a second Upload or Download request
      // acts as a cancel request instead of starting a new transfer.
      bool isCurrentOperation = LongOperation.DeviceOperation == operation;
      bool isOtherOperationRunning = LongOperation.IsRunning && !isCurrentOperation;
      if (!this.ValidateItemInCatalog() || isOtherOperationRunning)
      {
        return false;
      }

      bool isOperationRunning = LongOperation.IsRunning && isCurrentOperation;
      // A progress of 0 means the transfer has not really started yet. At that point the user is
      // told to wait, and nothing is cancelled.
      bool hasOperationStarted = LongOperation.Progress > 0;
      if (isOperationRunning && !hasOperationStarted)
      {
        MessageProvider.Report(this, this, Resources.Shared_WaitToCancel, Resources.Shared_CannotCancelWhileStarting, string.Empty, MessageBoxImage.Asterisk, MessageBoxButton.OK);
        return false;
      }

      if (isOperationRunning && hasOperationStarted)
      {
        LongOperationProvider.Update(this, true, operationId, LongOperation.GetCancelingOperation(operation));
        // The cancel runs in the background, and false is returned so the caller does not start a
        // new transfer.
        AsyncProvider.Run(() => this.CancelUploadDownloadAsync(operationId, operation));
        return false;
      }

      return true;
    }

    private void ExecuteDefaultFunctionAsync()
    {
      try
      {
        // The code waits for the context to become idle before opening the DTM. The default
        // function itself is then run on the UI thread because it opens the DTM's interface.
        AsyncProvider.WaitContextIdle();

        using (IDTMProxy dtmProxy = this.ListItem.OpenDTM())
        {
          AsyncProvider.RunInUIThread(() => dtmProxy.ExecuteDefaultFunction());
        }
      }
      catch (DTMNotInstalledException)
      {
        MessageProvider.Report(this, this, Resources.Shared_DeviceMessage, Resources.Shared_ExecutionFailedInternalDeviceError, string.Empty, MessageBoxImage.Hand, MessageBoxButton.OK);
      }
      catch (DTMException)
      {
        MessageProvider.Report(this, this, Resources.Shared_DeviceMessage, Resources.Shared_CannotOpenUI, string.Empty, MessageBoxImage.Hand, MessageBoxButton.OK);
      }
      finally
      {
        // The waiter is always cleared, whether the interface opened or an error was reported.
        LongOperationProvider.Update(this, false, LongOperationWaiter.OpenDtmUiGuid);
      }
    }

    private void ConnectAsync()
    {
      try
      {
        using (IDTMProxy dtmProxy = this.ListItem.OpenDTM())
        {
          dtmProxy.GoOnline(ConnectMode.NormalOnline);
        }
      }
      catch (DTMNotInstalledException)
      {
        MessageProvider.Report(this, this, Resources.Shared_ConnectionError, Resources.Shared_ExecutionFailedInternalDeviceError, string.Empty, MessageBoxImage.Hand, MessageBoxButton.OK);
      }
      catch (DTMOnlineRequestException)
      {
        MessageProvider.Report(this, this, Resources.Shared_ConnectionError, Resources.Shared_CannotConnectDevice, string.Empty, MessageBoxImage.Hand, MessageBoxButton.OK);
      }
      finally
      {
        LongOperationProvider.Update(this, false, LongOperationWaiter.ConnectGuid);
      }
    }

    private void DisconnectAsync()
    {
      // The proxy is declared outside the try, not in a using block, so that TryForceDisconnect
      // can reuse it after a failed normal disconnect. The finally block disposes it.
      IDTMProxy dtmProxy = null;

      void TryForceDisconnect()
      {
        MessageBoxResult forceDisconnect = MessageProvider.Report(
            this,
            this,
            Resources.NetworkItem_DisconnectionError,
            Resources.NetworkItem_CannotDisconnectDevice,
            string.Empty,
            MessageBoxImage.Hand,
            MessageBoxButton.YesNo);

        // A forced offline request is sent only if the user answers Yes. Otherwise the item stays
        // connected.
        if (forceDisconnect == MessageBoxResult.Yes)
        {
          dtmProxy.GoOffline(true);
        }
      }

      try
      {
        dtmProxy = this.ListItem.OpenDTM();
        dtmProxy.GoOffline(false);
      }
      catch (DTMNotInstalledException)
      {
        MessageProvider.Report(this, this, Resources.NetworkItem_DisconnectionError, Resources.Shared_ExecutionFailedInternalDeviceError, string.Empty, MessageBoxImage.Hand, MessageBoxButton.OK);
      }
      catch (DTMOfflineRequestException)
      {
        TryForceDisconnect();
      }
      finally
      {
        dtmProxy?.Dispose();
        LongOperationProvider.Update(this, false, LongOperationWaiter.DisconnectGuid);
      }
    }

    private void UploadAsync()
    {
      void HandleError(string title, string message)
      {
        MessageProvider.Report(
            this,
            this,
            title,
            message,
            string.Empty,
            MessageBoxImage.Hand,
            MessageBoxButton.OK);

        LongOperationProvider.Update(this, false, LongOperationWaiter.UploadGuid);
      }

      try
      {
        using (IDTMProxy dtmProxy = this.ListItem.OpenDTM())
        {
          dtmProxy.UploadParameters();
        }

        // After a successful upload the operation stays marked as running with progress 0; it is
        // not cleared here. Only the error path clears it.
        LongOperationProvider.Update(this, true, DeviceOperation.Upload, 0);

        this.LoadCommands();
      }
      catch (DTMNotInstalledException)
      {
        HandleError(Resources.NetworkItem_UploadingError, Resources.Shared_ExecutionFailedInternalDeviceError);
      }
      catch (DTMUploadParameterException)
      {
        HandleError(Resources.NetworkItem_UploadingError, Resources.NetworkItem_CannotUploadFromDevice);
      }
      catch (DTMOnlineRequestException)
      {
        HandleError(Resources.Shared_ConnectionError, Resources.Shared_CannotConnectDevice);
      }
      catch (InvalidOperationException)
      {
        HandleError(Resources.NetworkItem_UploadingError, Resources.NetworkItem_CannotUploadFromDevice);
      }
      catch (RuntimeFrameException)
      {
        HandleError(Resources.NetworkItem_UploadingError, Resources.NetworkItem_CannotUploadFromDevice);
      }
    }

    private void DownloadAsync()
    {
      void HandleError(string title, string message)
      {
        MessageProvider.Report(
            this,
            this,
            title,
            message,
            string.Empty,
            MessageBoxImage.Hand,
            MessageBoxButton.OK);

        LongOperationProvider.Update(this, false, LongOperationWaiter.DownloadGuid);
      }

      try
      {
        using (IDTMProxy dtmProxy = this.ListItem.OpenDTM())
        {
          dtmProxy.DownloadParameters();
        }

        // After a successful download the operation stays marked as running with progress 0; it is
        // not cleared here. Only the error path clears it.
        LongOperationProvider.Update(this, true, DeviceOperation.Download, 0);

        this.LoadCommands();
      }
      catch (DTMNotInstalledException)
      {
        HandleError(Resources.NetworkItem_DownloadingError, Resources.Shared_ExecutionFailedInternalDeviceError);
      }
      catch (DTMDownloadParameterException)
      {
        HandleError(Resources.NetworkItem_DownloadingError, Resources.NetworkItem_CannotDownloadToDevice);
      }
      catch (DTMOnlineRequestException)
      {
        HandleError(Resources.Shared_ConnectionError, Resources.Shared_CannotConnectDevice);
      }
      catch (InvalidOperationException)
      {
        HandleError(Resources.NetworkItem_DownloadingError, Resources.NetworkItem_CannotDownloadToDevice);
      }
      catch (RuntimeFrameException)
      {
        HandleError(Resources.NetworkItem_DownloadingError, Resources.NetworkItem_CannotDownloadToDevice);
      }
    }

    private void CancelUploadDownloadAsync(Guid operationId, DeviceOperation operation)
    {
      void HandleError(string title, string message)
      {
        MessageProvider.Report(
            this,
            this,
            title,
            message,
            string.Empty,
            MessageBoxImage.Hand,
            MessageBoxButton.OK);

        // A failed cancel does not end the operation. The operation stays marked as running with
        // progress 0, so it can still be cancelled or tracked.
        LongOperationProvider.Update(this, true, operation, 0);
      }

      try
      {
        bool cancelSuccess = false;

        using (IDTMProxy dtmProxy = this.ListItem.OpenDTM())
        {
          cancelSuccess = dtmProxy.CancelOperation();
        }

        if (cancelSuccess)
        {
          // Only a successful cancel clears the long operation. The commands are then reloaded for
          // the new state.
          LongOperationProvider.Update(this, false, operationId);

          this.LoadCommands();
        }
        else
        {
          HandleError(Resources.Shared_CancelingError, Resources.NetworkItem_CannotCancelForSelectedDevice);
        }
      }
      catch (DTMNotInstalledException)
      {
        HandleError(Resources.Shared_CancelingError, Resources.Shared_ExecutionFailedInternalDeviceError);
      }
      catch (InvalidOperationException)
      {
        HandleError(Resources.Shared_CancelingError, Resources.NetworkItem_CannotCancelNoOperationActive);
      }
      catch (RuntimeFrameException)
      {
        HandleError(Resources.Shared_CancelingError, Resources.NetworkItem_CannotCancelForSelectedDevice);
      }
    }

    private bool SupportsAnyProtocol(CatalogEntry catalogEntry)
    {
      // True as soon as one protocol id supported by this item equals one protocol id required by
      // the entry.
      return (from supported in this.ListItem.DTMTypeInfo.SupportedProtocols
              from required in catalogEntry.OriginalData.RequiredProtocols
              where supported.ProtocolId == required.ProtocolId
              select required).Any();
    }
    #endregion
  }
}
