/*
 * Models an Ethernet switch by name and port count and works out how many switches and cables a
 * network needs. ProcessListMaterials takes the first entry of LibraryWorker.EthernetSwitches as
 * the small switch and the last as the large one, chains switches when one is not enough, and
 * passes every nonzero quantity with its name and description to
 * BillMaterialsHelper.ProcessMaterial.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace Architect.BaseObjects.Library
{
    public class EthernetSwitchInfo
    {
        public const String SwitchFivePortsName = "CET2-0500";
        public const String SwitchEightPortsName = "ET2-0800";
        public const String EthernetCable = "NX92XX";
        public const String EthernetCableDesciption = "RJ45-RJ45 XX m Custom Cable";

        public EthernetSwitchInfo(String name, Int32 numberOfPorts)
        {
            Name = name;
            NumberOfPorts = numberOfPorts;
        }

        public String Name { get; set; }

        public Int32 NumberOfPorts { get; set; }

        /// <summary>
        /// Formatted with the invariant culture, for example "8-Ports Ethernet Switch".
        /// </summary>
        public String Description => string.Format(
                CultureInfo.InvariantCulture,
                "{0}-Ports Ethernet Switch",
                NumberOfPorts);

        /// <summary>
        /// Performs data processing of the list of materials (Bill of Materials) for Ethernet Switches.
        /// </summary>
        public static void ProcessListMaterials(List<Product> products, Int32 interfacesToConnect)
        {
            var switchFivePorts = LibraryWorker.EthernetSwitches.First();

            var switchEightPorts = LibraryWorker.EthernetSwitches.Last();

            var switchFivePortsQuantity = 0;

            var switchEightPortsQuantity = 0;

            var ethernetCableQuantity = 0;

            // A single switch covers the network when the count fits in its ports, with one cable
            // per interface; zero interfaces still add one small switch and no cable.
            if (interfacesToConnect <= switchFivePorts.NumberOfPorts)
            {
                switchFivePortsQuantity = 1;

                ethernetCableQuantity = interfacesToConnect;
            }
            else if (interfacesToConnect <= switchEightPorts.NumberOfPorts && interfacesToConnect > switchFivePorts.NumberOfPorts)
            {
                switchEightPortsQuantity = 1;

                ethernetCableQuantity = interfacesToConnect;
            }
            else
            {
                var localRemaining = interfacesToConnect;

                var linksToProvideExternally = 0;

                // The chain starts with a large switch whose last port links onward, so it serves
                // NumberOfPorts - 1 interfaces. Later switches serve NumberOfPorts - 1 when they
                // close the chain and NumberOfPorts - 2 when they also link onward; a small switch
                // is used only to close it.
                switchEightPortsQuantity++;

                localRemaining -= switchEightPorts.NumberOfPorts - 1;

                while (localRemaining > 0)
                {
                    if (localRemaining <= switchFivePorts.NumberOfPorts - 1)
                    {
                        switchFivePortsQuantity++;

                        localRemaining -= switchFivePorts.NumberOfPorts - 1;
                    }
                    else
                    {
                        switchEightPortsQuantity++;

                        if (localRemaining <= switchEightPorts.NumberOfPorts - 1)
                        {
                            localRemaining -= switchEightPorts.NumberOfPorts - 1;
                        }
                        else
                        {
                            localRemaining -= switchEightPorts.NumberOfPorts - 2;
                        }
                    }

                    linksToProvideExternally = switchFivePortsQuantity + switchEightPortsQuantity;

                    // One cable per interface plus one per link between switches, which is the
                    // switch count minus one. With 5 and 8 ports and 12 interfaces: the first
                    // large switch leaves 5, which does not fit in 4, so a second large switch
                    // closes the chain, giving 2 switches and 13 cables.
                    ethernetCableQuantity = interfacesToConnect + linksToProvideExternally - 1;
                }
            }

            if (switchFivePortsQuantity > 0)
            {
                BillMaterialsHelper.ProcessMaterial(products, switchFivePorts.Name, switchFivePorts.Description, switchFivePortsQuantity);
            }

            if (switchEightPortsQuantity > 0)
            {
                BillMaterialsHelper.ProcessMaterial(products, switchEightPorts.Name, switchEightPorts.Description, switchEightPortsQuantity);
            }

            if (ethernetCableQuantity > 0)
            {
                BillMaterialsHelper.ProcessMaterial(products, EthernetCable, EthernetCableDesciption, ethernetCableQuantity);
            }
        }
    }
}
