using System;
using System.Collections.Generic;
using System.IO.Ports;
using System.Linq;
using System.Text;
using System.Threading;
using EvraRen.Domain.DataTypes.Settings;
using EvraRen.Domain.HwDevices;
using EvraRen.Domain.HwDevices.UsbRelay;
using EvraRen.Utilities.DomainTools;
using NUnit.Framework;

namespace EvraRen.Tests.HwDevices
{
    /// <summary>
    /// The USB relay board on a serial line whose other end is the test, answering the relay's
    /// binary frames: prefix 0x2A, format 0x61, a big-endian length of what follows the length,
    /// address, command (twice in a request; command and ack in a reply), data, checksum
    /// (0xFF minus the byte sum before it), suffix 0x0D. The port is named by the relay's
    /// connection settings, as the device factory passes them to Open.
    /// </summary>
    [TestFixture]
    public class UsbRelayTests
    {
        /// <summary>
        /// The command byte sent at frame offset 5; requests carry it again as the first data byte.
        /// </summary>
        private const byte InfoCmd = 0xF3;
        private const byte SetOutputsCmd = 0x20;
        private const byte GetOutputsCmd = 0x30;

        private SystemSettings _settings;
        private PtyPair _line;
        private SerialPort _peer;
        private Thread _board;
        private volatile bool _closing;
        private readonly List<byte[]> _requests = new List<byte[]>();
        private Func<byte[], byte[]> _answer;
        private UsbRelay _relay;

        [SetUp]
        public void StartBoard()
        {
            _settings = new SystemSettings();
            _settings.UsbRelayParameters.SwitchStateDelayMs = 10;
            SettingsLocator.Instance.RegisterSettings(_settings);
            _line = new PtyPair();
            // ServeRequests catches TimeoutException from the peer's reads, so its loop wakes and
            // can see _closing.
            _peer = _line.OpenPeer(200);
            _settings.UsbRelayParameters.ConnectionParameters.PortName = _line.DevicePortName;
            _answer = AnswerAsBoard;
            _closing = false;
            _requests.Clear();
            _board = new Thread(ServeRequests) { IsBackground = true };
            _board.Start();
            _relay = new UsbRelay();
        }

        [TearDown]
        public void StopBoard()
        {
            // A test may have swapped in a bad reply; restoring the board's answer means anything
            // sent while the relay is disposed gets a proper reply.
            _answer = AnswerAsBoard;
            // Order matters: the relay closes while the board still answers, and the board thread
            // is joined before its port is disposed.
            _relay.Dispose();
            _closing = true;
            _board.Join();
            _peer.Dispose();
            _line.Dispose();
        }

        [Test]
        public void OpenReadsTheDeviceInfo()
        {
            Open();

            Assert.IsTrue(_relay.IsOpen);
            // Opening sends only the info request, whose data repeats the command.
            CollectionAssert.AreEqual(Frame(InfoCmd, new byte[] { InfoCmd }), Requests().Single());
        }

        [Test]
        public void SetStateToAllOutputsSendsOneByteForEachOutputTheInfoNamed()
        {
            Open();

            _relay.SetStateToAllOutputs(true);
            _relay.SetStateToAllOutputs(false);

            // The info says 4 outputs: numbered 1 to 4, bit 7 set to switch on.
            var requests = Requests();
            // requests[0] is the info request sent by Open.
            CollectionAssert.AreEqual(Frame(SetOutputsCmd, new byte[] { SetOutputsCmd, 0x81, 0x82, 0x83, 0x84 }), requests[1]);
            CollectionAssert.AreEqual(Frame(SetOutputsCmd, new byte[] { SetOutputsCmd, 0x01, 0x02, 0x03, 0x04 }), requests[2]);
        }

        [Test]
        public void GetStateOfAllOutputsIsTrueOnlyWhenTheReplySetsEveryOutput()
        {
            Open();
            byte outputs = 0x0F;
            // request[5] is the command: prefix, format, two length bytes and the address come
            // first.
            _answer = request => request[5] == GetOutputsCmd ? Reply(GetOutputsCmd, outputs) : AnswerAsBoard(request);

            Assert.IsTrue(_relay.GetStateOfAllOutputs());
            // 0x0B leaves bit 2 clear, so output 3 reads as off.
            outputs = 0x0B;
            Assert.IsFalse(_relay.GetStateOfAllOutputs());
            CollectionAssert.AreEqual(Frame(GetOutputsCmd, new byte[] { GetOutputsCmd }), Requests()[1]);
        }

        [Test]
        public void AReplyWithABadChecksumGivesTheRelaysCommunicationException()
        {
            Open();
            _answer = request =>
            {
                byte[] reply = Reply(request[5], 0x0F);
                // The checksum sits just before the 0x0D suffix; one flipped bit makes it wrong.
                reply[reply.Length - 2] ^= 0x40;
                return reply;
            };

            var error = Assert.Throws<CommunicationException>(() => _relay.GetStateOfAllOutputs());
            StringAssert.Contains("invalid response", error.Message);
        }

        [Test]
        public void TheDeviceManagerSwitchesTheRelayWithTheTest()
        {
            Open();
            using (var manager = new DeviceManager(new UsbRelayManager(_relay)))
            {
                manager.OnTestStartRequest();
                manager.OnTestPaused();
                manager.OnResumePausedTest();
                manager.OnTestStopRequest();
                manager.OnTestStoped();

                // On at the start and on resume, off when paused and once stopped.
                var switched = Requests().Skip(1).Select(request => request[7] >> 7).ToArray();
                CollectionAssert.AreEqual(new[] { 1, 0, 1, 0 }, switched);
            }
        }

        private void Open()
        {
            _relay.Open(_settings.UsbRelayParameters.ConnectionParameters, _settings.UsbRelayParameters.CommunicationTimoutMs);
        }

        private byte[][] Requests()
        {
            lock (_requests)
            {
                return _requests.ToArray();
            }
        }

        /// <summary>
        /// The board: a relay with 2 inputs and 4 outputs that acknowledges every command.
        /// </summary>
        private static byte[] AnswerAsBoard(byte[] request)
        {
            return request[5] == InfoCmd
                ? Reply(InfoCmd, Encoding.ASCII.GetBytes("Relay 2/4;"))
                : Reply(request[5]);
        }

        private static byte[] Reply(byte command, params byte[] data)
        {
            // A reply puts the ack byte 0x00 where a request repeats the command.
            return Frame(command, new byte[] { 0x00 }.Concat(data).ToArray());
        }

        /// <summary>
        /// A frame with the given command and the bytes that follow it.
        /// </summary>
        private static byte[] Frame(byte command, byte[] afterCommand)
        {
            // The length counts address, command, the bytes after it, checksum and suffix: n + 4.
            // One byte after the command gives length 5 and a 9-byte frame.
            int length = 5 + afterCommand.Length - 1;
            // 0xFE is the address byte in every frame.
            var frame = new List<byte> { 0x2A, 0x61, (byte)(length >> 8), (byte)length, 0xFE, command };
            frame.AddRange(afterCommand);
            // The byte sum is taken as an int, and the cast keeps the low byte. A sum of 0x123
            // gives 0xFF - 0x123 = -36, stored as 0xDC.
            frame.Add((byte)(0xFF - frame.Sum(b => b)));
            frame.Add(0x0D);
            return frame.ToArray();
        }

        private void ServeRequests()
        {
            var received = new List<byte>();
            while (!_closing)
            {
                try
                {
                    received.Add((byte)_peer.ReadByte());
                }
                catch (TimeoutException)
                {
                    continue;
                }

                // A frame is complete once the 4 header bytes plus its length have arrived. This
                // needs the stream to stay aligned on frame starts.
                if (received.Count < 4 || received.Count < 4 + (received[2] << 8) + received[3])
                {
                    continue;
                }

                byte[] request = received.ToArray();
                received.Clear();
                // Requests() reads the list from the test thread.
                lock (_requests)
                {
                    _requests.Add(request);
                }
                byte[] reply = _answer(request);
                _peer.Write(reply, 0, reply.Length);
            }
        }
    }
}
