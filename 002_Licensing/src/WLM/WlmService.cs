/*
 * License service backed by CodeMeter. Initialize builds the Lite and Pro descriptions, registers
 * them in Constraints with Lite as default, then creates the CMUReader, which starts the runtime
 * check thread. Each read of the private LicenseKey property calls reader.Load again, so queries
 * reflect the current container state and one method may load several times. Activation and
 * fingerprinting run the cmu command-line tool and judge success by exit code and words in its
 * standard output. Feature queries use the loaded key's feature list or search the registered
 * licenses.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;

namespace Licensing.WLM
{
    public class WlmService : ILicenseServiceWibu
    {
        private ILicenseReader reader;

        private LicenseKey licenseKey;

        /// <summary>
        /// Loads afresh on every get; the field only keeps the last result. IsDefaultLicense, for
        /// example, can load twice.
        /// </summary>
        private LicenseKey LicenseKey
        {
            get
            {
                licenseKey = reader.Load() as LicenseKey;

                return licenseKey;
            }
        }

        #region Events

        public event EventHandler LicenseUpdated;

        public event LicenseErrorEventHandler LicenseError;

        #endregion

        public void Initialize()
        {
            LicenseDescription lite = WlmCreator.CreateLite();
            // Later CreatePro calls, made on every reader Load, append newly found IDs to the same
            // static list this Pro description holds.
            LicenseDescription pro = WlmCreator.CreatePro();

            Dictionary<uint, LicenseDescription> availableLicenses = new Dictionary<uint, LicenseDescription>();
            availableLicenses.Add(lite.Code, lite);
            availableLicenses.Add(pro.Code, pro);

            // Both must be set before CMUReader is built, since its field initializer makes a
            // default LicenseKey that throws without a default license.
            Constraints.SetDefaultLicense(lite);
            Constraints.SetAvailableLicenses(availableLicenses, lite);

            reader = new CMUReader();

            // Raised once the reader exists, so subscribers can query the license.
            OnLicenseUpdated();
        }

        /// <summary>
        /// Activate the license by importing the license file afterwards generation of receipt
        /// </summary>
        /// <param name="importFile"> Imports the signed license file </param>
        /// <param name="receiptFile"> Contains the generated license receipt </param>
        /// <returns></returns>
        public bool ActivateLicense(string importFile, string receiptFile)
        {
            try
            {
                // Step one imports the signed license file; quotes are stripped from the path so
                // it stays a single quoted argument.
                ProcessStartInfo processStartInfoImport = new ProcessStartInfo
                {
                    FileName = "cmu",
                    Arguments = String.Format("--import --file \"{0}\"", SanitizePath(importFile)),
                    UseShellExecute = false,
                    RedirectStandardOutput = true,
                    CreateNoWindow = true
                };

                using (Process processImport = new Process())
                {
                    processImport.StartInfo = processStartInfoImport;
                    processImport.Start();

                    // Output is read to the end before WaitForExit so a full redirected output
                    // buffer cannot stall the child.
                    string resultImport = processImport.StandardOutput.ReadToEnd();
                    processImport.WaitForExit();
                    // A nonzero exit or output containing ERROR, skipped or too old counts as
                    // failure; the text checks are case-sensitive.
                    if (processImport.ExitCode != 0 || resultImport.Contains("ERROR") || resultImport.Contains("skipped") || resultImport.Contains("too old"))
                    {
                        return false;
                    }
                }

                // Step two writes a receipt for the container found by loading the key: its firm
                // code as context and its mask-serial text as serial, each read loading again.
                ProcessStartInfo processStartInfoReceipt = new ProcessStartInfo
                {
                    FileName = "cmu",
                    Arguments = String.Format("--context {0} --serial {1} --file \"{2}\"", LicenseKey.FirmCode, LicenseKey.Serial, SanitizePath(receiptFile)),
                    UseShellExecute = false,
                    RedirectStandardOutput = true,
                    CreateNoWindow = true
                };
                using (Process processReceipt = new Process())
                {
                    processReceipt.StartInfo = processStartInfoReceipt;
                    processReceipt.Start();

                    string resultReceipt = processReceipt.StandardOutput.ReadToEnd();
                    processReceipt.WaitForExit();
                    // Here only the capitalized word Error in the output marks failure.
                    if (processReceipt.ExitCode != 0 || resultReceipt.Contains("Error"))
                    {
                        return false;
                    }
                }

                // Raised only after both steps succeed.
                OnLicenseUpdated();

                return true;
            }
            catch (Exception)
            {
                // Any exception, such as cmu not being found, becomes false.
                return false;
            }
        }

        public bool GenerateFingerprint(string path)
        {
            try
            {
                // Same cmu arguments as the receipt step of ActivateLicense, writing to the given
                // path.
                ProcessStartInfo processStartInfoReceipt = new ProcessStartInfo
                {
                    FileName = "cmu",
                    Arguments = String.Format("--context {0} --serial {1} --file \"{2}\"", LicenseKey.FirmCode, LicenseKey.Serial, SanitizePath(path)),
                    UseShellExecute = false,
                    RedirectStandardOutput = true,
                    CreateNoWindow = true
                };

                using (Process processReceipt = new Process())
                {
                    processReceipt.StartInfo = processStartInfoReceipt;
                    processReceipt.Start();

                    string resultReceipt = processReceipt.StandardOutput.ReadToEnd();
                    processReceipt.WaitForExit();
                    if (processReceipt.ExitCode != 0 || resultReceipt.Contains("Error"))
                    {
                        return false;
                    }
                    return true;
                }
            }
            catch (Exception)
            {
                return false;
            }
        }

        public ILicensePresenterWibu GetLicense()
        {
            return new WlmPresenter(LicenseKey, IsDefaultLicense());
        }

        public bool IsDefaultLicense()
        {
            // Equality compares codes, so any key described as Lite, including the reader's
            // default key, counts as default.
            return LicenseKey == null || LicenseKey.LicenseDescription.Equals(Constraints.Lite);
        }

        public bool IsFeatureEnabled(int featureId)
        {
            // Lite's list is empty, so under the default license every feature reports disabled.
            return LicenseKey.LicenseDescription.Features.Contains(featureId);
        }

        public string FeatureAvailableIn(int featureId)
        {
            // Returns the first registered license whose list holds the feature; since Lite's list
            // is empty, a Pro feature yields Pro's name.
            foreach (KeyValuePair<uint, LicenseDescription> keyValue in Constraints.AvailableLicenses)
            {
                if (keyValue.Value.Features.Contains(featureId))
                {
                    return keyValue.Value.Name;
                }
            }

            throw new VeltebexLicenseException("A feature that is not present in the application is being requested with the parameter featureId.");
        }

        private static string SanitizePath(string path)
        {
            // Null becomes empty; removing double quotes keeps the path from ending the quoted
            // argument early.
            return path == null ? string.Empty : path.Replace("\"", string.Empty);
        }

        private void OnLicenseUpdated()
        {
            LicenseUpdated?.Invoke(this, EventArgs.Empty);
        }

        private void OnLicenseError(ActivationError licenseError)
        {
            LicenseError?.Invoke(this, new LicenseErrorEventArgs(licenseError));
        }
    }
}
