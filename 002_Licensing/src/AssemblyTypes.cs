using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace Licensing
{
    internal static class AssemblyTypes
    {
        /// <summary>
        /// The types of an assembly that can be loaded. Where some of them cannot (their base type
        /// lives in an assembly that is not on the machine), the rest are still returned, so that
        /// the licensed-feature scan finds the features among them.
        /// </summary>
        internal static IEnumerable<Type> GetLoadableTypes(this Assembly assembly)
        {
            try
            {
                return assembly.GetTypes();
            }
            catch (ReflectionTypeLoadException e)
            {
                return e.Types.Where(type => type != null);
            }
        }
    }
}
