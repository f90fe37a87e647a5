/*
 * Event data carrying the ActivationError that WlmService.OnLicenseError hands to LicenseError
 * subscribers.
 */
using System;

namespace Licensing
{
    public class LicenseErrorEventArgs : EventArgs
    {
        public LicenseErrorEventArgs(ActivationError error)
        {
            Error = error;
        }

        public ActivationError Error
        {
            get;
        }
    }
}
