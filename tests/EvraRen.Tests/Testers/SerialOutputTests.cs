using System;
using System.Threading;
using EvraRen.Domain.Testers;
using EvraRen.Tests.HwDevices;
using EvraRen.Utilities.InputOutputHelper;
using NUnit.Framework;

namespace EvraRen.Tests.Testers
{
	/// <summary>
	/// The serial outputs over a pseudo-terminal pair, with the test as the device at the other end.
	/// </summary>
	[TestFixture]
	public class SerialOutputTests
	{
		[Test]
		public void RtssNgAnswersThePeersCommandsAndRaisesStartAndStop()
		{
			using (var pair = new PtyPair())
			using (var rtss = new RtssNg())
			using (var peer = pair.OpenPeer(5000))
			{
				// The counters are raised from the port's thread, hence Interlocked here and
				// Volatile.Read below.
				int starts = 0, stops = 0, messages = 0;
				rtss.StartRequested += (s, e) => Interlocked.Increment(ref starts);
				rtss.StopRequested += (s, e) => Interlocked.Increment(ref stops);
				rtss.MessageReceived += (s, e) => Interlocked.Increment(ref messages);
				rtss.Open(new ComDataParameters { PortName = pair.DevicePortName });
				// Set before the peer sends "T", which answers with them.
				rtss.LastValueL = 127.15481;
				rtss.LastValueQ = -14.48;
				rtss.LastValueB = 15000;

				peer.Write("C");
				Assert.AreEqual('S', (char)peer.ReadChar());
				peer.Write("T");
				// L and Q go out at a fixed width: 127.15481 as 0127.15481, and -14.48 as
				// -014.48000. B's 15000 goes out as -999.00000.
				Assert.AreEqual("L0127.15481Q-014.48000B-999.00000", peer.ReadLine());
				peer.Write("M");
				peer.Write("F");
				peer.Write("Q");
				peer.Write("X");

				// Each of the six commands raises a message, whether answered or not.
				Assert.IsTrue(SpinWait.SpinUntil(() => Volatile.Read(ref messages) == 6, 5000), "messages: " + messages);
				Assert.AreEqual(1, starts);
				Assert.AreEqual(2, stops);
				Assert.AreEqual(0, peer.BytesToRead, "M, F, Q and X are not answered");
			}
		}
		[Test]
		public void DoliSerialOutputWritesUpToFourValuesAsOneMessage()
		{
			using (var pair = new PtyPair())
			using (var port = new ComPortBinaryWrapper())
			using (var peer = pair.OpenPeer(5000))
			{
				port.Open(new ComDataParameters { PortName = pair.DevicePortName });
				var output = new DoliSerialOutput(port);

				// Value 1 is missing and a fifth is not sent; -2002.5 and 32.5 round to even.
				output.SendValues(new double?[] { 1.5, null, -200.25, 3.25, 7 }, 10);

				// First byte 0100 and the presence bits of values 3..0: 1101.
				var expected = new byte[] { 0x4D, 0x00, 0x00, 0x00, 0x0F, 0xFF, 0xFF, 0xF8, 0x2E, 0x00, 0x00, 0x00, 0x20, 0 };
				// The last byte is the XOR of all the others. It starts at 0, so XOR-ing the rest
				// into it gives the check byte.
				for (int i = 0; i < expected.Length - 1; i++)
					expected[expected.Length - 1] ^= expected[i];
				var received = new byte[expected.Length];
				// Read byte by byte: all 14 bytes must arrive.
				for (int i = 0; i < received.Length; i++)
					received[i] = (byte)peer.ReadByte();
				CollectionAssert.AreEqual(expected, received);
				// After 100 ms nothing more has come, so the message is exactly 14 bytes and the
				// fifth value is not sent.
				Thread.Sleep(100);
				Assert.AreEqual(0, peer.BytesToRead);
			}
		}
	}
}
