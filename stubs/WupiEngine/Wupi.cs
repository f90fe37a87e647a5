// Stand-in for the dongle vendor's WUPI runtime-check API (WupiEngine.dll), which cannot be had
// here. Only the members the licensing part calls. No dongle is ever present: every licence
// check fails.
namespace WupiEngine
{
    public static class Wupi
    {
        /// <summary>This stand-in's error code for "no licence found".</summary>
        private const int LicenseNotFound = 1;

        public static bool CheckLicense(uint productCode)
        {
            return false;
        }

        public static int GetLastError()
        {
            return LicenseNotFound;
        }
    }
}
