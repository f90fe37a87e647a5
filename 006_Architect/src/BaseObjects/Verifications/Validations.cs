using System.IO;
using System.Linq;
using System.Windows.Input;

namespace Architect.BaseObjects.Verifications
{
    /// <summary>
    /// Rules for the text that the user types or enters.
    /// </summary>
    public static class Validations
    {
        /// <summary>The longest tag (title or comment) that is accepted.</summary>
        public const int MaximumTagLength = 128;

        private const int IPv4Parts = 4;
        private const int MaximumOctetDigits = 3;
        private const int MaximumOctet = 255;

        /// <summary>
        /// Text that can be part of a name saved as a file: no character that a file name cannot hold.
        /// </summary>
        public static bool IsValidText(string text)
        {
            return text != null && text.IndexOfAny(Path.GetInvalidFileNameChars()) < 0;
        }

        /// <summary>
        /// A tag: at most <see cref="MaximumTagLength"/> letters, digits, spaces, '_', '-' or '.'.
        /// </summary>
        public static bool IsValidForTags(string text)
        {
            return text != null
                && text.Length <= MaximumTagLength
                && text.All(c => char.IsLetterOrDigit(c) || c == ' ' || c == '_' || c == '-' || c == '.');
        }

        /// <summary>
        /// Integer text: digits only.
        /// </summary>
        public static bool IsValidIntegerText(string text)
        {
            return IsNumbersOnly(text, false);
        }

        /// <summary>
        /// The text of an IEC address such as 100.2: digits and dots.
        /// </summary>
        public static bool IsValidIECAddressText(string text)
        {
            return !string.IsNullOrEmpty(text) && text.All(c => IsDigit(c) || c == '.');
        }

        /// <summary>
        /// Whether typing <paramref name="typed"/> over <paramref name="selected"/> in <paramref name="text"/>
        /// leaves a dotted IPv4 address or the beginning of one: at most four parts of at most three digits,
        /// none above 255.
        /// </summary>
        public static bool IsValidIPInput(string text, string typed, string selected)
        {
            text = text ?? string.Empty;
            int selectionStart = string.IsNullOrEmpty(selected) ? -1 : text.IndexOf(selected, System.StringComparison.Ordinal);
            string result = selectionStart < 0
                ? text + typed
                : text.Remove(selectionStart, selected.Length).Insert(selectionStart, typed ?? string.Empty);

            string[] parts = result.Split('.');
            return parts.Length <= IPv4Parts
                && parts.All(part => part.Length <= MaximumOctetDigits
                    && part.All(IsDigit)
                    && (part.Length == 0 || int.Parse(part, System.Globalization.CultureInfo.InvariantCulture) <= MaximumOctet));
        }

        /// <summary>
        /// Whether the text holds only digits; empty text passes only when <paramref name="allowEmpty"/> is set.
        /// </summary>
        public static bool IsNumbersOnly(string text, bool allowEmpty)
        {
            return string.IsNullOrEmpty(text) ? allowEmpty : text.All(IsDigit);
        }

        /// <summary>
        /// Whether a key may be pressed in a numeric box: digits and the keys that move or delete.
        /// </summary>
        public static bool IsNumbersOnly(Key key)
        {
            return (key >= Key.D0 && key <= Key.D9)
                || (key >= Key.NumPad0 && key <= Key.NumPad9)
                || key == Key.Back || key == Key.Delete || key == Key.Tab
                || key == Key.Left || key == Key.Right || key == Key.Home || key == Key.End;
        }

        private static bool IsDigit(char c) => c >= '0' && c <= '9';
    }
}
