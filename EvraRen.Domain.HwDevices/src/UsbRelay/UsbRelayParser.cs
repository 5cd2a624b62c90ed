/*
 * Reassembles relay response frames from single bytes and turns each complete frame into a
 * finished or error result. A frame is only checked when a suffix byte arrives. It must start with
 * the prefix and format bytes, and its length must match the two length bytes plus HeaderSize. The
 * buffer is kept across calls and cleared after every complete frame, after a bad prefix and by
 * Reset.
 */
using System.Collections.Generic;
using System.Linq;
using EvraRen.Utilities;

namespace EvraRen.Domain.HwDevices.UsbRelay
{
    internal class UsbRelayParser : IUsbRelayParser
    {
        /// <summary>
        /// Holds the bytes of the frame in progress between ParseData calls.
        /// </summary>
        private readonly List<byte> _buffer = new List<byte>();

        public void Reset()
        {
            _buffer.Clear();
        }

        public UsbParserResult ParseData(byte receivedByte)
        {
            _buffer.Add(receivedByte);

            // A suffix value inside the payload reaches this branch too; the length check below
            // then keeps buffering.
            if (receivedByte == UsbRelayMessageFormat.SUF)
            {
                using (var iter = _buffer.GetEnumerator())
                {
                    bool isPrefix1Ok = iter.MoveNext() && iter.Current == UsbRelayMessageFormat.PRE;
                    bool isPrefix2Ok = iter.MoveNext() && iter.Current == UsbRelayMessageFormat.FRM;

                    if (isPrefix1Ok && isPrefix2Ok)
                    {
                        byte data1 = iter.MoveNext() ? iter.Current : (byte) 0;
                        byte data2 = iter.MoveNext() ? iter.Current : (byte) 0;

                        // The length bytes are read high byte first, for example 0x00 and 0x05
                        // give 5 + 4 = 9 bytes.
                        int messageSize = (data1 << 8) + data2 +
                                          UsbRelayMessageFormat.HeaderSize;

                        if (_buffer.Count == messageSize)
                        {
                            var returnValue = ProcessResponseData(_buffer);
                            _buffer.Clear();

                            return returnValue;
                        }
                        else
                        {
                            // The suffix came before the declared length was reached, so it is
                            // treated as data and buffering goes on.
                            return UsbParserResult.GetParsingResult();
                        }
                    }
                    else
                    {
                        // Dropping the buffer lets the next frame start cleanly instead of
                        // stacking behind garbage.
                        _buffer.Clear();
                        return UsbParserResult.GetErrorResult("Invalid packet prefix or format.",
                            UsbRelayCommand.None);
                    }
                }
            }
            else
            {
                return UsbParserResult.GetParsingResult();
            }
        }

        private UsbParserResult ProcessResponseData(List<byte> sData)
        {
            if (sData == null || sData.Count == 0)
            {
                return UsbParserResult.GetErrorResult("Response data cannot be empty", UsbRelayCommand.None);
            }

            // The checksum byte sits just before the suffix and covers every byte ahead of it.
            int endRawValueIdx = sData.Count - 2;

            byte checkSum = UsbRelayMessageFormat.GetCheckSum(sData.GetRange(0, endRawValueIdx));
            if (checkSum == sData[endRawValueIdx])
            {
                UsbRelayAck ack = (UsbRelayAck) sData[UsbRelayMessageFormat.ResponseAckIdx];

                var sig = (UsbRelayCommand) sData[UsbRelayMessageFormat.ResponseSigIdx];

                if (ack == UsbRelayAck.OK)
                {
                    int startIdx = UsbRelayMessageFormat.ResponseDataIdx;
                    // The data runs from index 7 up to the checksum, so a 10-byte frame carries
                    // one data byte.
                    int length = sData.Count - 2 - UsbRelayMessageFormat.ResponseDataIdx;

                    return UsbParserResult.GetFinisedResult(sData.GetRange(startIdx, length).ToArray(), sig);
                }
                else
                {
                    return
                        UsbParserResult.GetErrorResult(
                            string.Format("Device sent wrong acknowledgment. Ack = {0}, Ack description: {1}", ack,
                                ack.GetDescription()), sig);
                }
            }

            // On a checksum mismatch no signature is trusted, so None is reported.
            return UsbParserResult.GetErrorResult("UsbRelay received invalid response.", UsbRelayCommand.None);
        }
    }
}
