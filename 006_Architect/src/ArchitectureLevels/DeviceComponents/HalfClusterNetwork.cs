namespace Architect.ArchitectureLevels.DeviceComponents
{
	using System;
	using System.Collections.Generic;
	using System.Diagnostics.CodeAnalysis;
	using System.Globalization;
	using System.Linq;
	using System.Runtime.Serialization;
	using Architect.BaseObjects;
	using Architect.BaseObjects.Library;
	using Architect.BaseObjects.TcpNetwork;
	using Architect.Enums;
	using Architect.Networks;

	/// <summary>
	/// Represents a PLC-to-PLC subnetwork using an Ethernet cluster.
	/// </summary>
	[DataContract]
	[KnownType(typeof(HalfClusterNetwork))]
	public class HalfClusterNetwork : Network
	{
		private LinkingPoint redundantLinkingPoint;
		private VerifiableIPValue nonActivePlcAIPAddress;
		private VerifiableIPValue activePlcBIPAddress;
		private VerifiableIPValue nonActivePlcBIPAddress;
		private EnumerableField ipAddressingMethod;

		/// <summary>
		/// Initializes a new instance of the <see cref="HalfClusterNetwork"/> class.
		/// </summary>
		/// <param name="clusterIPAddressingMethods">Cluster addressing methods</param>
		/// <param name="defaultIPAddressing">Default IP addressing method</param>
		/// <param name="activePlcAIPAddress">Active PLC A IP Address.</param>
		/// <param name="nonActivePlcAIPAddress">Non-Active PLC A IP Address.</param>
		/// <param name="activePlcBIPAddress">Active PLC B IP Address.</param>
		/// <param name="nonActivePlcBIPAddress">Non-Active PLC B IP Address.</param>
		/// <param name="subnetworkMask">Subnetwork mask.</param>
		/// <param name="gatewayAddress">Gateway address.</param>
		/// <param name="name">The name of the subnetwork.</param>
		/// <param name="hardwareCategories">Hardware categories that can work in this connection.</param>
		public HalfClusterNetwork(IList<EnumerableField> clusterIPAddressingMethods, string defaultIPAddressing, string activePlcAIPAddress, string nonActivePlcAIPAddress, string activePlcBIPAddress, string nonActivePlcBIPAddress, string subnetworkMask, string gatewayAddress, string name, IList<int> hardwareCategories)
			: base(false, false, activePlcAIPAddress, subnetworkMask, gatewayAddress, name, hardwareCategories)
		{
			// The base constructor stores the active PLC A address as IPAddress, so only the other
			// three addresses are assigned here; reading each getter first creates the value and
			// hooks its change handler.
			this.NonActivePlcAIPAddress.Value = nonActivePlcAIPAddress;
			this.ActivePlcBIPAddress.Value = activePlcBIPAddress;
			this.NonActivePlcBIPAddress.Value = nonActivePlcBIPAddress;
			this.ClusterIPAddressingMethods = new Dictionary<string, EnumerableField>();
			foreach (EnumerableField method in clusterIPAddressingMethods)
			{
				// Dictionary.Add throws on a duplicate method name, so the supplied methods must
				// have unique names.
				this.ClusterIPAddressingMethods.Add(method.Name, method);
			}

			// An unknown or missing default leaves no method selected, and IPAddressingMethod then
			// returns an empty field that falls into the default case of every switch.
			if (this.ClusterIPAddressingMethods.ContainsKey(defaultIPAddressing))
			{
				this.IPAddressingMethod = this.ClusterIPAddressingMethods[defaultIPAddressing];
			}
		}

		/// <summary>
		/// Gets or sets linking point for the redundant link system.
		/// </summary>
		public LinkingPoint RedundantLinkingPoint
		{
			get
			{
				// Created on first read so the property never returns null.
				if (this.redundantLinkingPoint == null)
				{
					this.redundantLinkingPoint = new LinkingPoint();
				}

				return this.redundantLinkingPoint;
			}

			set
			{
				this.redundantLinkingPoint = value;
			}
		}

		/// <summary>
		/// Gets the list of verifiable IP addresses from a given module or subnetwork.
		/// </summary>
		public override IEnumerable<VerifiableIPValue> VerifiableIPAddresses
		{
			get
			{
				List<VerifiableIPValue> addresses = new List<VerifiableIPValue>();

				// The method decides which addresses are checked: FIXED uses one address per PLC,
				// EXCHANGE uses an active and a non-active address, MULTIPLE uses all four, and
				// any other name uses the active address plus the non-active address of each PLC.
				switch (this.IPAddressingMethod.Name)
				{
					case "FIXED":
						addresses.Add(this.IPAddress);
						addresses.Add(this.ActivePlcBIPAddress);
						break;
					case "EXCHANGE":
						addresses.Add(this.IPAddress);
						addresses.Add(this.NonActivePlcAIPAddress);
						break;
					case "MULTIPLE":
						addresses.Add(this.IPAddress);
						addresses.Add(this.NonActivePlcAIPAddress);
						addresses.Add(this.ActivePlcBIPAddress);
						addresses.Add(this.NonActivePlcBIPAddress);
						break;
					default:
						addresses.Add(this.IPAddress);
						addresses.Add(this.NonActivePlcAIPAddress);
						addresses.Add(this.NonActivePlcBIPAddress);
						break;
				}

				// Mask and gateway are verified under every addressing method.
				addresses.Add(this.SubnetworkMask);
				addresses.Add(this.GatewayAddress);

				return addresses;
			}
		}

		/// <summary>
		/// Gets or sets the IP address of the non-active PLC A.
		/// </summary>
		[DataMember]
		public VerifiableIPValue NonActivePlcAIPAddress
		{
			get
			{
				// Lazily creating the value subscribes the change handler once and renames the
				// fields, so a fresh instance already carries a display name.
				if (this.nonActivePlcAIPAddress == null)
				{
					this.nonActivePlcAIPAddress = new VerifiableIPValue();
					this.nonActivePlcAIPAddress.ValueChanged += this.NonActivePlcAIPAddress_ValueChanged;
					this.SetIPFieldsNames();
				}

				return this.nonActivePlcAIPAddress;
			}

			set
			{
				// A new value only replaces the old one when it differs; the old instance keeps
				// its subscription, and a null value here throws when the handler is attached.
				if (this.nonActivePlcAIPAddress == null || !this.nonActivePlcAIPAddress.Equals(value))
				{
					this.nonActivePlcAIPAddress = value;
					this.nonActivePlcAIPAddress.ValueChanged += this.NonActivePlcAIPAddress_ValueChanged;
					this.SetIPFieldsNames();
					this.OnPropertyChanged("NonActivePlcAIPAddress");
				}
			}
		}

		/// <summary>
		/// Gets or sets the IP address of the active PLC B.
		/// </summary>
		[DataMember]
		public VerifiableIPValue ActivePlcBIPAddress
		{
			get
			{
				if (this.activePlcBIPAddress == null)
				{
					this.activePlcBIPAddress = new VerifiableIPValue();
					this.activePlcBIPAddress.ValueChanged += this.ActivePlcBIPAddress_ValueChanged;
					this.SetIPFieldsNames();
				}

				return this.activePlcBIPAddress;
			}

			set
			{
				if (this.activePlcBIPAddress == null || !this.activePlcBIPAddress.Equals(value))
				{
					this.activePlcBIPAddress = value;
					this.activePlcBIPAddress.ValueChanged += this.ActivePlcBIPAddress_ValueChanged;
					this.SetIPFieldsNames();
					this.OnPropertyChanged("ActivePlcBIPAddress");
				}
			}
		}

		/// <summary>
		/// Gets or sets the IP address of the non-active PLC B.
		/// </summary>
		[DataMember]
		public VerifiableIPValue NonActivePlcBIPAddress
		{
			get
			{
				if (this.nonActivePlcBIPAddress == null)
				{
					this.nonActivePlcBIPAddress = new VerifiableIPValue();
					this.nonActivePlcBIPAddress.ValueChanged += this.NonActivePlcBIPAddress_ValueChanged;
					this.SetIPFieldsNames();
				}

				return this.nonActivePlcBIPAddress;
			}

			set
			{
				if (this.nonActivePlcBIPAddress == null || !this.nonActivePlcBIPAddress.Equals(value))
				{
					this.nonActivePlcBIPAddress = value;
					this.nonActivePlcBIPAddress.ValueChanged += this.NonActivePlcBIPAddress_ValueChanged;
					this.SetIPFieldsNames();
					this.OnPropertyChanged("NonActivePlcBIPAddress");
				}
			}
		}

		/// <summary>
		/// Gets the ordered collection of available IP addressing methods.
		/// </summary>
		public IList<EnumerableField> OrderedIPAddressingMethods
		{
			get
			{
				// Sorted by localized description, so the order follows the current UI language
				// rather than the dictionary order.
				return this.ClusterIPAddressingMethods.Values.OrderBy(method => method.Description.LocalizedOrDefault).ToList();
			}
		}

		/// <summary>
		/// Gets or sets the cluster IP addressing methods.
		/// </summary>
		[DataMember]
		[SuppressMessage("Microsoft.Usage", "CA2227:CollectionPropertiesShouldBeReadOnly", Justification = "The setter is required to correctly save/load of the property by the serializer.")]
		public IDictionary<string, EnumerableField> ClusterIPAddressingMethods
		{
			get;
			set;
		}

		/// <summary>
		/// Gets or sets the selected IP addressing method.
		/// </summary>
		[DataMember]
		public EnumerableField IPAddressingMethod
		{
			get
			{
				EnumerableField returnField;

				// The stored field is looked up again by name so callers always get the instance
				// held in ClusterIPAddressingMethods; when none matches, an empty field is
				// returned instead of null.
				if (this.ipAddressingMethod != null && this.ClusterIPAddressingMethods != null && this.ClusterIPAddressingMethods.Any() && this.ClusterIPAddressingMethods.TryGetValue(this.ipAddressingMethod.Name, out returnField))
				{
					return returnField;
				}

				return new EnumerableField(string.Empty, string.Empty, null);
			}

			set
			{
				EnumerableField field = value;
				EnumerableField returnField;

				// Names not present in ClusterIPAddressingMethods are ignored, so the selection
				// never points outside the available methods and no change is raised.
				if (this.ClusterIPAddressingMethods != null && this.ClusterIPAddressingMethods.Any() && this.ClusterIPAddressingMethods.TryGetValue(field.Name, out returnField))
				{
					this.ipAddressingMethod = returnField;
					this.SetIPFieldsNames();
					// Loading a project keeps the saved flag; only a user change marks the network
					// as modified for integration.
					this.ModifiedForIntegration = ArchitectApplication.Instance.IsLoadingProject ? this.ModifiedForIntegration : true;
					this.OnPropertyChanged("IPAddressingMethod");
					// The method decides which addresses are checked, so their list is read again.
					this.OnPropertyChanged("VerifiableIPAddresses");
				}
			}
		}

		/// <inheritdoc/>
		protected override void SetIPFieldsNames()
		{
			// The base class names the common fields first; the cases below then overwrite the
			// names that depend on the addressing method.
			base.SetIPFieldsNames();

			// Names are kept as they are only when every field is already named and the method is
			// SIMULTANEOUS; every other method is renamed on each call.
			if (!string.IsNullOrEmpty(this.IPAddress.Name) && !string.IsNullOrEmpty(this.SubnetworkMask.Name) && !string.IsNullOrEmpty(this.GatewayAddress.Name) && !string.IsNullOrEmpty(this.NonActivePlcAIPAddress.Name) && !string.IsNullOrEmpty(this.ActivePlcBIPAddress.Name) && !string.IsNullOrEmpty(this.NonActivePlcBIPAddress.Name) && this.IPAddressingMethod.Name == "SIMULTANEOUS")
			{
				return;
			}

			// Each case names exactly the addresses that VerifiableIPAddresses returns for the
			// same method, so the two switches must stay in step.
			switch (this.IPAddressingMethod.Name)
			{
				case "FIXED":
					this.IPAddress.Name = string.Format(CultureInfo.CurrentCulture, Properties.Resources.Shared_IPPlc, Properties.Resources.Shared_PlcA);
					this.ActivePlcBIPAddress.Name = string.Format(CultureInfo.CurrentCulture, Properties.Resources.Shared_IPPlc, Properties.Resources.Shared_PlcB);
					break;
				case "EXCHANGE":
					this.IPAddress.Name = string.Format(CultureInfo.CurrentCulture, Properties.Resources.Shared_IPPlusIdentifier, this.Name, Properties.Resources.Shared_Active);
					this.NonActivePlcAIPAddress.Name = string.Format(CultureInfo.CurrentCulture, Properties.Resources.Shared_IPPlusIdentifier, this.Name, Properties.Resources.Shared_NonActive);
					break;
				case "MULTIPLE":
					this.IPAddress.Name = string.Format(CultureInfo.CurrentCulture, Properties.Resources.Shared_IPPlcPlusIdentifier, Properties.Resources.Shared_PlcA, Properties.Resources.Shared_Active);
					this.NonActivePlcAIPAddress.Name = string.Format(CultureInfo.CurrentCulture, Properties.Resources.Shared_IPPlcPlusIdentifier, Properties.Resources.Shared_PlcA, Properties.Resources.Shared_NonActive);
					this.ActivePlcBIPAddress.Name = string.Format(CultureInfo.CurrentCulture, Properties.Resources.Shared_IPPlcPlusIdentifier, Properties.Resources.Shared_PlcB, Properties.Resources.Shared_Active);
					this.NonActivePlcBIPAddress.Name = string.Format(CultureInfo.CurrentCulture, Properties.Resources.Shared_IPPlcPlusIdentifier, Properties.Resources.Shared_PlcB, Properties.Resources.Shared_NonActive);
					break;
				default:
					this.IPAddress.Name = string.Format(CultureInfo.CurrentCulture, Properties.Resources.Shared_IPPlusIdentifier, this.Name, Properties.Resources.Shared_Active);
					this.NonActivePlcAIPAddress.Name = string.Format(CultureInfo.CurrentCulture, Properties.Resources.Shared_IPPlc, Properties.Resources.Shared_PlcA);
					this.NonActivePlcBIPAddress.Name = string.Format(CultureInfo.CurrentCulture, Properties.Resources.Shared_IPPlc, Properties.Resources.Shared_PlcB);
					break;
			}
		}

		/// <summary>
		/// Notifies the subscribers the non-active PLC A IP has been updated.
		/// </summary>
		/// <param name="sender">The sender of the event.</param>
		/// <param name="e">The event arguments.</param>
		private void NonActivePlcAIPAddress_ValueChanged(object sender, EventArgs e)
		{
			this.NotifyIPAddressUpdated("NonActivePlcAIPAddress");
		}

		/// <summary>
		/// Notifies the subscribers the active PLC B IP has been updated.
		/// </summary>
		/// <param name="sender">The sender of the event.</param>
		/// <param name="e">The event arguments.</param>
		private void ActivePlcBIPAddress_ValueChanged(object sender, EventArgs e)
		{
			this.NotifyIPAddressUpdated("ActivePlcBIPAddress");
		}

		/// <summary>
		/// Notifies the subscribers the non-active PLC B IP has been updated.
		/// </summary>
		/// <param name="sender">The sender of the event.</param>
		/// <param name="e">The event arguments.</param>
		private void NonActivePlcBIPAddress_ValueChanged(object sender, EventArgs e)
		{
			this.NotifyIPAddressUpdated("NonActivePlcBIPAddress");
		}
	}
}
