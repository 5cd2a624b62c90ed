/*
 * Reads an Advantech analog input device through the BDaq InstantAiCtrl and turns each configured
 * channel's voltage into a scaled sensor value. Construction opens the device, checks every
 * channel number against the device's channel count and caches each channel's voltage range.
 * ReadAnalogData later reads one voltage per sensor and scales it with the base class's mapping. A
 * failed setup disposes the object and is raised as a FaultException<TestRigFault>, while a failed
 * read gives null for that sensor instead of throwing.
 */
namespace EvraRen.Domain.Testers
{
    #region using directives

    using System;
    using System.ServiceModel;
    using Automation.BDaq;
    using EvraRen.Domain.Testers.Properties;

    #endregion

    /// <summary>
    /// WCF uses one shared instance for every call (InstanceContextMode.Single) and includes
    /// exception details in the faults it sends to clients.
    /// </summary>
    [ServiceBehavior(IncludeExceptionDetailInFaults = true, InstanceContextMode = InstanceContextMode.Single)]
    public class AdvantechAnalogInput : AnalogInputBase, ITestRig
    {
        private InstantAiCtrl _ctrl;
        /// <summary>
        /// Cached voltage range of each sensor's channel, indexed by the SensorType value. An entry
        /// stays null when its channel number is negative, and GetValueFromAnalog then returns null
        /// for that sensor.
        /// </summary>
        protected readonly RangeInfo[] _rangeInfo = new RangeInfo[8];

        public AdvantechAnalogInput(AnalogInputParameters pars)
            : base(pars)
        {
            Initialize(pars);
        }

        /// <summary>
        /// Runs from the constructor, so _ctrl and _rangeInfo are filled before any read.
        /// CheckChannelRange must run before the GetRangeInfo calls. Without it, a channel number
        /// at or past the device's channel count would silently give a null range here instead of
        /// the invalid-channel fault.
        /// </summary>
        protected virtual void Initialize(AnalogInputParameters pars)
        {
            try
            {
                _ctrl = new InstantAiCtrl { SelectedDevice = new DeviceInformation(pars.DeviceNumber) };
                CheckChannelRange(pars, _ctrl.ChannelCount);
                _rangeInfo[(int)SensorType.ForceN] = GetRangeInfo(pars.LoadChannel);
                _rangeInfo[(int)SensorType.PositionMm] = GetRangeInfo(pars.PositionChannel);
                _rangeInfo[(int)SensorType.ExtensionMm] = GetRangeInfo(pars.ExtensionChannel);
                _rangeInfo[(int)SensorType.Sensor3] = GetRangeInfo(pars.Sensor3Channel);
                _rangeInfo[(int)SensorType.Sensor4] = GetRangeInfo(pars.Sensor4Channel);
                _rangeInfo[(int)SensorType.Sensor5] = GetRangeInfo(pars.Sensor5Channel);
                _rangeInfo[(int)SensorType.Sensor6] = GetRangeInfo(pars.Sensor6Channel);
                _rangeInfo[(int)SensorType.Sensor7] = GetRangeInfo(pars.Sensor7Channel);
            }
            catch (AnalogChannelOutOfRangeException ex)
            {
                // Dispose runs before throwing because the constructor will not complete, so no
                // caller will ever hold this object to release the controller that was already
                // created.
                Dispose();
                throw new FaultException<TestRigFault>(
                    new TestRigFault(
                        TesterTypes.advantechAnalogInput + " " + TesterTypes.initFailed + " " +
                        TesterTypes.invalidAnalogInputChannel), ex.ToString());
            }
            catch (Exception ex)
            {
                // Any other exception takes the same cleanup path but reports the device
                // suggestion text instead of the invalid-channel text.
                Dispose();
                throw new FaultException<TestRigFault>(
                    new TestRigFault(
                        TesterTypes.advantechAnalogInput + " " + TesterTypes.initFailed + " " +
                        TesterTypes.advantechAnalogInputSuggestion), ex.ToString());
            }
        }

        /// <summary>
        /// Returns null for a negative (unused) channel number or one past the device's channel
        /// count; otherwise it returns the range configured on that device channel.
        /// </summary>
        private RangeInfo GetRangeInfo(AnalogInputChannel channel)
        {
            return channel.ChannelNumber < 0 || channel.ChannelNumber >= _ctrl.ChannelCount
                ? null
                : _ctrl.Channels[channel.ChannelNumber].ValueRange.GetRangeInfo();
        }

        /// <summary>
        /// Reads one instant voltage. A non-success BDaq error code is logged to standard error and
        /// returned as null, so one bad read does not abort the whole snapshot.
        /// </summary>
        protected virtual double? GetVoltage(int channelNumber)
        {
            double voltage;
            var errorCode = _ctrl.Read(channelNumber, out voltage);
            if (errorCode != ErrorCode.Success)
            {
                Console.Error.WriteLine("AdvantechAnalogInput.LastSensorData read failed!");
                return null;
            }
            return voltage;
        }

        public bool GetIsConnected()
        {
            return _ctrl != null && _ctrl.Initialized;
        }

        /// <summary>
        /// Takes a separate read for each sensor, so the eight values come from consecutive reads
        /// rather than from one simultaneous sample.
        /// </summary>
        protected override SensorData ReadAnalogData()
        {
            return new SensorData
            {
                ForceN = GetValueFromAnalog(_params.LoadChannel, _rangeInfo[(int)SensorType.ForceN]),
                ExtensionMm = GetValueFromAnalog(_params.ExtensionChannel, _rangeInfo[(int)SensorType.ExtensionMm]),
                PositionMm = GetValueFromAnalog(_params.PositionChannel, _rangeInfo[(int)SensorType.PositionMm]),
                Sensor3 = GetValueFromAnalog(_params.Sensor3Channel, _rangeInfo[(int)SensorType.Sensor3]),
                Sensor4 = GetValueFromAnalog(_params.Sensor4Channel, _rangeInfo[(int)SensorType.Sensor4]),
                Sensor5 = GetValueFromAnalog(_params.Sensor5Channel, _rangeInfo[(int)SensorType.Sensor5]),
                Sensor6 = GetValueFromAnalog(_params.Sensor6Channel, _rangeInfo[(int)SensorType.Sensor6]),
                Sensor7 = GetValueFromAnalog(_params.Sensor7Channel, _rangeInfo[(int)SensorType.Sensor7])
            };
        }

        private double? GetValueFromAnalog(AnalogInputChannel channel, RangeInfo info)
        {
            // Skips the device read entirely for unused channels or missing ranges and gives null.
            if (channel.ChannelNumber < 0 || info == null)
                return null;
            double? voltage = GetVoltage(channel.ChannelNumber);
            if (voltage == null)
                return null;
            return MapAnalogValueToDigital(voltage.Value, channel, info);
        }

        /// <summary>
        /// Nulling _ctrl after cleanup makes GetIsConnected report false and makes a second call do
        /// nothing.
        /// </summary>
        protected override void DisposeManagedResources()
        {
            if (_ctrl != null)
            {
                _ctrl.Cleanup();
                _ctrl.Dispose();
                _ctrl = null;
            }
        }
    }
}
