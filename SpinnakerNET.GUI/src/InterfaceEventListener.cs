using SpinnakerNET;

namespace SpinnakerNET.GUI
{
    /// <summary>
    /// Turns the SDK's overridable arrival and removal callbacks into plain .NET events keyed by
    /// the device's serial number.
    /// </summary>
    public class InterfaceEventListener : ManagedInterfaceEvent
    {
        /// <summary>
        /// Event handler function called when a Spinview device has arrived.
        /// </summary>
        public delegate void DeviceArrival(ulong serialNumber);
        public event DeviceArrival DeviceArrivalHandler;

        /// <summary>
        /// Event handler function called when a Spinview device has been removed.
        /// </summary>
        public delegate void DeviceRemoval(ulong serialNumber);
        public event DeviceRemoval DeviceRemovalHandler;

        /// <summary>
        /// Fires the device arrival event.
        /// </summary>
        /// <param name="serialNumber">Serial number of the device.</param>
        protected override void OnDeviceArrival(ulong serialNumber)
        {
            // With no subscriber the notice is dropped. Nothing is queued for handlers added
            // later.
            if (DeviceArrivalHandler != null)
            {
                DeviceArrivalHandler(serialNumber);
            }
        }

        /// <summary>
        /// Fires the device removal event.
        /// </summary>
        /// <param name="serialNumber">Serial number of the device.</param>
        protected override void OnDeviceRemoval(ulong serialNumber)
        {
            if (DeviceRemovalHandler != null)
            {
                DeviceRemovalHandler(serialNumber);
            }
        }
    }
};
