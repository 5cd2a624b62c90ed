/*
 * Builds the device-info request: a frame with the Info code in both command bytes and no payload.
 */
namespace EvraRen.Domain.HwDevices.UsbRelay
{
    internal class UsbRelayDeviceInfoCmd : UsbRelayCommandBase
    {
        public UsbRelayDeviceInfoCmd()
            : base(UsbRelayCommand.Info)
        {
        }

        public override byte[] GetRawData()
        {
            return CreateCommand(UsbRelayCommand.Info);
        }
    }
}
