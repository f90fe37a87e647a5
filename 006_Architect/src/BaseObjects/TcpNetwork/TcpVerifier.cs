using System.Linq;

namespace Architect.BaseObjects.TcpNetwork
{
    /// <summary>
    /// Helpers for the text of TCP/IP settings.
    /// </summary>
    public static class TcpVerifier
    {
        /// <summary>
        /// Removes the leading zeros of each numeric part of a dotted address, so that "010.001.000.003"
        /// becomes "10.1.0.3" and is not read as octal. Non-numeric parts and null are returned as they are.
        /// </summary>
        public static string RemoveLeadingZeros(string address)
        {
            if (address == null)
            {
                return null;
            }

            return string.Join(".", address.Split('.').Select(part =>
                part.Length > 1 && part.All(char.IsDigit) ? part.TrimStart('0').PadLeft(1, '0') : part));
        }
    }
}
