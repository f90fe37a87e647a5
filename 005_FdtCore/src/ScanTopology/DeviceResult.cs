namespace FdtCore.ScanTopology
{
    using FdtCore.Catalog;
    using FdtCore.Project;
    using OEMFDTContainer.Runtime;
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using FdtCore.Properties;

    /// <summary>
    /// Contains the whole tree of data available from the scanned object.
    /// </summary>
    public class DeviceResult : BaseObject
    {
        private bool hasUserInteracted;

        /// <summary>
        /// Initializes a new instance of the <see cref="DeviceResult"/> class.
        /// </summary>
        internal DeviceResult(string channel, NetworkItem scannedItem, ScanIdentificationInfo scanIdentificationInfo)
        {
            this.Channel = channel;
            this.ScannedItem = scannedItem;
            this.ScanIdentificationInfo = scanIdentificationInfo;
            this.Address = scanIdentificationInfo.BusAddress;
            this.Items = new List<ScanCatalogEntry>();
        }

        /// <summary>
        /// An event that clients can use to be notified of the
        /// change between selected element.
        /// </summary>
        public event EventHandler SelectedChanged;

        /// <summary>
        /// Gets the channel on which the device was scanned.
        /// </summary>
        public string Channel { get; }

        /// <summary>
        /// Gets the address of the current scan result.
        /// </summary>
        public string Address { get; }

        /// <summary>
        /// Gets or sets the option selected by the user in the scanning network.
        /// </summary>
        public CatalogEntry SelectedItem { get; set; }

        /// <summary>
        /// Gets the name of the selected catalog item.
        /// </summary>
        public string SelectedDescription
        {
            get
            {
                // Before any user action an empty selection means the device was not identified;
                // after one it means the user chose not to add it.
                string displayName = this.hasUserInteracted? Resources.ChannelResult_DoNotAdd : Resources.ChannelResult_DeviceNotIdentified;

                // A selected item's name always wins over the fallback text.
                return this.SelectedItem?.Name ?? displayName;
            }
        }

        /// <summary>
        /// Gets the name of the protocol to be scanned.
        /// </summary>
        public string ProtocolName
        {
            // The protocol is taken from the first candidate only, and is null when there are no
            // candidates.
            get { return this.Items.FirstOrDefault()?.RequiredProtocol; }
        }

        /// <summary>
        /// Gets all the options provided to the user from the catalog.
        /// </summary>
        public List<ScanCatalogEntry> Items { get; private set; }

        /// <summary>
        /// Gets the current status of the scanned result.
        /// </summary>
        public ResultStatus ResultStatus
        {
            get
            {
                // The exact-match count decides whether a selection can count as automatic:
                // exactly one match allows it, more than one needs the user.
                int exactMatchesCount = this.Items.Where(item => item.IsExactMatch).ToList().Count;

                // An automatic selection only counts when there is a single exact match; any
                // selection made by the user counts.
                if ((this.hasUserInteracted || exactMatchesCount == 1) && this.SelectedItem != null)
                {
                    return ResultStatus.DeviceSelected;
                }

                // Several exact matches with no user choice yet are reported even if one was
                // preselected.
                if (!this.hasUserInteracted && exactMatchesCount > 1)
                {
                    return ResultStatus.MultipleExactMatches;
                }

                // Clearing the selection after interacting means "do not add", which differs from
                // NotFound.
                if (this.hasUserInteracted && this.SelectedItem == null)
                {
                    return ResultStatus.DeviceUnselected;
                }

                return ResultStatus.NotFound;
            }
        }

        /// <summary>
        /// Gets a value indicating whether any of the elements are in the topology.
        /// </summary>
        public bool IsAnyItemInTopology
        {
            get
            {
                return this.Items.Where(item => this.IsInTopology(item)).Any();
            }
        }

        private ScanIdentificationInfo ScanIdentificationInfo { get; }

        private NetworkItem ScannedItem { get; }

        /// <summary>
        /// Verifies if an element is selected on the network.
        /// </summary>
        /// <param name="catalogEntry">The element to check.</param>
        /// <returns>Current result of the operation.</returns>
        public bool IsSelected(CatalogEntry catalogEntry)
        {
            // Equality is called on the argument, so passing null throws here.
            return catalogEntry.Equals(this.SelectedItem);
        }

        /// <summary>
        /// Updates the selected element in the Scan Topology tree.
        /// </summary>
        /// <param name="catalogEntry">Selected element in the grid.</param>
        public void UpdateSelected(CatalogEntry catalogEntry)
        {
            // This flag is set to true just after the user does some interaction. On any other case should be false.
            this.hasUserInteracted = true;
            // The selection must change before the notifications so that bindings read the new
            // values.
            this.SetSelected(catalogEntry);
            this.OnPropertyChanged(nameof(this.SelectedItem));
            this.OnPropertyChanged(nameof(this.SelectedDescription));
            this.OnPropertyChanged(nameof(this.ResultStatus));

            this.OnSelectedChanged();
        }

        internal void SetSelected(CatalogEntry catalogEntry)
        {
            // Selecting the item that is already selected toggles it off.
            this.SelectedItem = this.IsSelected(catalogEntry) ? null : catalogEntry;
        }

        internal void Filter(DtmsCatalog catalog)
        {
            this.Items = Fdt1ResultsHandler.Filter(catalog, this.ScanIdentificationInfo).ToList();

            ScanCatalogEntry selected = this.Items.FirstOrDefault();

            // Only an exact match at the head of the sorted list is preselected, and not if it is
            // already in the topology, so that no duplicate gets added.
            if (selected?.IsExactMatch == true && !this.IsInTopology(selected))
            {
                this.SetSelected(selected);
            }
        }

        internal bool IsInTopology(CatalogEntry catalogEntry)
        {
            // Uses ProtocolName, so this depends on Items having been filled by Filter first.
            return this.ScannedItem.ContainsChild(this.Channel, this.Address, this.ProtocolName, catalogEntry);
        }

        private void OnSelectedChanged()
        {
            this.SelectedChanged?.Invoke(this, EventArgs.Empty);
        }
    }
}
