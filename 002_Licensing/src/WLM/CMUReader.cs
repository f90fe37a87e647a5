/*
 * Reads the installed license through the CodeMeter API and wraps it in a LicenseKey, also
 * recording whether a gateway executable is present. Building a reader gets the shared
 * RuntimeCheck and starts a background thread running its check loop. Load first asks for a
 * container holding the Pro product code and, if none, repeats the query with product code 0,
 * keeping only that container's serial on a default key. If loading throws
 * VeltebexInvalidLicenseKeyException, the previously held key is returned unchanged.
 */
using CodeMeter;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;


namespace Licensing.WLM
{
    class CMUReader : ILicenseReader
    {
        #region Constants
        #region AllowErrorsBeforeAbort
        /// <summary>
        /// Seconds between checks; GetInstance multiplies by 1000, so the loop sleeps 5000 ms.
        /// </summary>
        private const int RuntimeCheckErrors = 5;      
        private const int AllowErrorsBeforeAbort = 3;
        #endregion

        #endregion

        #region Fields
        private static readonly Api Cm = new Api();
        private readonly Thread activeLicenseRTC;
        private RuntimeCheck rtc;
        /// <summary>
        /// LicenseKey() throws when Constraints has no default license, so a reader can only be
        /// built after Constraints.SetDefaultLicense.
        /// </summary>
        private LicenseKey licenseKey = new LicenseKey();

        #endregion

        #region Constructors
        /// <summary>
        /// Initializes a new instance of the <see cref="T:CMUReader"/> class.
        /// </summary>
        public CMUReader()
        {
            rtc = RuntimeCheck.GetInstance(RuntimeCheckErrors, AllowErrorsBeforeAbort);

            activeLicenseRTC = new Thread(rtc.DoCheckActiveLicenseList);
            // Background so the endless check loop does not keep the process alive on exit.
            activeLicenseRTC.IsBackground = true;
            activeLicenseRTC.Start();
        }
        #endregion

        #region Methods

        /// <summary>
        /// On VeltebexInvalidLicenseKeyException, returns the previously held key, initially the
        /// default license.
        /// </summary>
        public object Load()
        {
            try
            {
                // Every Load replaces the held key and rescans for the gateway; when the exception
                // below is thrown, the earlier key stays.
                licenseKey = LoadWibuLicense();
                licenseKey.IsGatewayInstalled = CheckGatewayInstalled();
            }
            catch (VeltebexInvalidLicenseKeyException)
            {
                //Using default license
            }
            return licenseKey;
        }

        private static LicenseKey LoadWibuLicense()
        {
            LicenseKey licenseKey = new LicenseKey();
            CmAccess2 cmAccess2 = new CmAccess2();
            HCMSysEntry sysEntry;

            cmAccess2.Ctrl |= CmAccess.Option.NoUserLimit;
            cmAccess2.FirmCode = 6003054;

            // The Pro code comes from WlmCreator, whose CreatePro rescans loaded assemblies on
            // each call.
            cmAccess2.ProductCode = (uint)WlmCreator.CreatePro().Code;
            sysEntry = Cm.CmAccess2(CmAccessOption.LocalLan, cmAccess2);
            CmBoxEntry2[] ppBoxEntry2 = Cm.CmGetBoxContents2(sysEntry, CmGetBoxContentsOption.InSngMode, cmAccess2.FirmCode, new CmBoxInfo());
            if (ppBoxEntry2.Length != 0)
            {
                // A match gives a key described as Pro; the serial is the first entry's mask and
                // serial joined by a dash.
                licenseKey = new LicenseKey((uint)cmAccess2.ProductCode);
                licenseKey.Serial = ppBoxEntry2[0].BoxMask + "-" + ppBoxEntry2[0].BoxSerial;
                licenseKey.FirmCode = cmAccess2.FirmCode.ToString();
                return licenseKey;
            }

            // Repeats the query with product code 0; a container found this way only supplies its
            // serial, and the key keeps the default description.
            cmAccess2.ProductCode = (uint)0;
            sysEntry = Cm.CmAccess2(CmAccessOption.LocalLan, cmAccess2);
            CmBoxEntry2[] ppBoxEntry3 = Cm.CmGetBoxContents2(sysEntry, CmGetBoxContentsOption.InSngMode, cmAccess2.FirmCode, new CmBoxInfo());

            if (ppBoxEntry3.Length != 0)
            {
                licenseKey.Serial = ppBoxEntry3[0].BoxMask + "-" + ppBoxEntry3[0].BoxSerial;
            }
            // FirmCode is set even when nothing was found, in which case Serial stays null.
            licenseKey.FirmCode = cmAccess2.FirmCode.ToString();
            return licenseKey;
        }

        private static bool CheckGatewayInstalled()
        {
            const string gatewayFile = "Gateway-HART-IP";
            // Searches recursively under an AX9000 folder of the current working directory for any
            // .exe whose name contains the gateway text; no folder means false.
            string ax9000Path = Path.Combine(System.IO.Directory.GetCurrentDirectory(), "AX9000");
            if (System.IO.Directory.Exists(ax9000Path))
            {
                var exeFiles =
                    from file in Directory.EnumerateFiles(ax9000Path, "*.exe", SearchOption.AllDirectories)
                    where Path.GetFileName(file).Contains(gatewayFile)
                    select file;

                List<string> isInstalled = exeFiles.ToList();
                return (isInstalled.Count > 0);
            }
            return false;
        }

        #endregion

    }
}
