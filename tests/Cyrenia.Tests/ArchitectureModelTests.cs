using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using Architect.ArchitectureLevels;
using Architect.ArchitectureLevels.DeviceComponents;
using Architect.BaseObjects.TcpNetwork;
using Architect.Enums;
using Architect.FrameworkExtensions.Objects;
using Architect.Networks;
using Xunit;
using Resources = Architect.Properties.Resources;

namespace Cyrenia.Tests
{
    /// <summary>
    /// Cyrenia (006): the architecture model's Ethernet addressing checks, as a device runs them
    /// when an address of one of its interfaces changes. The model's other jobs (adding, removing
    /// and linking devices, the bus rules, redundancy, the bill of materials, saving and opening)
    /// go through ArchitectApplication.Instance, whose splash-screen field is a WPF Window, and
    /// through WPF message boxes and brushes, so they cannot run under Mono.
    /// </summary>
    public class ArchitectureModelTests
    {
        [Fact]
        public void EachAddressingFaultIsReportedOnItsField()
        {
            Assert.False(Validate("192.168.0.10", "255.255.255.0", "192.168.0.1").HasNetworkErrors);

            Assert.Equal(string.Format(CultureInfo.InvariantCulture, Resources.EthernetHelper_InvalidIpOnField, "127.0.0.1", Resources.Shared_IP),
                Validate("127.0.0.1", "255.255.255.0", "192.168.0.1").Nets[0].IPAddress.ErrorMessage);
            Network badMask = Validate("192.168.0.10", "255.0.255.0", "192.168.0.1").Nets[0];
            Assert.Equal(Resources.EthernetHelper_InvalidSubnetMask, badMask.SubnetworkMask.ErrorMessage);
            Assert.Null(badMask.IPAddress.ErrorMessage);
            Assert.Equal(Resources.EthernetHelper_InvalidGateway, Validate("192.168.0.10", "255.255.255.0", "0.0.0.0").Nets[0].GatewayAddress.ErrorMessage);

            // Checked against the subnet of the mask and gateway.
            Assert.Equal(Resources.EthernetHelper_IPGatewayNotSameNetwork, Validate("192.168.1.10", "255.255.255.0", "192.168.0.1").Nets[0].IPAddress.ErrorMessage);
            Assert.Equal(Resources.EthernetHelper_LocalBroadcastError, Validate("192.168.0.255", "255.255.255.0", "192.168.0.1").Nets[0].IPAddress.ErrorMessage);
            Assert.Equal(Resources.EthernetHelper_SubnetIdentifierError, Validate("192.168.0.0", "255.255.255.0", "192.168.0.1").Nets[0].IPAddress.ErrorMessage);

            // A duplicate is reported on the later field.
            Network duplicate = Validate("192.168.0.1", "255.255.255.0", "192.168.0.1").Nets[0];
            Assert.Null(duplicate.IPAddress.ErrorMessage);
            Assert.Equal(string.Format(CultureInfo.InvariantCulture, Resources.EthernetHelper_SameIpAddress, Resources.Shared_IP, Resources.Shared_Gateway), duplicate.GatewayAddress.ErrorMessage);
        }

        [Fact]
        public void InterfacesOfADeviceOnOverlappingSubnetsAreReportedOnTheChangedOne()
        {
            ArchitectureLevelDevice device = Device(
                Net("CPU_NET1", "192.168.0.10", "255.255.255.0", "192.168.0.1"),
                Net("CPU_NET2", "192.168.0.20", "255.255.0.0", "192.168.0.2"),
                Net("CPU_NET3", "10.0.0.10", "255.0.0.0", "10.0.0.1"));

            NetworkHelper.ValidateEthernetConnectors(device, device.Nets[1]);

            Assert.Equal(Resources.EthernetHelper_ConflictingNets, device.Nets[1].GatewayAddress.ErrorMessage);
            Assert.Null(device.Nets[0].GatewayAddress.ErrorMessage);
            Assert.Null(device.Nets[2].GatewayAddress.ErrorMessage);
        }

        /// <summary>
        /// A device revalidates the interface found at the index of the change in its list of
        /// interfaces.
        /// </summary>
        [Fact]
        public void AChangeInAnItemOfTheListIsReportedWithTheItemsIndex()
        {
            var addresses = new ExtendedBindingList<VerifiableIPValue> { new VerifiableIPValue(), new VerifiableIPValue() };
            ListChangedEventArgs change = null;
            addresses.ListChanged += (sender, e) => change = e;

            addresses[1].Value = "10.0.0.1";

            Assert.Equal(ListChangedType.ItemChanged, change.ListChangedType);
            Assert.Equal(1, change.NewIndex);
            Assert.Equal(nameof(VerifiableIPValue.Value), change.PropertyDescriptor.Name);

            // An item put in place of another is reported, and so are its own changes; the old one's are not.
            var replaced = addresses[0];
            addresses[0] = new VerifiableIPValue();
            Assert.Equal(ListChangedType.ItemChanged, change.ListChangedType);
            Assert.Equal(0, change.NewIndex);
            Assert.Null(change.PropertyDescriptor);
            change = null;
            replaced.Value = "10.0.0.2";
            Assert.Null(change);
            addresses[0].Value = "10.0.0.3";
            Assert.Equal(nameof(VerifiableIPValue.Value), change.PropertyDescriptor.Name);

            // A list made from items reports their changes as well.
            var given = new ExtendedBindingList<VerifiableIPValue>(new List<VerifiableIPValue> { new VerifiableIPValue() });
            given.ListChanged += (sender, e) => change = e;
            change = null;
            given[0].Value = "10.0.0.4";
            Assert.Equal(0, change.NewIndex);
            Assert.Equal(nameof(VerifiableIPValue.Value), change.PropertyDescriptor.Name);
        }

        private static ArchitectureLevelDevice Validate(string ip, string mask, string gateway)
        {
            ArchitectureLevelDevice device = Device(Net("CPU_NET1", ip, mask, gateway));
            NetworkHelper.ValidateEthernetConnectors(device, device.Nets[0]);
            return device;
        }

        private static ArchitectureLevelDevice Device(params Network[] networks)
        {
            var device = new ArchitectureLevelDevice();
            foreach (Network network in networks)
            {
                device.Nets.Add(network);
            }

            return device;
        }

        private static Network Net(string name, string ip, string mask, string gateway)
        {
            return new Network(false, false, ip, mask, gateway, name, new List<int> { (int)HardwareCategory.Ethernet });
        }
    }
}
