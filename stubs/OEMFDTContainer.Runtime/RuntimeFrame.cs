// Stand-in for the FDT container runtime (OEMFDTContainer.Runtime): the runtime frame, in memory.
// It keeps the environment it is started with, opens projects through the project environment's
// database adapter and keeps nothing of its own: a project's DTMs, topology and custom attributes
// are read from its project record and written back to it on save, with the project's own data.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Xml;
using System.Xml.Linq;
using OEMFDTContainer.Runtime.Callbacks;
using OEMFDTContainer.Runtime.Exceptions;

namespace OEMFDTContainer.Runtime
{
    internal class RuntimeFrame : IRuntimeFrame
    {
        private readonly List<FrameProject> projects = new List<FrameProject>();
        private bool isDisposed;

        internal RuntimeFrame(string configuration)
        {
            try
            {
                var document = new XmlDocument();
                document.LoadXml(configuration);
                SchemaPath = document.SelectSingleNode("/configuration/appSettings/directorypaths/add[@key=\"FDTXMLSchemas\"]/@value")?.Value;
            }
            catch (XmlException e)
            {
                throw new RuntimeFrameException("The runtime configuration is not valid XML.", e);
            }
        }

        internal IEnvironment Environment { get; private set; }

        /// <summary>The FDT XML schema folder of the configuration.</summary>
        internal string SchemaPath { get; }

        internal UserInformation User { get; private set; }

        /// <summary>What the stand-in devices hold after a download, by DTM id.</summary>
        internal Dictionary<string, string> DeviceTags { get; } = new Dictionary<string, string>();

        public void Start(IEnvironment environment, UserInformation userInformation, ILogEventListener logEventListener)
        {
            CheckNotDisposed();
            Environment = environment;
            User = userInformation;
        }

        /// <summary>Refuses while projects are open, unless forced, which closes them.</summary>
        public void DisposeRequest(bool force)
        {
            CheckNotDisposed();
            if (projects.Any() && !force)
            {
                throw new RuntimeFrameException("Projects are still open.");
            }

            foreach (FrameProject project in projects.ToList())
            {
                project.DisposeRequest(true);
            }

            isDisposed = true;
        }

        public IDTMCatalog GetDTMCatalog(DataAccessModeEnum dataAccessMode, ILogEventListener logEventListener)
        {
            CheckNotDisposed();
            return new DtmCatalog(Environment.Database.GetDtmCatalogRecord(), User, logEventListener);
        }

        public IFrameProject CreateProject(string projectName, IEnvironment projectEnvironment, ILogEventListener logEventListener)
        {
            CheckNotDisposed();
            IProjectRecord2 record = projectEnvironment.Database.CreateNewProjectRecord(projectName, User);
            return Add(new FrameProject(this, projectName, projectEnvironment, record, DataAccessModeEnum.Create));
        }

        public IFrameProject OpenProject(string projectName, IEnvironment projectEnvironment, DataAccessModeEnum dataAccessMode, out UserInformation[] projectUsers, ILogEventListener logEventListener)
        {
            CheckNotDisposed();
            IProjectRecord2 record = projectEnvironment.Database.GetProjectRecord(projectName, User, dataAccessMode, out projectUsers);
            if (record == null)
            {
                return null;
            }

            var project = new FrameProject(this, projectName, projectEnvironment, record, dataAccessMode);
            project.Load();
            return Add(project);
        }

        internal void Remove(FrameProject project)
        {
            projects.Remove(project);
        }

        private FrameProject Add(FrameProject project)
        {
            projects.Add(project);
            return project;
        }

        private void CheckNotDisposed()
        {
            if (isDisposed)
            {
                throw new ObjectDisposedException(nameof(RuntimeFrame));
            }
        }
    }

    internal class FrameProject : IFrameProject
    {
        private readonly IProjectRecord2 record;

        internal FrameProject(RuntimeFrame frame, string projectName, IEnvironment environment, IProjectRecord2 record, DataAccessModeEnum dataAccessMode)
        {
            Frame = frame;
            ProjectName = projectName;
            Environment = environment;
            this.record = record;
            DataAccessMode = dataAccessMode;
            DTMs = new DtmList(this);
            Topology = new TopologyTree(this);
        }

        public string ProjectName { get; }

        public DataAccessModeEnum DataAccessMode { get; }

        public IDTMList DTMs { get; }

        public ITopology Topology { get; }

        public ICustomAttributes CustomAttributes { get; } = new CustomAttributes();

        public FrameProjectEvents Events { get; } = new FrameProjectEvents();

        internal RuntimeFrame Frame { get; }

        /// <summary>The project environment, whose callbacks the DTMs call.</summary>
        internal IEnvironment Environment { get; }

        internal DtmList DtmList => (DtmList)DTMs;

        internal TopologyTree Tree => (TopologyTree)Topology;

        /// <summary>
        /// Writes the project's own data (its name), its custom attributes, the DTMs and the
        /// topology to the project record.
        /// </summary>
        public void SaveProject(bool saveAs)
        {
            if (DataAccessMode == DataAccessModeEnum.ReadOnly)
            {
                throw new InvalidDataAccessModeException("The project is open read-only.");
            }

            Events.OnProgress(this, ProgressEventArgs.ProgressType.ProjectSave, 0, true);
            Write(record, dataRecord =>
            {
                dataRecord.SaveEngineeringData(Encoding.UTF8.GetBytes(new XElement("Project", new XAttribute("Name", ProjectName)).ToString()));
                dataRecord.SaveCustomAttributes(((CustomAttributes)CustomAttributes).ToXml());
            });

            List<string> savedDtms = Ids(record.DTMTable.Count(), index => record.DTMTable[index].DTMID);
            foreach (DtmListItem dtm in DtmList.Items)
            {
                SaveDtm(dtm, savedDtms.Contains(dtm.DTMID));
            }

            savedDtms.Where(id => !DTMs.Contains(id)).ToList().ForEach(record.DTMTable.RemoveDTM);

            List<string> savedNodes = Ids(record.TopologyTable.Count(), index => record.TopologyTable[index].NodeID);
            foreach (TopologyTree.Node node in Tree.Nodes)
            {
                ITopologyRecord2 nodeRecord = savedNodes.Contains(node.NodeID) ? record.TopologyTable[node.NodeID] : record.TopologyTable.Add(node.NodeID);
                Write(nodeRecord, dataRecord => dataRecord.SaveEngineeringData(Encoding.UTF8.GetBytes(node.ToXml().ToString())));
            }

            savedNodes.Where(id => !Topology.AllNodes.Contains(id)).ToList().ForEach(record.TopologyTable.Remove);
            Events.OnProgress(this, ProgressEventArgs.ProgressType.ProjectSave, 100, false);
        }

        /// <summary>Closes the DTMs' windows, takes them offline and releases the project record.</summary>
        public void DisposeRequest(bool force)
        {
            Events.OnProgress(this, ProgressEventArgs.ProgressType.ProjectClose, 0, true);
            foreach (DtmListItem dtm in DtmList.Items)
            {
                dtm.Close();
            }

            record.Dispose();
            Frame.Remove(this);
            Events.OnProgress(this, ProgressEventArgs.ProgressType.ProjectClose, 100, false);
        }

        internal void SaveDtm(DtmListItem dtm, bool isSaved)
        {
            IDTMRecord2 dtmRecord = isSaved ? record.DTMTable[dtm.DTMID] : record.DTMTable.Add(dtm.DTMID);
            Write(dtmRecord, dataRecord =>
            {
                dataRecord.SaveEngineeringData(dtm.GetEngineeringData());
                dataRecord.SaveCustomAttributes(((CustomAttributes)dtm.CustomAttributes).ToXml());
            });
        }

        internal bool IsDtmSaved(string dtmId)
        {
            return Ids(record.DTMTable.Count(), index => record.DTMTable[index].DTMID).Contains(dtmId);
        }

        internal void Load()
        {
            ((CustomAttributes)CustomAttributes).Load(record.LoadCustomAttributes());
            for (int index = 0; index < record.DTMTable.Count(); index++)
            {
                IDTMRecord2 dtmRecord = record.DTMTable[index];
                DtmListItem dtm = DtmList.Restore(dtmRecord.DTMID, dtmRecord.LoadEngineeringData());
                ((CustomAttributes)dtm.CustomAttributes).Load(dtmRecord.LoadCustomAttributes());
            }

            Tree.Load(Enumerable.Range(0, record.TopologyTable.Count()).Select(index => record.TopologyTable[index]));
        }

        private static List<string> Ids(int count, Func<int, string> id)
        {
            return Enumerable.Range(0, count).Select(id).ToList();
        }

        private void Write<T>(T dataRecord, Action<T> write) where T : IDBRecord2
        {
            if (!dataRecord.Lock(Frame.User, out UserInformation holder))
            {
                throw new RuntimeFrameException("The project data is locked by " + holder?.UserName + ".");
            }

            try
            {
                write(dataRecord);
            }
            finally
            {
                dataRecord.Unlock();
            }
        }
    }

    /// <summary>
    /// Named text attributes; only the persistent ones are written to the record.
    /// </summary>
    internal class CustomAttributes : ICustomAttributes
    {
        private readonly Dictionary<string, string> values = new Dictionary<string, string>();
        private readonly HashSet<string> persistent = new HashSet<string>();

        public string this[string name]
        {
            get => values[name];
            set => values[name] = value;
        }

        public bool Exists(string name)
        {
            return values.ContainsKey(name);
        }

        public void Add(string name, string value, bool persistent)
        {
            values.Add(name, value);
            if (persistent)
            {
                this.persistent.Add(name);
            }
        }

        internal string ToXml()
        {
            return new XElement("CustomAttributes", persistent.Select(name => new XElement("Attribute", new XAttribute("Name", name), values[name]))).ToString();
        }

        internal void Load(string xml)
        {
            if (string.IsNullOrEmpty(xml))
            {
                return;
            }

            foreach (XElement attribute in XElement.Parse(xml).Elements("Attribute"))
            {
                Add((string)attribute.Attribute("Name"), attribute.Value, true);
            }
        }
    }
}
