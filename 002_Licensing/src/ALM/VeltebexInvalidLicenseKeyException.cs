using System;
using System.Runtime.Serialization;

namespace Licensing.ALM
{
    /// <summary>
    /// The error that is thrown when the license is not able to be validated.
    /// </summary>
    [Serializable]
    public class VeltebexInvalidLicenseKeyException : Exception
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="VeltebexInvalidLicenseKeyException" /> class.
        /// </summary>
        public VeltebexInvalidLicenseKeyException()
            : base()
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="VeltebexInvalidLicenseKeyException" /> class using a specified error message.
        /// </summary>
        /// <param name="message">The error message.</param>
        public VeltebexInvalidLicenseKeyException(string message)
            : base(message)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="VeltebexInvalidLicenseKeyException" /> class using a specified error message and
        /// a reference to the inner exception that caused the current error.
        /// </summary>
        /// <param name="message">The error message.</param>
        /// <param name="inner">The raised inner exception that caused the current exception.</param>
        public VeltebexInvalidLicenseKeyException(string message, Exception inner)
            : base(message, inner)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="VeltebexInvalidLicenseKeyException" />
        /// class with serialized data.
        /// </summary>
        /// <param name="info">A SerializationInfo object.</param>
        /// <param name="context">The StreamingContext object.</param>
        protected VeltebexInvalidLicenseKeyException(SerializationInfo info, StreamingContext context) : base(info, context)
        {
        }
    }
}
