/*
 * Plain settable property classes with no logic, holding device, network and remote data.
 * GenericDeviceIntegration carries identity (guid, modified flag, identification id, name), and
 * GenericDeviceNextoIntegration adds rack and slot. DeviceIntegration, ModuleOfRemoteIntegration
 * and RemoteIntegration extend that. NetworkIntegration stands alone and repeats its own guid and
 * Modified flag.
 */
using System;
using IntegrationTools;

namespace IntegrationTools.CyreniaToMasterTool
{
  public class NetworkIntegration
  {
    public Guid IntegrationGuid { get; set; }

    public bool Modified { get; set; }

    public string DeviceName { get; set; }

    public string InterfaceName { get; set; }

    public int ConnectorModuleType { get; set; }

    public bool IsRedundant { get; set; }

    public bool ObtainIpAddressAutomatically { get; set; }

    /// <summary>
    /// Addresses are kept as free text; nothing here checks their format or that they agree with
    /// ObtainIpAddressAutomatically.
    /// </summary>
    public string IPAddress { get; set; }
    public string NonActivePlcAIPAddress { get; set; }
    public string ActivePlcBIPAddress { get; set; }
    public string NonActivePlcBIPAddress { get; set; }
    public string SubnetworkMask { get; set; }
    public string GatewayAddress { get; set; }
    public string IpMethod { get; set; }
  }

  public class DeviceIntegration : GenericDeviceNextoIntegration
  {
    public bool IsRedundant { get; set; }

    public bool IsCPU { get; set; }
  }

  public class GenericDeviceIntegration
  {
    public Guid IntegrationGuid { get; set; }

    public bool Modified { get; set; }

    public string DeviceIdentificationId { get; set; }

    public string Name { get; set; }
  }

  public class GenericDeviceNextoIntegration : GenericDeviceIntegration
  {
    public int Rack { get; set; }

    public int RackSlot { get; set; }
  }

  public class ModuleOfRemoteIntegration : GenericDeviceNextoIntegration
  {
    public string HeadName { get; set; }
    public string ModuleId { get; set; }
    public string PontoModuleBase { get; set; }
  }

  public class RemoteIntegration : GenericDeviceNextoIntegration
  {
    public string MasterName { get; set; }

    /// <summary>
    /// Nothing links this to MasterName, so whoever fills the object must keep the two consistent.
    /// </summary>
    public Guid MasterIntegrationGuid { get; set; }

    public bool IsRedundant { get; set; }

    public bool IsNexto { get; set; }

    public bool IsPonto { get; set; }

    public string SlaveAddress { get; set; }

    /// <summary>
    /// A byte, so 0 to 255, kept apart from the inherited int Rack.
    /// </summary>
    public byte NextoRack { get; set; }
  }
}
