/*
 * Drives analog output on an MccDaq board. The constructor asks MccAnalogLib for the board's
 * analog output channel count and range, and fails when there are none. SendValue maps a
 * normalized value into that range, converts the volts to the board's raw count with FromEngUnits
 * and writes that count with AOut.
 */
namespace EvraRen.Domain.Testers
{
    using MccDaq;

    public class MccAnalogOutput : IAnalogOutput
    {
        private readonly MccBoard _daqBoard;
        private readonly int _channelCount;
        private readonly Range _range;
        private readonly RangeInfo _rangeInfo;

        public MccAnalogOutput(int boardNum)
        {
            _daqBoard = new MccBoard(boardNum);

            var analogLib = new MccAnalogLib();

            int resolution;
            int defaultChannel;
            TriggerType defaultTrigger;
            _channelCount = analogLib.FindAnalogChansOfType(_daqBoard, MccAnalogLib.ANALOGTYPE.AO, out resolution, out _range, out defaultChannel, out defaultTrigger);
            if (_channelCount == 0)
            {
                throw new MccException("MCC board does not have any analog output channels.");
            }

            _rangeInfo = MccAnalogLib.GetRangeInfo(_range);
        }

        public void SendValue(int channel, double normalizedValue, ulong timestampUs)
        {
            if (channel < 0 || channel >= _channelCount)
            {
                throw new MccException("Invalid channel number.");
            }

            // Every channel uses the single range fixed in the constructor: 0 gives RangeLowVolts
            // and 1 gives RangeLowVolts + RangeVolts.
            var valueVolts = (float)normalizedValue * _rangeInfo.RangeVolts + _rangeInfo.RangeLowVolts;

            ushort valueAsInt;
            ErrorInfo errorInfo = _daqBoard.FromEngUnits(_range, valueVolts, out valueAsInt);
            if (errorInfo.Value != ErrorInfo.ErrorCode.NoErrors)
            {
                throw new MccException(errorInfo.Message);
            }

            // A board error in either the conversion or the write surfaces as an MccException
            // carrying the board's message.
            errorInfo = _daqBoard.AOut(channel, _range, valueAsInt);
            if (errorInfo.Value != ErrorInfo.ErrorCode.NoErrors)
            {
                throw new MccException(errorInfo.Message);
            }
        }

        public void Dispose()
        {
        }
    }
}
