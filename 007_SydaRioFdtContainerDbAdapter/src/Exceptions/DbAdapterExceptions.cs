/*
 * Defines the adapter's error types as thin subclasses that pass a message, and for some an inner
 * exception, straight to the base constructor, adding no fields or behaviour. TopologyTable2
 * throws them with text from DbAdapterResource. The inner-exception forms let a lower-level
 * failure be rethrown as the adapter's own type while the cause stays attached. The constructors a
 * type offers decide how it can be thrown: message-only types carry no cause, and the last three
 * can only be built around one.
 */
using System;
using OEMFDTContainer.Runtime.Callbacks.Exceptions;

namespace SydaRio.FdtContainer.DbAdapter.Exceptions
{
    // The adapter's errors; each is a DbAdapter2Exception, the family the container expects from
    // its database adapter.

    public class UnlockRecordException : DbAdapter2Exception
    {
        public UnlockRecordException(string message) : base(message)
        {
        }
    }

    public class DataRecordNotLockedException : DbAdapter2Exception
    {
        public DataRecordNotLockedException(string message) : base(message)
        {
        }
    }

    public class AddDTMRecordException : DbAdapter2Exception
    {
        public AddDTMRecordException(string message) : base(message)
        {
        }
    }

    public class RemoveDTMRecordException : DbAdapter2Exception
    {
        public RemoveDTMRecordException(string message) : base(message)
        {
        }
    }

    /// <summary>
    /// TopologyTable2.Add throws this when the node ID is already in its table.
    /// </summary>
    public class AddTopologyRecordException : DbAdapter2Exception
    {
        public AddTopologyRecordException(string message) : base(message)
        {
        }
    }

    /// <summary>
    /// TopologyTable2.Remove throws this when the node ID is not in its table.
    /// </summary>
    public class RemoveTopologyRecordException : DbAdapter2Exception
    {
        public RemoveTopologyRecordException(string message) : base(message)
        {
        }
    }

    /// <summary>
    /// TopologyTable2.Remove throws this when the existing record reports IsLocked, and the record
    /// is left in place.
    /// </summary>
    public class RemoveLockedRecordException : DbAdapter2Exception
    {
        public RemoveLockedRecordException(string message) : base(message)
        {
        }
    }

    public class AddDTMInstanceDataRecordException : DbAdapter2Exception
    {
        public AddDTMInstanceDataRecordException(string message) : base(message)
        {
        }
    }

    public class RemoveDTMInstanceDataRecordException : DbAdapter2Exception
    {
        public RemoveDTMInstanceDataRecordException(string message) : base(message)
        {
        }
    }

    public class CreateProjectRecordException : DbAdapter2Exception
    {
        public CreateProjectRecordException(string message) : base(message)
        {
        }
    }

    public class ProjectFileNotFoundException : DbAdapter2Exception
    {
        public ProjectFileNotFoundException(string message) : base(message)
        {
        }
    }

    public class ProjectFileNotOpenedException : DbAdapter2Exception
    {
        public ProjectFileNotOpenedException(string message) : base(message)
        {
        }
    }

    public class ProjectNotClosedException : DbAdapter2Exception
    {
        public ProjectNotClosedException(string message) : base(message)
        {
        }
    }

    public class ProjectAlreadyExistException : DbAdapter2Exception
    {
        public ProjectAlreadyExistException(string message) : base(message)
        {
        }
    }

    public class ProjectNotExistException : DbAdapter2Exception
    {
        public ProjectNotExistException(string message) : base(message)
        {
        }

        /// <summary>
        /// Use this form when a caught failure caused the missing project, so the cause travels
        /// with the error.
        /// </summary>
        public ProjectNotExistException(string message, Exception innerException) : base(message, innerException)
        {
        }
    }

    /// <summary>
    /// Shares its simple name with System.IndexOutOfRangeException, so a file importing both
    /// namespaces must alias it, as TopologyTable2 does, whose int indexer wraps the original
    /// failure here.
    /// </summary>
    public class IndexOutOfRangeException : DbAdapter2Exception
    {
        public IndexOutOfRangeException(string message, Exception innerException) : base(message, innerException)
        {
        }
    }

    /// <summary>
    /// Has the same name clash with System.Collections.Generic.KeyNotFoundException, which
    /// TopologyTable2 resolves with a using alias.
    /// </summary>
    public class KeyNotFoundException : DbAdapter2Exception
    {
        public KeyNotFoundException(string message, Exception innerException) : base(message, innerException)
        {
        }
    }

    /// <summary>
    /// Only the wrapping form exists, so it must be built around a caught exception.
    /// </summary>
    public class SqlCeNotInstalledException : DbAdapter2Exception
    {
        public SqlCeNotInstalledException(string message, Exception innerException) : base(message, innerException)
        {
        }
    }
}
