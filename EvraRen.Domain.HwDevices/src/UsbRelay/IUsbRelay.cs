/*
 * Declares a disposable relay device that is opened with connection parameters and a timeout, then
 * has all of its outputs set or read together.
 */
using System;
using log4net;
using EvraRen.Domain.DataTypes;
using EvraRen.Utilities;
using EvraRen.Utilities.InputOutputHelper;

namespace EvraRen.Domain.HwDevices.UsbRelay
{
    public interface IUsbRelay : IHwDevice, IDisposable
    {
        bool IsOpen { get; }

        void Open(ComDataParameters connectionParams, int timeoutMs);

        void SetStateToAllOutputs(bool active);

        bool GetStateOfAllOutputs();
    }
}
