using System;
using System.Runtime.Serialization;

namespace Licensing.ALM
{
    /// <summary>
    /// An exception that is raised when there is an error with the license.
    /// </summary>
    [Serializable]
    public class VeltebexLicenseException : Exception
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="VeltebexLicenseException" /> class.
        /// </summary>
        public VeltebexLicenseException()
            : base()
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="VeltebexLicenseException" /> class using a specified error message.
        /// </summary>
        /// <param name="message">The error message.</param>
        public VeltebexLicenseException(string message)
            : base(message)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="VeltebexLicenseException" /> class using a specified error
        /// message and a reference to the inner exception that caused the current error.
        /// </summary>
        /// <param name="message">The error message.</param>
        /// <param name="inner">The raised inner exception that caused the current exception.</param>
        public VeltebexLicenseException(string message, Exception inner)
            : base(message, inner)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="VeltebexLicenseException" />
        /// class with serialized data.
        /// </summary>
        /// <param name="info">A SerializationInfo object.</param>
        /// <param name="context">The StreamingContext object.</param>
        protected VeltebexLicenseException(SerializationInfo info, StreamingContext context) : base(info, context)
        {
        }
    }
}
