namespace Architect.Enums
{
    /// <summary>
    /// Defines the tabs layout type.
    /// </summary>
    public enum TabsLayoutType : int
    {
        /// <summary>
        /// The default layout for the tabs.
        /// </summary>
        Default,

        /// <summary>
        /// The grouped layout for the tabs.
        /// </summary>
        Grouped
    }
}
