/*
 * Contract for sending a channel's normalized value with its timestamp, disposable.
 */
using System;

namespace EvraRen.Domain.Testers
{
    public interface IAnalogOutput
        : IDisposable
    {
        void SendValue(int channel, double normalizedValue, ulong timestampUs);
    }
}
