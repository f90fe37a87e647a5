/*
 * Resolves a requested type by joining the type and assembly names into one assembly-qualified
 * string for Type.GetType; a name that cannot be found yields null.
 */
using System;
using System.Globalization;
using OEMFDTContainer.Runtime.ComponentImplementation.Utilities;

namespace SydaRio.FdtContainer.DbAdapter
{
    internal sealed class IconDeserializationBinder : TypeBinderBase
    {
        protected override Type BindToTypeUnsafe(string assemblyName, string typeName)
        {
            Type type = Type.GetType(
                String.Format(CultureInfo.InvariantCulture, "{0}, {1}", typeName, assemblyName));
            return type;
        }
    }
}
