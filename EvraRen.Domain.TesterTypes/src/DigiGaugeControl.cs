/*
 * Drives a four-channel device through the calls inherited from TalraraInputOutputLib, turning
 * sample, start, stop and calibration requests into byte payloads. Each public method builds a
 * byte list and passes it to a single call. Within each list, channels are numbered from one, and
 * multi-byte values come from BitConverter and are then reversed. GetErrorCodesDictionary exposes
 * the static error table.
 */
using EvraRen.Domain.Testers.Properties;
using System;
using System.Collections.Generic;
using System.Linq;

namespace EvraRen.Domain.Testers
{
    public class DigiGaugeControl:TalraraInputOutputLib
    {
        public const byte ChannelCount = 4;

        private const byte SendValuePacketId = 115;

        private const byte ChannelOn = 49;
        private const byte ChannelOff = 48;

        /// <summary>
        /// Keys are single bit values. 1 to 16 have specific messages, and 32 to 8192 all map to
        /// UnknownWarning.
        /// </summary>
        private static readonly Dictionary<int, string> ErrorCodesDictionary =
            new Dictionary<int, string>
            {
                {0, TesterTypes.Ok},
                {1, TesterTypes.DigiGaugeWrongSampleLength},
                {2, TesterTypes.DigiGaugeChannelOutOfRange},
                {4, TesterTypes.DigiGaugeBufferFull},
                {8, TesterTypes.DigiGaugeIncorrectCmd},
                {16, TesterTypes.DigiGaugeCalibrationNotReady},
                {32, TesterTypes.UnknownWarning},
                {64, TesterTypes.UnknownWarning},
                {128, TesterTypes.UnknownWarning},
                {256, TesterTypes.UnknownWarning},
                {512, TesterTypes.UnknownWarning},
                {1024, TesterTypes.UnknownWarning},
                {2048, TesterTypes.UnknownWarning},
                {4096, TesterTypes.UnknownWarning},
                {8192, TesterTypes.UnknownWarning},
            };

        protected override string DeviceIdString
        {
            get { return "DigiGauge"; }
        }

        /// <summary>
        /// An empty list still sends a packet, just with an empty payload.
        /// </summary>
        public void SendSamples(IReadOnlyList<DigiGaugeSample> samples)
        {
            if (samples == null)
            {
                throw new ArgumentNullException("samples");
            }

            if (!IsDeviceOpen)
            {
                throw new InvalidOperationException("Send samples failed. Device is not open.");
            }

            var bytes = new List<byte>();
            foreach (var sample in samples)
            {
                // Scales NormalizedValue onto the full ushort range, and the cast truncates. For
                // example, 0.5 gives 32767.5, which becomes 32767, and 1.0 gives 65535.
                var normalizedTranslation = (ushort) ((sample.NormalizedValue*(double) ushort.MaxValue) + ushort.MinValue);

                // Convert.ToByte throws OverflowException if Channel + 1 falls outside 0–255.
                bytes.Add(Convert.ToByte(sample.Channel + 1));
                // GetBytes follows the host byte order. On a little-endian host, Reverse puts the
                // most significant byte first.
                bytes.AddRange(BitConverter.GetBytes(sample.TimestampUs).Reverse());
                bytes.AddRange(BitConverter.GetBytes(normalizedTranslation).Reverse());
            }

            SendCommand(SendValuePacketId, bytes.ToArray());
        }

        public void OutputStart(uint bufferSize, byte selectedChannels)
        {
            if (!IsDeviceOpen) throw new InvalidOperationException("Output start failed. Device is not open.");
            // Clamps the size to 1–255 so it fits the single payload byte. For example, 0 becomes
            // 1 and 1000 becomes 255.
            bufferSize = Math.Min(byte.MaxValue, Math.Max(1, bufferSize));

            var p = new List<byte> {
                Convert.ToByte(bufferSize)
                                   };

            // Only bits 0–3 are read. For example, a mask of 5 (binary 0101) yields the ASCII
            // bytes '1','0','1','0'.
            for (var i = 0; i < ChannelCount; i++)
            {
                var isSet = (selectedChannels & (1 << i)) != 0;
                p.Add(isSet ? ChannelOn : ChannelOff);
            }

            StartMeasurement(p.ToArray());
        }

        public void OutputStop(DigiGaugeStopMode stopMode)
        {
            if (!IsDeviceOpen) throw new InvalidOperationException("Output stop failed. Device is not open.");

            StopMeasurement(new[] { (byte)stopMode });
        }

        public void CalibrateChannel(int channelIndex, AnalogCalibrationValue calibValue)
        {
            ushort calib;

            // Any value other than Zero or Maximum gets the midpoint, 32767.
            if (calibValue == AnalogCalibrationValue.Zero)
            {
                calib = 0;
            }
            else if (calibValue == AnalogCalibrationValue.Maximum)
            {
                calib = 65535;
            }
            else
            {
                calib = 32767;
            }
            var p = new List<byte>();

            p.Add((Convert.ToByte(channelIndex + 1)));
            p.AddRange(BitConverter.GetBytes(calib).Reverse());

            Calibrate(p.ToArray());
        }

        protected override Dictionary<int, string> GetErrorCodesDictionary()
        {
            return ErrorCodesDictionary;
        }
    }
}
