/*
 * Base for relay commands: subclasses build their frame in GetRawData, and CompareSignature pairs
 * a parsed result with the command code given at construction.
 */
using System.Collections.Generic;

namespace EvraRen.Domain.HwDevices.UsbRelay
{
    internal abstract class UsbRelayCommandBase : IUsbRelayCommand
    {
        public abstract byte[] GetRawData();

        protected UsbRelayCommandBase(UsbRelayCommand cmd)
        {
            Cmd = cmd;
        }

        protected UsbRelayCommand Cmd { get; private set; }

        public bool CompareSignature(UsbParserResult result)
        {
            return result.Command == this.Cmd;
        }

        protected byte[] CreateCommand(UsbRelayCommand cmd, byte[] data = null)
        {
            List<byte> rawData = new List<byte>();

            //PRE FRM LenH LenL CMD_ADR Cmd SubCmd ParaData ChkSum SUF
            rawData.Add(UsbRelayMessageFormat.PRE);
            rawData.Add(UsbRelayMessageFormat.FRM);

            short dataLen = data == null ? (short)0 : (short)data.Length;
            // Length is the static request size plus the payload length, written big-endian as the
            // high byte and then the low byte.
            int cmdLen = UsbRelayMessageFormat.StaticSizeOfRequestData + dataLen;
            rawData.Add((byte)(cmdLen >> 8));
            rawData.Add((byte)(cmdLen & 0xFF));
            rawData.Add(UsbRelayMessageFormat.CMD_ADR);
            rawData.Add((byte)cmd);
            // The code fills both the Cmd and SubCmd positions.
            rawData.Add((byte)cmd);
            if (data != null)
            {
                rawData.AddRange(data);
            }
            // The checksum covers every byte from PRE through the payload and comes before SUF.
            rawData.Add(UsbRelayMessageFormat.GetCheckSum(rawData));
            rawData.Add(UsbRelayMessageFormat.SUF);

            return rawData.ToArray();
        }
    }
}
