using System;
using System.ComponentModel.DataAnnotations;
using System.Collections.Generic;
using System.Globalization;
using Architect.FrameworkExtensions.DataAnnotations;
using Resources = Architect.Properties.Resources;
using TabularView = Architect.Properties.TabularView;

namespace Architect.FrameworkExtensions
{
    /// <summary>
    /// Caches are static and never cleared, so texts stay in the culture that was current at the
    /// first lookup.
    /// </summary>
    public static class EnumExtensions
    {
        private static readonly Dictionary<Enum, string> cacheDisplayName = new Dictionary<Enum, string>();
        private static readonly Dictionary<Enum, string> cacheDescription = new Dictionary<Enum, string>();
        private static readonly Dictionary<Enum, string> cacheShortDescription = new Dictionary<Enum, string>();

        public static string DisplayName(this Enum enumValue)
        {
            if (cacheDisplayName.TryGetValue(enumValue, out var name))
                return name;

            // The value must be a single defined member; otherwise ToString yields no field name
            // and GetField returns null.
            var displayAttribute = Attribute.GetCustomAttribute(enumValue.GetType().GetField(enumValue.ToString()), typeof(DisplayAttribute)) as DisplayAttribute;
            if (displayAttribute != null)
            {
                if (displayAttribute.ResourceType == typeof(Resources))
                    cacheDisplayName.Add(enumValue, Resources.ResourceManager.GetString(displayAttribute.Name, CultureInfo.CurrentCulture));

                if (displayAttribute.ResourceType == typeof(TabularView))
                    cacheDisplayName.Add(enumValue, TabularView.ResourceManager.GetString(displayAttribute.Name, CultureInfo.CurrentCulture));

                // Falls back to the literal Name when no known resource type matched. With an
                // empty name nothing is cached, so the attribute is read again on every call.
                if (!cacheDisplayName.ContainsKey(enumValue) && !string.IsNullOrEmpty(displayAttribute.Name))
                    cacheDisplayName.Add(enumValue, displayAttribute.Name);

                if (cacheDisplayName.TryGetValue(enumValue, out var name2))
                    return name2;
            }

            return enumValue.ToString();
        }

        /// <summary>
        /// Same resolution as DisplayName, but reads EnumDescriptionAttribute.
        /// </summary>
        public static string Description(this Enum enumValue)
        {
            if (cacheDescription.TryGetValue(enumValue, out var name))
                return name;

            var displayAttribute = Attribute.GetCustomAttribute(enumValue.GetType().GetField(enumValue.ToString()), typeof(EnumDescriptionAttribute)) as EnumDescriptionAttribute;
            if (displayAttribute != null)
            {
                if (displayAttribute.ResourceType == typeof(Resources))
                    cacheDescription.Add(enumValue, Resources.ResourceManager.GetString(displayAttribute.Description, CultureInfo.CurrentCulture));

                if (displayAttribute.ResourceType == typeof(TabularView))
                    cacheDescription.Add(enumValue, TabularView.ResourceManager.GetString(displayAttribute.Description, CultureInfo.CurrentCulture));

                if (!cacheDescription.ContainsKey(enumValue) && !string.IsNullOrEmpty(displayAttribute.Description))
                    cacheDescription.Add(enumValue, displayAttribute.Description);

                if (cacheDescription.TryGetValue(enumValue, out var name2))
                    return name2;
            }

            return enumValue.ToString();
        }

        /// <summary>
        /// The short description is taken as is, without any resource lookup. Without the attribute
        /// this returns an empty string rather than the member name, and that result is not cached.
        /// </summary>
        public static string ShortDescription(this Enum enumValue)
        {
            if (cacheShortDescription.TryGetValue(enumValue, out var name))
                return name;

            var displayAttribute = Attribute.GetCustomAttribute(enumValue.GetType().GetField(enumValue.ToString()), typeof(EnumDescriptionAttribute)) as EnumDescriptionAttribute;
            if (displayAttribute != null)
            {
                cacheShortDescription.Add(enumValue, displayAttribute.ShortDescription);
                return cacheShortDescription[enumValue];
            }

            return string.Empty;
        }
    }
}
