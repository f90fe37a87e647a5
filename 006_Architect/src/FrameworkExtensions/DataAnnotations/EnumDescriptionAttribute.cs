using System.ComponentModel;
using System;

namespace Architect.FrameworkExtensions.DataAnnotations
{
    /// <summary>
    /// Represents an enum description attribute with an optional resource type and short description.
    /// </summary>
    [AttributeUsage(AttributeTargets.All)]
    public class EnumDescriptionAttribute : DescriptionAttribute
    {
        public EnumDescriptionAttribute(string description)
            : base(description)
        {
        }

        /// <summary>
        /// ResourceType names where a localized text for this description can be looked up.
        /// </summary>
        public EnumDescriptionAttribute(string description, Type resourceType)
            : base(description)
        {
            ResourceType = resourceType;
        }

        /// <summary>
        /// Chains to the two-argument constructor so the resource type is still stored.
        /// </summary>
        public EnumDescriptionAttribute(string description, Type resourceType, string shortDescription)
            : this(description, resourceType)
        {
            ShortDescription = shortDescription;
        }

        /// <summary>
        /// Gets or sets the resource type.
        /// </summary>
        public Type ResourceType { get; set; }

        /// <summary>
        /// Null when one of the shorter constructors is used.
        /// </summary>
        public string ShortDescription { get; set; }
    }
}
