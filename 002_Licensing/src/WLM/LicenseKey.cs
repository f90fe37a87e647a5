using System;

namespace Licensing.WLM
{
    /// <summary>
    /// Stores wibu license information. 
    /// It is composed of a product code, a Serial Number and an expiration date.
    /// </summary>
    public class LicenseKey
    {
        private System.DateTime? expirationDate;
        private LicenseVersion licenseVersion;
        private uint productCode;
        private string serial;
        private string firmcode;
        private bool isGatewayInstalled;

        private uint errorCounter;
        private LicenseDescription licenseDescription;

        /// <summary>
        /// Requires Constraints.SetDefaultLicense to have run first, otherwise it throws.
        /// </summary>
        public LicenseKey()
        {
            if (Constraints.DefaultLicense == null)
            {
                throw new VeltebexLicenseException("There is not a default product code configured.");
            }

            licenseDescription = Constraints.DefaultLicense;
        }

        /// <summary>
        /// Throws KeyNotFoundException if the code is not among the available licenses.
        /// </summary>
        public LicenseKey(uint productCode)
        {
            ProductCode = productCode;
            ExpirationDate = null;
            licenseDescription = Constraints.AvailableLicenses[productCode];
        }

        public LicenseKey(LicenseKey key) : this(key.ProductCode)
        {
        }

        #region Properties

        public LicenseDescription LicenseDescription
        {
            get { return licenseDescription; }
        }

        /// <summary>
        /// Expiration date, only valid for Enterpise licenses.
        /// When the license is Lite or Pro, this property shouldn't be used.
        /// </summary>
        public System.DateTime? ExpirationDate
        {
            get { return expirationDate; }
            set
            {
                expirationDate = value;
            }
        }

        /// <summary>
        /// When it is true, ExpirationDate must be null. It only has sense with an Enterprise license.
        /// </summary>
        public bool NeverExpires
        {
            // A null expiration date means the license never expires.
            get { return !expirationDate.HasValue; }
        }

        /// <summary>
        /// Code that allows to know which Licensed Features are enabled.
        /// </summary>
        public uint ProductCode
        {
            get { return productCode; }
            set
            {
                productCode = value;
            }
        }

        public string Serial
        {
            get { return serial; }
            set
            {
                serial = value;
            }
        }

        public string FirmCode
        {
            get { return firmcode; }
            set
            {
                firmcode = value;
            }
        }

        public bool IsGatewayInstalled
        {
            get { return isGatewayInstalled; }
            set
            {
                isGatewayInstalled = value;
            }
        }

        /// <summary>
        /// Counts consecutive failed runtime checks and is reset on success.
        /// </summary>
        public uint ErrorCounter
        {
            get { return errorCounter; }
            set { errorCounter = value; }
        }
        #endregion 
    }
}
