namespace EvraRen.Domain.HwDevices
{
    /// <summary>
    /// A hardware device that the DeviceManager's handlers drive (the sync box, the USB relay).
    /// Devices are only told apart by type and reference, so it has no members.
    /// </summary>
    public interface IHwDevice
    {
    }
}
