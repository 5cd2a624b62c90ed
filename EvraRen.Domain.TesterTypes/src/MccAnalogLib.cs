using System;
using MccDaq;

namespace EvraRen.Domain.Testers
{
    /// <summary>
    /// Finds the analog channels of one type on a Measurement Computing board, with the resolution,
    /// range and trigger they use, and gives a range's limits in volts. Shared by the MCC analog
    /// output (main process) and the MCC analog input (test-rig process).
    /// </summary>
    public class MccAnalogLib
    {
        /// <summary>
        /// Analog channel types as plain numbers: any other number than AO (MccAnalogInput passes 1)
        /// asks for the input channels.
        /// </summary>
        public static class ANALOGTYPE
        {
            public const int AO = 2;
        }

        /// <summary>
        /// Returns the number of channels of the given type; 0 when the board has none or cannot be
        /// read, in which case the library's error goes to standard error. Channels are numbered
        /// from defaultChannel upward.
        /// </summary>
        public int FindAnalogChansOfType(MccBoard board, int analogType, out int resolution, out Range range,
            out int defaultChannel, out TriggerType defaultTrigger)
        {
            bool output = analogType == ANALOGTYPE.AO;
            int channelCount;
            resolution = 0;
            range = default(Range);
            defaultChannel = 0;
            defaultTrigger = default(TriggerType);

            if (IsError(output ? board.BoardConfig.GetNumDaChans(out channelCount) : board.BoardConfig.GetNumAdChans(out channelCount))
                || channelCount == 0
                || IsError(output ? board.BoardConfig.GetDaResolution(out resolution) : board.BoardConfig.GetAdResolution(out resolution))
                || IsError(output ? board.BoardConfig.GetDaRange(out range) : board.BoardConfig.GetAdRange(out range))
                || IsError(board.BoardConfig.GetTrigType(out defaultTrigger)))
            {
                return 0;
            }
            return channelCount;
        }

        public static RangeInfo GetRangeInfo(Range range)
        {
            switch (range)
            {
                case Range.Bip10Volts:
                    return new RangeInfo("+/- 10 V", -10.0f, 10.0f);
                case Range.Bip5Volts:
                    return new RangeInfo("+/- 5 V", -5.0f, 5.0f);
                case Range.Bip1Volts:
                    return new RangeInfo("+/- 1 V", -1.0f, 1.0f);
                case Range.Uni10Volts:
                    return new RangeInfo("0~10 V", 0.0f, 10.0f);
                case Range.Uni5Volts:
                    return new RangeInfo("0~5 V", 0.0f, 5.0f);
                default:
                    throw new ArgumentException(string.Format("{0} is not supported range!", range));
            }
        }

        private static bool IsError(ErrorInfo info)
        {
            if (info.Value == ErrorInfo.ErrorCode.NoErrors)
                return false;
            Console.Error.WriteLine("MCC board error: " + info.Message);
            return true;
        }
    }
}
