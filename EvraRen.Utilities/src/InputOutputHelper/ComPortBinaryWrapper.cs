/*
 * Wraps a serial port for binary traffic, sending caller buffers and raising ByteReceived once for
 * each received byte.
 */
using System;

namespace EvraRen.Utilities.InputOutputHelper
{
    public class ComPortBinaryWrapper : ComPortWrapper, IBinaryPointToPointConnection
    {
        public event EventHandler<MsgReceivedEventArgs<byte>> ByteReceived;

        public void Open(DigitalConnectionParameters connectionParams)
        {
            // The as cast means parameters of any other type reach base.Open as null rather than
            // failing here.
            base.Open(connectionParams as ComDataParameters);
        }

        public void SendMessage(byte[] buffer, int count)
        {
            if (buffer == null)
            {
                throw new ArgumentNullException("buffer");
            }

            if (_port == null)
            {
                return;
            }

            // Writes the first count bytes from offset zero; a closed port drops the data
            // silently.
            _port.Write(buffer, 0, count);
        }

        protected override void OnDataReceived()
        {
            // The field is copied once so the whole callback uses one port reference even if the
            // field is cleared meanwhile.
            var port = _port;
            if (port == null)
            {
                return;
            }

            byte[] data;
            try
            {
                var dataLen = port.BytesToRead;
                data = new byte[dataLen];
                port.Read(data, 0, data.Length);
            }
            catch (InvalidOperationException)
            {
                // The port was closed or disposed while the callback was running.
                return;
            }

            foreach (var val in data)
            {
                ByteReceived.SafeInvoke(this, new MsgReceivedEventArgs<byte>(val));
            }
        }
    }
}
