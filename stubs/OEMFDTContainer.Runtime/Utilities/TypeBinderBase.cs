// Stand-in for the FDT container runtime (OEMFDTContainer.Runtime): the base of the serialization
// binders the project writes. Only the members the project uses.
using System;
using System.Runtime.Serialization;

namespace OEMFDTContainer.Runtime.ComponentImplementation.Utilities
{
    /// <summary>
    /// Checks the names it is handed and leaves the lookup to the derived binder.
    /// </summary>
    public abstract class TypeBinderBase : SerializationBinder
    {
        public override Type BindToType(string assemblyName, string typeName)
        {
            if (assemblyName == null)
            {
                throw new ArgumentNullException(nameof(assemblyName));
            }

            if (typeName == null)
            {
                throw new ArgumentNullException(nameof(typeName));
            }

            return BindToTypeUnsafe(assemblyName, typeName);
        }

        protected abstract Type BindToTypeUnsafe(string assemblyName, string typeName);
    }
}
