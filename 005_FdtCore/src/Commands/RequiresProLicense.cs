/*
 * Marks enum fields that need a pro license. The extension looks up the field named by the value's
 * ToString and returns true only when the attribute is declared directly on it.
 */
using System;
using System.Linq;

namespace FdtCore.Commands
{
    [AttributeUsage(AttributeTargets.Field)]
    public class RequiresProLicenseAttribute : Attribute
    {
    }

    public static class RequiresProLicenseExtensions
    {
        public static bool RequiresProLicense(this Enum enumValue)
        {
            var memInfo = enumValue.GetType().GetField(enumValue.ToString());

            return memInfo.GetCustomAttributes(typeof(RequiresProLicenseAttribute), false)
                       .FirstOrDefault() is RequiresProLicenseAttribute;
        }
    }
}
