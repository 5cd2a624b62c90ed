using System;

namespace EvraRen.Domain.HwDevices.UsbRelay
{
    /// <summary>
    /// Represents the exception thrown if something does wrong with the UsbRelay.
    /// </summary>
    public class UsbRelayException : Exception
    {
        /// <summary>
        /// Initializes a new UsbRelayException instance.
        /// </summary>
        /// <param name="message">Exception message.</param>
        public UsbRelayException(string message)
            : base(message)
        {
        }
    }
}
