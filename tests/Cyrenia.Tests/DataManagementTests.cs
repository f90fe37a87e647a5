/*
 * Runs the persistence layer end to end against a temporary folder and a PostgreSQL server: each
 * test sets up the process-wide ConnectionContext through Start, connects through
 * ConnectionAdapter, saves through CommonProjectAdapter, ArchitectureAdapter and the FDT frame
 * adapter in that order, then starts the context again and opens the project to check that every
 * written value comes back. Start must run before Adapter, Save or AssertOpens, since they read
 * ConnectionContext.GetCurrent(). Every adapter made here reports into the errors list, and most
 * tests end by asserting that list is empty. The xUnit collection keeps these tests from running
 * in parallel with others of the same collection, since the context is shared.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Runtime.Serialization;
using System.Security;
using DataManagement;
using DataManagement.AutomationData;
using DataManagement.CommonData;
using DataManagement.FdtData;
using DataManagement.Security;
using FdtCore;
using FdtCore.Catalog;
using Npgsql;
using OEMFDTContainer.Runtime;
using OEMFDTContainer.Runtime.Callbacks;
using Xunit;

namespace Cyrenia.Tests
{
    /// <summary>
    /// Persistence as 006 and 005 call it: local archives and the PostgreSQL server that .ci/run
    /// starts on loopback, found through the CYRENIA_PG_* variables it sets.
    /// </summary>
    [Collection("ConnectionContext")]
    public sealed class DataManagementTests : IDisposable
    {
        /// <summary>
        /// Each setting falls back to a fixed value when its environment variable is unset.
        /// </summary>
        private static readonly string Host = Setting("CYRENIA_PG_HOST", "127.0.0.1");
        private static readonly int Port = int.Parse(Setting("CYRENIA_PG_PORT", "55432"));
        private static readonly string User = Setting("CYRENIA_PG_USER", "cyrenia");
        private static readonly string Password = Setting("CYRENIA_PG_PASSWORD", "cyrenia-tests");
        /// <summary>
        /// Evaluated once for the class, so every test uses this one database unless it passes its
        /// own name to Start.
        /// </summary>
        private static readonly string Database = NewDatabaseName();

        private static readonly UserInformation Tester = new UserInformation { UserName = "tester" };

        /// <summary>
        /// xUnit builds a new instance for each test, so these ids are fresh per test;
        /// CreateFilledProject writes under them and AssertOpens reads them back.
        /// </summary>
        private readonly Guid dtmId = Guid.NewGuid();
        private readonly Guid nodeId = Guid.NewGuid();
        private readonly Guid formatId = Guid.NewGuid();
        private readonly TempFolder folder = new TempFolder();
        /// <summary>
        /// Filled by the DataHandlingError handlers attached in Adapter, Save and AssertOpens.
        /// </summary>
        private readonly List<DataHandlingErrorEventArgs> errors = new List<DataHandlingErrorEventArgs>();

        [Fact]
        public void FirstServerConnectCreatesTheDatabaseSchemasTablesAndFunctionsAndLaterConnectsKeepThem()
        {
            // A fresh database name, so the first server connect below has to create the database
            // and its objects.
            string database = NewDatabaseName();
            Start(ConnectionStrategy.Local, database);
            Connect(ConnectionStrategy.Server);
            // The second connect must succeed on the existing database and leave the same objects
            // in place.
            Connect(ConnectionStrategy.Server);

            using (var connection = new NpgsqlConnection($"Host={Host};Port={Port};Username={User};Password={Password};Database={database}"))
            {
                connection.Open();
                var tables = Query(connection, "SELECT table_schema || '.' || table_name FROM information_schema.tables WHERE table_schema IN ('public', 'automation', 'fdt') ORDER BY 1");
                // Exactly these seven tables across the three schemas, sorted by the concatenated
                // schema and table name.
                Assert.Equal(new[] { "automation.architecture", "fdt.dtm", "fdt.dtmdata", "fdt.fdt_binary", "fdt.fdt_xml", "fdt.topology_node", "public.project" }, tables);
                var functions = Query(connection, "SELECT p.proname FROM pg_proc p JOIN pg_namespace n ON n.oid = p.pronamespace WHERE n.nspname IN ('public', 'automation', 'fdt')");
                // A fixed count: adding or dropping any function in the three schemas changes it.
                Assert.Equal(26, functions.Count);
            }

            Assert.Empty(errors);
        }

        [Fact]
        public void AWrongPasswordAndARefusedPortAreReported()
        {
            var adapter = new ConnectionAdapter();
            adapter.DataHandlingError += (sender, e) => errors.Add(e);
            // Nothing listens on this port any more, so a connect there is refused.
            int refusedPort = FreePort();

            // The password goes in encrypted, as the adapters expect; the successful test adds no
            // error.
            Assert.True(adapter.TestConnection(serverAddress: Address, port: Port, User, pass: Encrypt(Password)));
            Assert.False(adapter.TestConnection(serverAddress: Address, port: Port, User, pass: Encrypt("wrong")));
            Assert.False(adapter.TestConnection(serverAddress: Address, port: refusedPort, User, pass: Encrypt(Password)));

            // Only two errors: one for the wrong password and one for the refused port, in that
            // order.
            Assert.Equal(new[] { "The database server did not accept the user name or the password.", "The database server does not respond." }, errors.Select(e => e.Details));
            Assert.Equal($"Could not reach the database server at {Host}, port {refusedPort}.", errors[1].Message);

            // Settings changed to the refused port after a connect: the project list reports it.
            ConnectionContext context = Start(ConnectionStrategy.Server);
            // The stored settings now point at the refused port although the connect above
            // succeeded.
            context.Update(Address, refusedPort, User, Encrypt(Password));
            // Cleared so that only the error raised by the project list is counted.
            errors.Clear();
            // The project list comes back empty instead of throwing, and exactly one error is
            // raised, tagged with the server connection.
            Assert.Empty(Adapter(ConnectionStrategy.Server, context.LatestServer.EnvironmentId).GetProjects());
            Assert.Equal(ConnectionStrategy.Server, Assert.Single(errors).Connection);
        }

        [Fact]
        public void AProjectIsSavedAsOneArchiveAndOpensFromTheLocalList()
        {
            ConnectionContext context = Start(ConnectionStrategy.Local);
            Guid projectId = Guid.NewGuid();
            IFdtFrameAdapter fdt = CreateFilledProject(projectId);

            Assert.True(Save(context, projectId, "Plant", fdt));
            // Releases the project in the FDT adapter so the open below has to read it from the
            // archive.
            fdt.Release(projectId.ToString());
            // The project's folder holds a single archive named after the project.
            Assert.Equal(new[] { "Plant.projarch" }, Directory.GetFiles(Path.Combine(folder.Path, "Plant")).Select(Path.GetFileName));

            // Starting the context again stands for a restart; the test's folder is new, so
            // exactly one project is listed.
            context = Start(ConnectionStrategy.Local);
            ProjectSummary summary = Assert.Single(Adapter(ConnectionStrategy.Local, context.LatestLocal.EnvironmentId).GetProjects());
            AssertOpens(summary, projectId, "Plant.projarch", out _);
            Assert.Empty(errors);
        }

        [Fact]
        public void ARenamedProjectMovesToItsNewNameAlsoWhenTheProjectsFolderBearsTheOldOne()
        {
            // The projects folder is itself named Plant, like the project, so the rename must move
            // only the project's own folder.
            string projects = Path.Combine(folder.Path, "Plant");
            ConnectionContext context = Start(ConnectionStrategy.Local, projects: projects);
            Guid projectId = Guid.NewGuid();
            Assert.True(Save(context, projectId, "Plant", null));

            // Passing the old name as previousName makes this save a rename.
            Assert.True(Save(context, projectId, "Mill", null, previousName: "Plant"));
            Assert.Equal(new[] { "Mill.projarch" }, Directory.GetFiles(Path.Combine(projects, "Mill")).Select(Path.GetFileName));
            // The project's old folder is gone while the projects folder, also named Plant,
            // remains, since it now holds Mill.
            Assert.False(Directory.Exists(Path.Combine(projects, "Plant")));
            Assert.Empty(errors);
        }

        [Fact]
        public void AProjectIsSavedOnTheServerListedByLastAccessAndOpened()
        {
            ConnectionContext context = Start(ConnectionStrategy.Server);
            Guid olderId = Guid.NewGuid();
            Guid projectId = Guid.NewGuid();
            IFdtFrameAdapter fdt = CreateFilledProject(projectId);

            // Older is saved first and without FDT data, so Plant has the later access.
            Assert.True(Save(context, olderId, "Older", null));
            Assert.True(Save(context, projectId, "Plant", fdt));
            fdt.Release(projectId.ToString());

            context = Start(ConnectionStrategy.Server);
            // Filtered to this test's two projects, since the shared database also holds other
            // tests' projects.
            var listed = Adapter(ConnectionStrategy.Server, context.LatestServer.EnvironmentId).GetProjects()
                .Where(summary => summary.ProjectId == projectId || summary.ProjectId == olderId).ToList();
            // The most recently accessed comes first: Plant before Older.
            Assert.Equal(new[] { projectId, olderId }, listed.Select(summary => summary.ProjectId));
            fdt = AssertOpens(listed[0], projectId, "Plant.projarch", out IProjectRecord2 project);

            // A data block removed after a load is deleted on the server by the next save.
            IDTMInstanceData data = project.DTMTable[dtmId.ToString()].InstanceData;
            // The block set is locked for the change and unlocked before the save.
            data.Lock(Tester, out _);
            data.RemoveRecord("diagnosis");
            data.Unlock();
            fdt.Save(projectId.ToString());
            fdt.Release(projectId.ToString());
            // Starting again and making a new FDT adapter makes the reload read from the server
            // and not from the adapter that did the save.
            Start(ConnectionStrategy.Server);
            fdt = CreateFdtAdapter();
            project = fdt.GetProjectRecord(projectId.ToString(), Tester, DataAccessModeEnum.Open, out _);
            // CreateFilledProject wrote two blocks, parameters and diagnosis; with diagnosis
            // removed, one is left.
            Assert.Equal(1, project.DTMTable[dtmId.ToString()].InstanceData.Count());

            // A data block added, removed and added again keeps the bytes last written through two saves.
            data = project.DTMTable[dtmId.ToString()].InstanceData;
            data.Lock(Tester, out _);
            // Add, remove and add again within one lock; only the last add carries data, a single
            // byte 12.
            data.AddRecord("events");
            data.RemoveRecord("events");
            data.AddRecord("events").WriteData(new byte[] { 12 });
            data.Unlock();
            fdt.Save(projectId.ToString());
            // Saved twice, so the second save must neither drop nor duplicate the block.
            fdt.Save(projectId.ToString());
            fdt.Release(projectId.ToString());
            Start(ConnectionStrategy.Server);
            fdt = CreateFdtAdapter();
            project = fdt.GetProjectRecord(projectId.ToString(), Tester, DataAccessModeEnum.Open, out _);
            Assert.Equal(new byte[] { 12 }, project.DTMTable[dtmId.ToString()].InstanceData["events"].ReadData());

            // A DTM removed, added again and removed again before a save is deleted by that save.
            project.DTMTable.RemoveDTM(dtmId.ToString());
            // Remove, add and remove again: the net change is a removal.
            project.DTMTable.Add(dtmId.ToString());
            project.DTMTable.RemoveDTM(dtmId.ToString());
            fdt.Save(projectId.ToString());
            fdt.Release(projectId.ToString());
            Start(ConnectionStrategy.Server);
            // The project's only DTM is gone after the reload, so the table is empty.
            Assert.Equal(0, CreateFdtAdapter().GetProjectRecord(projectId.ToString(), Tester, DataAccessModeEnum.Open, out _).DTMTable.Count());
            Assert.Empty(errors);
        }

        [Fact]
        public void AfterTheTargetSwitchesFromServerToLocalTheNextSaveKeepsTheBlocksTheServerHeld()
        {
            ConnectionContext context = Start(ConnectionStrategy.Server);
            Guid projectId = Guid.NewGuid();
            IFdtFrameAdapter fdt = CreateFilledProject(projectId);
            // The first save goes to the server.
            Assert.True(Save(context, projectId, "Plant", fdt));

            // From here the local connection is the current one.
            Connect(ConnectionStrategy.Local);
            context.UpdateProjectContext(projectId);
            // The FDT adapter still holds what it saved to the server; this save has to write
            // those blocks into the local archive, which AssertOpens checks value by value below.
            Assert.True(Save(context, projectId, "Plant", fdt));
            fdt.Release(projectId.ToString());
            context.UpdateProjectContext(projectId);

            // Started again on the local connection; the one archive listed must open with every
            // block CreateFilledProject wrote.
            context = Start(ConnectionStrategy.Local);
            AssertOpens(Assert.Single(Adapter(ConnectionStrategy.Local, context.LatestLocal.EnvironmentId).GetProjects()), projectId, "Plant.projarch", out _);
            Assert.Empty(errors);
        }

        [Fact]
        public void AContainerProjectWithADeviceSavedOnTheServerIsFoundAndReopensWithIt()
        {
            ConnectionContext context = Start(ConnectionStrategy.Server);
            string projectId = Guid.NewGuid().ToString();
            FdtEnvironment environment = StartFdt();
            // Single fails unless the updated catalogue holds exactly one communication DTM named
            // HART Modem.
            CatalogEntry modem = environment.Catalog.CommunicationDtms.Single(entry => entry.Name == "HART Modem");
            IFrameProject project = environment.RuntimeFrame.CreateProject(projectId, environment, environment);
            // The DTM's id is kept so the topology check after reopening can look for it.
            string deviceId = project.DTMs.AddDtm(TypeInfoProvider.Create(modem.OriginalData)).DTMID;
            project.Topology.AddDTM(deviceId, null, null, true);
            // The container saves its project first; Save then stores it on the server through the
            // environment's frame adapter.
            project.SaveProject(false);
            Assert.True(Save(context, new Guid(projectId), "Plant", environment.FdtFrameAdapter));
            // Finalized before the restart so the reopen below starts from the server's data.
            environment.Finalize(true);

            Start(ConnectionStrategy.Server);
            environment = StartFdt();
            Assert.True(environment.FdtFrameAdapter.Exists(projectId));
            project = environment.RuntimeFrame.OpenProject(projectId, environment, environment.DataAccessMode, out _, environment);
            Assert.Equal(new[] { "HART Modem" }, project.DTMs.Select(dtm => dtm.TAG));
            // The device added to the topology must come back among its root nodes.
            Assert.True(project.Topology.RootNodes.Contains(deviceId));
            environment.Finalize(true);
            Assert.Empty(errors);
        }

        /// <summary>
        /// xUnit calls Dispose after each test, which disposes that test's temporary folder.
        /// </summary>
        public void Dispose()
        {
            folder.Dispose();
        }

        /// <summary>
        /// Host must be an IP literal: IPAddress.Parse throws FormatException on a host name.
        /// </summary>
        private static IPAddress Address => IPAddress.Parse(Host);

        private static string Setting(string name, string fallback)
        {
            return Environment.GetEnvironmentVariable(name) ?? fallback;
        }

        private static string NewDatabaseName()
        {
            // The "N" format gives 32 lower-case hex digits without hyphens; 12 of them after the
            // 14-character prefix make a 26-character name of letters, digits and underscores
            // only.
            return "cyrenia_tests_" + Guid.NewGuid().ToString("N").Substring(0, 12);
        }

        private static string Encrypt(string text)
        {
            // Built character by character into a SecureString, since SafetyManager encrypts that
            // form and the adapters and context take passwords only encrypted.
            var secure = new SecureString();
            foreach (char letter in text)
            {
                secure.AppendChar(letter);
            }

            return SafetyManager.GetSafe().Encrypt(secure);
        }

        private static int FreePort()
        {
            // Port 0 lets the system pick a free port; it is read and the listener stopped, so the
            // port stays unused unless another process takes it in between.
            var listener = new TcpListener(Address, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }

        private static List<string> Query(NpgsqlConnection connection, string sql)
        {
            var rows = new List<string>();
            using (var command = new NpgsqlCommand(sql, connection))
            using (var reader = command.ExecuteReader())
            {
                while (reader.Read())
                {
                    // Reads only the first column of each row as text; both queries select a
                    // single text column.
                    rows.Add(reader.GetString(0));
                }
            }

            return rows;
        }

        /// <summary>As 005's FdtEnvironment does.</summary>
        private IFdtFrameAdapter CreateFdtAdapter()
        {
            // The catalogue file sits in the test's temporary folder, so each test starts with its
            // own.
            return FdtFrameAdapterFactory.Create(folder.File("catalog.xml"));
        }

        /// <summary>As FdtFrame.Startup does, with the catalogue updated.</summary>
        private FdtEnvironment StartFdt()
        {
            FdtEnvironment environment = FdtEnvironment.Create(folder.Path, folder.File("FDT XML Schemas"), folder.File("catalog.xml"));
            // Refreshed so the catalogue lists the DTMs the container test picks by name.
            FdtCoreTests.UpdateCatalog(environment);
            return environment;
        }

        /// <summary>What the FDT container stores for a new project: one DTM with two data blocks, one node.</summary>
        private IFdtFrameAdapter CreateFilledProject(Guid projectId)
        {
            IFdtFrameAdapter fdt = CreateFdtAdapter();
            IProjectRecord2 project = fdt.CreateNewProjectRecord(projectId.ToString(), Tester);
            // The project must lock; each record below is locked before it is written and unlocked
            // after.
            Assert.True(project.Lock(Tester, out _));
            project.SaveEngineeringData(new byte[] { 1, 2, 3 });
            // The attribute text holds a double quote and an apostrophe, and AssertOpens expects
            // it back unchanged.
            project.SaveCustomAttributes("<Attributes Tag=\"Pump's valve\" />");
            project.Unlock();

            IDTMRecord2 dtm = project.DTMTable.Add(dtmId.ToString());
            dtm.Lock(Tester, out _);
            dtm.SaveEngineeringData(new byte[] { 4, 5 });
            dtm.SaveCustomAttributes("<Dtm Tag='FT-101' />");
            dtm.Unlock();
            dtm.InstanceData.Lock(Tester, out _);
            dtm.InstanceData.FormatId = formatId;
            dtm.InstanceData.AddRecord("parameters").WriteData(new byte[] { 6, 7, 8 });
            IDTMInstanceDataRecord diagnosis = dtm.InstanceData.AddRecord("diagnosis");
            // The descriptor differs from the record's name, so AssertOpens checks the two apart.
            diagnosis.Descriptor = "events";
            diagnosis.WriteData(new byte[] { 9 });
            dtm.InstanceData.Unlock();

            ITopologyRecord2 node = project.TopologyTable.Add(nodeId.ToString());
            node.Lock(Tester, out _);
            node.SaveEngineeringData(new byte[] { 10, 11 });
            node.Unlock();
            return fdt;
        }

        /// <summary>As ApplicationConfiguration.Initialize and the start-up connect do.</summary>
        private ConnectionContext Start(ConnectionStrategy connection, string database = null, string projects = null)
        {
            // Initializes the process-wide context: projects folder (the test folder by default),
            // archive extensions, server settings and database (the shared one by default).
            ConnectionContext.Initialize(projects ?? folder.Path, ".projarch", ".objarch", Address, Port, User, Encrypt(Password), database ?? Database);
            // The strategy is set before Connect, which reads the latest local or server
            // environment from this context.
            ConnectionContext.GetCurrent().UpdateConnection(connection);
            Connect(connection);
            // Returned after Connect, so the caller gets the context as it stands after
            // connecting.
            return ConnectionContext.GetCurrent();
        }

        /// <summary>As ConnectionManager.ConnectLocal and ConnectServer do.</summary>
        private void Connect(ConnectionStrategy connection)
        {
            ConnectionContext context = ConnectionContext.GetCurrent();
            string environmentId = connection == ConnectionStrategy.Local ? context.LatestLocal.EnvironmentId : context.LatestServer.EnvironmentId;
            ConnectionAdapter adapter = Adapter(connection, environmentId);
            // Must succeed; on a new database the first server connect creates its objects, as the
            // first test checks.
            Assert.True(adapter.Connect());
            // Makes this connection the current one; the remote id is then updated for it.
            adapter.UpdateCurrentConnection();
            adapter.UpdateRemoteId();
        }

        private ConnectionAdapter Adapter(ConnectionStrategy connection, string environmentId)
        {
            var adapter = new ConnectionAdapter(connection, environmentId);
            adapter.DataHandlingError += (sender, e) => errors.Add(e);
            return adapter;
        }

        /// <summary>As ConnectionManager.Save does: common data, architecture, FDT data, then the archive.</summary>
        private bool Save(ConnectionContext context, Guid projectId, string name, IFdtFrameAdapter fdt, string previousName = null)
        {
            var common = new CommonProjectAdapter();
            common.DataHandlingError += (sender, e) => errors.Add(e);
            // The archive path is name.projarch under the latest local environment; the previous
            // name defaults to the current one, so no rename happens unless one is passed.
            bool saved = common.Save(projectId, context.LatestLocal.GetPathAndName(name + ".projarch"), name + ".projarch", previousName ?? name, name);

            var architecture = new ArchitectureAdapter<Architecture>();
            architecture.DataHandlingError += (sender, e) => errors.Add(e);
            // &= still runs the architecture save when the common save failed, and keeps the
            // result false.
            saved &= architecture.SaveObject(projectId, new Architecture { Name = name, Levels = new List<string> { "Control", "Field" } });

            // A null adapter stands for a project with no FDT data, and that step is skipped.
            fdt?.Save(projectId.ToString());
            // The single & evaluates Finalize even when an earlier step failed; the save counts
            // only when every step and Finalize succeed.
            return saved & common.Finalize();
        }

        /// <summary>As ConnectionManager.Open and then 005's ProjectsManager.OpenProject do.</summary>
        private IFdtFrameAdapter AssertOpens(ProjectSummary summary, Guid projectId, string projectName, out IProjectRecord2 project)
        {
            var common = new CommonProjectAdapter();
            common.DataHandlingError += (sender, e) => errors.Add(e);
            Assert.True(common.Open(summary));
            Assert.Equal(projectId, common.GetId());
            Assert.Equal(projectName, common.GetName());
            // Takes the remote environment's id when the summary has one, and the local
            // environment's otherwise.
            ConnectionAdapter connection = Adapter(summary.Connection, summary.RemoteEnvironment?.EnvironmentId ?? summary.LocalEnvironment.EnvironmentId);
            // Making this connection current before the loads makes them read from where the
            // summary was found.
            connection.UpdateCurrentConnection();
            connection.UpdateRemoteId();

            // Only the architecture's levels are checked on the way back.
            var architecture = new ArchitectureAdapter<Architecture>().LoadObject(projectId, summary.Connection);
            Assert.Equal(new[] { "Control", "Field" }, architecture.Levels);

            // A new FDT adapter, so every value below comes from storage and not from the adapter
            // that saved it.
            IFdtFrameAdapter fdt = CreateFdtAdapter();
            Assert.True(fdt.Exists(projectId.ToString()));
            project = fdt.GetProjectRecord(projectId.ToString(), Tester, DataAccessModeEnum.Open, out _);
            Assert.Equal(new byte[] { 1, 2, 3 }, project.LoadEngineeringData());
            Assert.Equal("<Attributes Tag=\"Pump's valve\" />", project.LoadCustomAttributes());
            IDTMRecord2 dtm = project.DTMTable[dtmId.ToString()];
            Assert.Equal(new byte[] { 4, 5 }, dtm.LoadEngineeringData());
            Assert.Equal("<Dtm Tag='FT-101' />", dtm.LoadCustomAttributes());
            Assert.Equal(formatId, dtm.InstanceData.FormatId);
            Assert.Equal(new byte[] { 6, 7, 8 }, dtm.InstanceData["parameters"].ReadData());
            Assert.Equal(new byte[] { 9 }, dtm.InstanceData["diagnosis"].ReadData());
            Assert.Equal("events", dtm.InstanceData["diagnosis"].Descriptor);
            Assert.Equal(new byte[] { 10, 11 }, project.TopologyTable[nodeId.ToString()].LoadEngineeringData());
            return fdt;
        }

        /// <summary>
        /// Marked for data-contract serialization, with both properties as data members.
        /// </summary>
        [DataContract]
        public class Architecture
        {
            [DataMember]
            public string Name { get; set; }

            [DataMember]
            public List<string> Levels { get; set; }
        }
    }
}
