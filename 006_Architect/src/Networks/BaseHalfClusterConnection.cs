/*
 * Represents a half-cluster connection point on a device. It adds a second, redundant linking
 * point beside the base one, and both are drawn at size 4 instead of the base 8. SetReferences
 * attaches the parent device and places both points at that device's level with bottom alignment.
 */
#region Using Directives
using System.Runtime.Serialization;
#endregion

namespace Architect.Networks
{
  [DataContract]
  [KnownType(typeof(BaseHalfClusterConnection))]
  public class BaseHalfClusterConnection : BaseProtocolInstance
  {
    public BaseHalfClusterConnection() { }

    public BaseHalfClusterConnection(ArchitectureLevels.ArchitectureLevelDevice parentDevice)
      : base(parentDevice) { }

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

    public override double LinkingPointSize { get { return 4; } }

    /// <summary>
    /// parentDevice must not be null, because its Level is read directly. The inherited
    /// LinkingPoint and the redundant one get identical level and alignment, so they stay on the
    /// same edge of the device.
    /// </summary>
    public virtual void SetReferences(ArchitectureLevels.ArchitectureLevelDevice parentDevice)
    {
      this.ParentDevice = parentDevice;
      this.LinkingPoint.Level = parentDevice.Level;
      this.RedundantLinkingPoint.Level = parentDevice.Level;
      this.LinkingPoint.Alignment = Enums.LinkingPointAlignment.Bottom;
      this.RedundantLinkingPoint.Alignment = Enums.LinkingPointAlignment.Bottom;
    }
  }
}
