/*
 * Builds the workflow's hardware objects: a camera library restricted by the current license, a
 * digital sync box manager and a USB relay manager. The sync box and relay methods try to connect
 * only when a port name is configured. A failed connection is added to the deferred error logger,
 * and the manager is returned anyway, holding an unconnected device. The camera library method
 * instead rethrows any error after disposing a partly built library.
 */
using System;
using log4net;
using System.Reflection;
using EvraRen.Domain.Cameras;
using EvraRen.Domain.DataTypes.Settings;
using EvraRen.Domain.HwDevices;
using EvraRen.Domain.HwDevices.UsbRelay;
using EvraRen.Domain.Properties;
using EvraRen.LicenseManager;
using EvraRen.Utilities;

namespace EvraRen.Domain.Workflow
{
    internal static class DeviceFactory
    {
        internal static CameraLibrary CreateCameraLibrary(ActiveCameraDevices activeDevices,
            CameraParameters camParameters, bool addNullCamera, DeferredErrorLogger encounteredErrors)
        {
            CameraLibrary library = null;
            try
            {
                // License limits are applied to the active device set before the library is
                // constructed, so the library is built from the restricted set.
                if (!RegistrationManager.Instance.AreLiveCamerasAvailable)
                {
                    activeDevices.DisableAllCameras();
                }

                if (!RegistrationManager.Instance.AreHighSpeedCamerasEnabled)
                {
                    activeDevices.EnableHighspeedCameras(false);
                }

                library = new CameraLibrary(activeDevices, camParameters, encounteredErrors);
                if (addNullCamera)
                {
                    library.AddNullCamera();
                }
            }
            catch
            {
                // The library is still null if its constructor threw; it is non-null here only
                // when AddNullCamera failed, and then it is disposed before the exception is
                // rethrown.
                if (library != null)
                {
                    library.Dispose();
                }
                throw;
            }
            return library;
        }

        internal static DigitalSyncBoxManager CreateSyncBox(SyncBoxParameters syncBoxPars, DeferredErrorLogger encounteredErrors)
        {
            var syncBox = new DigitalSyncBox(syncBoxPars);
            var syncBoxMan = new DigitalSyncBoxManager(syncBox);

            // A null or empty port name skips the connection attempt, and the manager wraps a box
            // that was never connected.
            if (!String.IsNullOrEmpty(syncBoxPars.ConnectionParameters.PortName))
            {
                _log.Info("Creating DigitalSyncBox device...");
                if (!syncBox.Reconnect(syncBoxPars.ConnectionParameters))
                {
                    // A false result from Reconnect is recorded as a localized message and not
                    // thrown, so the caller continues with the rest of the setup.
                    encounteredErrors.Add(Common.digitalSyncBox + " " + Common.initFailed);
                }
                else
                {
                    _log.Info("DigitalSyncBox device created!");
                }
            }
            
            return syncBoxMan;
        }

        internal static UsbRelayManager CreateUsbRelay(UsbRelayParameters relayParameters, DeferredErrorLogger encounteredErrors)
        {
            IUsbRelay relay = new UsbRelay();
            var relayMan = new UsbRelayManager(relay);

            // Without a port name the relay is never opened, and the returned manager holds an
            // unopened relay.
            if (string.IsNullOrEmpty(relayParameters.ConnectionParameters.PortName))
            {
                return relayMan;
            }

            _log.Info("Creating USB relay...");
            try
            {
                relay.Open(relayParameters.ConnectionParameters, relayParameters.CommunicationTimoutMs);
                _log.Info("USB relay created!");
            }
            catch (Exception ex)
            {
                // Only exceptions from Open are caught here; the logged and recorded message joins
                // the localized failure text with the exception message.
                string msg = Common.usbRelayInitFailed + " " + ex.Message;
                encounteredErrors.Add(msg);
                _log.Error(msg, ex);
            }

            return relayMan;
        }

        private static readonly ILog _log = LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);
    }
}
