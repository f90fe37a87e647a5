// Stand-in for the dongle vendor's CodeMeter API (CodeMeter.dll), which cannot be had here.
// Only the members the licensing part calls. No dongle is ever present: every box query
// answers with an empty list, so the licence stays Lite.
using System;

namespace CodeMeter
{
    public static class CmAccess
    {
        [Flags]
        public enum Option : uint
        {
            NoUserLimit = 1
        }
    }

    public enum CmAccessOption
    {
        LocalLan = 0
    }

    public enum CmGetBoxContentsOption
    {
        InSngMode = 0
    }

    public class CmAccess2
    {
        public CmAccess.Option Ctrl { get; set; }

        public uint FirmCode { get; set; }

        public uint ProductCode { get; set; }
    }

    public class HCMSysEntry
    {
    }

    public class CmBoxInfo
    {
    }

    public class CmBoxEntry2
    {
        public ushort BoxMask { get; set; }

        public uint BoxSerial { get; set; }
    }

    public class Api
    {
        /// <summary>Opens an access to the licence server: with no dongle, an empty handle.</summary>
        public HCMSysEntry CmAccess2(CmAccessOption option, CmAccess2 access)
        {
            return new HCMSysEntry();
        }

        /// <summary>Lists the dongles holding the firm code: none here.</summary>
        public CmBoxEntry2[] CmGetBoxContents2(HCMSysEntry entry, CmGetBoxContentsOption option, uint firmCode, CmBoxInfo boxInfo)
        {
            return new CmBoxEntry2[0];
        }
    }
}
