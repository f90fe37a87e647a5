/*
 * Connection between a controller and its redundancy control panel, drawn in the redundancy-panel
 * network colour. Name and ShortDescription come from the parent device, and reading them can
 * trigger reference setup. The bill of materials adds one cable for PLC A and one for PLC B.
 */
#region Using Directives
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.Windows.Media;
using Architect.ArchitectureLevels;
using Architect.BaseObjects;
using Architect.Enums;
using Architect.Interfaces;
#endregion

namespace Architect.Networks
{
  [DataContract]
  [KnownType(typeof(RedundancyPanelConnection))]
  public class RedundancyPanelConnection : BaseHalfClusterConnection
  {
    public RedundancyPanelConnection() { }

    public RedundancyPanelConnection(ArchitectureLevelDevice parentDevice)
      : base(parentDevice) { }

    public string Name
    {
      // If ParentDevice is unset, this calls
      // CommonNetworkBuilder.SetAllHalfClusterRedundancyReferences and then checks again,
      // returning empty if it is still null. With a parent named "PLC1", Join over the single name
      // returns "PLC1".
      get
      {
        if (this.ParentDevice == null)
          CommonNetworkBuilder.SetAllHalfClusterRedundancyReferences();

        if (this.ParentDevice != null)
          return string.Join(".", this.ParentDevice.Name);

        return string.Empty;
      }
    }

    public override Brush LinkingPointBrush { get { return NetworkDrawing.NetworkBrushes[NetworkType.LogicalRedundancyControlPanel]; } }

#pragma warning disable CA1062 // Validar argumentos de métodos públicos
    public override string ShortDescription
    {
      get
      {
        string desc = string.Empty;  
        // Reading Name first ensures ParentDevice is non-null before it is dereferenced. For a
        // parent "PLC1" the result is the parent name and Name on two lines.
        if (!string.IsNullOrEmpty(Name))
        desc = string.Join(Environment.NewLine, this.ParentDevice.Name, this.Name);
        return desc;
      }
    }
#pragma warning restore CA1062 // Validar argumentos de métodos públicos

    public override void SetReferences(ArchitectureLevelDevice parentDevice)
    {
      base.SetReferences(parentDevice);
      // When the parent is a Controller that has a panel, the panel's own connection is rebound
      // with the panel as its parent, so one call covers both ends.
      if (parentDevice is Controller controller && controller.RedundancyPanel != null)
        controller.RedundancyPanel.PanelConnection.SetReferences(controller.RedundancyPanel);
    }
    public override void ProcessListMaterials(List<Product> products)
    {
      BillMaterialsHelper.ProcessMaterial(products, "AL2317A", "Redundancy Panel Cable PLC A", 1);
      BillMaterialsHelper.ProcessMaterial(products, "AL2317B", "Redundancy Panel Cable PLC B", 1);
    }
  }
}
