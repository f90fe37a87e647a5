/*
 * Hands out a new DataSafe on each call as ISecureData.
 */
namespace DataManagement.Security
{
    public static class SafetyManager
    {
        public static ISecureData GetSafe()
        {
            return new DataSafe();
        }
    }
}
