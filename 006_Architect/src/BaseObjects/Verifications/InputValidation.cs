using System;

namespace Architect.BaseObjects.Verifications
{
    /// <summary>
    /// Class defining an input validation rule
    /// </summary>
    public class InputValidation
    {
        /// <summary>
        /// Main constructor for InputValidation.
        /// </summary>
        /// <param name="rule">Input validation rule</param>
        /// <param name="title">Input validation rule title</param>
        /// <param name="message">Input validation rule message</param>
        public InputValidation(Predicate<String> rule, string title, string message)
        {
            // The rule is stored without a null check; invoking a null Rule throws a
            // NullReferenceException.
            Rule = rule;
            // Title and Message are kept as given, so localisation must happen before this
            // constructor is called.
            Title = title;
            Message = message;
        }

        /// <summary>
        ///  Rule property of an input validation(read-only)
        /// </summary>
        public Predicate<String> Rule { get; }

        /// <summary>
        /// Title property of an input validation(read-only)
        /// </summary>
        public string Title { get; }

        /// <summary>
        /// Message property of an input validation (read-only)
        /// </summary>
        public string Message { get; }
    }
}
