/*
 * Defines two event payloads: one carries a detected input signal frequency in hertz, which may be
 * null, and the other carries an error message. Each value is set once in the constructor and is
 * read-only outside the class.
 */
using System;

namespace EvraRen.Domain.DataTypes.Settings
{
    public class DigitalSyncBoxInputFreqArgs : EventArgs
    {
        public DigitalSyncBoxInputFreqArgs(double? detectedInputSignalFreqHz)
        {
            DetectedInputSignalFreqHz = detectedInputSignalFreqHz;
        }

        public double? DetectedInputSignalFreqHz { get; private set; }
    }

    public class DigitalSyncBoxErrorEventArgs : EventArgs
    {
        public DigitalSyncBoxErrorEventArgs(string errorMessage)
        {
            ErrorMessage = errorMessage;
        }

        public string ErrorMessage { get; private set; }
    }
}
