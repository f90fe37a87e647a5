/*
 * Periodically rechecks, through Wupi.CheckLicense, every product code in a shared list of active
 * licenses. GetInstance creates one instance with the first arguments it receives and returns it
 * afterwards regardless of arguments. AddToActiveLicenseList adds a LicenseKey per new code under
 * a lock; DoCheckActiveLicenseList loops on its caller's thread, checking all entries under the
 * same lock, printing failures to the console and sleeping between rounds until interrupted.
 */
using System;
using System.Collections.Concurrent;
using System.Threading;
using WupiEngine;

namespace Licensing.WLM
{
    public class RuntimeCheck
    {
        private static RuntimeCheck rtc = null;

        private bool quit = false;
        private readonly object activeLicensesLock = new object();
        /// <summary>
        /// Holds at most one LicenseKey per product code, since AddToActiveLicenseList checks
        /// before adding.
        /// </summary>
        private ConcurrentBag<LicenseKey> activeLicenses = new ConcurrentBag<LicenseKey>();

        private RuntimeCheck(int intervallMilliSeconds, int allowErrorsbeforeAbort)
        {
            IntervallMilliSeconds = intervallMilliSeconds;
            AllowErrorsBeforeAbort = allowErrorsbeforeAbort;
        }

        private int IntervallMilliSeconds { get; set; }
        private int AllowErrorsBeforeAbort { get; set; }

        public static RuntimeCheck GetInstance(int intervallinSeconds, int allowErrorsbeforeAbort)
        {
            if (rtc == null)
            {
                // Converts seconds to milliseconds: 5 becomes 5000.
                rtc = new RuntimeCheck(intervallinSeconds * 1000, allowErrorsbeforeAbort);
            }

            return rtc;
        }

        public void AddToActiveLicenseList(uint licenseID)
        {
            lock (activeLicensesLock)
            {
                if (!ContainsLicenseID(licenseID))
                {
                    // LicenseKey(uint) looks the code up in Constraints.AvailableLicenses, so an
                    // unregistered code throws KeyNotFoundException.
                    activeLicenses.Add(new LicenseKey(licenseID));
                }
            }
        }

        /// <summary>
        /// AddToActiveLicenseList calls this while holding activeLicensesLock.
        /// </summary>
        public bool ContainsLicenseID(uint licenseID)
        {
            foreach (LicenseKey licenseState in activeLicenses)
            {
                if (licenseState.ProductCode == licenseID)
                {
                    return true;
                }
            }
            return false;
        }

        public void DoCheckActiveLicenseList()
        {
            while (!quit)
            {
                string errors = string.Empty;

                if (!CheckActiveLicenseList(out errors))
                {
                    System.Console.WriteLine(errors);
                }

                try
                {
                    // An interrupt during the sleep sets quit, ending the loop before another
                    // round.
                    Thread.Sleep(IntervallMilliSeconds);
                }
                catch (ThreadInterruptedException)
                {
                    quit = true;
                }
            }
        }

        private bool CheckActiveLicenseList(out string errorText)
        {
            bool retVal = true;
            errorText = string.Empty;

            lock (activeLicensesLock)
            {
                foreach (LicenseKey license in activeLicenses)
                {
                    // A failed check adds one to the key's ErrorCounter and appends a line with
                    // the code and Wupi's last error; a passing check resets the counter to 0.
                    if (!Wupi.CheckLicense(license.ProductCode))
                    {
                        retVal = false;
                        if (!string.IsNullOrEmpty(errorText))
                        {
                            errorText += "\r\n";
                        }

                        errorText += String.Format("Error!!!: License Check of LicenseID {0} failed, ErrorCode: {1}", license.ProductCode, Wupi.GetLastError());
                        license.ErrorCounter += 1;

                        CheckErrorCounter(license);
                    }
                    else
                    {
                        license.ErrorCounter = 0;
                    }
                }
            }
            return retVal;
        }

        private void CheckErrorCounter(LicenseKey licenseState)
        {
        }
    }
}
