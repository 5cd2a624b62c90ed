/*
 * Builds the request that switches all outputs on or off together, with one payload byte per
 * output.
 */
using System.Collections.Generic;

namespace EvraRen.Domain.HwDevices.UsbRelay
{
    internal class UsbRelaySetOutputStateCmd : UsbRelayCommandBase
    {
        public UsbRelaySetOutputStateCmd(int outputCount, bool active)
            : base(UsbRelayCommand.SetOutputState)
        {
            NumberOfOutputs = outputCount;
            State = active ? 1 : 0;
        }

        public int NumberOfOutputs { get; private set; }

        public int State { get; private set; }

        public override byte[] GetRawData()
        {
            List<byte> data = new List<byte>();
            for (int i = 1; i <= NumberOfOutputs; i++)
            {
                // Each byte holds the state in bit 7 and the 1-based output number below it; e.g.
                // output 3 switched on gives 128 + 3 = 131.
                data.Add((byte)((State << 7) + i));
            }

            return CreateCommand(UsbRelayCommand.SetOutputState, data.ToArray());
        }
    }
}
