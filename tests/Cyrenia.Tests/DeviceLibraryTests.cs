/*
 * Loads device description XML, either from the Devices folder beside the test binaries or as
 * inline fragments, and checks what the DevdescManipulator readers extract from it. The readers
 * cover categories, names, Ethernet interfaces with their parameters and enum types, slots,
 * current consumption, a head's internal modules, diagnostic tags, bases and localized
 * descriptions. Load reads files through XmlSafeLoading, and Parse builds a plain XmlDocument for
 * hand-written fragments. AsLibraryDevice pairs a module's interfaces with its head's types and
 * strings so the Profibus readers can resolve them. The last two tests fix how bad input is
 * treated: malformed types and strings are skipped, while a non-numeric category or parameter id
 * throws FormatException.
 */
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Xml;
using Architect;
using Architect.BaseObjects;
using Architect.BaseObjects.Library;
using Architect.Devdesc;
using Architect.Enums;
using Xunit;

namespace Cyrenia.Tests
{
    /// <summary>
    /// The device library files (006_Architect/Devices, copied beside the tests) read through the
    /// reader calls LibraryWorker makes. LibraryWorker's own load cannot run under Mono: it finds the
    /// files through ArchitectApplication.Instance, whose splash-screen field is a WPF Window, and its
    /// racks are CommonRackInfo, whose icons are WPF BitmapImages.
    /// </summary>
    public class DeviceLibraryTests
    {
        [Fact]
        public void TheCpuFileGivesItsCategoryNameEthernetInterfacesSlotsAndConsumption()
        {
            var document = Load("NX3030");
            // DeviceInfo is searched for under the Device element, and First throws if the file
            // has none.
            var deviceInfo = DevdescManipulator.GetElementsByTagName(document, "Device", "DeviceInfo").First();

            // GetCategories yields integers, so the enum is cast to int before comparing.
            Assert.Equal((int)HardwareCategory.Cpu, deviceInfo.GetCategories().First());
            Assert.Equal("NX3030", deviceInfo.GetXmlTextTag("Name").First());
            var interfaces = document.GetDeviceInterfaces().ToList();
            // Interfaces come back in file order, NET1 then NET2, and both must be explicit
            // Ethernet interfaces.
            Assert.Equal(new[] { "NET1", "NET2" }, interfaces.Select(i => i.Name));
            Assert.All(interfaces, i => Assert.True(i.IsExplicit && i.HardwareCategory == (int)HardwareCategory.Ethernet));
            // NET2 (index 1) has its IP address parameter parsed to dotted text. NET1's
            // addressing-method parameter names an enum type, which GetEnumTypes resolves to its
            // one value.
            Assert.Equal("192.168.16.1", DevdescManipulator.ParseIPAddressValue(interfaces[1].Parameters[DevdescManipulator.NetworkIPAddressParameterId]));
            Assert.Equal("ENUM_IP_ADDRESSING_METHOD", interfaces[0].Parameters[DevdescManipulator.NetworkRedundancyIPAddressingMethodParameterId].ParameterType);
            Assert.Equal(new[] { "SIMULTANEOUS" }, document.GetEnumTypes()["ENUM_IP_ADDRESSING_METHOD"].EnumValues.Keys);
            Assert.Equal(2, document.GetNumberOfSlots());
            Assert.Equal(1000, document.GetCurrentConsumption());
        }

        [Fact]
        public void AHeadsModulesTakeSlotsCurrentDiagnosticsChannelCountsAndAlarmsFromTheHead()
        {
            // The modules are declared inside the head's own file, and GetInternalModules returns
            // them in the order asserted below.
            var document = Load("NX5110");
            var modules = document.GetInternalModules().ToList();

            Assert.Equal(new[] { "NX1001", "NX2001", "NX6000", "NX6100", "NX9900_RH" }, modules.Select(m => m.NameTag.DefaultValue));
            // Index 2 is NX6000 in the list above.
            var analogInputs = modules[2];
            Assert.Equal((int)HardwareCategory.AnalogInput, analogInputs.HardwareCategory);
            Assert.Equal(1, analogInputs.NumberOfSlots);
            Assert.Equal(200, analogInputs.CurrentConsumption);
            Assert.Equal("T_DIAG_MODULE", analogInputs.DiagnosticType);
            Assert.Equal(2, analogInputs.DiagnosticSize);
            // Single requires the module to have exactly one interface. It reports 8 input words,
            // and its bit quantity is expected as -1.
            var channels = analogInputs.Interfaces.Single();
            Assert.Equal(8, DevdescManipulator.ParseInputWordsQuantity(channels));
            Assert.Equal(-1, DevdescManipulator.ParseInputBitsQuantity(channels));

            // The module is wrapped by AsLibraryDevice so its tags resolve against the head's
            // strings. Each tag is flattened to name:value:description, which checks order and
            // contents in one assertion.
            Assert.Equal(new[] { "ModuleFault:1:Module fault", "ConfigError:2:Configuration error" },
                DevdescManipulator.ParseProfibusDiagnosticTags(AsLibraryDevice(modules[0], document)).Select(t => t.Name + ":" + t.Value + ":" + t.Description.DefaultValue));
        }

        [Fact]
        public void APontoModuleOffersTheBasesItsEnumNamesWithTheLabelsOfTypeProfibusBases()
        {
            var document = Load("PO5063");
            var device = AsLibraryDevice(document.GetInternalModules().First(), document);

            // Each base is read as its enum name, value and label, and the module must offer both
            // bases in this order.
            Assert.Equal(new[] { "BASE_SCREW:1:Base with screw terminals", "BASE_SPRING:2:Base with spring terminals" },
                DevdescManipulator.ParseProfibusBases(device).Select(b => b.Name + ":" + b.Value + ":" + b.Description.DefaultValue));

            // The head stands on a base too: the bill of materials lists one for every Ponto module.
            var head = new LibraryDevice { Name = "PO5063", Interfaces = document.GetDeviceInterfaces().ToList(), Languages = document.GetStrings(), StructTypes = document.GetStructTypes(), EnumTypes = document.GetEnumTypes() };
            // The head is built from the head document's own interfaces rather than a module's,
            // and Assert.Single demands exactly one base.
            Assert.Equal("BASE_HEAD", Assert.Single(DevdescManipulator.ParseProfibusBases(head)).Name);
        }

        [Fact]
        public void ADescriptionIsShownInTheCurrentLanguageAndOtherwiseInEnglish()
        {
            var document = Load("NX5001");
            // The strings are registered under the same name that is later passed to
            // GetFromDevdescSection, so the description can be resolved against them.
            LibraryWorker.AddToLanguagesCollection("NX5001", document.GetStrings());
            var deviceInfo = DevdescManipulator.GetElementsByTagName(document, "Device", "DeviceInfo").First();
            var description = LocalizedString.GetFromDevdescSection(deviceInfo, "Description", "NX5001");
            // CurrentCulture belongs to the thread and outlives the test, so it is saved here and
            // restored in finally.
            var culture = CultureInfo.CurrentCulture;
            try
            {
                // Under pt-BR, LocalizedOrDefault is expected to give the Portuguese text.
                CultureInfo.CurrentCulture = new CultureInfo("pt-BR");
                Assert.Equal("Módulo mestre PROFIBUS DP Nexto", description.LocalizedOrDefault);
                // Under de-DE the expected result is the English text.
                CultureInfo.CurrentCulture = new CultureInfo("de-DE");
                Assert.Equal("Nexto PROFIBUS DP master module", description.LocalizedValue);
            }
            finally
            {
                CultureInfo.CurrentCulture = culture;
            }
        }

        [Fact]
        public void MalformedTypesAndStringsAreSkippedAndTheRestIsRead()
        {
            // In this fragment the first EnumType has no name, and in E the first Enum has no
            // identifier while B appears twice, with values 2 and 3. The first Language has no
            // lang attribute, and in en the string Y is empty.
            var document = Parse("<D><Types><EnumType><Enum identifier='A'><Value>1</Value></Enum></EnumType>" +
                "<EnumType name='E'><Enum><Value>1</Value></Enum><Enum identifier='B'><Value>2</Value></Enum><Enum identifier='B'><Value>3</Value></Enum></EnumType></Types>" +
                "<Strings><Language><String identifier='X'>x</String></Language><Language lang='en'><String identifier='Y'></String><String identifier='Z'>z</String></Language></Strings></D>");

            // Only E is read, because the nameless EnumType is dropped.
            var enumType = Assert.Single(document.GetEnumTypes().Values);
            // The identifier-less Enum is skipped and the duplicate B keeps its first value, 2.
            Assert.Equal("2", Assert.Single(enumType.EnumValues).Value.Value);
            // The Language without lang is dropped and the empty string Y is skipped, which leaves
            // only Z.
            var language = Assert.Single(document.GetStrings().Values);
            Assert.Equal("Z", Assert.Single(language.StringsCollection).Key);
        }

        [Fact]
        public void ANonNumericCategoryOrParameterIdStopsTheRead()
        {
            // The category is the text CPU and the parameter id carries a 0x prefix. Unlike the
            // malformed types above, these stop the read with an exception rather than being
            // skipped.
            var document = Parse("<D><Device><DeviceInfo><Category>CPU</Category></DeviceInfo><Parameter ParameterId='0x85000001'><Default>2</Default></Parameter></Device></D>");

            // ToList makes the lambda iterate the sequence, so the exception is caught whether
            // GetCategories parses eagerly or while enumerating.
            Assert.Throws<FormatException>(() => document.GetCategories().ToList());
            // GetNumberOfSlots fails on the same document with the same exception type.
            Assert.Throws<FormatException>(() => document.GetNumberOfSlots());
        }

        /// <summary>
        /// The path is resolved from the test's base directory, so the Devices folder must be
        /// present in the output. The reader can be disposed before returning because Load has
        /// already read the whole document.
        /// </summary>
        private static XmlElement Load(string deviceName)
        {
            var document = XmlSafeLoading.CreateDocument();
            using (var reader = XmlSafeLoading.CreateReader(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Devices", deviceName + ".devdesc.xml")))
            {
                document.Load(reader);
            }

            return document.DocumentElement;
        }

        /// <summary>A module as LibraryWorker makes it of a head's module: the module's interfaces with the head's types and strings.</summary>
        private static LibraryDevice AsLibraryDevice(InternalModule module, XmlElement headDocument)
        {
            return new LibraryDevice { Name = module.NameTag.DefaultValue, Interfaces = module.Interfaces, Languages = headDocument.GetStrings(), StructTypes = headDocument.GetStructTypes(), EnumTypes = headDocument.GetEnumTypes() };
        }

        /// <summary>
        /// Builds a plain XmlDocument for inline fragments without going through XmlSafeLoading.
        /// LoadXml throws XmlException on text that is not well formed.
        /// </summary>
        private static XmlElement Parse(string xml)
        {
            var document = new XmlDocument();
            document.LoadXml(xml);
            return document.DocumentElement;
        }
    }
}
