using System;
using System.Diagnostics;
using System.IO;
using System.IO.Ports;
using System.Runtime.InteropServices;
using System.Threading;
using NUnit.Framework;

namespace EvraRen.Tests.Testers
{
	/// <summary>
	/// Two joined pseudo-terminals made by socat (Debian's socat): what one end writes, the other
	/// reads, as over a null-modem cable. <see cref="PortName"/> is the code's COM port; the test
	/// plays the device on <see cref="OpenPeer"/>.
	/// </summary>
	internal sealed class PseudoTerminalPair : IDisposable
	{
		private readonly Process _socat;

		public PseudoTerminalPair()
		{
			if (!File.Exists("/usr/bin/socat"))
				Assert.Ignore("socat is not installed (apt-get install socat).");
			AllowSerialPortsOnPseudoTerminals();

			var stem = Path.Combine(Path.GetTempPath(), "evraren-tty-" + Guid.NewGuid().ToString("N").Substring(0, 8));
			PortName = stem + "-a";
			PeerPortName = stem + "-b";
			_socat = Process.Start(new ProcessStartInfo("/usr/bin/socat", string.Format("pty,raw,echo=0,link={0} pty,raw,echo=0,link={1}", PortName, PeerPortName)) { UseShellExecute = false });
			var watch = Stopwatch.StartNew();
			while (!(File.Exists(PortName) && File.Exists(PeerPortName)))
			{
				if (watch.ElapsedMilliseconds > 5000)
					throw new TimeoutException("socat made no pseudo-terminals");
				Thread.Sleep(20);
			}
		}

		public string PortName { get; private set; }

		public string PeerPortName { get; private set; }

		public SerialPort OpenPeer()
		{
			var peer = new SerialPort(PeerPortName) { ReadTimeout = 5000 };
			peer.Open();
			return peer;
		}

		public void Dispose()
		{
			if (!_socat.HasExited)
				_socat.Kill();
			_socat.WaitForExit(5000);
			_socat.Dispose();
		}

		/// <summary>
		/// Mono 6.8's SerialPort.Open sets DTR with an ioctl that a pseudo-terminal refuses with ENOTTY
		/// on Linux 5.13 and later (its MonoPosixHelper only excuses the older EINVAL). For the tests,
		/// that one call is answered as newer Mono answers it, by isatty(fd): 1 on a terminal.
		/// </summary>
		private static void AllowSerialPortsOnPseudoTerminals()
		{
			if (_allowed || Type.GetType("Mono.Runtime") == null)
				return;
			// Later entries are looked up first: MonoPosixHelper stays the library, set_signal is
			// redirected.
			mono_dllmap_insert(IntPtr.Zero, "MonoPosixHelper", "set_signal", "libMonoPosixHelper.so", "isatty");
			mono_dllmap_insert(IntPtr.Zero, "MonoPosixHelper", null, "libMonoPosixHelper.so", null);
			_allowed = true;
		}

		private static bool _allowed;

		[DllImport("__Internal")]
		private static extern void mono_dllmap_insert(IntPtr assembly, string dll, string func, string tdll, string tfunc);
	}
}
