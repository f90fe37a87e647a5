using System.Globalization;
using System.Runtime.Serialization;

namespace Architect.BaseObjects.TcpNetwork
{
    /// <summary>
    /// A TCP port field: a number from 0 to 65535, never empty, since the server settings parse it.
    /// </summary>
    [DataContract]
    public class VerifiableTcpPortValue : VerifiableField
    {
        private const int MaximumPort = 65535;

        public override bool IsValidInputValue(string value)
        {
            return Verifications.Validations.IsNumbersOnly(value, false)
                && int.TryParse(value, NumberStyles.None, CultureInfo.InvariantCulture, out int port)
                && port <= MaximumPort;
        }
    }
}
