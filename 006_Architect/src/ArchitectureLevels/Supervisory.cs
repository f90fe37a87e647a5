/*
 * A supervisory device built from a library entry. The constructor copies identity fields, assigns
 * a new Guid, keeps the library name as DefaultName and creates the Ethernet interfaces described
 * by the library. ClearProtocols clears each network's protocols, and the bill of materials lists
 * the device once under DefaultName.
 */
using Architect.ArchitectureLevels.DeviceComponents;
using Architect.Devdesc;
using System.Runtime.Serialization;
using Architect.BaseObjects.Library;
using System.Collections.Generic;

namespace Architect.ArchitectureLevels
{
    [DataContract]
    public class Supervisory : ArchitectureLevelDevice
    {
        public Supervisory(LibraryDevice device, string uniqueDeviceName)
        {
            Name = uniqueDeviceName;
            Id = System.Guid.NewGuid();
            DeviceIdentificationId = device.DeviceIdentificationId;
            Description = device.Description;
            DefaultName = device.Name;
            LibraryCategory = device.LibraryCategory;
            Level = device.Level;
            Family = device.Family;

            CreateInterfaces(device);
        }

        [DataMember]
        public string DefaultName { get; set; }

        /// <summary>
        /// Interfaces are parsed using this device's redundancy state. Each interface is renamed to
        /// the library name, an underscore and its own name, so library device S with interface E1
        /// gives S_E1. A library entry without interfaces adds nothing.
        /// </summary>
        public void CreateInterfaces(LibraryDevice libraryDevice)
        {
            if (libraryDevice.Interfaces != null)
            {
                foreach (var iface in DevdescManipulator.ParseEthernetInterfaces(libraryDevice, HalfClusterRedundancyHelper.IsRedundantDevice(this)))
                {
                    iface.Name = string.Join("_", libraryDevice.Name, iface.Name);
                    AddNetwork(iface);
                }
            }
        }

        public void ClearProtocols()
        {
            foreach (var network in Nets)
            {
                network.ClearProtocols();
            }
        }

        /// <summary>
        /// Does not call the base method, so the device contributes exactly one line with quantity
        /// 1, keyed by DefaultName and using the localized description.
        /// </summary>
        public override void ProcessListMaterials(List<BaseObjects.Product> products)
        {
            BaseObjects.BillMaterialsHelper.ProcessMaterial(products, DefaultName, Description.LocalizedOrDefault, 1);
        }
    }
}
