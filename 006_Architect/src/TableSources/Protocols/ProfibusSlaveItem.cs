/*
 * Adapts a ProfibusLink as a grid row. The slave name and address are read-only columns with
 * resource headers, and ConnectionEstablished reads and writes the link's flag directly.
 */
using System.ComponentModel.DataAnnotations;
using Architect.FrameworkExtensions.DataAnnotations;
using Architect.Networks;
using Architect.Properties;

namespace Architect.TableSources.Protocols
{
	public class ProfibusSlaveItem
	{
		/// <summary>
		/// Must be non-null, because every property reads through it.
		/// </summary>
		private readonly ProfibusLink profibusLink;

		public ProfibusSlaveItem(ProfibusLink profibusLink)
		{
			this.profibusLink = profibusLink;
		}

		public bool ConnectionEstablished {
			get => profibusLink.ConnectionEstablished;
			set => profibusLink.ConnectionEstablished = value;
		}

		[Display(Name = nameof(Resources.ProtocolsDialog_ProfibusSlaveNameColumn), ResourceType = typeof(Resources))]
		public string SlaveName => profibusLink.SlaveName;

		[Display(Name = nameof(Resources.ProtocolsDialog_ProfibusSlaveAddressColumn), ResourceType = typeof(Resources))]
		public string SlaveAddress => profibusLink.SlaveAddress;
	}
}
