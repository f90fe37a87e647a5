/*
 * One license: numeric product code, display name, short name and enabled feature IDs. Features
 * keeps the very list passed in, so later additions to a creator's static list show up here.
 */
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;

namespace Licensing.WLM
{
    public class LicenseDescription
    {
        public LicenseDescription(uint code, string name, string shortName, List<int> features)
        {
            Code = code;
            Name = name;
            ShortName = shortName;
            Features = features;
        }

        public uint Code { get; }

        public string Name { get; }

        public string ShortName { get; }

        public List<int> Features { get; }

        public override bool Equals(object otherObject)
        {
            LicenseDescription license = otherObject as LicenseDescription;

            // Equality is by Code alone, so two Pro descriptions from separate CreatePro calls
            // compare equal.
            return license != null && Code == license.Code;
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }
    }
}
