using System.IO.Ports;
using System.Threading;
using System.Threading.Tasks;
using EvraRen.Domain.DataTypes.Settings;
using EvraRen.Domain.HwDevices;
using EvraRen.Utilities.DomainTools;
using NUnit.Framework;

namespace EvraRen.Tests.HwDevices
{
    /// <summary>
    /// The digital sync box on a serial line whose other end is the test, speaking the box's
    /// '\n'-ended lines with tab-separated values. The box's port is named by the sync box's
    /// connection settings, as the device factory passes them to Reconnect.
    /// </summary>
    [TestFixture]
    public class DigitalSyncBoxTests
    {
        private SystemSettings _settings;
        private PtyPair _line;
        private SerialPort _peer;
        private DigitalSyncBox _box;

        [SetUp]
        public void Connect()
        {
            _settings = new SystemSettings();
            _settings.SyncBoxParameters.MaxCameraFps = 25.35;
            SettingsLocator.Instance.RegisterSettings(_settings);
            _line = new PtyPair();
            _peer = _line.OpenPeer(3000);
            _settings.SyncBoxParameters.ConnectionParameters.PortName = _line.DevicePortName;
            _box = new DigitalSyncBox(_settings.SyncBoxParameters);
        }

        [TearDown]
        public void Disconnect()
        {
            _box.Dispose();
            _peer.Dispose();
            _line.Dispose();
        }

        [Test]
        public void TheBoxConnectsAndTheSystemInfoSaysSo()
        {
            int connectionChanges = 0;
            _box.ConnectionChanged += (sender, e) => connectionChanges++;

            Assert.IsTrue(_box.Reconnect(_settings.SyncBoxParameters.ConnectionParameters));
            Assert.IsTrue(_box.IsConnected);
            Assert.IsTrue(_settings.HiddenSystemInfo.SyncBoxConnected);

            _box.Disconnect();
            Assert.IsFalse(_box.IsConnected);
            Assert.IsFalse(_settings.HiddenSystemInfo.SyncBoxConnected);
            Assert.AreEqual(2, connectionChanges);
        }

        [Test]
        public void TheBoxAsksForTheCameraFpsAndGetsTheMaximumInTenths()
        {
            Assert.IsTrue(_box.Reconnect(_settings.SyncBoxParameters.ConnectionParameters));

            _peer.Write("GetCameraFps\n");

            // 25.35 fps, in tenths and truncated.
            Assert.AreEqual("GetCameraFps\t253", _peer.ReadLine());
        }

        [Test]
        public void AnInputFrequencyLineRaisesInputFrequencyDetected()
        {
            Assert.IsTrue(_box.Reconnect(_settings.SyncBoxParameters.ConnectionParameters));
            var detected = new TaskCompletionSource<double?>();
            _box.InputFrequencyDetected += (sender, e) => detected.TrySetResult(e.DetectedInputSignalFreqHz);

            // The box sends the frequency in tenths of a hertz.
            _peer.Write("InputFrequencyChanged\t499\n");

            Assert.IsTrue(detected.Task.Wait(20000));
            Assert.AreEqual(49.9, detected.Task.Result.Value, 1e-9);
            Assert.AreEqual(49.9, _box.LastInputSignalFreq.Value, 1e-9);
        }

        [Test]
        public void TheSampleTimeIncrementIsThePeriodTimesThePhaseStepOver360()
        {
            Assert.IsTrue(_box.Reconnect(_settings.SyncBoxParameters.ConnectionParameters));
            var frequencies = new SemaphoreSlim(0);
            _box.InputFrequencyDetected += (sender, e) => frequencies.Release();
            _peer.Write("InputFrequencyChanged\t500\n");
            Assert.IsTrue(frequencies.Wait(20000));
            // Unknown until a test start has asked the box for its phase step.
            Assert.IsNull(_box.GetNextRelativeSampleTimeSecIncrement());

            // The box answers the phase-step request in tenths of a degree.
            // On a thread of its own, reading before the box's 1 s wait for the answer begins.
            var request = Task.Factory.StartNew(() =>
            {
                string line = _peer.ReadLine();
                _peer.Write("GetPhaseStep\t15\n");
                return line;
            }, TaskCreationOptions.LongRunning);
            var manager = new DeviceManager(new DigitalSyncBoxManager(_box));
            manager.OnTestStartRequest();

            Assert.AreEqual("GetPhaseStep", request.Result);
            Assert.AreEqual(0.02 * 1.5 / 360, _box.GetNextRelativeSampleTimeSecIncrement().Value, 1e-12);
            // The start announces the known frequency anew.
            Assert.IsTrue(frequencies.Wait(0));

            // A new input frequency changes the period the increment is taken from.
            _peer.Write("InputFrequencyChanged\t250\n");
            Assert.IsTrue(frequencies.Wait(20000));
            Assert.AreEqual(0.04 * 1.5 / 360, _box.GetNextRelativeSampleTimeSecIncrement().Value, 1e-12);
        }
    }
}
