/*
 * Builds the request that reads the outputs' state: a frame carrying the GetOutputState code and
 * no payload bytes.
 */
namespace EvraRen.Domain.HwDevices.UsbRelay
{
    internal class UsbRelayGetOutputStateCmd : UsbRelayCommandBase
    {
        public UsbRelayGetOutputStateCmd()
            : base(UsbRelayCommand.GetOutputState)
        {
        }

        public override byte[] GetRawData()
        {
            return CreateCommand(UsbRelayCommand.GetOutputState);
        }
    }
}
