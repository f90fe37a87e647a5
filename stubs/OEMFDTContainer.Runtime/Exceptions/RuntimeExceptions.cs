// Stand-in for the FDT container runtime (OEMFDTContainer.Runtime): the exceptions the runtime
// throws to the frame application. DTMException and its kinds derive from RuntimeFrameException.
using System;

namespace OEMFDTContainer.Runtime.Exceptions
{
    public class RuntimeFrameException : Exception
    {
        public RuntimeFrameException(string message) : base(message)
        {
        }

        public RuntimeFrameException(string message, Exception innerException) : base(message, innerException)
        {
        }
    }

    public class InvalidDataAccessModeException : RuntimeFrameException
    {
        public InvalidDataAccessModeException(string message) : base(message)
        {
        }
    }

    public class TopologyValidateRemoveException : RuntimeFrameException
    {
        public TopologyValidateRemoveException(string message) : base(message)
        {
        }
    }

    public class DTMException : RuntimeFrameException
    {
        public DTMException(string message) : base(message)
        {
        }
    }

    public class DTMNotInstalledException : DTMException
    {
        public DTMNotInstalledException(string message) : base(message)
        {
        }
    }

    public class DTMStartException : DTMException
    {
        public DTMStartException(string message) : base(message)
        {
        }
    }

    public class DTMOnlineRequestException : DTMException
    {
        public DTMOnlineRequestException(string message) : base(message)
        {
        }
    }

    public class DTMOfflineRequestException : DTMException
    {
        public DTMOfflineRequestException(string message) : base(message)
        {
        }
    }

    public class DTMUploadParameterException : DTMException
    {
        public DTMUploadParameterException(string message) : base(message)
        {
        }
    }

    public class DTMDownloadParameterException : DTMException
    {
        public DTMDownloadParameterException(string message) : base(message)
        {
        }
    }

    public class DTMScanRequestException : DTMException
    {
        public DTMScanRequestException(string message) : base(message)
        {
        }
    }

    public class DTMFunctionNotSupportedException : DTMException
    {
        public DTMFunctionNotSupportedException(string message) : base(message)
        {
        }
    }
}
