namespace Architect.Enums
{
    /// <summary>
    /// Defines where in the architecture hierarchy the component is located.
    /// </summary>
    public enum LevelType : int
    {
        /// <summary>
        /// The supervision level.
        /// </summary>
        Supervision,

        /// <summary>
        /// The control level.
        /// </summary>
        Control,

        /// <summary>
        /// The I/O level.
        /// </summary>
        IOLevel,

        /// <summary>
        /// No level.
        /// </summary>
        None
    }
}
