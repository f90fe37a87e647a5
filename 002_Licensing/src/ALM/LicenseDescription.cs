using System;
using System.Collections.Generic;

namespace Licensing.ALM
{
    /// <summary>
    /// Identifies a license, including version and product.
    /// </summary>
    public class LicenseDescription
    {
        /// <summary>Initializes a new <see cref="LicenseDescription"/> instance.</summary>
        /// <param name="code">The license code.</param>
        /// <param name="name">The license name.</param>
        /// <param name="shortName">The license short name.</param>
        /// <param name="features">The list of features associated with this license.</param>
        public LicenseDescription(string code, string name, string shortName, List<int> features)
        {
            // Features keeps the caller's list instance, so changes to that list change this
            // license's features.
            Code = code;
            Name = name;
            ShortName = shortName;
            Features = features;
        }

        /// <summary>
        /// Gets the license code.
        /// </summary>
        public string Code { get; }

        /// <summary>
        /// Gets the license name.
        /// </summary>
        public string Name { get; }

        /// <summary>
        /// Gets the license short name.
        /// </summary>
        public string ShortName { get; }

        /// <summary>
        /// Gets the features are associated with the license.
        /// </summary>
        public List<int> Features { get; }

        /// <summary>
        /// Determines whether another object is equal to this instance of <see cref="LicenseDescription"/> class.
        /// </summary>
        /// <param name="otherObject">A <see cref="LicenseDescription"/> object to compare to this instance.</param>
        /// <returns>A value indicating if the LicenseDescription instance is equal to this instance.</returns>
        public override bool Equals(object otherObject)
        {
            // Two descriptions are equal when their codes match; names and features are ignored.
            // IsDefaultLicense relies on this.
            var descriptionToCompare = otherObject as LicenseDescription;

            return descriptionToCompare != null
                && this.Code.Equals(descriptionToCompare.Code, StringComparison.CurrentCulture);
        }

        /// <summary>Gets the hash code of the instance.</summary>
        /// <returns>A hash code for the license.</returns>
        public override int GetHashCode()
        {
            return base.GetHashCode();
        }
    }
}
