using System.Collections.Generic;
using System.Linq;

namespace Architect.IECLanguageManager
{
    /// <summary>
    /// Every builder here formats with the invariant culture so that generated Structured Text does
    /// not change with the machine's regional settings.
    /// </summary>
    public static class IECCodeHelper
    {
        public static string Attribution(string variableName, string attributionValue)
        {
            return string.Format(System.Globalization.CultureInfo.InvariantCulture, @"{0} := {1};", variableName, attributionValue);
        }

        public static string Attribution(string variableName, int attributionValue)
        {
            return Attribution(variableName, attributionValue.ToString(System.Globalization.CultureInfo.InvariantCulture));
        }

        public static string ArrayPosition(string variableName, int arrayPosition)
        {
            return string.Format(System.Globalization.CultureInfo.InvariantCulture, @"{0}[{1}]", variableName, arrayPosition);
        }

        /// <summary>
        /// Operands are inserted as given with no parentheses, so callers combining operators must
        /// wrap sub-expressions with Enclose to control precedence.
        /// </summary>
        public static string XOR(string operand1, string operand2)
        {
            return string.Format(System.Globalization.CultureInfo.InvariantCulture, "{0} XOR {1}", operand1, operand2);
        }

        public static string AND(string operand1, string operand2)
        {
            return string.Format(System.Globalization.CultureInfo.InvariantCulture, "{0} AND {1}", operand1, operand2);
        }

        public static string OR(string operand1, string operand2)
        {
            return string.Format(System.Globalization.CultureInfo.InvariantCulture, "{0} OR {1}", operand1, operand2);
        }

        public static string NOT(string variableName)
        {
            return string.Format(System.Globalization.CultureInfo.InvariantCulture, "NOT({0})", variableName);
        }

        public static string EqualTo(string operand1, string operand2)
        {
            return string.Format(System.Globalization.CultureInfo.InvariantCulture, "{0} = {1}", operand1, operand2);
        }

        public static string Division(string operand1, string operand2)
        {
            return string.Format(System.Globalization.CultureInfo.InvariantCulture, "{0} / {1}", operand1, operand2);
        }

        public static string Division(string operand1, int operand2)
        {
            return string.Format(System.Globalization.CultureInfo.InvariantCulture, "{0} / {1}", operand1, operand2);
        }

        public static string Enclose(string codeToEnclose)
        {
            return string.Format(System.Globalization.CultureInfo.InvariantCulture, "({0})", codeToEnclose);
        }

        public static string QualifiedVariableName(params string[] variableIdentifiers)
        {
            // With no identifiers this returns an empty string; null entries become empty segments
            // between the dots.
            return string.Join(@".", variableIdentifiers);
        }

        public static string AddressPointerCall(string memoryArea, string dataType, int address)
        {
            // Builds a direct address such as "ADR(%MW100)" from area "M", type "W" and address
            // 100; the parts are joined without separators.
            return string.Format(System.Globalization.CultureInfo.InvariantCulture, "ADR(%{0}{1}{2})", memoryArea, dataType, address);
        }

        public static string AddressPointerCall(IECAddress iecAddress, IECDataType dataType)
        {
            return string.Format(System.Globalization.CultureInfo.InvariantCulture, "ADR({0})", iecAddress.ToString(dataType));
        }

        public static string AddressPointerCall(string variableName)
        {
            return string.Format(System.Globalization.CultureInfo.InvariantCulture, "ADR({0})", variableName);
        }

        /// <summary>
        /// Builds an IEC Time Function Block call based on function block name,
        /// input value, time value and time unit, output value (true or false) and a specific output parameter.
        /// </summary>
        /// <param name="functionBlockName">Name of the function block. e.g. TP, TON, TOF, etc.</param>
        /// <param name="inputValue">The value sent to the function block IN input parameter.</param>
        /// <param name="timeValue">The time value to the function block.</param>
        /// <param name="outputValue">The value that the output variable will receive after the call.</param>
        /// <param name="timeUnit">The unit of the specified time: NS | MS | S | M | H | D.</param>
        /// <param name="outputParam">The output that the function block should read. Default is Q</param>
        /// <returns>An IEC Time Function Block call, ready to be included in the program</returns>
        public static string TimeFunctionBlockCall(string functionBlockName, string inputValue, int timeValue, string outputValue, string timeUnit = "MS", string outputParam = "Q")
        {
            // Example: ("TON", "start", 500, "done") gives "TON(IN := start, PT := T#500MS, Q =>
            // done);". The time value and unit are joined with no space, so timeUnit must be a
            // bare unit suffix.
            return string.Format(System.Globalization.CultureInfo.InvariantCulture, "{0}(IN := {1}, PT := T#{2}{3}, {4} => {5});", functionBlockName, inputValue, timeValue, timeUnit, outputParam, outputValue);
        }

        public static string VariableCastingCall(string variableName, IECDataType variableType, IECDataType newType)
        {
            // Produces a conversion call named from the two enum member names, e.g. INT and REAL
            // give "INT_TO_REAL(x)"; the enum names must therefore match the IEC type keywords
            // exactly.
            return string.Format(System.Globalization.CultureInfo.InvariantCulture, "{0}_TO_{1}({2})", variableType.ToString(), newType.ToString(), variableName);
        }

        /// <summary>
        /// Returns one line per list item. A null thenCode still yields a valid IF ... END_IF with
        /// an empty body; a non-null but empty elseCode still emits a bare ELSE line.
        /// </summary>
        public static List<string> IfDecision(string operand, List<string> thenCode, List<string> elseCode = null)
        {
            var result = new List<string> { string.Format(System.Globalization.CultureInfo.InvariantCulture, "IF ({0}) THEN", operand) };

            if (thenCode != null)
                foreach (var item in thenCode)
                {
                    result.Add(IECCodeHelper.Ident(item));
                }

            if (elseCode != null)
            {
                result.Add("ELSE");

                foreach (var item in elseCode)
                {
                    result.Add(Ident(item));
                }
            }

            result.Add("END_IF");

            return result;
        }

        /// <summary>
        /// Adds four spaces of indentation; nested IF blocks indent again on each level because the
        /// inner lines are already indented.
        /// </summary>
        public static string Ident(string code)
        {
            return string.Format(System.Globalization.CultureInfo.InvariantCulture, "    {0}", code);
        }
    }
}
