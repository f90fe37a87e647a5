/*
 * Runs FdtCore's environment, catalogue, scan matching, topology import and export, progress texts
 * and DTM function menus against a temporary folder. Start initialises the shared
 * ConnectionContext if none exists, then creates an FdtEnvironment over the folder, its schema
 * folder and a catalogue file. It records each environment so Dispose can finalize them before the
 * folder is removed. UpdateCatalog starts the catalogue's asynchronous update and blocks until
 * UpdateFinished fires. Tests that need catalogue contents call Start and then UpdateCatalog,
 * while the rest call static providers and file helpers directly.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Threading;
using DataManagement;
using Fdt.Datatypes;
using Fdt.Dtm.Functions;
using Fdt.Frame.ImportExport;
using FdtCore;
using FdtCore.Catalog;
using FdtCore.Commands;
using FdtCore.Commands.Templates;
using FdtCore.ImportExport;
using FdtCore.ScanTopology;
using OEMFDTContainer.Runtime;
using Xunit;

namespace Cyrenia.Tests
{
    /// <summary>
    /// 005 FdtCore on the FDT container stand-in. Its projects, topology and device commands need
    /// WPF (every BaseObject property change goes through AsyncProvider.RunInUIThread, which reads
    /// System.Windows.Application, and MessageProvider, LogProvider and the dialogs use WPF types),
    /// which does not load under Mono; these tests run the paths that touch none. They share the
    /// program's one ConnectionContext with the DataManagement tests, so they do not run beside them.
    /// </summary>
    [Collection("ConnectionContext")]
    public sealed class FdtCoreTests : IDisposable
    {
        /// <summary>
        /// xUnit creates a new instance for each test, so every test gets its own folder and
        /// environment list, both cleaned up in Dispose.
        /// </summary>
        private readonly TempFolder folder = new TempFolder();
        private readonly List<FdtEnvironment> environments = new List<FdtEnvironment>();

        public void Dispose()
        {
            // Finalize(true) is called on every environment Start created, including ones the test
            // already finalized. This happens before the folder is disposed.
            environments.ForEach(environment => environment.Finalize(true));
            folder.Dispose();
        }

        [Fact]
        public void EnvironmentStartsWithTheStoredCatalogueAndStops()
        {
            // A fresh folder holds no catalogue, so the environment starts with no communication
            // DTMs and reports that an update is required.
            FdtEnvironment first = Start();
            Assert.Empty(first.Catalog.CommunicationDtms);
            Assert.True(first.Catalog.IsUpdateRequired);
            UpdateCatalog(first);
            // A successful Finalize returns true and leaves RuntimeFrame null.
            Assert.True(first.Finalize());
            Assert.Null(first.RuntimeFrame);

            // The catalogue was kept in the catalogue file through the database adapter.
            FdtEnvironment second = Start();
            // The second environment reads the same catalogue file, so no update is required and
            // the entries are already present.
            Assert.False(second.Catalog.IsUpdateRequired);
            Assert.Equal(new[] { "HART Modem", "Profibus Master" }, second.Catalog.CommunicationDtms.Select(entry => entry.Name));
            Assert.NotNull(second.ProjectsManager);
        }

        [Fact]
        public void ConfigurationWithoutTheSchemaFolderIsRefused()
        {
            // The config is written into the base folder that Start passes on. Its appSettings
            // lacks the schema-folder entry, so creating the environment throws
            // ApplicationException.
            File.WriteAllText(folder.File("RuntimeFrame.dll.config"), "<configuration><appSettings /></configuration>");
            Assert.Throws<ApplicationException>(() => Start());
        }

        [Fact]
        public void CatalogueGroupsItsEntriesByTypeVendorProtocolAndClassification()
        {
            FdtEnvironment environment = Start();
            UpdateCatalog(environment);
            // Groups are keyed by name, and ToDictionary would throw if two groups shared one.
            Dictionary<string, CatalogGroup> groups = environment.Catalog.Groups.ToDictionary(group => group.Name);

            Assert.Equal(new[] { "Communication DTM", "Device DTM", "Gateway DTM", "Module DTM" }, groups["DTM types"].SubGroups.Select(subGroup => subGroup.Name));
            // The three Device DTM versions come back in ascending order.
            Assert.Equal(new[] { "1.0.0", "1.1.0", "3.0.0" }, Items(groups["DTM types"], "Device DTM").Select(entry => entry.Version));
            Assert.Equal(new[] { "Stand-in Devices" }, groups["Vendors"].SubGroups.Select(subGroup => subGroup.Name));
            // A communication DTM requires no protocol and is filed under the one it supports.
            Assert.Equal(new[] { "HART Modem", "Pressure Transmitter", "Pressure Transmitter", "Temperature Transmitter" }, Items(groups["Protocols"], "HART").Select(entry => entry.Name));
            Assert.Equal(new[] { "Profibus HART Gateway", "Profibus Master", "Remote IO Head" }, Items(groups["Protocols"], "Profibus DP/V1").Select(entry => entry.Name));
            Assert.Equal(new[] { "Communication adapter", "Gateway", "Pressure", "Remote I/O", "Temperature" }, groups["Device classification"].SubGroups.Select(subGroup => subGroup.Name));

            // Single requires the catalogue to hold exactly one gateway DTM.
            CatalogEntry gateway = Items(groups["DTM types"], "Gateway DTM").Single();
            Assert.Equal("2.0", gateway.FdtVersion);
            // The gateway's first supported protocol id yields the same three device types that
            // are filed under HART, without the HART Modem.
            Assert.Equal(new[] { "Pressure Transmitter", "Pressure Transmitter", "Temperature Transmitter" }, environment.Catalog.GetTypesByProtocol(gateway.OriginalData.SupportedProtocols[0].ProtocolId).Select(type => type.Name));
        }

        [Fact]
        public void ScannedDevicesAreOfferedTheirMatchingDtmsOrTheTypesOfTheirProtocol()
        {
            FdtEnvironment environment = Start();
            UpdateCatalog(environment);
            // The modem's protocol id is turned into a string, the form in which a scan result
            // carries it.
            string hart = environment.Catalog.CommunicationDtms.Single(entry => entry.Name == "HART Modem").OriginalData.SupportedProtocols[0].ProtocolId.ToString();

            // Vendor and type match catalogue entries, so both Pressure Transmitter versions come
            // back, newest first. Each is an exact match that requires HART.
            List<ScanCatalogEntry> matches = Fdt1ResultsHandler.Filter(environment.Catalog, Device(hart, "Stand-in Devices", "Pressure Transmitter")).ToList();
            Assert.Equal(new[] { "1.1.0", "1.0.0" }, matches.Select(entry => entry.Version));
            Assert.All(matches, entry => Assert.True(entry.IsExactMatch));
            Assert.Equal("HART", matches[0].RequiredProtocol);

            // With an unknown vendor and type, the result is every device type of the protocol,
            // and none is marked exact.
            List<ScanCatalogEntry> generic = Fdt1ResultsHandler.Filter(environment.Catalog, Device(hart, "Other Vendor", "Valve")).ToList();
            Assert.Equal(new[] { "Pressure Transmitter", "Pressure Transmitter", "Temperature Transmitter" }, generic.Select(entry => entry.Name));
            Assert.DoesNotContain(generic, entry => entry.IsExactMatch);
        }

        [Fact]
        public void ExportFileIsReadBackAndAnotherFileIsRefused()
        {
            var exported = new TopologyImportExport();
            var deviceType = new DTMCatalogData.DeviceTypeInfoEntry { Identifier = "id", Name = "Pressure Transmitter", Version = "1.0.0" };
            // The first node is an Fdt1DtmNode with engineering data. The second is a plain
            // DtmNode linked to it through ParentDtmId "a".
            exported.DtmNodes.Add(new Fdt1DtmNode { DtmId = "a", Tag = "PT-1", ChannelId = "HC1", ParentDtmId = "p", DeviceType = deviceType, EngineeringData = new byte[] { 1, 2, 3 } });
            exported.DtmNodes.Add(new DtmNode { DtmId = "b", Tag = "TT-2", ParentDtmId = "a", DeviceType = deviceType });
            ImportExportFile.Write(folder.File("topology.xml"), exported);

            TopologyImportExport imported = ImportExportFile.Read(folder.File("topology.xml"));
            // IsType shows that the file records which kind of node each entry is, so the subclass
            // and its byte data survive the round trip.
            var first = Assert.IsType<Fdt1DtmNode>(imported.DtmNodes[0]);
            Assert.Equal(new byte[] { 1, 2, 3 }, first.EngineeringData);
            Assert.Equal(new[] { "PT-1", "TT-2" }, imported.DtmNodes.Select(node => node.Tag));
            Assert.Equal("a", imported.DtmNodes[1].ParentDtmId);
            Assert.Equal("Pressure Transmitter", imported.DtmNodes[1].DeviceType.Name);

            // A well-formed XML file with a different root is not an error: Read returns null for
            // it.
            File.WriteAllText(folder.File("other.xml"), "<Other />");
            Assert.Null(ImportExportFile.Read(folder.File("other.xml")));
        }

        [Fact]
        public void LongOperationsReportTheirProgressTexts()
        {
            var texts = new List<string>();
            // Each progress report adds its OperationRunning text. ReportProgress is a static
            // event, so the handler is detached in finally.
            LongOperationEventHandler report = (sender, e) => texts.Add(e.OperationRunning);
            LongOperationProvider.ReportProgress += report;
            try
            {
                // Without a percentage the upload reports its starting text, and with 40 it
                // reports the running text.
                LongOperationProvider.Update(this, true, DeviceOperation.Upload);
                LongOperationProvider.Update(this, true, DeviceOperation.Upload, 40);
                // The last argument is a total and the one before it a zero-based index: index 2
                // of 5 reads "device 3 of 5", and index 0 of 2 reads "channel 1 of 2".
                LongOperationProvider.Update(this, true, TopologyOperation.Export, 0, 2, 5);
                LongOperationProvider.Update(this, true, TopologyOperation.ScanItem, 0, 0, 2);
                // The canceling text is read directly rather than through the event.
                texts.Add(LongOperation.GetCancelingOperation(TopologyOperation.Import));
                Assert.Equal(new[] { "Starting upload...", "Uploading...", "Exporting device 3 of 5...", "Scanning channel 1 of 2...", "Canceling import..." }, texts);
            }
            finally
            {
                LongOperationProvider.ReportProgress -= report;
                // After the handler is detached, running is set to false with Guid.Empty, so this
                // last report is not recorded.
                LongOperationProvider.Update(this, false, Guid.Empty);
            }
        }

        [Fact]
        public void DtmFunctionsJoinTheStandardMenuEntryOfTheirApplication()
        {
            // Loader.Load fills the standard menu template, with one entry for each name of
            // Fdt.ApplicationId, in that order.
            Loader.Load();
            List<StandardMenuTemplate> entries = Loader.StandardMenuTemplate.Items.Cast<StandardMenuTemplate>().ToList();
            Assert.Equal(Enum.GetNames(typeof(Fdt.ApplicationId)), entries.Select(entry => entry.AppId));

            // The menu is built from the template entries with no function attached yet, and it
            // starts hidden.
            var menu = new CommandsGroup(Loader.StandardMenuTemplate.Caption, Loader.StandardMenuTemplate.ToolTip);
            menu.Commands.AddRange(entries.Select(entry => new DtmFunctionCommand(entry.AppId, entry.Caption, entry.ToolTip, null)));
            Assert.Equal("Configuration", menu.Name);
            Assert.False(menu.IsVisible);

            var online = new ExecutableFunction { Label = "Online parameters", ApplicationId = Fdt.ApplicationId.OnlineParameterize };
            // An application id name attaches the function to the matching existing command, here
            // the fourth one. That command keeps the template's caption instead of the function's
            // label and makes the menu visible.
            DtmFunctionCommand standard = DtmFunctionCommand.Load(menu, "OnlineParameterize", null, online);
            Assert.Same(menu.Commands[3], standard);
            Assert.Equal("Online parameterize", standard.Name);
            Assert.True(standard.CanExecute(null));
            Assert.True(menu.IsVisible);

            // An empty id matches no template entry, so a new command named after the function's
            // label is appended.
            DtmFunctionCommand other = DtmFunctionCommand.Load(menu, string.Empty, null, new ExecutableFunction { Label = "Zero trim" });
            Assert.Same(menu.Commands.Last(), other);
            Assert.Equal("Zero trim", other.Name);
        }

        private static IEnumerable<CatalogEntry> Items(CatalogGroup group, string subGroup)
        {
            return group.SubGroups.Single(candidate => candidate.Name == subGroup).Items;
        }

        /// <summary>
        /// Builds a scan result with the given protocol, vendor and type. The bus address is the
        /// same for every call.
        /// </summary>
        private static ScanIdentificationInfo Device(string protocolId, string vendor, string type)
        {
            return new ScanIdentificationInfo
            {
                ProtocolID = new IdentificationValue { Value = protocolId },
                IdManufacturer = new IdentificationValue { Value = vendor },
                IdDeviceType = new IdentificationValue { Value = type },
                BusAddress = "1",
            };
        }

        internal static void UpdateCatalog(FdtEnvironment environment)
        {
            // The handler is subscribed before StartUpdate so a quick finish is not missed. Wait
            // fails the test if the update takes longer than 10 seconds.
            using (var finished = new ManualResetEventSlim())
            {
                environment.Catalog.UpdateFinished += (sender, e) => finished.Set();
                environment.Catalog.StartUpdate();
                Assert.True(finished.Wait(10000));
            }
        }

        /// <summary>
        /// As FdtFrame.Startup does, once the program has set up the storage (any connection
        /// context serves the catalogue).
        /// </summary>
        private FdtEnvironment Start()
        {
            // The context is set up once and reused by later calls, including the second Start
            // within one test.
            if (ConnectionContext.GetCurrent() == null)
            {
                ConnectionContext.Initialize(folder.Path, ".projarch", ".objarch", IPAddress.Loopback, 5432, "fdt", string.Empty, "fdt");
            }

            // The environment uses the folder as its base, a schema folder inside it and a
            // catalogue file under Catalog. Adding it to environments lets Dispose finalize it.
            FdtEnvironment environment = FdtEnvironment.Create(folder.Path, folder.File("FDT XML Schemas"), Path.Combine(folder.Path, "Catalog", "DtmRepository.catarch"));
            environments.Add(environment);
            return environment;
        }
    }
}
