using System;
using System.Collections.Generic;
using System.Linq;
using EvraRen.Domain.DataTypes.Settings;
using EvraRen.Utilities.DomainTools;
using EvraRen.Domain.HwDevices.UsbRelay;

namespace EvraRen.Domain.HwDevices
{
    /// <summary>
    /// Provides methods for operating devices and the communication between a device and the system.
    /// </summary>
    public class DeviceManager : IDisposable
    {
        /// <summary>
        /// Handlers are kept in constructor order, and every event and Dispose call visits them in
        /// that order.
        /// </summary>
        private readonly List<IDeviceHandler> _devices = new List<IDeviceHandler>();

        /// <summary>
        /// Initializes a new DeviceManager instance.
        /// </summary>
        /// <param name="devices">A sequence of DeviceHandlers which are used to operate the corresponding devices.</param>
        public DeviceManager(params IDeviceHandler[] devices)
        {
            // A null array passed explicitly makes AddRange throw ArgumentNullException. The same
            // handler may be added more than once.
            _devices.AddRange(devices);
        }

        /// <summary>
        /// Read-only view of the handler list, used by the event methods.
        /// </summary>
        private IReadOnlyList<IDeviceHandler> Devices { get { return _devices; } }

        #region IDisposable

        /// <summary>
        /// Releases all devices maanged by the device manager.
        /// </summary>
        public void Dispose()
        {
            foreach (IDeviceHandler manager in _devices)
            {
                manager.Dispose();
            }
        }

        #endregion

        #region Application events methods

        /// <summary>
        /// Triggers starting a new test. Prepares devices for the test.
        /// </summary>
        public void OnTestStartRequest()
        {
            // Each handler decides from its own StartStopAuto whether this event switches its
            // device; the manager forwards every event unconditionally.
            foreach (IDeviceHandler manager in Devices)
            {
                manager.OnTestStartRequest();
            }
        }

        /// <summary>
        /// Triggers pausing the current test. Pauses the measuring.
        /// </summary>
        public void OnTestPaused()
        {
            foreach (IDeviceHandler manager in Devices)
            {
                manager.OnTestPaused();
            }
        }

        /// <summary>
        /// Resumes a paused test.
        /// </summary>
        public void OnResumePausedTest()
        {
            foreach (IDeviceHandler manager in Devices)
            {
                manager.OnResumePausedTest();
            }
        }

        /// <summary>
        /// Interrupts the current test and prepares devices to for the finishing.
        /// </summary>
        public void OnTestStopRequest()
        {
            foreach (IDeviceHandler manager in Devices)
            {
                manager.OnTestStopRequest();
            }
        }

        /// <summary>
        /// Finalizes finishing the current test.
        /// </summary>
        public void OnTestStoped()
        {
            foreach (IDeviceHandler manager in Devices)
            {
                manager.OnTestStoped();
            }
        }

        #endregion

        #region Device Stae Management

        /// <summary>
        /// Starts operating the given device.
        /// </summary>
        /// <param name="device">A valid IHwDevice instance given in the constructor. Exceptions are thrown if not present or there are multiple devices of the same instance present.</param>
        public void Start(IHwDevice device)
        {
            // Manual start. It ignores StartStopAuto, so it works even when automatic start is
            // off.
            FindDeviceManager(device).Start();
        }

        /// <summary>
        /// Stops operating the given device.
        /// </summary>
        /// <param name="device">A valid IHwDevice instance given in the constructor. Exceptions are thrown if not present or there are multiple devices of the same instance present.</param>
        public void Stop(IHwDevice device)
        {
            FindDeviceManager(device).Stop();
        }

        /// <summary>
        /// Sets the state for automatic starting with the next operation of the device when starting a new test. Otherwise you must call the Start method by hand.
        /// </summary>
        /// <param name="device">A valid IHwDevice instance given in the constructor.Exceptions are thrown if not present or there are multiple devices of the same instance present.</param>
        /// <param name="startStopAuto">bool value.</param>
        public void SetStartStopAuto(IHwDevice device, bool startStopAuto)
        {
            // Only affects the event-driven methods; Start and Stop remain available either way.
            FindDeviceManager(device).StartStopAuto = startStopAuto;
        }

        #endregion

        /// <summary>
        /// Find a device of type T. Throws an exception if no device of the specified type is known or more than one device of the type exists.
        /// </summary>
        /// <typeparam name="T">The device type.</typeparam>
        /// <returns>The device of the type T.</returns>
        public T FindDeviceOfType<T>() where T : IHwDevice
        {
            // OfType matches by runtime type, including derived classes and implemented
            // interfaces. It skips null devices, for example those of disposed handlers.
            T[] devices = _devices
                .Select(deviceManager => deviceManager.Device)
                .OfType<T>()
                .ToArray();

            if (devices.Length == 0)
            {
                throw new ArgumentException("Device not found");
            }
            if (devices.Length > 1)
            {
                throw new ArgumentException("There are more devices of the same type.");
            }

            return devices[0];
        }

        private IDeviceHandler FindDeviceManager(IHwDevice device)
        {
            // Devices are compared by reference. An unknown device throws before the lookup.
            if (_devices.All(manager => manager.Device != device))
            {
                throw new ArgumentException("Device is not managed by the device manager.");
            }

            // Find returns the first handler whose device matches.
            return _devices.Find(manager => manager.Device == device);
        }
    }
}
