/*
 * Checks the parts of the Architect library that load without WPF: enum texts drawn from the
 * resource classes, the program's own version, the device restrictions table shipped as a
 * resource, and the input rules for IP addresses, TCP ports, tags and numbers. Each test builds
 * what it needs and shares no state with the others, so they can run in any order.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Windows.Input;
using System.Xml;
using Architect;
using Architect.BaseObjects.TcpNetwork;
using Architect.BaseObjects.Verifications;
using Architect.Enums;
using Architect.FrameworkExtensions;
using Properties = Architect.Properties;
using Xunit;

namespace Cyrenia.Tests
{
    /// <summary>
    /// Cyrenia (006): the parts that run without WPF (under Mono, Cyrenia.exe's WPF types cannot load).
    /// </summary>
    public class ArchitectTests
    {
        [Fact]
        public void EnumDescriptionsComeFromTheResourcesAndTheTabularView()
        {
            Assert.Equal("Extension Backplane (Bus) is full.", VerificationErrorType.BusIsFull.Description());
            // The generic allocation table formats a channel alarm area with the controller's alarm type.
            string description = string.Format(CultureInfo.CurrentCulture,
                IECMemoryAllocationType.AnalogInputsChannelAlarmsEPT.Description(), AnalogInputsChannelAlarmType.Extended.Description());
            // The allocation type's description is a format string, and the alarm type's own
            // description fills its placeholder, which is why the alarm type appears inside the
            // parentheses.
            Assert.Equal("Channel alarms (Extended) EPT", description);
            // ShortDescription is a separate, abbreviated text for the same value, not a cut of
            // Description.
            Assert.Equal("ALE", AnalogInputsChannelAlarmType.Extended.ShortDescription());
            Assert.Equal("Regulatory", AnalogInputsChannelAlarmType.Regulatory.Description());
        }

        [Fact]
        public void TheProgramsVersionValidatesAsAReleaseVersion()
        {
            // Built with no arguments, the version is expected to describe the running program: it
            // must pass Validate, sit at the Release stage with stage version 0, and read as 1.0.
            var version = new ApplicationVersion();

            Assert.True(version.Validate());
            Assert.Equal(Licensing.DevelopmentStage.Release, version.DevelopmentStage);
            Assert.Equal(0, version.DevelopmentStageVersion);
            Assert.Equal(1, version.MajorVersion);
            Assert.Equal(0, version.MinorVersion);
        }

        [Fact]
        public void EveryResourceClassFindsItsResources()
        {
            // Each line reads from a different resource class, so a class that cannot find its
            // resources fails on its own line here.
            Assert.Equal("Company", Properties.License.License_Company);
            Assert.Equal("Concentration of Auxiliary Variables", Properties.ZENRIMEX.AIACodeComment_AuxiliaryArrays);
            Assert.Equal("No item selected.", Properties.FdtFrame.DtmChannelSelection_NoItemSelected);
            // Null is expected: no online help URL is set in the resources.
            Assert.Null(Properties.Resources.HelpCommands_OnlineHelpUrl);
        }

        [Fact]
        public void TheRestrictionsGiveEachDeviceTheLimitsAndRacksTheRackRulesRead()
        {
            // Loaded through XmlSafeLoading, as the program loads the restrictions.
            var document = XmlSafeLoading.CreateDocument();
            using (XmlReader reader = XmlSafeLoading.CreateReaderXml(Properties.Resources.Restrictions))
            {
                document.Load(reader);
            }

            var devices = document.GetElementsByTagName("Device").Cast<XmlElement>().ToList();
            // NX3030 must be among the ids, so an empty or misnamed device list fails here even
            // though the loop below would pass over zero devices.
            Assert.Contains(devices, device => device.SelectNodes("Id").Item(0).InnerText == ProductModel.NX3030.ToString());
            foreach (XmlElement device in devices)
            {
                Assert.True(Enum.TryParse(device.SelectNodes("Id").Item(0).InnerText, out ProductModel _));
                foreach (string limit in new[] { "NumberOfIOs", "NumberOfEthernet", "NumberOfProfibus" })
                {
                    // The parsed number is thrown away; the call only fails the test by throwing,
                    // when a limit element is missing (Item(0) gives null) or its text is not an
                    // invariant-culture integer.
                    int.Parse(device.SelectNodes(limit).Item(0).InnerText, CultureInfo.InvariantCulture);
                }

                // The first attribute of CompatibleRacks holds rack names separated by single
                // spaces; a doubled space would give an empty name, which fails TryParse.
                Assert.All(device.SelectNodes("CompatibleRacks").Item(0).Attributes[0].InnerText.Split(' '),
                    rack => Assert.True(Enum.TryParse(rack, out RackType _)));
            }
        }

        [Fact]
        public void AnIPAddressIsTypedOnlyWhileItStaysADottedAddress()
        {
            // Typing "1" after a trailing dot starts a fourth part and is accepted; in the next
            // case appending "7" to "255" would give 2557, yet it passes, so the third argument
            // changes the outcome.
            Assert.True(Validations.IsValidIPInput("192.168.0.", "1", string.Empty));
            Assert.True(Validations.IsValidIPInput("192.168.0.255", "7", "255"));
            // Worked limits: "100" followed by "1" would make 1001 and "25" followed by "6" would
            // make 256, both past 255; a fifth dot and a letter are refused as well.
            Assert.False(Validations.IsValidIPInput("192.168.0.100", "1", string.Empty));
            Assert.False(Validations.IsValidIPInput("192.168.0.25", "6", string.Empty));
            Assert.False(Validations.IsValidIPInput("192.168.0.1", ".", string.Empty));
            Assert.False(Validations.IsValidIPInput("192.168.0.1", "a", string.Empty));

            var ip = new VerifiableIPValue { Value = "10.0.0.1" };
            ip.Value = "10.0.0.300";
            Assert.Equal("10.0.0.1", ip.Value);
            // An empty address is accepted, unlike an empty port below.
            ip.Value = string.Empty;
            Assert.Equal(string.Empty, ip.Value);
        }

        [Fact]
        public void ATcpPortIsANumberUpTo65535()
        {
            var port = new VerifiableTcpPortValue { Value = "5432" };
            // 65536 is one past the 16-bit maximum; -1 and an empty string are refused too, and
            // each time the last good value, 5432, stays.
            port.Value = "65536";
            Assert.Equal("5432", port.Value);
            port.Value = "-1";
            Assert.Equal("5432", port.Value);
            port.Value = string.Empty;
            Assert.Equal("5432", port.Value);
            // 65535 is the highest port accepted.
            port.Value = "65535";
            Assert.Equal("65535", port.Value);
        }

        [Fact]
        public void LeadingZerosAreRemovedFromEachPartOfAnAddress()
        {
            // Each of the four parts loses its leading zeros, but a part made only of zeros keeps
            // one, so "000" becomes "0".
            Assert.Equal("10.1.0.3", TcpVerifier.RemoveLeadingZeros("010.001.000.003"));
            Assert.Equal("0.0.0.0", TcpVerifier.RemoveLeadingZeros("000.0.00.0"));
            // A null address passes through as null rather than throwing.
            Assert.Null(TcpVerifier.RemoveLeadingZeros(null));
        }

        [Fact]
        public void TextRulesOfTheInputs()
        {
            Assert.True(Validations.IsValidText("Project 1"));
            // A slash is refused in plain text.
            Assert.False(Validations.IsValidText("a/b"));

            Assert.True(Validations.IsValidForTags("TT-101_A.1"));
            // A hash is refused in tags, while hyphen, underscore and dot pass.
            Assert.False(Validations.IsValidForTags("TT#101"));
            // 128 characters is the longest tag accepted; 129 is refused.
            Assert.True(Validations.IsValidForTags(new string('a', 128)));
            Assert.False(Validations.IsValidForTags(new string('a', 129)));

            Assert.True(Validations.IsValidIntegerText("42"));
            Assert.False(Validations.IsValidIntegerText("4.2"));
            // An IEC address text is number.number without the % and area prefix.
            Assert.True(Validations.IsValidIECAddressText("100.2"));
            Assert.False(Validations.IsValidIECAddressText("%IX100"));

            // The second argument decides whether an empty string counts as numbers only.
            Assert.True(Validations.IsNumbersOnly(string.Empty, true));
            Assert.False(Validations.IsNumbersOnly(string.Empty, false));
            Assert.False(Validations.IsNumbersOnly("1a", true));

            // The Key overload accepts numeric keypad digits and Back, so editing is not blocked,
            // but refuses letters.
            Assert.True(Validations.IsNumbersOnly(Key.NumPad7));
            Assert.True(Validations.IsNumbersOnly(Key.Back));
            Assert.False(Validations.IsNumbersOnly(Key.A));
        }
    }
}
