/*
 * Presents one Profibus alarm virtual channel as a grid row. Tag and description are read-only
 * views of the channel's tag, while the system and alarm groups write back to the channel. Five
 * pairs of columns show the formatted address and the Modbus address of the channel's
 * ZENRIMEXStructure variable for each ProfibusAlarms memory allocation type. Each pair shares a
 * header resource and has a DisplayNameParameter naming that allocation type.
 */
using System.ComponentModel.DataAnnotations;
using Architect.ArchitectureLevels.DeviceComponents;
using Architect.Enums;
using Architect.FrameworkExtensions.DataAnnotations;
using Architect.LogMessages;
using Architect.Properties;

namespace Architect.TableSources.ProfibusAlarms
{
	public class Item : ItemBase
	{
		/// <summary>
		/// Must be set before any other property is read, because every column reads through it and
		/// through its Tag or ZENRIMEXStructure.
		/// </summary>
		[DataGridColumn(IsVisible = false)]
		public VirtualChannel VirtualChannel { get; set; }

		/// <summary>
		/// Both tag columns are getter-only, so the grid cannot edit them.
		/// </summary>
		[Display(Name = nameof(TabularView.Shared_Tag), ResourceType = typeof(TabularView))]
		public string FormattedTag => VirtualChannel.Tag.FormattedTag;

		[Display(Name = nameof(TabularView.Shared_TagDescription), ResourceType = typeof(TabularView))]
		[DataGridColumn(AlignToLeft = true)]
		public string TagDescription => VirtualChannel.Tag.Description;

		/// <summary>
		/// The setter writes straight to the channel, so an edit in the grid changes the model
		/// directly; no change notification is raised here.
		/// </summary>
		[Display(Name = nameof(TabularView.Shared_System), ResourceType = typeof(TabularView))]
		public string SystemGroup {
			get => VirtualChannel.SystemGroup;
			set => VirtualChannel.SystemGroup = value;
		}

		[Display(Name = nameof(TabularView.Shared_AlarmGroup), ResourceType = typeof(TabularView))]
		public string AlarmGroup {
			get => VirtualChannel.AlarmGroup;
			set => VirtualChannel.AlarmGroup = value;
		}

		/// <summary>
		/// Reads the EPT variable's FormattedAddress; EPTModbus does the same lookup but shows the
		/// numeric ModbusAddress as text.
		/// </summary>
		[Display(Name = nameof(TabularView.Shared_ZENRIMEXTypeVariable), ResourceType = typeof(TabularView))]
		[DataGridColumn(DisplayNameParameter = "IECMemoryAllocationType_EPT")]
		public string EPTVariable => VirtualChannel.ZENRIMEXStructure.Variables[IECMemoryAllocationType.ProfibusAlarmsEPT].FormattedAddress;

		[Display(Name = nameof(TabularView.Shared_ZENRIMEXTypeInputStatus), ResourceType = typeof(TabularView))]
		[DataGridColumn(DisplayNameParameter = "IECMemoryAllocationType_EPT")]
		public string EPTModbus => VirtualChannel.ZENRIMEXStructure.Variables[IECMemoryAllocationType.ProfibusAlarmsEPT].ModbusAddress.ToString();

		[Display(Name = nameof(TabularView.Shared_ZENRIMEXTypeVariable), ResourceType = typeof(TabularView))]
		[DataGridColumn(DisplayNameParameter = "IECMemoryAllocationType_EPB")]
		public string EPBVariable => VirtualChannel.ZENRIMEXStructure.Variables[IECMemoryAllocationType.ProfibusAlarmsEPB].FormattedAddress;

		[Display(Name = nameof(TabularView.Shared_ZENRIMEXTypeInputStatus), ResourceType = typeof(TabularView))]
		[DataGridColumn(DisplayNameParameter = "IECMemoryAllocationType_EPB")]
		public string EPBModbus => VirtualChannel.ZENRIMEXStructure.Variables[IECMemoryAllocationType.ProfibusAlarmsEPB].ModbusAddress.ToString();

		[Display(Name = nameof(TabularView.Shared_ZENRIMEXTypeVariable), ResourceType = typeof(TabularView))]
		[DataGridColumn(DisplayNameParameter = "IECMemoryAllocationType_BYP")]
		public string BYPVariable => VirtualChannel.ZENRIMEXStructure.Variables[IECMemoryAllocationType.ProfibusAlarmsBYP].FormattedAddress;

		/// <summary>
		/// The BYP and REC Modbus columns use the Coil header resource, while EPT, EPB and EBS use
		/// InputStatus.
		/// </summary>
		[Display(Name = nameof(TabularView.Shared_ZENRIMEXTypeCoil), ResourceType = typeof(TabularView))]
		[DataGridColumn(DisplayNameParameter = "IECMemoryAllocationType_BYP")]
		public string BYPModbus => VirtualChannel.ZENRIMEXStructure.Variables[IECMemoryAllocationType.ProfibusAlarmsBYP].ModbusAddress.ToString();

		[Display(Name = nameof(TabularView.Shared_ZENRIMEXTypeVariable), ResourceType = typeof(TabularView))]
		[DataGridColumn(DisplayNameParameter = "IECMemoryAllocationType_EBS")]
		public string EBSVariable => VirtualChannel.ZENRIMEXStructure.Variables[IECMemoryAllocationType.ProfibusAlarmsEBS].FormattedAddress;

		[Display(Name = nameof(TabularView.Shared_ZENRIMEXTypeInputStatus), ResourceType = typeof(TabularView))]
		[DataGridColumn(DisplayNameParameter = "IECMemoryAllocationType_EBS")]
		public string EBSModbus => VirtualChannel.ZENRIMEXStructure.Variables[IECMemoryAllocationType.ProfibusAlarmsEBS].ModbusAddress.ToString();

		[Display(Name = nameof(TabularView.Shared_ZENRIMEXTypeVariable), ResourceType = typeof(TabularView))]
		[DataGridColumn(DisplayNameParameter = "IECMemoryAllocationType_REC")]
		public string RECVariable => VirtualChannel.ZENRIMEXStructure.Variables[IECMemoryAllocationType.ProfibusAlarmsREC].FormattedAddress;

		[Display(Name = nameof(TabularView.Shared_ZENRIMEXTypeCoil), ResourceType = typeof(TabularView))]
		[DataGridColumn(DisplayNameParameter = "IECMemoryAllocationType_REC")]
		public string RECModbus => VirtualChannel.ZENRIMEXStructure.Variables[IECMemoryAllocationType.ProfibusAlarmsREC].ModbusAddress.ToString();
	}
}
