/*
 * Carries the optional reason text for a correlation suspension, which is null when none is given.
 */
using System;

namespace EvraRen.Domain.Repository
{
    public class CorrelationSuspendedEventArgs : EventArgs
    {
        public CorrelationSuspendedEventArgs(string reason = null)
        {
            Reason = reason;
        }

        public string Reason { get; private set; }
    }
}
