/*
 * Base for connections that a device exposes. Each instance gets a fresh Guid as ConnectionId, a
 * linking point for drawing, and virtual size, brush, description and bill-of-materials members
 * that subclasses override. Only ConnectionId is a DataMember, so data-contract serialization
 * leaves ParentDevice and the linking point unset; the lazy getter restores the point.
 */
#region Using Directives
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.Windows.Media;
#endregion

namespace Architect.Networks
{
  [DataContract]
  public class BaseProtocolInstance : Interfaces.IConnectingInstance
  {
    public BaseProtocolInstance()
    {
      this.ConnectionId = Guid.NewGuid();
      this.LinkingPoint = new LinkingPoint();
    }
    public BaseProtocolInstance(ArchitectureLevels.ArchitectureLevelDevice parentDevice)
    {
      this.ParentDevice = parentDevice;
      this.ConnectionId = Guid.NewGuid();
      this.LinkingPoint = new LinkingPoint();
    }

    public ArchitectureLevels.ArchitectureLevelDevice ParentDevice { get; set; }

    [DataMember]
    public Guid ConnectionId { get; set; }

    private LinkingPoint linkingPoint;
    public LinkingPoint LinkingPoint
    {
      // Created on first read so callers never get null, including on instances that skipped the
      // constructors, as data-contract deserialization does.
      get
      {
        if (this.linkingPoint == null)
          this.linkingPoint = new LinkingPoint();
        return this.linkingPoint;
      }
      set { this.linkingPoint = value; }
    }

    public virtual double LinkingPointSize { get { return 8; } }

    public virtual Brush LinkingPointBrush { get { return System.Windows.Media.Brushes.Red; } }

    public virtual string ShortDescription => this.ConnectionId.ToString();

    /// <summary>
    /// The base connection adds nothing to products; subclasses append the parts their connection
    /// requires.
    /// </summary>
    public virtual void ProcessListMaterials(System.Collections.Generic.List<BaseObjects.Product> products)
    {
      return;
    }
  }
}
