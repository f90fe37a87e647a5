/*
 * Thrown when a record is changed without being locked first. It derives straight from Exception,
 * so only handlers for this type or for Exception catch it.
 */
using System;
using System.Runtime.Serialization;

namespace DataManagement.FdtData
{
    [Serializable]
    public class InvalidLockStateException : Exception
    {
        public InvalidLockStateException()
        {
        }

        public InvalidLockStateException(string message) : base(message)
        {
        }

        public InvalidLockStateException(string message, Exception innerException) : base(message, innerException)
        {
        }

        protected InvalidLockStateException(SerializationInfo info, StreamingContext context) : base(info, context)
        {
        }
    }
}
