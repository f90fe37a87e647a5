/*
 * Bundles one repository per stored data kind, and all of them are built over the same
 * IDatabaseContext instance. The Initializable list exposes all seven again as
 * IInitializableRepository for callers that set up the database. The list order differs from
 * construction order: Projects comes first, and TopologyNodes comes before Binaries and
 * XmlAttributes.
 */
using DataManagement.Server;
using DataManagement.Server.AutomationJson;
using DataManagement.Server.Dtm;
using DataManagement.Server.DtmData;
using DataManagement.Server.FdtBinary;
using DataManagement.Server.FdtXml;
using DataManagement.Server.Project;
using DataManagement.Server.Topology;
using System.Collections.Generic;

namespace DataManagement
{
    internal class DatabaseRepositories
    {
        public DatabaseRepositories(IDatabaseContext context)
        {
            Projects = new ProjectRepository(context);
            AutomationJson = new AutomationJsonRepository(context);
            Binaries = new BinaryRepository(context);
            XmlAttributes = new XmlRepository(context);
            Dtms = new DtmRepository(context);
            DtmDataBlocks = new DtmDataRepository(context);
            TopologyNodes = new TopologyRepository(context);

            // A caller that iterates this list sees the repositories in exactly this order.
            Initializable = new List<IInitializableRepository>
            {
                Projects,
                AutomationJson,
                Dtms,
                DtmDataBlocks,
                TopologyNodes,
                Binaries,
                XmlAttributes,
            };
        }

        internal List<IInitializableRepository> Initializable { get; }

        internal ProjectRepository Projects { get; }

        internal AutomationJsonRepository AutomationJson { get; }

        internal BinaryRepository Binaries { get; }

        internal XmlRepository XmlAttributes { get; }

        internal DtmRepository Dtms { get; }

        internal DtmDataRepository DtmDataBlocks { get; }

        internal TopologyRepository TopologyNodes { get; }
    }
}
