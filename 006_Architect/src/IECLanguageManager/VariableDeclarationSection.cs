namespace Architect.IECLanguageManager
{
    /// <summary>
    /// Defines the variable declaration sections.
    /// </summary>
    public static class VariableDeclarationSection
    {
        /// <summary>
        /// Defines the internal variables (<c>VAR</c>) sections.
        /// </summary>
        public const string InternalVariables = "VAR";

        /// <summary>
        /// Defines the input variables (<c>VAR_INPUT</c>) sections.
        /// </summary>
        public const string InputVariables = "VAR_INPUT";

        /// <summary>
        /// Defines the output variables (<c>VAR_OUTPUT</c>) sections.
        /// </summary>
        public const string OutputVariables = "VAR_OUTPUT";

        /// <summary>
        /// Defines the variable end (<c>END_VAR</c>) section.
        /// </summary>
        public const string End = "END_VAR";
    }
}
