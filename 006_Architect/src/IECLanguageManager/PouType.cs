namespace Architect.IECLanguageManager
{
    /// <summary>
    /// Defines the POU (programmable organization unit) types.
    /// </summary>
    public static class PouType
    {
        /// <summary>
        /// The type <c>PROGRAM</c>.
        /// </summary>
        public const string Program = "PROGRAM";

        /// <summary>
        /// The type <c>FUNCTION_BLOCK</c>.
        /// </summary>
        public const string FunctionBlock = "FUNCTION_BLOCK";

        /// <summary>
        /// The type <c>FUNCTION</c>.
        /// </summary>
        public const string Function = "FUNCTION";
    }
}
