/*
 * Tests the FDT container's database adapter where no database engine runs. ProjectManager works
 * over ProjectStore, an in-memory IDataManager, to check shared reading, exclusive writing,
 * deferred deletion and saving. DBAdapter2 is checked for the rules on project records, its DTM
 * and topology tables through one shared helper, and locked instance data. Its catalogue is
 * checked for writing text, icons and bitmaps that a second adapter reads back. Opening an .sdf
 * file is expected to end in the SQL Server Compact not-installed error. The three users are
 * shared static instances, so lock holders and competitors can be compared by reference.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using OEMFDTContainer.Runtime;
using OEMFDTContainer.Runtime.Callbacks;
using OEMFDTContainer.Runtime.Callbacks.Exceptions;
using SydaRio.FdtContainer.DbAdapter;
using SydaRio.FdtContainer.DbAdapter.Exceptions;
using Xunit;
using IndexOutOfRangeException = SydaRio.FdtContainer.DbAdapter.Exceptions.IndexOutOfRangeException;
using KeyNotFoundException = SydaRio.FdtContainer.DbAdapter.Exceptions.KeyNotFoundException;

namespace Cyrenia.Tests
{
    public class SydaRioDbAdapterTests
    {
        private static readonly UserInformation Anna = new UserInformation { UserName = "anna" };
        private static readonly UserInformation Ben = new UserInformation { UserName = "ben" };
        private static readonly UserInformation Carl = new UserInformation { UserName = "carl" };

        [Fact]
        public void ReadersShareAProjectWhileAWriterHasItAloneAndAFailedLoadLeavesItClosed()
        {
            // The store starts with one project, Plant, and counts loads, saves and deletions, so
            // the test can see what the manager asked of it.
            var store = new ProjectStore("Plant");
            var projects = new ProjectManager();
            projects.Open(store);
            UserInformation[] competitors;

            var first = projects.OpenProject("Plant", Anna, DataAccessModeEnum.AccessModeRead, out competitors);
            var second = projects.OpenProject("Plant", Ben, DataAccessModeEnum.AccessModeRead, out competitors);
            Assert.NotNull(first);
            Assert.NotNull(second);
            // A writer is refused while readers hold the project. OpenProject returns null and
            // fills competitors with the current holders.
            Assert.Null(projects.OpenProject("Plant", Carl, DataAccessModeEnum.AccessModeWrite, out competitors));
            Assert.Equal(new[] { Anna, Ben }, competitors);
            // With only readers open, saving writes nothing to the store.
            projects.SaveProjects();
            Assert.Empty(store.Saved);

            first.Dispose();
            second.Dispose();
            // Disposing a record releases its hold, and once both readers are gone the manager has
            // no opened project.
            Assert.False(projects.HasOpenedProject);
            var writer = projects.OpenProject("Plant", Carl, DataAccessModeEnum.AccessModeWrite, out competitors);
            Assert.NotNull(writer);
            Assert.Null(projects.OpenProject("Plant", Anna, DataAccessModeEnum.AccessModeRead, out competitors));
            Assert.Equal(new[] { Carl }, competitors);
            // The count is 3: Anna, Ben and Carl each loaded once. The refused opens did not load.
            Assert.Equal(3, store.Loads);

            writer.Dispose();
            store.FailLoad = true;
            // A load that throws makes OpenProject return null, and the project is not left marked
            // as opened.
            Assert.Null(projects.OpenProject("Plant", Anna, DataAccessModeEnum.AccessModeRead, out competitors));
            Assert.False(projects.HasOpenedProject);
        }

        [Fact]
        public void SaveCreatesNewProjectsAndOnlyThenDeletesStoredOnes()
        {
            var store = new ProjectStore("Plant", "Line2");
            var projects = new ProjectManager();
            projects.Open(store);
            projects.CreateProject("Line3", Anna);

            // Deletion shows at once in ProjectNames, but the store is only touched when the
            // projects are saved.
            projects.DeleteProject("Line2");
            Assert.Equal(new[] { "Plant", "Line3" }, projects.ProjectNames);
            Assert.Empty(store.Deleted);

            projects.SaveProjects();
            Assert.Equal(new[] { "Line2" }, store.Deleted);
            Assert.Equal(new[] { "Plant", "Line3" }, store.Projects.Select(p => p.Name));
            // Only the newly created Line3 is written. Plant, never opened, is not saved again.
            Assert.Equal(new[] { "Line3" }, store.Saved);
        }

        [Fact]
        public void TheAdapterRefusesWhatItsProjectRulesForbid()
        {
            using (var temp = new TempFolder())
            using (var adapter = new DBAdapter2(temp.File("DtmCatalog.xml")))
            {
                IDBAdapter2 database = adapter;
                UserInformation[] competitors;
                // The record stays open until it is disposed below, which is what the following
                // refusals depend on.
                var record = database.CreateNewProjectRecord("Plant", Anna);

                Assert.Throws<ProjectAlreadyExistException>(() => database.CreateNewProjectRecord("Plant", Ben));
                Assert.Throws<ProjectNotClosedException>(() => database.DeleteProjectRecord("Plant"));
                Assert.Throws<ProjectNotClosedException>(() => adapter.Close());
                // Even while its record is open, the unsaved project cannot be fetched through
                // GetProjectRecord.
                Assert.Throws<ProjectNotExistException>(() => database.GetProjectRecord("Plant", Ben, DataAccessModeEnum.AccessModeRead, out competitors));
                // Save is refused because the adapter has no project file open.
                Assert.Throws<ProjectFileNotOpenedException>(() => adapter.Save());

                // Never saved, so a closed project goes at once.
                record.Dispose();
                database.DeleteProjectRecord("Plant");
                Assert.Empty(adapter.ProjectNames);
                // A second delete finds nothing and throws.
                Assert.Throws<ProjectNotExistException>(() => database.DeleteProjectRecord("Plant"));
                adapter.Close();
            }
        }

        [Fact]
        public void TheDtmTableFindsRecordsByIdAndSortedIndexAndKeepsLockedOnes()
        {
            // The DTM and topology tables are checked by the same helper, each passing its own
            // add, lookup, remove and index message.
            var dtms = NewProject().DTMTable;
            AssertKeyedTable<AddDTMRecordException, RemoveDTMRecordException>(
                id => dtms.Add(id), id => dtms[id], index => dtms[index], dtms.RemoveDTM, dtms.Count,
                "No DTM found for the specified index.");
        }

        [Fact]
        public void TheTopologyTableFindsRecordsByIdAndSortedIndexAndKeepsLockedOnes()
        {
            var nodes = NewProject().TopologyTable;
            AssertKeyedTable<AddTopologyRecordException, RemoveTopologyRecordException>(
                id => nodes.Add(id), id => nodes[id], index => nodes[index], nodes.Remove, nodes.Count,
                "No topology found for the specified index.");
        }

        [Fact]
        public void InstanceDataBlocksAreAddedUnderLockAndReadBackByKeyAndIndex()
        {
            var data = NewProject().DTMTable.Add("dtm").InstanceData;
            UserInformation holder;
            // Adding to instance data needs the lock first.
            Assert.Throws<DataRecordNotLockedException>(() => data.AddRecord("bus"));

            Assert.True(data.Lock(Anna, out holder));
            var parameters = data.AddRecord("parameters");
            var bus = data.AddRecord("bus");
            bus.WriteData(new byte[] { 1, 2, 3 });
            bus.Descriptor = "bus settings";
            var format = Guid.NewGuid();
            data.FormatId = format;

            Assert.Equal(new byte[] { 1, 2, 3 }, data["bus"].ReadData());
            // Index 0 is "bus", added second, so records are ordered by key and not by insertion.
            Assert.Equal("bus settings", data[0].Descriptor);
            Assert.Same(parameters, data[1]);
            Assert.Throws<AddDTMInstanceDataRecordException>(() => data.AddRecord("bus"));
            // KeyNotFoundException and IndexOutOfRangeException here are the adapter's own types,
            // brought in by the using aliases, not the System ones.
            Assert.Throws<KeyNotFoundException>(() => data["firmware"]);
            Assert.Throws<IndexOutOfRangeException>(() => data[2]);
            Assert.Throws<RemoveDTMInstanceDataRecordException>(() => data.RemoveRecord("firmware"));
            data.RemoveRecord("bus");
            Assert.Same(parameters, data[0]);

            data.Unlock();
            // Once unlocked, setting FormatId throws and keeps the earlier value.
            Assert.Throws<DataRecordNotLockedException>(() => data.FormatId = Guid.NewGuid());
            Assert.Equal(format, data.FormatId);
            // Unlocking a record that is not locked throws.
            Assert.Throws<UnlockRecordException>(() => data.Unlock());
        }

        [Fact]
        public void TheCatalogueStoresItsTextIconsAndBitmapsAndReloadsThem()
        {
            using (var temp = new TempFolder())
            using (var icon = new Icon(SystemIcons.Application, 32, 32))
            using (var bitmap = new Bitmap(3, 2))
            {
                // The catalogue is given a path inside a Catalog subfolder of the temporary
                // folder.
                string location = Path.Combine(temp.Path, "Catalog", "DtmCatalog.xml");
                var catalog = Catalog(location);
                UserInformation holder;
                Assert.Throws<DataRecordNotLockedException>(() => catalog.Save("<Catalog />"));

                var deviceType = Guid.NewGuid();
                bitmap.SetPixel(1, 1, Color.Red);
                Assert.True(catalog.Lock(Anna, out holder));
                // Saving text, icons and bitmaps works only while the lock is held.
                catalog.Save("<Catalog />");
                catalog.SaveIcons(new[] { new DTMCatalogIcon(deviceType, "device", icon) }.ToList().AsReadOnly());
                catalog.SaveBitmaps(new[] { new DtmCatalogBitmap(new FdtImageId("logo"), bitmap) }.ToList().AsReadOnly());

                // A second adapter over the same location must read everything back from the
                // stored files, not from the first record's memory.
                var reloaded = Catalog(location);
                Assert.Equal("<Catalog />", reloaded.Load());
                var loadedIcon = Assert.Single(reloaded.LoadIcons());
                Assert.Equal(deviceType, loadedIcon.TypeInfoId);
                Assert.Equal("device", loadedIcon.Id);
                Assert.Equal(icon.Size, loadedIcon.Icon.Size);
                // A new FdtImageId with the same name is equal to the stored one, so ids compare
                // by value.
                Assert.Equal(new FdtImageId("logo"), Assert.Single(reloaded.LoadBitmapInfo()));
                using (var loadedBitmap = reloaded.LoadBitmap(new FdtImageId("logo")))
                {
                    // Colours are compared with ToArgb, because Color equality also compares
                    // whether a colour is named, and a read pixel is not the named Red.
                    Assert.Equal(Color.Red.ToArgb(), loadedBitmap.GetPixel(1, 1).ToArgb());
                }

                // Clearing succeeds on the reloaded record without taking its lock.
                reloaded.ClearAllIcons();
                reloaded.ClearAllBitmaps();
                Assert.Empty(reloaded.LoadIcons());
                Assert.Empty(reloaded.LoadBitmapInfo());
            }
        }

        [Fact]
        public void OpeningAProjectFileEndsInTheSqlServerCompactNotInstalledError()
        {
            using (var temp = new TempFolder())
            using (var adapter = new DBAdapter2(temp.File("DtmCatalog.xml")))
            {
                string file = temp.File("Plant.sdf");
                // A file that does not exist is reported as Invalid.
                Assert.Equal(ProjectFileState.Invalid, DBAdapter2.CheckProjectFile(file));
                Assert.Throws<ProjectFileNotFoundException>(() => adapter.Open(file, DataAccessModeEnum.AccessModeWrite));

                File.WriteAllBytes(file, new byte[0]);
                // ReadWrite is rejected as an argument, so only the write mode reaches the engine.
                Assert.Throws<ArgumentException>(() => adapter.Open(file, DataAccessModeEnum.ReadWrite));
                // The empty file exists, so opening goes past the file check and fails where the
                // SQL CE engine is needed.
                var error = Assert.Throws<SqlCeNotInstalledException>(() => adapter.Open(file, DataAccessModeEnum.AccessModeWrite));
                Assert.Equal("Please ensure that SQL CE 4.0 is properly installed on your machine.", error.Message);
            }
        }

        private static IProjectRecord2 NewProject()
        {
            // The adapter has no catalogue location. The returned record, created by Anna, stays
            // open and gives fresh, empty tables.
            return ((IDBAdapter2)new DBAdapter2(null)).CreateNewProjectRecord("Plant", Anna);
        }

        private static IDtmCatalogRecord3 Catalog(string location)
        {
            // Each call builds a new adapter, so two calls over one location share only what the
            // files hold.
            return (IDtmCatalogRecord3)((IDBAdapter2)new DBAdapter2(location)).GetDtmCatalogRecord();
        }

        /// <summary>
        /// The DTM and topology tables keep records by id in sorted order under the same rules.
        /// </summary>
        private static void AssertKeyedTable<TAddError, TRemoveError>(
            Func<string, IEngineeringDataRecord2> add, Func<string, IEngineeringDataRecord2> byId,
            Func<int, IEngineeringDataRecord2> byIndex, Action<string> remove, Func<int> count, string indexMessage)
            where TAddError : Exception
            where TRemoveError : Exception
        {
            // Adding "b" before "a" shows that index order follows the id, not insertion.
            var second = add("b");
            var first = add("a");
            UserInformation holder;

            Assert.Same(first, byId("a"));
            Assert.Same(first, byIndex(0));
            Assert.Same(second, byIndex(1));
            Assert.Throws<TAddError>(() => add("a"));
            Assert.Throws<KeyNotFoundException>(() => byId("c"));
            // Index 2 is one past the two records. Each table's own message is compared.
            Assert.Equal(indexMessage, Assert.Throws<IndexOutOfRangeException>(() => byIndex(2)).Message);
            Assert.Throws<TRemoveError>(() => remove("c"));

            Assert.Throws<DataRecordNotLockedException>(() => first.SaveEngineeringData(new byte[] { 7 }));
            Assert.True(first.Lock(Anna, out holder));
            // A second user cannot take a held lock, and the holder is reported as the same Anna
            // instance.
            Assert.False(first.Lock(Ben, out holder));
            Assert.Same(Anna, holder);
            first.SaveEngineeringData(new byte[] { 7 });
            Assert.Equal(new byte[] { 7 }, byId("a").LoadEngineeringData());
            // A locked record cannot be removed. It must be unlocked first.
            Assert.Throws<RemoveLockedRecordException>(() => remove("a"));

            first.Unlock();
            remove("a");
            Assert.Equal(1, count());
            // After "a" is removed, "b" moves down to index 0.
            Assert.Same(second, byIndex(0));
        }

        /// <summary>
        /// Project storage kept in memory, for the project manager where no database engine runs.
        /// </summary>
        private sealed class ProjectStore : IDataManager
        {
            private readonly List<ProjectIdentity> _projects;

            public ProjectStore(params string[] names)
            {
                _projects = names.Select(name => new ProjectIdentity(name)).ToList();
            }

            public bool FailLoad { get; set; }

            /// <summary>
            /// Loads rises only when FailLoad is off, because the throw comes before the increment,
            /// so a failed load is not counted.
            /// </summary>
            public int Loads { get; private set; }

            public List<string> Saved { get; } = new List<string>();

            public List<string> Deleted { get; } = new List<string>();

            /// <summary>
            /// The store always reports write access and no file name.
            /// </summary>
            public DataAccessModeEnum AccessMode => DataAccessModeEnum.AccessModeWrite;

            public string ProjectFileName => null;

            public IEnumerable<ProjectIdentity> Projects => _projects;

            public void CreateNewProjectFile()
            {
            }

            /// <summary>
            /// A connection always opens, so no test here fails on connecting.
            /// </summary>
            public bool OpenConnection() => true;

            public void CloseConnection()
            {
            }

            public void CreateProject(ProjectIdentity projectIdentity) => _projects.Add(projectIdentity);

            public void LoadProject(IProjectRecord2 projectRecord2, bool loadForSaveAs)
            {
                if (FailLoad)
                {
                    throw new DbAdapter2Exception("unreadable");
                }

                Loads++;
            }

            public void LoadAllProjectData(IProjectRecord2 projectRecord2)
            {
            }

            /// <summary>
            /// Records only the name of each saved project, in save order.
            /// </summary>
            public void SaveProject(IProjectRecord2 projectRecord2, bool saveAs) => Saved.Add(projectRecord2.ProjectName);

            public void DeleteProject(ProjectIdentity projectIdentity)
            {
                _projects.Remove(projectIdentity);
                // Removes the identity from the list and logs its name, so Projects and Deleted
                // both show the deletion.
                Deleted.Add(projectIdentity.Name);
            }

            public void Dispose()
            {
            }
        }
    }
}
