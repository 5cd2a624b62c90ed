/*
 * Drives a four-channel amplifier device over the base class's newline-framed protocol. It
 * configures channels as analog inputs or bridge amplifiers, sets two DAC excitation voltages,
 * tares, calibrates, and starts or stops streaming. Multi-byte arguments are sent high byte first
 * by reversing BitConverter's output. Incoming 'R' packets carry any number of 4-byte records,
 * each a channel byte plus a 24-bit signed sample; every record is scaled to volts and raised
 * through ValueReceived. 'O' packets carry a 16-bit status flag per channel, which is turned into
 * per-channel error text.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using EvraRen.Domain.Testers.Properties;
using EvraRen.Utilities;
using EvraRen.Utilities.InputOutputHelper;

namespace EvraRen.Domain.Testers
{
    /// <summary>
    /// Carries the channel byte exactly as received and the sample converted to volts.
    /// </summary>
    public class TensoampValueReceivedEventArgs : EventArgs
    {
        public readonly byte Channel;
        public readonly double Voltage;

        public TensoampValueReceivedEventArgs(byte channel, double voltage) 
        {
            Channel = channel;
            Voltage = voltage;
        }
    }

    public class TensoampControl : TalraraInputOutputLib
    {
        private const byte ConfigurationPacketId = (byte)'f';
        private const byte ValueReceivedPacketId = (byte)'R';
        private const byte AckConfigPacketId = (byte)'O';
        private const byte RawFormat = (byte)'R';
        private const byte IdPacketId = (byte)'i';
        private const byte DacExcitationPacketId = (byte)'e';
        private const byte TarePacketId = (byte) 'z';

        /// <summary>
        /// IsInArray counts only the bytes after the id, so a complete 'O' packet is 9 bytes before
        /// '\n'.
        /// </summary>
        private const int SizeOfAckConfigPacket = 8; //PID, ChanCount * (flag high byte + flag low byte)
        private const int SizeOfSingleValuePacket = 4; //channel, value(3 byte)

        public const int ChannelCount = 4;

        /// <summary>
        /// Signed 24-bit limits. The span between them, 2^24 = 16777216, is the divisor used in
        /// ConvertToVoltage.
        /// </summary>
        public const int InputRawRangeMin = -8388608;
        public const int InputRawRangeMax = 8388608;
        public const ushort DacExcitationVoltageMVMax = 5500;
        public const ushort DacExcitationVoltageMVMin = 0;

        public static readonly RangeInfo InputRange = new RangeInfo("+/- 10 V", -10, 10);

        /// <summary>
        /// EnumerateErrorsFromFlag tests these keys as single bits, so the 0x0000 entry can never
        /// be reported.
        /// </summary>
        private static readonly Dictionary<int, string> ErrorCodesDictionary = new Dictionary<int, string>
        {
            { 0x0000, TesterTypes.Ok },
            { 0x0001, TesterTypes.TensoampMaxExcVoltageExceeded },
            { 0x0002, TesterTypes.TensoampMinExcVoltageExceeded },
            { 0x0004, TesterTypes.TensoampIncorrectChannel },
            { 0x0008, TesterTypes.TensoampIncorrectInput },
            { 0x0010, TesterTypes.TensoampIncorrectExcSource },
            { 0x0020, TesterTypes.TensoampIncorrectBridgeConfig },
            { 0x0040, TesterTypes.TensoampSaturationWarning },
            { 0x0080, TesterTypes.TensoampGainLow },
            { 0x0100, TesterTypes.TensoampGainHigh },
            { 0x0200, TesterTypes.TensoampVoltageOutOfRange },
            { 0x0400, TesterTypes.TensoampOffsetOutOfRange },
            { 0x0800, TesterTypes.TensoampOffsetDoesNotConverge },
            { 0x1000, TesterTypes.TensoampPeriodTooLow },
            { 0x2000, TesterTypes.TensoampUnknownMeasurementFormat },
            { 0x4000, TesterTypes.TensoampPGAAmplifierAlarm },
            { 0x8000, TesterTypes.UnknownWarning },
        };

        public TensoampControl() : base()
        {
            // These are appended after the base's ack and id-response actions. 'R' packets accept
            // any multiple of 4 payload bytes, so several samples can share one packet.
            PacketActions.Add(new PacketAction(AckConfigPacketId, SizeOfAckConfigPacket, OnAcknowledgeConfigurationReceived));
            PacketActions.Add(new PacketActionVariableCount(ValueReceivedPacketId, SizeOfSingleValuePacket, OnValueReceived));
        }

        public event EventHandler<TensoampValueReceivedEventArgs> ValueReceived;

        protected override string DeviceIdString
        {
            get
            {
                return "Tensoamp";
            }
        }

        public void SendIdCommand()
        {
            if (!IsDeviceOpen)
            {
                throw new InvalidOperationException("Send ID failed. Device is not open.");
            }
            SendCommand(IdPacketId, null);
        }
        
        public void ConfigureChannelToAI(byte channelIndex)
        {
            if (!IsDeviceOpen) throw new InvalidOperationException("Configure channel to analog input failed. Device is not open.");
            
            var commandArgs = new List<byte>();
            commandArgs.Add(Convert.ToByte(channelIndex));
            commandArgs.Add((byte)TensoampInputType.AnalogInput);
            // Six zero bytes pad the payload to 8 bytes, the same length as the bridge command.
            commandArgs.AddRange(new byte[6]);
              
            SendCommand(ConfigurationPacketId, commandArgs.ToArray());
        }

        public void ConfigureChannelToBridge(byte channelIndex, TensoampChannelConfig setup)
        {
            if (!IsDeviceOpen) throw new InvalidOperationException("Configure channel to bridge input failed. Device is not open.");
            
            var commandArgs = new List<byte>();
            commandArgs.Add(Convert.ToByte(channelIndex));
            commandArgs.Add((byte)TensoampInputType.BridgeAmplifier);
            commandArgs.Add((byte)setup.ExcitationSource);
            commandArgs.Add((byte)setup.BridgeConfiguration);
            // The payload is channel, type, source, bridge configuration and 4 sensitivity bytes.
            // Reversing BitConverter's output gives high byte first on a little-endian host, so
            // 1000000 becomes 00 0F 42 40.
            commandArgs.AddRange(BitConverter.GetBytes(setup.InputSensitivityNV).Reverse());
             
            SendCommand(ConfigurationPacketId, commandArgs.ToArray());
        }

        public void SetDacExcitationVoltage(ushort dac1, ushort dac2)
        {
            if (!IsDeviceOpen) throw new InvalidOperationException("Set DAC excitation voltage failed. Device is not open.");

            // Clamped to 0–5500 mV, so 6000 is sent as 5500; each value then goes out as 2 bytes,
            // high byte first.
            dac1 = (ushort)Math.Min(DacExcitationVoltageMVMax, Math.Max(DacExcitationVoltageMVMin, dac1));
            dac2 = (ushort)Math.Min(DacExcitationVoltageMVMax, Math.Max(DacExcitationVoltageMVMin, dac2));
            var commandArgs = new List<byte>();
            commandArgs.AddRange(BitConverter.GetBytes(dac1).Reverse());
            commandArgs.AddRange(BitConverter.GetBytes(dac2).Reverse());
            
            SendCommand(DacExcitationPacketId, commandArgs.ToArray());
        }

        public void Calibrate()
        {
            if (!IsDeviceOpen) throw new InvalidOperationException("Calibration failed. Device is not open.");
            // The null argument binds to the base's params overload, and SendCommand skips null
            // arguments, so only 'c' and '\n' are sent.
            Calibrate(null);
        }

        public void TareChannel(byte channelIndex)
        {
            // There is no open check here: on a closed device SendCommand sends nothing and no
            // exception is raised.
            SendCommand(TarePacketId, new[]{ channelIndex });
        }

        public void Start(int samplingRateHz, byte selectedChannels)
        {
          // Period in microseconds, truncated: 1000 Hz gives 1000 and 3 Hz gives 333333.
          var periodUs = (uint)(1e6 / samplingRateHz);
            var startParams = new List<byte>();
            startParams.Add(selectedChannels);
            startParams.AddRange(BitConverter.GetBytes(periodUs).Reverse());
            // The packet is 'm', selectedChannels, 4 period bytes high byte first, then the 'R'
            // format byte.
            startParams.Add(RawFormat);
            StartMeasurement(startParams.ToArray());
        }

        public void Stop()
        {
            // Only 'x' and '\n' are sent.
            StopMeasurement(new byte[0]);
        }

        protected override Dictionary<int, string> GetErrorCodesDictionary()
        {
            return ErrorCodesDictionary;
        }

        private void OnValueReceived(byte[] message)
        {
            // Records start after the id byte, so a 9-byte message yields records at offsets 1 and
            // 5.
            for (int i = 1; i < message.Length; i += SizeOfSingleValuePacket)
            {
                var packet = message.Skip(i).Take(SizeOfSingleValuePacket).ToArray();
                ReadSingleValues(packet);
            }
        }

        private void ReadSingleValues(byte[] packet)
        {
            var channelIndex = packet[0];
            // Byte flip
            var valueRaw = BitConverter.ToInt32(new byte[] { packet[3], packet[2], packet[1], 0 }, 0);

            // Flipping bit 23 and then subtracting 2^23 sign-extends the 24-bit two's-complement
            // value: 0x000000 gives 0, 0x7FFFFF gives 8388607, and 0x800000 gives -8388608.
            valueRaw = (valueRaw ^ InputRawRangeMax) + InputRawRangeMin;

            var voltage = ConvertToVoltage(valueRaw);

            ValueReceived.SafeInvoke(this, new TensoampValueReceivedEventArgs(channelIndex, voltage));
        }

        private double ConvertToVoltage(int valueRaw)
        {
            var rangeRaw = 16777216.0;
            // Shifts the value to 0..16777215 and scales by its fraction of the span: -8388608
            // gives RangeLowVolts, and 0 gives RangeLowVolts plus half of RangeVolts.
            var valueInRangeRaw = valueRaw - InputRawRangeMin;
            return valueInRangeRaw / rangeRaw * TensoampControl.InputRange.RangeVolts + TensoampControl.InputRange.RangeLowVolts;
        }

        private void OnAcknowledgeConfigurationReceived(byte[] message)
        {
            List<string> errorMessage = new List<string>();

            // Each channel's flag is 2 bytes, high byte first; i = 1, 3, 5 and 7 map to channels 1
            // to 4 through i / 2 + 1.
            for (int i = 1; i < message.Length; i += 2)
            {
                var statusFlag = message.Skip(i).Take<byte>(2).ToArray();
                var flag = (short)((statusFlag[0] << 8) + statusFlag[1]);

                if (flag != 0)
                {
                    // message[0] is the 'O' id, so the error texts show the configuration ack id.
                    var errors = EnumerateErrorsFromFlag(message[0], flag);
                    foreach (var error in errors)
                    {
                        errorMessage.Add(string.Format("CH[{0}] {1}", i / 2 + 1, error));
                    }
                }
            }

            // Errors from all channels are raised together in one event, and nothing is raised
            // when every flag is zero.
            if (errorMessage.Count > 0)
            {
                OnErrorReceived(new MsgReceivedEventArgs<IReadOnlyList<string>>(errorMessage));
            }
        }
    }
}
