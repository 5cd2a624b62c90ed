/*
 * Declares the contract for a disposable handler that owns one hardware device, starts and stops
 * it, and reacts to test start, pause, resume and stop events.
 */
using System;

namespace EvraRen.Domain.HwDevices
{
    public interface IDeviceHandler : IDisposable
    {
        IHwDevice Device { get; }
        bool StartStopAuto { get; set; }

        void Start();
        void Stop();

        void OnTestStartRequest();
        void OnTestPaused();
        void OnResumePausedTest();
        void OnTestStopRequest();
        void OnTestStoped();
    }
}
