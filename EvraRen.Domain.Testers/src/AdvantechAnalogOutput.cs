/*
 * Drives one analog output channel through the Automation.BDaq InstantAoCtrl. The constructor
 * binds the control to a device number. SendValue checks the connection and the channel index,
 * scales a normalized value into the channel's voltage range and writes it. Dispose releases the
 * control, after which IsConnected is false and SendValue throws.
 */
namespace EvraRen.Domain.Testers
{
    using Automation.BDaq;

    public class AdvantechAnalogOutput : IAnalogOutput
    {
        private InstantAoCtrl _ctrl;
        private RangeInfo _rangeInfo;

        public AdvantechAnalogOutput(int deviceNumber)
        {
            // Initializes a new instance of the AdvantechAnalogOutput class.
            this.Initialize(deviceNumber);
        }

        public bool IsConnected
        {
            get { return _ctrl != null && _ctrl.Initialized; }
        }

        private void Initialize(int deviceNumber)
        {
            // Create a 'InstantAoCtrl' for voltage output, and select the chosen device
            _ctrl = new InstantAoCtrl { SelectedDevice = new DeviceInformation(deviceNumber) };
        }

        public void SendValue(int channel, double normalizedValue, ulong timestampUs)
        {
            // Argument validation
            if (!this.IsConnected)
            {
                throw new System.InvalidOperationException("AdvantechAnalogOutput has not been initialized!");
            }

            if (channel < 0 || channel >= _ctrl.ChannelCount)
            {
                // AnalogChannel number must be less than the device channels number
                var msg = string.Format("AnalogChannelNumer {0} must be less than device channel max count {1}", channel, _ctrl.ChannelCount);
                throw new System.ArgumentException(msg);
            }

            // The range is read on every call, so each channel is scaled by its own configured
            // range; the field only keeps the range of the last channel written.
            _rangeInfo = _ctrl.Channels[channel].ValueRange.GetRangeInfo();

            // Linear map from 0..1: 0 gives RangeLowVolts and 1 gives RangeLowVolts + RangeVolts,
            // so with RangeLowVolts 0 and RangeVolts 10 the value 0.25 becomes 2.5 V; inputs
            // outside 0..1 are not clamped here.
            var valueVolts = normalizedValue * _rangeInfo.RangeVolts + _rangeInfo.RangeLowVolts;

            var err = _ctrl.Write(channel, valueVolts);
            if (err != ErrorCode.Success)
            {
                throw new System.InvalidOperationException("AdvantechAnalogOutput write failed!");
            }
        }

        public void Dispose()
        {
            // Close device, release any allocated resource.
            if (_ctrl != null)
            {
                _ctrl.Cleanup();
                _ctrl.Dispose();
                _ctrl = null;
            }
        }
    }
}
