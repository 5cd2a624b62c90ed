using System;
using System.Diagnostics;
using System.IO;
using System.IO.Ports;
using System.Runtime.InteropServices;
using System.Threading;

namespace EvraRen.Tests.HwDevices
{
    /// <summary>
    /// A serial line for tests: a pair of pseudo-terminals joined by socat (Debian's socat). The
    /// code under test opens <see cref="DevicePortName"/> as its COM port; the test's own peer,
    /// speaking the device's protocol, opens <see cref="PeerPortName"/>. Disposing ends socat.
    /// Under Mono, MonoPosixHelper's set_signal is first mapped to PtySignal.c's (see there), so
    /// that SerialPort can open a pseudo-terminal at all.
    /// </summary>
    internal sealed class PtyPair : IDisposable
    {
        private static bool _setSignalMapped;
        private readonly string _folder;
        private readonly Process _socat;

        [DllImport("__Internal")]
        private static extern void mono_dllmap_insert(IntPtr assembly, string dll, string func, string targetDll, string targetFunc);

        public PtyPair()
        {
            MapSetSignal();
            _folder = Path.Combine(Path.GetTempPath(), "evraren-pty-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(_folder);
            DevicePortName = Path.Combine(_folder, "device");
            PeerPortName = Path.Combine(_folder, "peer");
            _socat = Process.Start(new ProcessStartInfo("socat",
                string.Format("pty,raw,echo=0,link={0} pty,raw,echo=0,link={1}", DevicePortName, PeerPortName))
            {
                UseShellExecute = false
            });

            var deadline = DateTime.UtcNow.AddSeconds(5);
            while (!(File.Exists(DevicePortName) && File.Exists(PeerPortName)))
            {
                if (DateTime.UtcNow > deadline || _socat.HasExited)
                {
                    throw new InvalidOperationException("socat made no pseudo-terminal pair.");
                }
                Thread.Sleep(20);
            }
        }

        public string DevicePortName { get; }

        public string PeerPortName { get; }

        /// <summary>
        /// Opens the peer's end, with reads that give up after the timeout.
        /// </summary>
        public SerialPort OpenPeer(int readTimeoutMs)
        {
            var peer = new SerialPort(PeerPortName) { ReadTimeout = readTimeoutMs, NewLine = "\n" };
            peer.Open();
            return peer;
        }

        public void Dispose()
        {
            if (!_socat.HasExited)
            {
                _socat.Kill();
            }
            _socat.WaitForExit();
            _socat.Dispose();
            Directory.Delete(_folder, true);
        }

        private static void MapSetSignal()
        {
            if (_setSignalMapped || Type.GetType("Mono.Runtime") == null)
            {
                return;
            }

            string library = Path.Combine(Path.GetDirectoryName(typeof(PtyPair).Assembly.Location), "libptysignal.so");
            mono_dllmap_insert(IntPtr.Zero, "MonoPosixHelper", "set_signal", library, "set_signal");
            _setSignalMapped = true;
        }
    }
}
