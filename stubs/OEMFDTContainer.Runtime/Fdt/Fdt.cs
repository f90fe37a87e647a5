// Stand-in for the FDT interface types the FDT container runtime carries (namespaces Fdt.*): lists,
// DTM categories and functions, user interface functions, values, scan requests, and the topology
// export format. Only the members the project uses.
using System;
using System.Collections.Generic;

namespace Fdt
{
    public class FdtList<T> : List<T>
    {
    }

    /// <summary>
    /// Standard applications of DTM functions, as the menu template names them.
    /// </summary>
    public enum ApplicationId
    {
        Configuration,
        Diagnosis,
        OfflineParameterize,
        OnlineParameterize,
        Observe,
        Force,
        OfflineCompare,
        OnlineCompare,
        AuditTrail
    }
}

namespace Fdt.Dtm
{
    public enum DtmCategory
    {
        Device,
        CompactDevice,
        Gateway,
        Communication,
        CommChannel,
        Master,
        BlockTypeManager,
        CompositeDevice
    }
}

namespace Fdt.Dtm.Functions
{
    public abstract class FunctionItem
    {
        public string Label { get; set; }

        public string Descriptor { get; set; }
    }

    public class FunctionGroup : FunctionItem
    {
        public ApplicationId? ApplicationId { get; set; }

        public FdtList<FunctionItem> FunctionItems { get; set; } = new FdtList<FunctionItem>();
    }

    public class ExecutableFunction : FunctionItem
    {
        public ApplicationId? ApplicationId { get; set; }
    }

    public class DocumentFunction : FunctionItem
    {
        public FunctionDocument Document { get; set; }
    }

    public class FunctionDocument
    {
        public Uri PathOrUrl { get; set; }
    }

    /// <summary>The functions a DTM offers.</summary>
    public class FunctionInfo
    {
        public FdtList<FunctionItem> FunctionItems { get; set; }
    }
}

namespace Fdt.Frame.Ui
{
    /// <summary>A user interface function of a DTM, as the runtime reports it.</summary>
    public class UiFunction
    {
    }
}

namespace Fdt.Datatypes
{
    public class IdentificationValue
    {
        public string Value { get; set; }
    }
}

namespace Fdt.Communication
{
    public enum ScanMode
    {
        FDT
    }

    public class ScanRequest
    {
        public ScanRequest(Guid protocolId, ScanMode mode)
        {
            ProtocolId = protocolId;
            Mode = mode;
        }

        public Guid ProtocolId { get; }

        public ScanMode Mode { get; }
    }
}

namespace Fdt.Frame.ImportExport
{
    /// <summary>
    /// Exported topology: the start node first, then those below it. Serialisable with
    /// XmlSerializer, with Fdt1DtmNode as an extra type.
    /// </summary>
    public class TopologyImportExport
    {
        public List<DtmNode> DtmNodes { get; set; } = new List<DtmNode>();
    }

    public class DtmNode
    {
        public string DtmId { get; set; }

        public string Tag { get; set; }

        public string ParentDtmId { get; set; }

        public string ChannelId { get; set; }

        public OEMFDTContainer.Runtime.DTMCatalogData.DeviceTypeInfoEntry DeviceType { get; set; }
    }

    public class Fdt1DtmNode : DtmNode
    {
        public byte[] EngineeringData { get; set; }
    }
}
