namespace Architect.Networks
{
	using System.Collections.Generic;
	using System.Linq;
	using System.Runtime.Serialization;
	using Architect.ArchitectureLevels;
	using Architect.ArchitectureLevels.DeviceComponents;
	using Architect.Enums;
	using Architect.Properties;

	/// <summary>
	/// Represent the ProfiBus connection for modular devices.
	/// </summary>
	[DataContract]
	[KnownType(typeof(RedundantProfibusConnection))]
	public class RedundantProfibusConnection : ProfibusConnection
	{
		/// <summary>
		/// The linking point for the redundant half cluster.
		/// </summary>
		private LinkingPoint redundantLinkingPoint;

		/// <summary>
		/// Initializes a new instance of the <see cref="RedundantProfibusConnection"/> class.
		/// </summary>
		public RedundantProfibusConnection()
		{
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="RedundantProfibusConnection"/> class.
		/// </summary>
		/// <param name="parentDevice">The parent device.</param>
		/// <param name="parentModule">The parent module</param>
		/// <param name="profibusType">The profibus type</param>
		public RedundantProfibusConnection(ArchitectureLevelDevice parentDevice, PlcModule parentModule, ProfibusType profibusType)
			: base(parentDevice, parentModule, profibusType)
		{
		}

		/// <summary>
		/// Gets or sets the redundant linking point.
		/// </summary>
		public LinkingPoint RedundantLinkingPoint
		{
			get
			{
				// Created on first access so SetReferences and callers never see null, including
				// after deserialization, which skips the constructors.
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
		/// Sets up the connections's parent objects.
		/// </summary>
		public override void SetReferences(ArchitectureLevelDevice parentDevice)
		{
			// The base sets up the parent references first; ParentModule is used later when
			// materials are listed.
			base.SetReferences(parentDevice);

			// Redundant linking point settings.
			this.RedundantLinkingPoint.Level = parentDevice.Level;
			this.RedundantLinkingPoint.Alignment = LinkingPointAlignment.Bottom;
		}

		/// <summary>
		/// Method which returns a list of materials that are need for the redundant ProfiBus network.
		/// </summary>
		/// <param name="products">Bill of Materiales list.</param>
		public override void ProcessListMaterials(List<BaseObjects.Product> products)
		{
			base.ProcessListMaterials(products);

			// The extra cable and connector are added only when the module has at least one
			// connected device, on top of the materials added by the base.
			if (this.ParentModule.GetConnectedDevices().Any())
			{
				BaseObjects.BillMaterialsHelper.ProcessMaterial(products, "AL2303", "Segment XX m Custom PROFIBUS Cable", 1);
				BaseObjects.BillMaterialsHelper.ProcessMaterial(products, "AL2601", "PROFIBUS Derivator connector", 1);
			}
		}
	}
}
