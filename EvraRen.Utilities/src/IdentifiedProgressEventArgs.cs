/*
 * Progress data for BackgroundRunner.IdentifiedProgressChanged: the percentage, already truncated
 * to an int by the reporter, and estimated remaining seconds.
 */
using System;

namespace EvraRen.Utilities
{
    public class IdentifiedProgressEventArgs : EventArgs
    {
        public IdentifiedProgressEventArgs(int percentageCompleted, int remainingTimeSeconds)
        {
            PercentageCompleted = percentageCompleted;
            RemainingTimeSeconds = remainingTimeSeconds;
        }

        public int PercentageCompleted { get; private set; }
        public int RemainingTimeSeconds { get; private set; }
    }
}
