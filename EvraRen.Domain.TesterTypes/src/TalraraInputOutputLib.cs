/*
 * Base class for serial devices that speak a newline-framed byte protocol. Each outgoing command
 * is an id byte, optional argument bytes and '\n'. Incoming bytes collect in a buffer until '\n',
 * and the buffer then goes to the PacketAction whose id matches its first byte. OpenDevice opens a
 * ComPortBinaryWrapper, subscribes to its bytes and sends an id request. It then waits up to one
 * second for a reply that contains the subclass's DeviceIdString; otherwise it releases the port
 * and throws. Ack packets carry a 16-bit flag that is expanded through the subclass's error
 * dictionary and raised through ErrorReceived.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using EvraRen.Utilities;
using EvraRen.Utilities.InputOutputHelper;

namespace EvraRen.Domain.Testers
{
    public abstract class TalraraInputOutputLib : IDisposable
    {
        /// <summary>
        /// Terminates packets in both directions. Payload bytes may also equal it, so the receive
        /// handler ends a packet only when the buffer also passes its length check.
        /// </summary>
        private const byte EndOfPacket = (byte)'\n';
        private const byte StartPacketId = (byte)'m';
        private const byte StopPacketId = (byte)'x';
        private const byte CalibrationPacketId = (byte)'c';
        private const byte AcknowledgePacketId = (byte)'C';
        private const byte DeviceIdRequestPacketId = (byte)'i';
        private const byte DeviceIdResponsePackteId = (byte)'I';
        private const int ConnectionTimeoutMs = 1000;
        
        // ReSharper disable once InconsistentNaming
        protected readonly List<PacketAction> PacketActions;
        protected abstract string DeviceIdString { get; }

        private readonly List<byte> _buffer = new List<byte>();
        /// <summary>
        /// Completed by the first id response; TrySetResult ignores any later one.
        /// </summary>
        private readonly TaskCompletionSource<string> _deviceIdResponseTask = new TaskCompletionSource<string>();

        private IBinaryPointToPointConnection _ioWrapper;

        protected TalraraInputOutputLib()
        {
            // An ack is 'C' plus 3 payload bytes: the acknowledged packet id and a 16-bit flag
            // sent high byte first. The id response has Length -1, so a reply of any length is
            // accepted.
            PacketActions = new List<PacketAction>
            {
                new PacketAction(AcknowledgePacketId, 3, OnAckReceived),
                new PacketAction(DeviceIdResponsePackteId, -1, OnDeviceIdResponse)
            };
        }

        protected abstract Dictionary<int, string> GetErrorCodesDictionary();

        public bool IsDeviceOpen
        {
            get { return _ioWrapper != null && _ioWrapper.IsOpen; }
        }

        public void Dispose()
        {
            ReleaseDeviceIfAny();
        }

        public void OpenDevice(ComDataParameters connectionParams)
        {
            // Any previous connection is disposed before a new one is created.
            ReleaseDeviceIfAny();

            _ioWrapper = new ComPortBinaryWrapper();
            _ioWrapper.Open(connectionParams);
            _ioWrapper.ByteReceived += IoWrapper_MessageReceived;

            if (!IsSupportedDevice())
            {
                ReleaseDeviceIfAny();
                throw new NotSupportedException("Connected to not supported device.");
            }
        }

        private bool IsSupportedDevice()
        {
            bool result = false;

            SendCommand(DeviceIdRequestPacketId, null);
            // Blocks the caller for up to 1000 ms while the reply is assembled on the ByteReceived
            // callback; on timeout the device counts as unsupported.
            if (_deviceIdResponseTask.Task.Wait(ConnectionTimeoutMs))
            {
                // A case-insensitive substring test, so a reply containing "TENSOAMP" anywhere
                // matches a DeviceIdString of "Tensoamp".
                result = _deviceIdResponseTask.Task.Result.ToLower().Contains(DeviceIdString.ToLower());
            }

            return result;
        }

        public event EventHandler<MsgReceivedEventArgs<IReadOnlyList<string>>> ErrorReceived;

        protected void StartMeasurement(params byte[] startArgs)
        {
            if (!IsDeviceOpen)
            {
                throw new InvalidOperationException("Start measurement failed. Device is not opened.");
            }
            SendCommand(StartPacketId, startArgs);
        }

        protected void StopMeasurement(params byte[] stopArgs)
        {
            if (!IsDeviceOpen)
            {
                throw new InvalidOperationException("Stop measurement failed. Device is not opened.");
            }
            SendCommand(StopPacketId, stopArgs);
        }

        protected void Calibrate(params byte[] calibArgs)
        {
            if (!IsDeviceOpen)
            {
                throw new InvalidOperationException("Calibration failed. Device is not opened.");
            }
            SendCommand(CalibrationPacketId, calibArgs);
        }

        /// <summary>
        /// On a closed device this returns without sending or throwing; the Start, Stop and
        /// Calibrate wrappers check first and throw instead. For example, id 'm' with args {1,2}
        /// goes out as 'm',1,2,'\n'.
        /// </summary>
        protected void SendCommand(byte packetId, byte[] cmdArgs)
        {
            if (IsDeviceOpen)
            {
                List<byte> command = new List<byte> {packetId};
                if (cmdArgs != null)
                {
                    command.AddRange(cmdArgs);
                }
                command.Add(EndOfPacket);
                _ioWrapper.SendMessage(command.ToArray(), command.Count);
            }
        }

        protected IReadOnlyList<string> EnumerateErrorsFromFlag(byte packetId, short flag)
        {
            List<string> errorCodes = new List<string>();

            Dictionary<int, string> errors = GetErrorCodesDictionary();
            foreach (KeyValuePair<int, string> error in errors)
            {
                // Each key is tested as a bit mask: flag 0x0005 yields the 0x0001 and 0x0004
                // entries, and a key of 0 never matches.
                if ((error.Key & flag) > 0)
                {
                    errorCodes.Add(string.Format("PacketID [0x{0:X2}] - 0x{1:X4} - {2}", packetId, error.Key, error.Value));
                }
            }

            return errorCodes;
        }

        protected void OnAckReceived(byte[] acknowledge)
        {
            // Byte 0 is 'C', byte 1 is the acknowledged id, and bytes 2 and 3 are the flag, high
            // byte first: 0x01,0x02 gives 0x0102.
            short flag = (short)((acknowledge[2] << 8) + acknowledge[3]);
            if (flag != 0)
            {
                var errors = EnumerateErrorsFromFlag(acknowledge[1], flag);
                OnErrorReceived(new MsgReceivedEventArgs<IReadOnlyList<string>>(errors));
            }
        }

        private void OnDeviceIdResponse(byte[] deviceIdResponse)
        {
            // Drops the leading 'I' id byte and decodes the rest as UTF-8.
            var id = System.Text.Encoding.UTF8.GetString(deviceIdResponse.Skip(1).ToArray());
            _deviceIdResponseTask.TrySetResult(id);
        }

        protected void OnErrorReceived(MsgReceivedEventArgs<IReadOnlyList<string>> args)
        {
            ErrorReceived.SafeInvoke(this, args);
        }

        private void ReleaseDeviceIfAny()
        {
            if (_ioWrapper != null)
            {
                _ioWrapper.Dispose();
                _ioWrapper = null;
            }
        }

        /// <summary>
        /// Runs once per received byte and collects bytes until '\n'.
        /// </summary>
        private void IoWrapper_MessageReceived(object sender, MsgReceivedEventArgs<byte> e)
        {
            if (e.Message == EndOfPacket)
            {
                // A terminator that arrives with nothing buffered is ignored.
                if (_buffer.Count == 0)
                {
                    return;
                }
                // Only the first action with a matching id is considered.
                PacketAction packetAction = PacketActions.Find(packet => packet.Id == _buffer[0]);
                if (packetAction != null)
                {
                    if (packetAction.IsInArray(_buffer))
                    {
                        packetAction.ProcessPacketDataAction(_buffer.ToArray());
                        _buffer.Clear();
                    }
                    else
                    {
                        // A '\n' that arrives before the packet reaches a valid length is kept as
                        // data. For example, a 3-byte 'R' buffer fails the 4-byte record check, so
                        // the 0x0A is appended and reading continues.
                        _buffer.Add(e.Message);
                    }
                }
                else
                {
                    // For an unknown id, the whole buffer is discarded.
                    _buffer.Clear();
                }
            }
            else
            {
                _buffer.Add(e.Message);
            }
        }
    }
}
