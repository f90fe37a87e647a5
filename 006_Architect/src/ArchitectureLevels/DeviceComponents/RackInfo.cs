using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using Architect.BaseObjects;
using Architect.BaseObjects.Library;
using Architect.Enums;

namespace Architect.ArchitectureLevels.DeviceComponents
{
    /// <summary>
    /// The rack of a modular device. Only its type and family are kept; its slots, current draw
    /// and I/O restriction are those of the rack type in the library.
    /// </summary>
    [DataContract]
    public class RackInfo
    {
        /// <summary>
        /// The restriction of a rack that takes any I/O module.
        /// </summary>
        private const string NoRestriction = "NONE";

        /// <summary>
        /// The restriction of a rack that takes no I/O module.
        /// </summary>
        private const string AllRestricted = "ALL";

        public RackInfo(RackType rackType, Guid family)
        {
            RackType = rackType;
            Family = family;
        }

        [DataMember]
        public RackType RackType { get; set; }

        [DataMember]
        public Guid Family { get; set; }

        public int NumberOfSlots => CommonRackInfo.GetSlots(RackType);

        /// <summary>
        /// The current the rack draws, or 0 for a rack type the library does not describe.
        /// </summary>
        public int CurrentConsumption => LibraryWorker.RacksRepository.TryGetValue(RackType, out CommonRackInfo rack) ? rack.CurrentConsumption : 0;

        /// <summary>
        /// The I/O modules the rack cannot take: ALL for a rack without bus connectors, else NONE.
        /// </summary>
        public string RestrictedIOModule => LibraryWorker.RacksRepository.TryGetValue(RackType, out CommonRackInfo rack) && !rack.HasBusConnectors ? AllRestricted : NoRestriction;

        /// <summary>
        /// Adds a Nexto rack and its pair of side rack ends to the bill of materials; a Ponto
        /// remote has no rack.
        /// </summary>
        public void ProcessListMaterials(List<Product> products)
        {
            if (DeviceHelper.IsNexto(this) && LibraryWorker.RacksRepository.TryGetValue(RackType, out CommonRackInfo rack))
            {
                BillMaterialsHelper.ProcessMaterial(products, rack.Model, rack.Description, 1);
                BillMaterialsHelper.ProcessMaterial(products, BillMaterialsHelper.LRSideRackName, BillMaterialsHelper.LRSideRackDescription, 1);
            }
        }
    }
}
