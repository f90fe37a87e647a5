/*
 * Wraps a ModbusLink as one grid row of a protocols dialog that shows the client side of the link.
 * Each property reads the wrapped link on every access, so the row always reflects the link's
 * current values.
 */
namespace Architect.TableSources.Protocols
{
    using Architect.Networks;
    using System.ComponentModel.DataAnnotations;
    using Properties;

    public class ModbusClientItem
    {
        /// <summary>
        /// Link given to the constructor; the row keeps no values of its own.
        /// </summary>
        private readonly ModbusLink modbusLink;

        public ModbusClientItem(ModbusLink modbusLink)
        {
            this.modbusLink = modbusLink;
        }

        /// <summary>
        /// Read and written straight through to the link, so changing it in the grid changes the
        /// link itself.
        /// </summary>
        public bool ConnectionEstablished
        {
            get
            {
                return this.modbusLink.ConnectionEstablished;
            }

            set
            {
                this.modbusLink.ConnectionEstablished = value;
            }
        }

        [Display(Name = "ProtocolsDialog_ClientNameColumn", ResourceType = typeof(Resources))]
        public string ClientName
        {
            get
            {
                return this.modbusLink.ClientName;
            }
        }

        [Display(Name = "ProtocolsDialog_ProtocolColumn", ResourceType = typeof(Resources))]
        public string ClientProtocolName
        {
            get
            {
                return this.modbusLink.ClientProtocolName;
            }
        }

        [Display(Name = "ProtocolsDialog_ClientIPColumn", ResourceType = typeof(Resources))]
        public string ClientIP
        {
            get
            {
                return this.modbusLink.ClientIP;
            }
        }
    }
}
