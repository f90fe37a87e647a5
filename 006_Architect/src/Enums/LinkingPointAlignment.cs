namespace Architect.Enums
{
    /// <summary>
    /// Defines the linking point alignment.
    /// </summary>
    public enum LinkingPointAlignment : int
    {
        /// <summary>
        /// Bottom alignment.
        /// </summary>
        Bottom,

        /// <summary>
        /// Center alignment.
        /// </summary>
        Center,

        /// <summary>
        /// Top alignment.
        /// </summary>
        Top
    }
}
