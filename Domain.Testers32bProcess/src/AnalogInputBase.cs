/*
 * Holds the logic shared by analog input rigs: checking channel numbers, scaling a voltage
 * linearly onto a sensor's value range, and keeping tare offsets. Subclasses supply raw readings
 * through ReadAnalogData. TareSensor stores the current reading of one sensor as its offset, and
 * GetLastSensorData reads again and subtracts the stored offsets. _originalData and _tareData are
 * the state these calls share.
 */
namespace EvraRen.Domain.Testers
{
    #region using directives

    using Automation.BDaq;
    using EvraRen.Utilities;

    #endregion

    public abstract class AnalogInputBase : TestRigBase
    {
        protected readonly AnalogInputParameters _params;
        protected SensorData _originalData;
        /// <summary>
        /// Per-sensor offsets. A sensor that was never tared has no value here, and
        /// GetLastSensorData treats that as a zero offset.
        /// </summary>
        protected SensorData _tareData;

        protected AnalogInputBase(AnalogInputParameters analogParameters)
        {
            _params = analogParameters;
        }

        /// <summary>
        /// Each TareSensor call takes its own fresh reading, so the eight offsets come from eight
        /// separate reads. A subclass override of TareSensor is used for each one.
        /// </summary>
        public void TareAll()
        {
            TareSensor(SensorType.ForceN);
            TareSensor(SensorType.PositionMm);
            TareSensor(SensorType.ExtensionMm);
            TareSensor(SensorType.Sensor3);
            TareSensor(SensorType.Sensor4);
            TareSensor(SensorType.Sensor5);
            TareSensor(SensorType.Sensor6);
            TareSensor(SensorType.Sensor7);
        }

        public virtual void TareSensor(SensorType sensorType)
        {
            // Reads every sensor but stores only the requested one, so the other offsets stay as
            // they were.
            _originalData = ReadAnalogData();
            switch (sensorType)
            {
                case SensorType.ForceN:
                    _tareData.ForceN = _originalData.ForceN;
                    break;
                case SensorType.PositionMm:
                    _tareData.PositionMm = _originalData.PositionMm;
                    break;
                case SensorType.ExtensionMm:
                    _tareData.ExtensionMm = _originalData.ExtensionMm;
                    break;
                case SensorType.Sensor3:
                    _tareData.Sensor3 = _originalData.Sensor3;
                    break;
                case SensorType.Sensor4:
                    _tareData.Sensor4 = _originalData.Sensor4;
                    break;
                case SensorType.Sensor5:
                    _tareData.Sensor5 = _originalData.Sensor5;
                    break;
                case SensorType.Sensor6:
                    _tareData.Sensor6 = _originalData.Sensor6;
                    break;
                case SensorType.Sensor7:
                    _tareData.Sensor7 = _originalData.Sensor7;
                    break;
            }
        }

        public SensorData GetLastSensorData()
        {
            // fetch the current sensor data
            _originalData = ReadAnalogData();
            SensorData tared = new SensorData();
            tared.ForceN = _originalData.ForceN - (_tareData.ForceN ?? 0);
            tared.ExtensionMm = _originalData.ExtensionMm - (_tareData.ExtensionMm ?? 0);
            tared.PositionMm = _originalData.PositionMm - (_tareData.PositionMm ?? 0);
            tared.Sensor3 = _originalData.Sensor3 - (_tareData.Sensor3 ?? 0);
            tared.Sensor4 = _originalData.Sensor4 - (_tareData.Sensor4 ?? 0);
            tared.Sensor5 = _originalData.Sensor5 - (_tareData.Sensor5 ?? 0);
            tared.Sensor6 = _originalData.Sensor6 - (_tareData.Sensor6 ?? 0);
            tared.Sensor7 = _originalData.Sensor7 - (_tareData.Sensor7 ?? 0);
            return tared;
        }

        /// <summary>
        /// Throws AnalogChannelOutOfRangeException if any of the eight channels fails the check.
        /// The Advantech Initialize turns this into the invalid-channel fault.
        /// </summary>
        protected void CheckChannelRange(AnalogInputParameters aiParams, int channelCount)
        {
            if (
                !IsValidChannelNumber(aiParams.LoadChannel, channelCount) ||
                !IsValidChannelNumber(aiParams.PositionChannel, channelCount) ||
                !IsValidChannelNumber(aiParams.ExtensionChannel, channelCount) ||
                !IsValidChannelNumber(aiParams.Sensor3Channel, channelCount) ||
                !IsValidChannelNumber(aiParams.Sensor4Channel, channelCount) ||
                !IsValidChannelNumber(aiParams.Sensor5Channel, channelCount) ||
                !IsValidChannelNumber(aiParams.Sensor6Channel, channelCount) ||
                !IsValidChannelNumber(aiParams.Sensor7Channel, channelCount))
                throw new AnalogChannelOutOfRangeException("Invalid analog input channel number.");
        }

        private bool IsValidChannelNumber(AnalogInputChannel channel, int channelCount)
        {
            // -1 marks an unused channel and passes. Any other negative number fails, and so does
            // any number at or above channelCount.
            return channel.ChannelNumber == -1 || (channel.ChannelNumber >= 0 && channel.ChannelNumber < channelCount);
        }

        /// <summary>
        /// Maps a voltage linearly from the device range onto the channel's input bounds. When
        /// SwapIfGreater returns true, the normalised fraction is flipped to 1 minus itself before
        /// it is scaled onto the bounds as that call left them. Example: with RangeLowVolts -10 and
        /// RangeVolts 20, 5 V normalises to 0.75. For bounds 0 and 100 that gives 75, or 25 when
        /// flipped.
        /// </summary>
        protected double MapAnalogValueToDigital(double voltage, AnalogInputChannel channel, RangeInfo info)
        {
            double startValue = channel.MinInputValue;
            double endValue = channel.MaxInputValue;

            bool isReversed = CommonUtilities.SwapIfGreater(ref startValue, ref endValue);

            double valueNormd = (voltage - info.RangeLowVolts) / info.RangeVolts;
            valueNormd = isReversed ? 1.0 - valueNormd : valueNormd;

            double valueRange = (endValue - startValue);
            double resultValue = (valueNormd * valueRange) + startValue;
            return resultValue;
        }

        protected abstract SensorData ReadAnalogData();
    }
}
