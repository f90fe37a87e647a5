using System.Runtime.Serialization;
using Architect.BaseObjects.Verifications;

namespace Architect.BaseObjects.TcpNetwork
{
    /// <summary>
    /// An IP address field. It takes only text that is, or can grow into, a dotted IPv4 address;
    /// whether the address is usable is checked where it is applied.
    /// </summary>
    [DataContract]
    public class VerifiableIPValue : VerifiableField
    {
        public override bool IsValidInputValue(string value)
        {
            return string.IsNullOrEmpty(value) || Validations.IsValidIPInput(value, string.Empty, string.Empty);
        }
    }
}
