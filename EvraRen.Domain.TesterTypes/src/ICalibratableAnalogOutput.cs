/*
 * Adds calibrating one channel at its minimum, zero or maximum point.
 */
namespace EvraRen.Domain.Testers
{
    public interface ICalibratableAnalogOutput
        : IAnalogOutput
    {
        void CalibrateChannel(int channelIndex, AnalogCalibrationValue value);
    }
}
