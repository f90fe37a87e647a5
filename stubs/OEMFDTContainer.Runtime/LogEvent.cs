// Stand-in for the FDT container runtime (OEMFDTContainer.Runtime): the log and audit-trail
// events it hands to its listeners. Only the members the project uses.

namespace OEMFDTContainer.Runtime
{
    public enum LogEventTypeEnum
    {
        Information,
        Detail,
        VerboseData,
        AuditTrail,
        Warning,
        Error,
        FatalError,
        Trace,
        DtmLogEntry
    }

    public class LogEvent
    {
        public LogEvent(LogEventTypeEnum type, string source, string message, object[] data = null, string dtmId = null)
        {
            Type = type;
            Source = source;
            Message = message;
            Data = data;
            DtmId = dtmId;
        }

        public LogEventTypeEnum Type { get; }

        public string Source { get; }

        public string Message { get; }

        public object[] Data { get; }

        public string DtmId { get; }
    }

    public class AuditTrailEvent
    {
        public AuditTrailEvent(string dtmId, string description)
        {
            DtmId = dtmId;
            Description = description;
        }

        public string DtmId { get; }

        public string Description { get; }
    }
}
