/*
 * Converts between a SecureString and an encrypted string form.
 */
using System.Security;

namespace DataManagement.Security
{
  public interface ISecureData
  {
    string Encrypt(SecureString text);
    SecureString Decrypt(string text);
  }
}
