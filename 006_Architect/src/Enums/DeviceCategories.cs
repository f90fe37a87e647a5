using System;
using System.Collections.Generic;

namespace Architect.Enums
{
	/// <summary>
	/// The values nest by their leading digits. For example, 41110 (digital input) sits under 41100
	/// (digital IO), which sits under 41000 (IO modules) and 40000 (modules).
	/// </summary>
	public static class DeviceCategories
	{
		#region Constants
		/// <summary>
		/// Modules Category.
		/// </summary>
		public const int ModulesCategory = 40000;
		/// <summary>
		/// io modules category.
		/// </summary>
		public const int IOModulesCategory = 41000;

		/// <summary>
		/// digital io category.
		/// </summary>
		public const int DigitalIOCategory = 41100;

		/// <summary>
		/// digital io input category.
		/// </summary>
		public const int DigitalIOInputCategory = 41110;

		/// <summary>
		/// digital io output category.
		/// </summary>
		public const int DigitalIOOutputCategory = 41120;

		/// <summary>
		/// digital io misc category.
		/// </summary>
		public const int DigitalIOMiscCategory = 41130;

		/// <summary>
		/// analog io category.
		/// </summary>
		public const int AnalogIOCategory = 41200;

		/// <summary>
		/// analog io input category.
		/// </summary>
		public const int AnalogIOInputCategory = 41210;

		/// <summary>
		/// analog io output category.
		/// </summary>
		public const int AnalogIOOutputCategory = 41220;

		/// <summary>
		/// analog io misc category.
		/// </summary>
		public const int AnalogIOMiscCategory = 41230;

		/// <summary>
		/// special modules category.
		/// </summary>
		public const int SpecialModulesCategory = 44000;

		/// <summary>
		/// CPU modules category.
		/// </summary>
		public const int CpuModulesCategory = 43000;

		/// <summary>
		/// Ethernet modules category.
		/// </summary>
		public const int EthernetModulesCategory = 45000;

		/// <summary>
		/// Power supply modules category.
		/// </summary>
		public const int PowerSupplyModulesCategory = 48000;

		/// <summary>
		/// profibus dp master.
		/// </summary>
		public const int DPMasterCategory = 32;

		/// <summary>
		/// profibus dp module.
		/// </summary>
		public const int DPModuleCategory = 36;

		/// <summary>
		/// profibus dp slave.
		/// </summary>
		public const int DPSlaveCategory = 33;

		/// <summary>
		/// profibus dp slave device.
		/// </summary>
		public const int DPSlaveDeviceCategory = 34;

		/// <summary>
		/// supervisory category.
		/// </summary>
		public const int SupervisoryCategory = 99999;

		/// <summary>
		/// ethernet connector category.
		/// </summary>
		public const int EthernetConnectorCategory = 60000;

		/// <summary>
		/// Redundancy connector category.
		/// </summary>
		public const int RedundancyConnectorCategory = (0xc000) | 16;

		/// <summary>
		/// Blue plant supervisory family id.
		/// </summary>
		public static readonly Guid BluePlantSupervisoryFamilyId =
			new Guid("{2EA2632A-D015-4E97-A883-3B654ED7364F}");

		/// <summary>
		/// Nexto Express family id.
		/// </summary>
		public static readonly Guid NextoExpressFamilyId = new Guid("{8cc68720-7732-45a9-bd62-cfff89649048}");

		/// <summary>
		/// Nexto family id.
		/// </summary>
		public static readonly Guid NextoFamilyId = new Guid("{c4273332-f5e3-4665-9771-265fd0cd912e}");

		/// <summary>
		/// JET family id.
		/// </summary>
		public static readonly Guid JetFamilyId = new Guid("{fd32f39a-3b1a-45d8-972f-2585dbcff00e}");

		/// <summary>
		/// Hadron family id.
		/// </summary>
		public static readonly Guid HadronFamilyId = new Guid("{98ccee5d-cf06-44b7-8ebc-5e2d71bcc3e2}");

		/// <summary>
		/// Ponto family id.
		/// </summary>
		public static readonly Guid PontoFamilyId = new Guid("{FB4CB30C-339C-408E-9528-9451BCD23B6A}");

		#endregion Constants

		/// <summary>
		/// Gets FamilyNames.
		/// </summary>
		public static IDictionary<Guid, string> FamilyNames => new Dictionary<Guid, string>
		{
			{ BluePlantSupervisoryFamilyId, "BluePlant" },
			{ NextoExpressFamilyId, "Nexto Express" },
			{ NextoFamilyId, "Nexto" },
			{ JetFamilyId, "Nexto Jet" },
			{ HadronFamilyId, "Hadron Xtorm" }
		};

		/// <summary>
		/// Gets DefaultHardwareCategoriesForCPUs.
		/// </summary>
		public static IList<int> DefaultHardwareCategoriesForCpus => new List<int>
		{
			PowerSupplyModulesCategory,
			CpuModulesCategory
		};
	}
}
