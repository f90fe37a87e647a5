/*
 * Two serializable exception types for the licensing code. CMUReader.Load catches
 * VeltebexInvalidLicenseKeyException to keep its earlier key, while VeltebexLicenseException is
 * thrown for setup errors such as a missing default license, duplicate feature IDs or an unknown
 * feature ID.
 */
using System;
using System.Runtime.Serialization;

namespace Licensing.WLM
{
    [Serializable]
    public class VeltebexInvalidLicenseKeyException : Exception
    {
        public VeltebexInvalidLicenseKeyException() { }

        public VeltebexInvalidLicenseKeyException(string message) : base(message) { }

        public VeltebexInvalidLicenseKeyException(string message, Exception inner) : base(message, inner) { }

        /// <summary>
        /// Serialization constructor that rebuilds the exception from SerializationInfo.
        /// </summary>
        protected VeltebexInvalidLicenseKeyException(
          SerializationInfo info,
          StreamingContext context) : base(info, context)
        {
        }
    }

    [Serializable]
    public class VeltebexLicenseException : Exception
    {
        public VeltebexLicenseException() { }

        public VeltebexLicenseException(string message) : base(message) { }

        public VeltebexLicenseException(string message, Exception inner) : base(message, inner) { }

        protected VeltebexLicenseException(
          SerializationInfo info,
          StreamingContext context) : base(info, context)
        {
        }
    }
}
