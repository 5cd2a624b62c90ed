/*
 * Packs up to four optional values into one Doli serial-protocol message. Each value is scaled by
 * factor and rounded to an int, and a header byte records which values are present.
 * SerialSensorDoliWrapper then fills the instance's 32-byte buffer, and the length it returns is
 * what gets sent over the point-to-point connection.
 */
namespace EvraRen.Domain.Testers
{
    using System;

    using EvraRen.Utilities.InputOutputHelper;

    using SerialSensorDoli;

    public class DoliSerialOutput
    {
        private readonly IBinaryPointToPointConnection _ioWrapper;

        private readonly byte[] _msgBuffer = new byte[32];

        public DoliSerialOutput(IBinaryPointToPointConnection ioWrapper)
        {
            _ioWrapper = ioWrapper;
        }

        public void SendValues(double?[] values, double factor)
        {
            const int MAX_VALUE_COUNT = 4;

            var sendValues = new int[MAX_VALUE_COUNT];

            var sendValueFlags =  "0100";  // Required fixed parts of the first byte

            // Walks from index 3 down to 0 so each appended bit lands in its place: values {1.0,
            // null, 2.0} give flags "01000101" (0x45). Missing entries and entries past index 3
            // are left out, and their slots send 0.
            for (int i = MAX_VALUE_COUNT - 1; i >= 0; i--)
            {
                if (values.Length > i && values[i].HasValue)
                {
                    sendValues[i] = (int)Math.Round(values[i].Value*factor);
                    sendValueFlags += "1";
                }
                else
                {
                    sendValueFlags += "0";
                }
            }

            var firstByte = (byte)Convert.ToInt32(sendValueFlags, 2);
            var messageLength = SerialSensorDoliWrapper.SerialDoliProtocol(sendValues, this._msgBuffer, firstByte);

            _ioWrapper.SendMessage(this._msgBuffer, messageLength);
        }
    }
}
