/*
 * Extends a Modbus connection with a second, redundant linking point. SetReferences first runs the
 * base wiring, then centres the redundant point at the parent device's level. When the parent
 * network is a half-cluster network, that network's redundant point is aligned the same way, so
 * the connection and the network use matching positions.
 */
#region Using Directives
using System.Runtime.Serialization;
#endregion

namespace Architect.Networks
{
  [DataContract]
  [KnownType(typeof(RedundantModbusConnection))]
  public class RedundantModbusConnection : ModbusConnection
  {
    public RedundantModbusConnection() { }

    public RedundantModbusConnection(string name, ArchitectureLevels.ArchitectureLevelDevice parentDevice, ArchitectureLevels.DeviceComponents.Network parentNet, Enums.TypeModbus typeModbus, int id)
      : base(name, parentDevice, parentNet, typeModbus, id) { }

    private LinkingPoint redundantLinkingPoint;
    public LinkingPoint RedundantLinkingPoint
    {
      get
      {
        if (this.redundantLinkingPoint == null)
          this.redundantLinkingPoint = new LinkingPoint();
        return this.redundantLinkingPoint;
      }
      set { this.redundantLinkingPoint = value; }
    }

    public override void SetReferences(ArchitectureLevels.ArchitectureLevelDevice parentDevice, ArchitectureLevels.DeviceComponents.Network parentNet)
    {
      base.SetReferences(parentDevice, parentNet);
      this.RedundantLinkingPoint.Level = parentDevice.Level;
      this.RedundantLinkingPoint.Alignment = Enums.LinkingPointAlignment.Center;
      // Only half-cluster networks carry their own redundant linking point; other network types
      // are left untouched here.
      if (parentNet is ArchitectureLevels.DeviceComponents.HalfClusterNetwork halfClusterNetwork)
      {
        halfClusterNetwork.RedundantLinkingPoint.Level = parentDevice.Level;
        halfClusterNetwork.RedundantLinkingPoint.Alignment = Enums.LinkingPointAlignment.Center;
      }
    }
  }
}
