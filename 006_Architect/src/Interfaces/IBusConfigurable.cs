namespace Architect.Interfaces
{
    using System.Diagnostics.CodeAnalysis;
    using Architect.ArchitectureLevels.DeviceComponents;
    using Architect.FrameworkExtensions.Objects;

    /// <summary>
    /// Defines a rack bus.
    /// </summary>
    public interface IBusConfigurable
    {
        /// <summary>
        /// Gets or sets the rack information.
        /// </summary>
        RackInfo RackInfo { get; set; }

        /// <summary>
        /// Gets or sets the modules list.
        /// </summary>
        [SuppressMessage("Microsoft.Usage", "CA2227:CollectionPropertiesShouldBeReadOnly",
            Justification = "The setter is required to correctly save/load of the property by the serializer.")]
        ExtendedBindingList<PlcModule> Modules { get; set; }
    }
}
