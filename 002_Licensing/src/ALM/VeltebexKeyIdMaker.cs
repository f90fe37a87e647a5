namespace Licensing.ALM
{
    /// <summary>
    /// Static class used to convert version and product codes to shorts using a CRC algorithm.
    /// </summary>
    internal static class VeltebexKeyIdMaker
    {
        /// <summary>
        /// Converts a string to its corresponding CRC value as a ushort.
        /// </summary>
        /// <param name="value">The string to convert.</param>
        /// <returns>The CRC value of <i>value</i>.</returns>
        public static ushort GetId(string value)
        {
            // Changing the polynomial changes every id, so product and version codes in issued
            // keys would no longer match.
            const ushort Polynomial = 0xA081;
            return CalculateCRC(value, Polynomial);
        }

        private static ushort CalculateCRC(string inputValue, ushort polynomial)
        {
            ushort crc = 0;

            for (var i = 0; i < inputValue.Length; i++)
            {
                var caracter = (ushort)inputValue[i];
                crc ^= caracter;

                for (var j = 0; j < 8; j++)
                {
                    var right = (ushort)(crc & 1);
                    if (right == 1)
                    {
                        // Dividing an unsigned value by 2 equals shifting right by one, so this
                        // matches LicenseKey.CalculateCRC.
                        crc = (ushort)(crc / 2);
                        crc = (ushort)(crc ^ polynomial);
                    }
                    else
                    {
                        crc = (ushort)(crc / 2);
                    }
                }
            }

            return crc;
        }
    }
}
