// Stand-in for the FDT container runtime (OEMFDTContainer.Runtime): the exceptions a database
// adapter throws to the runtime. Only the members the project uses.
using System;

namespace OEMFDTContainer.Runtime.Callbacks.Exceptions
{
    public class DbAdapter2Exception : Exception
    {
        public DbAdapter2Exception(string message) : base(message)
        {
        }

        public DbAdapter2Exception(string message, Exception innerException) : base(message, innerException)
        {
        }
    }
}

namespace OEMFDTContainer.Runtime.Exceptions
{
    public class DBAdapterRecordReadException : Exception
    {
        public DBAdapterRecordReadException(string message, Exception innerException) : base(message, innerException)
        {
        }
    }

    public class DBAdapterRecordWriteException : Exception
    {
        public DBAdapterRecordWriteException(string message, Exception innerException) : base(message, innerException)
        {
        }
    }
}
