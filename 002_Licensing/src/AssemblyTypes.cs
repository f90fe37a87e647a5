using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace Licensing
{
    internal static class AssemblyTypes
    {
        /// <summary>
        /// The types of an assembly that can be loaded. Where some of them cannot (a base or field
        /// type lives in an assembly that is not on the machine), the rest are still returned, so
        /// that the licensed-feature scan finds the features among them.
        /// </summary>
        internal static IEnumerable<Type> GetLoadableTypes(this Assembly assembly)
        {
            Type[] types;
            try
            {
                types = assembly.GetTypes();
            }
            catch (ReflectionTypeLoadException e)
            {
                types = e.Types;
            }

            return types.Where(IsLoadable);
        }

        private static bool IsLoadable(Type type)
        {
            try
            {
                // Asking about the type loads it, and fails where it cannot be loaded.
                return type != null && typeof(object).IsAssignableFrom(type);
            }
            catch (TypeLoadException)
            {
                return false;
            }
        }
    }
}
