using System;
using System.Linq;
using EvraRen.Utilities;

namespace EvraRen.LicenseManager
{
    /// <summary>
    /// A time provider whose time can't be tampered with using the computer settings (as this provider has its own clock).
    /// </summary>
    internal interface ITamperproofTimeProvider
    {
        /// <summary>
        /// Returns the time from the tamperproof clock chip, or null if the time can't be read.
        /// </summary>
        DateTime? GetTamperproofTime();
    }
}
