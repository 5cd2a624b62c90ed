/*
 * Holds the framing bytes, frame offsets and checksum rule shared by the command builders and the
 * response parser.
 */
using System.Collections.Generic;

namespace EvraRen.Domain.HwDevices.UsbRelay
{
    internal static class UsbRelayMessageFormat
    {
        /// <summary>
        /// The sum is taken over all bytes, then subtracted from 0xFF and truncated, for example a
        /// sum of 0x8B gives 0x74 and a sum of 0x12C gives 0xD3.
        /// </summary>
        internal static byte GetCheckSum(IList<byte> data)
        {
            int sumValue = 0;

            foreach (var b in data)
            {
                sumValue += b;
            }

            return (byte) (0xFF - sumValue);
        }

        internal static byte PRE = 0x2A; // commands Prefix
        internal static byte SUF = 0x0D; // commands suffix
        internal static byte FRM = 0x61; // data format a
        internal static byte CMD_ADR = 0xFE; // command addresses

        internal static int StaticSizeOfRequestData = 5;
        /// <summary>
        /// The parser adds this to the two length bytes to get the full frame size.
        /// </summary>
        internal static int HeaderSize = 4;
        internal static int ResponseSigIdx = 5;
        internal static int ResponseAckIdx = 6;
        internal static int ResponseDataIdx = 7;
    }
}
