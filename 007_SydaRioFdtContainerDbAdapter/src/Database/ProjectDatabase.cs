/*
 * Exposes the six mapped tables through a LINQ to SQL DataContext bound to a connection the caller
 * supplies. Each property calls GetTable, so queries and inserts made through it use this
 * context's change tracking.
 */
using System.Data.Linq;
using System.Data.SqlServerCe;

namespace SydaRio.FdtContainer.DbAdapter.Database
{
    class ProjectDatabase : DataContext
    {
        public ProjectDatabase(System.Data.IDbConnection  connection) : base(connection) { }

        public Table<Project> Projects
        {
            get { return this.GetTable<Project>(); }
        }

        public Table<DTM> DTMs
        {
            get { return this.GetTable<DTM>(); }
        }

        public Table<Topology> TopologyNodes
        {
            get { return this.GetTable<Topology>(); }
        }

        public Table<XmlData> XmlData
        {
            get { return this.GetTable<XmlData>(); }
        }

        public Table<DTMInstanceData> DTMInstanceData
        {
            get { return this.GetTable<DTMInstanceData>(); }
        }

        public Table<BinaryData> BinaryData
        {
            get { return this.GetTable<BinaryData>(); }
        }
    }
}
