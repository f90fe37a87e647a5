namespace Architect.Enums
{
    /// <summary>
    /// Categories of device descriptions that <see cref="HardwareCategory"/> does not list.
    /// </summary>
    public static class ExtraCategories
    {
        /// <summary>
        /// Fieldbus head modules, read into the library as fieldbus modules.
        /// </summary>
        public const int FieldbusHead = 42100;
    }
}
