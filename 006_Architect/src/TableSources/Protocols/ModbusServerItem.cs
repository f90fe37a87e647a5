/*
 * Wraps a ModbusLink as one grid row of a protocols dialog that shows the server side of the link:
 * its name, protocol, IP address and TCP port. Each property reads the wrapped link on every
 * access, so the row holds no copy of the link's values.
 */
namespace Architect.TableSources.Protocols
{
    using Architect.Networks;
    using System.ComponentModel.DataAnnotations;
    using Properties;

    public class ModbusServerItem
    {
        /// <summary>
        /// Link given to the constructor and read by every property.
        /// </summary>
        private readonly ModbusLink modbusLink;

        public ModbusServerItem(ModbusLink modbusLink)
        {
            this.modbusLink = modbusLink;
        }

        /// <summary>
        /// Setting it writes through to the link, so the change is seen by anything else that holds
        /// the same link.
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

        [Display(Name = "ProtocolsDialog_ServerNameColumn", ResourceType = typeof(Resources))]
        public string ServerName
        {
            get
            {
                return this.modbusLink.ServerName;
            }
        }

        [Display(Name = "ProtocolsDialog_ProtocolColumn", ResourceType = typeof(Resources))]
        public string ServerProtocolName
        {
            get
            {
                return this.modbusLink.ServerProtocolName;
            }
        }

        [Display(Name = "ProtocolsDialog_ServerIPColumn", ResourceType = typeof(Resources))]
        public string ServerIP
        {
            get
            {
                return this.modbusLink.ServerIP;
            }
        }

        /// <summary>
        /// The port comes from the link as text, not as a number.
        /// </summary>
        [Display(Name = "ProtocolsDialog_TCPPortColumn", ResourceType = typeof(Resources))]
        public string TcpPort
        {
            get
            {
                return this.modbusLink.TcpPort;
            }
        }
    }
}
