/*
 * Pairs a display name with an on/off flag and an optional identifier; the two-argument
 * constructor leaves Identifier unset.
 */
using System;

namespace Architect.BaseObjects
{
    public class Filter
    {
        public Filter(String name, Boolean enabled)
        {
            Name = name;
            Enabled = enabled;
        }

        public Filter(String identifier, String name, Boolean enabled)
        {
            Identifier = identifier;
            Name = name;
            Enabled = enabled;
        }

        public String Identifier { get; set; }

        public String Name { get; set; }

        public Boolean Enabled { get; set; }

        /// <summary>
        /// Overloads Equals for a string rather than overriding object.Equals, and compares with
        /// invariant-culture rules, which are not ordinal.
        /// </summary>
        public Boolean Equals(String identifier) => Identifier.Equals(identifier, StringComparison.InvariantCulture);
    }
}
