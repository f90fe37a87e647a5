using Architect.BaseObjects;
using Architect.BaseObjects.TcpNetwork;
using Architect.Enums;
using Architect.Networks;
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Architect.ArchitectureLevels.DeviceComponents
{
    /// <summary>
    /// Represents a Redundancy Panel, a component used to deventialize the connection of 2 HalClusterNetwork
    /// (only used if the root architecture is a cluster redundant)
    /// </summary>
    [DataContract]
    public class RedundancyPanel : ArchitectureLevelDevice
	{
        #region Constructors

        /// <summary>
        /// Builds a new cluster redudancy panel
        /// </summary>
        public RedundancyPanel(string name, LocalizedString description, LevelType level, Guid family) : base()
        {
            Name = name;
            Id = Guid.NewGuid();
            Description = description;
            Level = level;
            Family = family;
            // The connection is given this panel as its owner, so it is created only after the
            // other properties are set.
            PanelConnection = new RedundancyPanelConnection(this);
        }

        #endregion

        #region Properties

        /// <summary>
        /// The panel linking points
        /// </summary>
        [DataMember]
        public RedundancyPanelConnection PanelConnection { get; set; }

        #endregion


        #region Methods

        /// <summary>
        /// Process the list of materials
        /// </summary>
        /// <param name="products">The list of BOM materials</param>
        public override void ProcessListMaterials(List<Product> products)
        {
            // Each panel adds one unit to the bill of materials, keyed by its name.
            BillMaterialsHelper.ProcessMaterial(products, Name, Description.LocalizedOrDefault, 1);
        }

        /// <summary>
        /// <inheritdoc />
        /// </summary>
        protected override bool IsValidName(string name)
        {
            // Every name is accepted, so the base class name rules never reject a panel name.
            return true;
        }

        #endregion
    }

}
