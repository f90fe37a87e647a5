/*
 * Maps six database tables to classes for LINQ to SQL and keeps their names and chunk size limits
 * as constants. ProjectTable rows get a database-generated int Id, and DTMTable and TopologyTable
 * rows carry an int ProjectId of that same type. XmlData and BinaryData hold large values cut into
 * chunks: rows with the same Id form one value, ordered by Index, and each row has its own Guid
 * PrimaryKey.
 */
using System;
using System.Data.Linq;
using System.Data.Linq.Mapping;

namespace SydaRio.FdtContainer.DbAdapter.Database
{
    [Table(Name = "ProjectTable")]
    public class Project
    {
        [Column(CanBeNull = false)]
        public string ProjectName { get; set; }

        [Column(CanBeNull = false)]
        public Guid ProjectId { get; set; }

        /// <summary>
        /// IsDbGenerated means the value is assigned by the database on insert and read back; the
        /// Guid ProjectId above is a separate column.
        /// </summary>
        [Column(IsPrimaryKey = true, CanBeNull = false, IsDbGenerated = true)]
        public int Id { get; set; }
    }

    [Table(Name = "DTMTable")]
    public class DTM
    {
        [Column(IsPrimaryKey = true, CanBeNull = false)]
        public Guid DTMId { get; set; }

        [Column(CanBeNull = false)]
        public Guid FormatId { get; set; }

        [Column(CanBeNull = false)]
        public int ProjectId { get; set; }
    }

    [Table(Name = "TopologyTable")]
    public class Topology
    {
        [Column(IsPrimaryKey = true, CanBeNull = false)]
        public Guid NodeId { get; set; }

        [Column(CanBeNull = false)]
        public Guid DataIndex { get; set; }

        [Column(CanBeNull = false)]
        public int ProjectId { get; set; }
    }

    [Table(Name = "XmlData")]
    public class XmlData
    {
        [Column(CanBeNull = false)]
        public Guid Id { get; set; }

        [Column(CanBeNull = false)]
        public int Index { get; set; }

        [Column(CanBeNull = false)]
        public string Data { get; set; }

        /// <summary>
        /// Id repeats across the chunks of one value, so each row needs its own Guid as key.
        /// </summary>
        [Column(CanBeNull = false, IsPrimaryKey = true)]
        public Guid PrimaryKey { get; set; }
    }

    /// <summary>
    /// One row per chunk of a binary value, as XmlData is for text: rows sharing Id form one value,
    /// joined in ascending Index order, each chunk at most BinaryDataColumnMaxLength bytes.
    /// </summary>
    [Table(Name = "BinaryData")]
    public class BinaryData
    {
        [Column(CanBeNull = false)]
        public Guid Id { get; set; }

        [Column(CanBeNull = false)]
        public int Index { get; set; }

        [Column(CanBeNull = false)]
        public Binary Data { get; set; }

        [Column(CanBeNull = false, IsPrimaryKey = true)]
        public Guid PrimaryKey { get; set; }
    }

    [Table(Name = "DTMInstanceDataTable")]
    public class DTMInstanceData
    {
        [Column(CanBeNull = false)]
        public Guid Id { get; set; }

        [Column(CanBeNull = false)]
        public string Key { get; set; }

        /// <summary>
        /// Descriptor is the only mapped column in these classes without CanBeNull = false.
        /// </summary>
        [Column]
        public string Descriptor { get; set; }

        [Column(IsPrimaryKey = true, CanBeNull = false)]
        public Guid DataIndex { get; set; }
    }

    /// <summary>
    /// These names repeat the Table attribute strings by hand, so renaming a table means changing
    /// both places.
    /// </summary>
    static class DatabaseConstants
    {
        public static class ProjectTable
        {
            public const string Name = "ProjectTable";
        }

        public static class DTMTable
        {
            public const string Name = "DTMTable";
        }

        public static class TopologyTable
        {
            public const string Name = "TopologyTable";
        }

        public static class XmlDataTable
        {
            public const string Name = "XmlData";
        }

        public static class DTMInstanceDataTable
        {
            public const string Name = "DTMInstanceDataTable";
        }

        public static class BinaryDataTable
        {
            public const string Name = "BinaryData";
        }

        /// <summary>
        /// Byte limit per BinaryData chunk; a 20000-byte value needs at least three rows (8000,
        /// 8000, 4000).
        /// </summary>
        public const int BinaryDataColumnMaxLength = 8000;
        /// <summary>
        /// Limit for one XmlData chunk, half the binary limit.
        /// </summary>
        public const int XmlDataColumnMaxLength = 4000;
    }
}
