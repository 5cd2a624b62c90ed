using System;
using System.IO.Ports;
using System.Threading;

// ReSharper disable once CheckNamespace
namespace EvraRen.Utilities.InputOutputHelper
{
    /// <summary>
    /// Mono's SerialPort never raises DataReceived. There a background thread watches the open port
    /// and calls OnDataReceived while bytes wait, as the event does on .NET.
    /// </summary>
    public abstract partial class ComPortWrapper
    {
        private const int DataPollingIntervalMs = 5;

        private static readonly bool SerialPortRaisesNoEvents = Type.GetType("Mono.Runtime") != null;

        private void StartDataPollingIfNoEvents(SerialPort port)
        {
            if (!SerialPortRaisesNoEvents)
            {
                return;
            }

            var thread = new Thread(() => PollData(port)) { IsBackground = true, Name = "ComPortWrapper " + port.PortName };
            thread.Start();
        }

        private void PollData(SerialPort port)
        {
            // Ends when the port is closed (CloseIfAny, or another Open of this wrapper).
            while (ReferenceEquals(_port, port) && port.IsOpen)
            {
                try
                {
                    if (port.BytesToRead > 0)
                    {
                        OnDataReceived();
                        continue;
                    }
                }
                catch (Exception) when (!ReferenceEquals(_port, port) || !port.IsOpen)
                {
                    // The port was closed meanwhile.
                    return;
                }

                Thread.Sleep(DataPollingIntervalMs);
            }
        }
    }
}
