using System.Collections.Generic;
using System.IO;
using EvraRen.Domain.DataTypes.Settings;
using EvraRen.Domain.HwDevices;
using EvraRen.Domain.HwDevices.UsbRelay;
using EvraRen.Utilities.DomainTools;
using NUnit.Framework;

namespace EvraRen.Tests.HwDevices
{
    /// <summary>
    /// The device manager as the domain services build it: a sync-box handler and a relay handler,
    /// with no device on a serial port.
    /// </summary>
    [TestFixture]
    public class DeviceManagerTests
    {
        /// <summary>
        /// Registering fresh settings first means the locator hands out this test's settings, not
        /// those of an earlier test.
        /// </summary>
        [Test]
        public void WithNoDeviceOnAPortTheTestEventsPassWithoutError()
        {
            var settings = new SystemSettings();
            SettingsLocator.Instance.RegisterSettings(settings);
            // No port is named in the settings, so the box is not connected and the relay not opened.
            var syncBox = new DigitalSyncBox(settings.SyncBoxParameters);
            var relay = new UsbRelay();

            using (var manager = new DeviceManager(new DigitalSyncBoxManager(syncBox), new UsbRelayManager(relay)))
            {
                Assert.AreSame(syncBox, manager.FindDeviceOfType<DigitalSyncBox>());
                Assert.AreSame(relay, manager.FindDeviceOfType<IUsbRelay>());

                // No exception is caught here, so a throw from any test event or from Start/Stop
                // on an unconnected device fails the test.
                manager.OnTestStartRequest();
                manager.OnTestPaused();
                manager.OnResumePausedTest();
                manager.OnTestStopRequest();
                manager.OnTestStoped();
                manager.Start(relay);
                manager.Stop(syncBox);

                Assert.IsFalse(syncBox.IsConnected);
                Assert.IsFalse(relay.IsOpen);
                Assert.IsFalse(settings.HiddenSystemInfo.SyncBoxConnected);
                // With no box connected there is no next sample increment to give.
                Assert.IsNull(syncBox.GetNextRelativeSampleTimeSecIncrement());
            }
        }

        [Test]
        public void ASyncBoxOnAMissingPortFailsToConnectAndReportsIt()
        {
            var settings = new SystemSettings();
            SettingsLocator.Instance.RegisterSettings(settings);
            // A path in the temp folder that is never created, so opening it fails on any machine.
            settings.SyncBoxParameters.ConnectionParameters.PortName = Path.Combine(Path.GetTempPath(), "evraren-no-such-port");
            var errors = new List<string>();

            var syncBox = new DigitalSyncBox(settings.SyncBoxParameters);
            syncBox.ErrorOccured += (sender, e) => errors.Add(e.ErrorMessage);

            Assert.IsFalse(syncBox.Reconnect(settings.SyncBoxParameters.ConnectionParameters));
            Assert.IsFalse(syncBox.IsConnected);
            Assert.IsFalse(settings.HiddenSystemInfo.SyncBoxConnected);
            // One failed reconnect raises exactly one error.
            Assert.AreEqual(1, errors.Count);
        }
    }
}
