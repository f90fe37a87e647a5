using System.Globalization;
using System.Runtime.Serialization;

namespace Architect.BaseObjects.TcpNetwork
{
    /// <summary>
    /// A TCP port field: empty, or a number from 0 to 65535.
    /// </summary>
    [DataContract]
    public class VerifiableTcpPortValue : VerifiableField
    {
        private const int MaximumPort = 65535;

        public override bool IsValidInputValue(string value)
        {
            return string.IsNullOrEmpty(value)
                || (Verifications.Validations.IsNumbersOnly(value, false)
                    && int.TryParse(value, NumberStyles.None, CultureInfo.InvariantCulture, out int port)
                    && port <= MaximumPort);
        }
    }
}
