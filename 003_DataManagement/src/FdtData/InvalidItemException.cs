/*
 * Signals a missing, duplicate or out-of-range data item. Because it derives from
 * ArgumentOutOfRangeException, handlers for that type or for ArgumentException also catch it.
 */
using System;
using System.Runtime.Serialization;

namespace DataManagement.FdtData
{
    [Serializable]
    public class InvalidItemException : ArgumentOutOfRangeException
    {
        public InvalidItemException()
        {
        }

        public InvalidItemException(string message) : base(message)
        {
        }

        public InvalidItemException(string message, Exception innerException) : base(message, innerException)
        {
        }

        protected InvalidItemException(SerializationInfo info, StreamingContext context) : base(info, context)
        {
        }
    }
}
