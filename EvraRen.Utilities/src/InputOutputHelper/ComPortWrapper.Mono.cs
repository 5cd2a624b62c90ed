using System;
using System.IO.Ports;
using System.Threading;

// ReSharper disable once CheckNamespace
namespace EvraRen.Utilities.InputOutputHelper
{
    /// <summary>
    ///     Mono's SerialPort never raises DataReceived on Unix. Under Mono a background thread
    ///     watches each opened port instead and calls OnDataReceived whenever bytes are waiting,
    ///     one call at a time, as the event does.
    /// </summary>
    public abstract partial class ComPortWrapper
    {
        private static readonly bool RaisesNoDataReceived = Type.GetType("Mono.Runtime") != null;

        private void WatchForDataUnderMono(SerialPort port)
        {
            if (!RaisesNoDataReceived)
            {
                return;
            }

            var watcher = new Thread(() => WatchForData(port)) { IsBackground = true, Name = "COM port " + port.PortName };
            watcher.Start();
        }

        private void WatchForData(SerialPort port)
        {
            try
            {
                // Ends when the port is closed or replaced, since CloseIfAny sets _port to null.
                while (_port == port && port.IsOpen)
                {
                    if (port.BytesToRead > 0)
                    {
                        OnDataReceived();
                    }
                    else
                    {
                        Thread.Sleep(5);
                    }
                }
            }
            catch (Exception ex)
            {
                // A port closed during a read ends the watch quietly.
                if (_port == port && port.IsOpen)
                {
                    _log.Error("Reading from COM port failed.", ex);
                }
            }
        }
    }
}
