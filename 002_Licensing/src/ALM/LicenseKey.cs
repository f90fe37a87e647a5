using System;
using System.Globalization;
using System.Text.RegularExpressions;

namespace Licensing.ALM
{
    /// <summary>
    /// The representation of a licensing to a company software.
    /// </summary>
    public class LicenseKey
    {
        private string companyName;
        private DateTime? expirationDate;
        private string serialNumber;
        private string softwareKey;
        private bool? isValid;

        private LicenseDescription licenseDescription;
        private LicenseVersion licenseVersion;

        /// <summary>Initializes a new <see cref="LicenseKey"/> instance.</summary>
        public LicenseKey()
        {
            // A key built this way has no company, serial or software key, so IsValid is false; it
            // stands for the default license.
            if (Constraints.DefaultLicense == null)
            {
                throw new VeltebexLicenseException("There is not a default product code configured.");
            }
            
            licenseDescription = Constraints.DefaultLicense;
        }

        /// <summary>Initializes a new <see cref="LicenseKey"/> instance.</summary>
        /// <param name="company">The license's company name.</param>
        /// <param name="serialNumber">The license's serial number.</param>
        /// <param name="softwareKey">The license's software key.</param>
        public LicenseKey(string company, string serialNumber, string softwareKey)
        {
            // Order matters: ValidateSoftwareKey reads serialNumber, so the serial number must be
            // set before the software key. Each setter throws VeltebexInvalidLicenseKeyException
            // on bad input.
            CompanyName = company;
            SerialNumber = serialNumber;
            SoftwareKey = softwareKey;
        }

        /// <summary>Initializes a new <see cref="LicenseKey"/> instance from another license key.</summary>
        /// <param name="key">The license key to copy.</param>
        public LicenseKey(LicenseKey key)
            : this(key.CompanyName, key.SerialNumber, key.SoftwareKey)
        {
        }

        /// <summary>
        /// Gets licensing information such as identifier, name, a list of features available.
        /// </summary>
        public LicenseDescription LicenseDescription
        {
            get { return licenseDescription; }
        }

        /// <summary>
        /// Gets license's version value.
        /// </summary>
        public LicenseVersion LicenseVersion
        {
            get { return licenseVersion; }
        }

        /// <summary>
        /// Gets or sets company's name.
        /// </summary>
        public string CompanyName
        {
            get
            {
                return companyName;
            }

            set
            {
                companyName = value;
                ValidateCompany();
            }
        }

        /// <summary>
        /// Gets the expiration date based on the license information.
        /// </summary>
        public DateTime? ExpirationDate
        {
            get { return expirationDate; }
        }

        /// <summary>
        /// Gets a value indicating whether the software key has an expiration date or not.
        /// </summary>
        public bool NeverExpires
        {
            // A key whose expiration field was never decoded also reports that it never expires.
            get { return !expirationDate.HasValue; }
        }

        /// <summary>
        /// Gets or sets the serial number.
        /// </summary>
        public string SerialNumber
        {
            get { return serialNumber; }

            set
            {
                serialNumber = value;
                ValidateSerialNumber();
            }
        }

        /// <summary>
        /// Gets or sets the software key value.
        /// </summary>
        public string SoftwareKey
        {
            get { return softwareKey; }

            set
            {
                softwareKey = value;
                ValidateSoftwareKey();
            }
        }

        /// <summary>
        /// Indicates whether the current information is valid for.
        /// </summary>
        public bool IsValid
        {
            get
            {
                // The result is cached until ResetValidLicense; setting a property afterwards does
                // not clear it.
                if (!isValid.HasValue)
                {
                    try
                    {
                        Validate();
                        isValid = true;
                    }
                    catch (VeltebexInvalidLicenseKeyException)
                    {
                        isValid = false;
                    }
                }

                return isValid.Value;
            }
        }

        /// <summary>
        /// Validates the new information for software key.
        /// </summary>
        public void Validate()
        {
            // Repeats the setter checks and adds the expiration check, which the constructors
            // never run.
            ValidateCompany();
            ValidateSerialNumber();
            ValidateSoftwareKey();
            ValidateExpirationDate();
        }

        /// <summary>
        /// Resets the valid status of the license.
        /// </summary>
        public void ResetValidLicense()
        {
            isValid = null;
        }

        /// <summary>
        /// Right-shifting CRC with eight shifts per character; empty input gives 0. With polynomial
        /// 0xA081 it yields the same value as VeltebexKeyIdMaker.GetId.
        /// </summary>
        private static ushort CalculateCRC(string inputValue, int polynomial)
        {
            ushort crc = 0;

            for (ushort i = 0; i < (ushort)inputValue.Length; i++)
            {
                var chr = (ushort)inputValue[i];
                crc ^= chr;

                for (var j = 0; j < 8; j++)
                {
                    if (Convert.ToBoolean(crc & 1))
                    {
                        crc = (ushort)((crc >> 1) ^ polynomial);
                    }
                    else
                    {
                        crc = (ushort)(crc >> 1);
                    }
                }
            }

            return crc;
        }

        private void ValidateSoftwareKey()
        {
            if (string.IsNullOrEmpty(softwareKey))
            {
                throw new VeltebexInvalidLicenseKeyException("Required information is missing.");
            }

            // Accepts five groups of four hex digits joined all by dashes or all by spaces, or
            // twenty hex digits; mixed separators are rejected.
            if (!Regex.IsMatch(softwareKey, @"(^([0-9A-Fa-f]{4}[-]{1}[0-9A-Fa-f]{4}[-]{1}[0-9A-Fa-f]{4}[-]{1}[0-9A-Fa-f]{4}[-]{1}[0-9A-Fa-f]{4})$)|(^([0-9A-Fa-f]{4}[ ]{1}[0-9A-Fa-f]{4}[ ]{1}[0-9A-Fa-f]{4}[ ]{1}[0-9A-Fa-f]{4}[ ]{1}[0-9A-Fa-f]{4})$)|(^([0-9A-Fa-f]{20})$)"))
            {
                throw new VeltebexInvalidLicenseKeyException("Please enter your software key in the format XXXX-XXXX-XXXX-XXXX-XXXX or without separators.");
            }

            if (string.IsNullOrEmpty(serialNumber))
            {
                throw new VeltebexInvalidLicenseKeyException("Invalid license key.");
            }

            // After stripping, the key is 20 hex digits: product (0-3), version (4-7), serial CRC
            // (8-11), factor (12-15) and expiration (16-19). The field keeps the stripped form.
            softwareKey = softwareKey.Replace("-", string.Empty).Replace(" ", string.Empty);
            var productCodeCRC = Convert.ToUInt16(softwareKey.Substring(8, 4), 16); // 4 characters for the serial number CRC
            var companyCRC = CalculateCRC(serialNumber, 0xA081);

            // obfuscate the key
            productCodeCRC ^= GetFactorKey();

            // The serial CRC field is XORed with the factor field; a field of 0x1234 and a factor
            // of 0x00FF give 0x12CB, which must equal the CRC of the serial number.
            if (companyCRC != productCodeCRC)
            {
                throw new VeltebexInvalidLicenseKeyException("Enter the serial number as informed in your license label.");
            }

            var productCode = Convert.ToUInt16(softwareKey.Substring(0, 4), 16); // 4 first characters for proudct code
            productCode ^= GetFactorKey(); // obfuscate
            // Unknown product ids fall back to Lite.
            licenseDescription = Finder.FindLicenseById(productCode);

            var versionCode = Convert.ToUInt16(softwareKey.Substring(4, 4), 16); // 4 characters for version code
            versionCode ^= GetFactorKey(); // obfuscate
            // Null here means no version text from "0.00" to "99.99" matched.
            licenseVersion = Finder.FindVersionById(versionCode);

            if (licenseVersion != null)
            {
                // The expiration mask depends on the serial number, license code and version text,
                // so altering any of them changes the decoded date.
                var expirationDateCode = CalculateCRC(
                    string.Format(CultureInfo.InvariantCulture, "{0}{1}{2}", serialNumber, licenseDescription.Code, licenseVersion.Text), 
                    0xA6DF);  // CRC for version, license code and produt code.
                var expirationDate = Convert.ToUInt16(softwareKey.Substring(16, 4), 16); // 4 characters for expiration date
                expirationDate ^= expirationDateCode; // obfuscate
                // Dates count whole days from 1 January 1970, and 0 means no expiration. A ushort
                // caps them at 65535 days.
                var epoch = new DateTime(1970, 01, 01);
                var today = DateTime.Now - epoch;
                // Negative for dates already past; only dates more than MaxExpirationDays ahead
                // are rejected.
                var remainingTime = expirationDate - today.Days;

                if (expirationDate == 0)
                {
                    this.expirationDate = null;
                }
                else if (remainingTime <= Constraints.MaxExpirationDays)
                {
                    this.expirationDate = new DateTime(1970, 1, 1).AddDays(expirationDate);
                }
                else
                {
                    throw new VeltebexInvalidLicenseKeyException("The informed software key has an invalid expiration date.");
                }

                // An expired key is not rejected here; its description becomes the one found for
                // id 670, or Lite when no license has that id.
                if (this.expirationDate.HasValue && this.expirationDate.Value <= DateTime.Today)
                {
                    licenseDescription = Finder.FindLicenseById(670);
                }
            }
            else
            {
                throw new VeltebexInvalidLicenseKeyException("The version in license key is invalid.");
            }
        }

        private void ValidateCompany()
        {
            if (string.IsNullOrEmpty(companyName))
            {
                throw new VeltebexInvalidLicenseKeyException("Required information is missing.");
            }
        }

        private void ValidateSerialNumber()
        {
            if (string.IsNullOrEmpty(serialNumber))
            {
                throw new VeltebexInvalidLicenseKeyException("Required information is missing.");
            }

            if (!Regex.IsMatch(serialNumber, "^[0-9A-Za-z]+$"))
            {
                throw new VeltebexInvalidLicenseKeyException("Enter the serial number as informed in your license label.");
            }
        }

        private void ValidateExpirationDate()
        {
            // The license counts as expired on its expiration day itself.
            if (!NeverExpires && (DateTime.Today >= ExpirationDate))
            {
                throw new VeltebexInvalidLicenseKeyException("Your license time has expired. Enter a new license or contact the application support team.");
            }
        }

        private ushort GetFactorKey()
        {
            // Characters 12-15 of the key; callers must strip separators first, as
            // ValidateSoftwareKey does.
            return Convert.ToUInt16(softwareKey.Substring(12, 4), 16);
        }
    }
}
