using Architect.BaseObjects;
using Architect.BaseObjects.Library;
using Architect.Devdesc;
using Architect.Enums;
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Runtime.Serialization;

namespace Architect.ArchitectureLevels.DeviceComponents
{
	/// <summary>
	/// This class is intended to define a Ponto Module inside an architecture level.
	/// </summary>
	[DataContract]
	[KnownType(typeof(PontoPlcModule))]
	public class PontoPlcModule : PlcModule
	{
		/// <summary>
		/// Creates an instance of PontoPlcModule.
		/// </summary>
		public PontoPlcModule()
			: base()
		{
			// Starts empty so CreatePontoModulesBases can add to it without a null check.
			this.CompatiblePontoBases = new Dictionary<string, EnumerableField>();
		}

		/// <summary>
		/// Creates an instance of PontoPlcModule.
		/// </summary>
		public PontoPlcModule(Guid id, string name, string deviceIdentificationId, int rackNumber, int rackSlot, int numberOfSlots, LocalizedString description, IList<int> hardwareCategories, int currentConsumption, Guid family, string libraryCategory, ProductModel productModel, bool isRedundant)
			: base(id, name, deviceIdentificationId, rackNumber, rackSlot, numberOfSlots, description, hardwareCategories, currentConsumption, family, libraryCategory, productModel, isRedundant)
		{
			this.CompatiblePontoBases = new Dictionary<string, EnumerableField>();

			// A module in the PontoHead category is given rack slot -1 instead of the slot passed
			// in.
			if (this.HardwareCategories.Contains((int)HardwareCategory.PontoHead))
			{
				this.RackSlot = -1;
			}
		}

		/// <summary>
		/// Gets or sets the ponto base info of the module.
		/// </summary>
		[DataMember]
		public EnumerableField BaseInfo
		{
			get;
			set;
		}

		/// <summary>
		/// Gets or sets the Base selected for the device.
		/// </summary>
		[DataMember]
		public EnumerableField SelectedBase
		{
			get
			{
				EnumerableField compatibleBase;

				// Returns the entry held in CompatiblePontoBases that matches BaseInfo by name;
				// when none matches, an empty field is returned instead of null.
				if (this.BaseInfo != null && this.CompatiblePontoBases != null && this.CompatiblePontoBases.Any() && this.CompatiblePontoBases.TryGetValue(this.BaseInfo.Name, out compatibleBase))
				{
					return compatibleBase;
				}

				return new EnumerableField(string.Empty, string.Empty, null);
			}

			set
			{
				EnumerableField selectedBase = value;
				EnumerableField compatibleBase;

				// A base that is not among the compatible ones is ignored, so BaseInfo only ever
				// holds a listed base.
				if (this.CompatiblePontoBases != null && this.CompatiblePontoBases.Any() && this.CompatiblePontoBases.TryGetValue(selectedBase.Name, out compatibleBase))
				{
					this.BaseInfo = compatibleBase;
					// Loading a project keeps the saved flag; only a user change marks the module
					// as modified for integration.
					this.ModifiedForIntegration = ArchitectApplication.Instance.IsLoadingProject ? this.ModifiedForIntegration : true;
					this.OnPropertyChanged("SelectedBase");
				}
			}
		}

		/// <summary>
		/// Gets or sets the dictionary of compatibles PONTO Bases for the device where the key is the name of the base and the value it is self.
		/// </summary>
		[DataMember]
		[SuppressMessage("Microsoft.Usage", "CA2227:CollectionPropertiesShouldBeReadOnly", Justification = "The setter is required to correctly save/load of the property by the serializer.")]
		public IDictionary<string, EnumerableField> CompatiblePontoBases
		{
			get;
			set;
		}

		/// <summary>
		/// Creates the Bases associated to the PONTO module based upon the loaded library.
		/// </summary>
		/// <param name="moduleLibraryDevice">Library device for the PONTO module.</param>
		public void CreatePontoModulesBases(LibraryDevice moduleLibraryDevice)
		{
			// Only modules of the Ponto family get bases; for any other family the dictionary
			// stays empty.
			if (this.Family == DeviceCategories.PontoFamilyId)
			{
				var bases = DevdescManipulator.ParseProfibusBases(moduleLibraryDevice);
				foreach (EnumerableField profibusBase in bases)
				{
					// Add throws if a base name is already present, so calling this twice on one
					// module fails.
					this.CompatiblePontoBases.Add(profibusBase.Name, profibusBase);
				}

				if (this.CompatiblePontoBases.Any())
				{
					// The first parsed base becomes the default selection.
					this.BaseInfo = this.CompatiblePontoBases.Values.First();
					this.OnPropertyChanged("SelectedBase");
				}
			}
		}

		/// <summary>
		/// Adds the module to the list of materials and manages the bases associated.
		/// </summary>
		/// <param name="products">List of materials in the project.</param>
		public override void ProcessListMaterials(List<Product> products)
		{
			// Virtual modules add nothing to the bill of materials, neither the module nor its
			// base.
			if (!this.IsVirtual)
			{
				base.ProcessListMaterials(products);
				// One base is counted per module; with no base selected, the empty field's name
				// and description are passed on.
				BillMaterialsHelper.ProcessMaterial(products, this.SelectedBase.Name, this.SelectedBase.Description.DefaultValue, 1);
			}
		}
	}
}
