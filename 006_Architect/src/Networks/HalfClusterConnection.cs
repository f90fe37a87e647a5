namespace Architect.Networks
{
	using System;
	using System.Collections.Generic;
	using System.Linq;
	using System.Runtime.Serialization;
	using System.Windows.Media;
	using Architect.ArchitectureLevels;
	using Architect.ArchitectureLevels.DeviceComponents;
	using Architect.BaseObjects;
	using Architect.Enums;
	using Architect.Properties;

	/// <summary>
	/// Holds all the information about the communication of two high available devices
	/// </summary>
	[DataContract]
	[KnownType(typeof(HalfClusterConnection))]
	public class HalfClusterConnection : BaseHalfClusterConnection
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="HalfClusterConnection"/> class.
		/// </summary>
		/// <param name="redundantIdentification">The redundant identification</param>
		public HalfClusterConnection(RedundantIdentification redundantIdentification)
		{
			this.RedundantIdentification = redundantIdentification;
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="HalfClusterConnection"/> class.
		/// It is used for deserialization. As an alternative, set up existing reference betwen parent device and parent module using <see cref="CommonNetworkBuilder.SetAllHalfClusterRedundancyReferences"/>
		/// </summary>
		/// <param name="parentDevice">The parent device.</param>
		/// <param name="parentModule">The parent module</param>
		/// <param name="redundantIdentification">The redundant identification</param>
		public HalfClusterConnection(ArchitectureLevelDevice parentDevice, PlcModule parentModule, RedundantIdentification redundantIdentification)
			: base(parentDevice)
		{
			this.ParentModuleId = parentModule.Id;
			this.RedundantIdentification = redundantIdentification;
		}

		/// <summary>
		/// Gets or sets the redundant identification.
		/// </summary>
		/// <value>
		/// The redundant identification.
		/// </value>
		[DataMember]
		public RedundantIdentification RedundantIdentification { get; set; }

		/// <summary>
		/// Gets or sets the parent module identifier.
		/// </summary>
		/// <value>
		/// The parent module identifier.
		/// </value>
		[DataMember]
		public Guid ParentModuleId { get; set; }

		/// <summary>
		/// Gets the parent module.
		/// ParentDevice have to be set up, otherwise the connection to the modular device won't be established.
		/// </summary>
		public PlcModule ParentModule
		{
			get
			{
				if (ParentDevice == null)
				{
					// Rebuilds the references for all half clusters when this one has none yet, so
					// ParentDevice may be set afterwards.
					CommonNetworkBuilder.SetAllHalfClusterRedundancyReferences();
				}

				// Throws if ParentDevice is still null or not a ModularDevice; yields null when no
				// module has ParentModuleId.
				return ((ModularDevice)ParentDevice).Modules.Where(module => module.Id == this.ParentModuleId).FirstOrDefault();
			}
		}

		/// <summary>
		/// Gets the name of the half cluster connection to show on the forms
		/// </summary>
		public string Name
		{
			get
			{
				if (ParentDevice == null)
				{
					CommonNetworkBuilder.SetAllHalfClusterRedundancyReferences();
				}

				ModularDevice modularDevice = ParentDevice as ModularDevice;
				// Returns empty instead of throwing when the device or module cannot be resolved.
				if (ParentDevice != null && ParentModule != null && modularDevice != null)
				{
					return string.Join(".", this.ParentDevice.Name, this.ParentModule.Name);
				}

				return string.Empty;
			}
		}

		/// <summary>
		/// Gets the brush that needs to be used by the linking point to represent this instance.
		/// </summary>
		public override Brush LinkingPointBrush => NetworkDrawing.NetworkBrushes[NetworkType.LogicalRedundancyModuleLink];

		/// <summary>
		/// Gets the short description of the network.
		/// Bolded line represent host device. In case of network, there is no host element, therefore it is empty.
		/// </summary>
		public override string ShortDescription
		{
			get
			{
				string shortDescription = string.Empty;
				// An empty Name means the references could not be resolved, so nothing is shown.
				if (!string.IsNullOrEmpty(Name))
				{
					shortDescription = string.Join(Environment.NewLine, ParentDevice.Name, Name);
				}

				return shortDescription;
			}
		}

		/// <summary>
		/// Add the redundancy module cable to the list of materials.
		/// </summary>
		/// <param name="products">The product list to process.</param>
		public override void ProcessListMaterials(List<Product> products)
		{
			// Each half cluster connection adds one redundancy module cable.
			BillMaterialsHelper.ProcessMaterial(products, "AL2319", "Redundancy Module Cable", 1);
		}
	}
}
