/*
 * Reads analog voltages from an MCC data acquisition board and turns them into sensor values for a
 * test rig service. The constructor opens the board by device number and runs
 * InitializeMccAnalogInput, which stores the board's resolution and input range for every later
 * read. ReadAnalogData asks GetValueFromAnalog for each configured channel. That method reads a
 * voltage through GetVoltage and passes it to MapAnalogValueToDigital with the stored range info.
 * A channel that is unused or fails to read gives null and does not stop the rest of the sample.
 */
using System;

using EvraRen.Utilities;
using EvraRen.Domain.Testers.Properties;

using System.ServiceModel;
using MccDaq;

namespace EvraRen.Domain.Testers
{
    /// <summary>
    /// Single instance mode keeps one board and one set of range settings shared by every service
    /// call.
    /// </summary>
    [ServiceBehavior(IncludeExceptionDetailInFaults = true, InstanceContextMode = InstanceContextMode.Single)]
    public class MccAnalogInput : AnalogInputBase, ITestRig
    {
        readonly MccBoard _daqBoard;
        /// <summary>
        /// Filled by FindAnalogChansOfType; values above 16 select the 32-bit read path in
        /// GetVoltage.
        /// </summary>
        int _adResolution;
        /// <summary>
        /// Also filled by FindAnalogChansOfType and passed to every read and unit conversion.
        /// </summary>
        MccDaq.Range _range;

        protected RangeInfo _rangeInfo;
        /// <summary>
        /// Set only after initialization succeeds; otherwise the constructor throws, so every
        /// constructed instance reports connected.
        /// </summary>
        private readonly bool _isConnected;

        #region *** Constructors ***
        public MccAnalogInput(AnalogInputParameters pars)
            : base(pars)
        {
            // The board object is created before the try, so failures in it are not turned into a
            // TestRigFault.
            _daqBoard = new MccBoard(pars.DeviceNumber);
            try
            {
                InitializeMccAnalogInput();
                _isConnected = true;
            }
            catch (AnalogChannelOutOfRangeException ex)
            {
                var errorMessage = TesterTypes.mccAnalogInput + " " + TesterTypes.initFailed + " "
                    + TesterTypes.invalidAnalogInputChannel;
                // Channel range errors get their own message; the exception text becomes the fault
                // reason.
                throw new FaultException<TestRigFault>(new TestRigFault(errorMessage), ex.ToString());
            }
            catch (Exception ex)
            {
                var errorMessage = TesterTypes.mccAnalogInput + " " + TesterTypes.initFailed + " "
                    + TesterTypes.mccAnalogInputSuggestion;
                // Any other failure gets a suggestion message instead.
                throw new FaultException<TestRigFault>(new TestRigFault(errorMessage), ex.ToString());
            }
        }
        #endregion

        #region *** IControllableTestRig Members: ***
        public bool GetIsConnected()
        {
            return _isConnected;
        }
        #endregion

        #region *** Utilities: ***

        /// <summary>
        /// Initializes the MCC boards analog input properties including resolution, 
        /// range and channels.
        /// </summary>
        protected virtual void InitializeMccAnalogInput()
        {
            int numberOfAIChannels;
            TriggerType triggerType;
            // Searches for analog input channels of type 1; the result is used as a channel count.
            int i = new MccAnalogLib()
                         .FindAnalogChansOfType(_daqBoard, 1, out _adResolution, out _range,
                             out numberOfAIChannels, out triggerType);

            // Only logged; CheckChannelRange then decides whether the configured channels are
            // usable.
            if (i == 0)
                Console.Error.WriteLine("MCC board does not have any analog input channels or is not connected!");

            // An AnalogChannelOutOfRangeException from here becomes the invalid-channel fault in
            // the constructor.
            CheckChannelRange(_params, numberOfAIChannels + i);
            // Computed after the channel check and passed to every GetValueFromAnalog call.
            _rangeInfo = MccAnalogLib.GetRangeInfo(_range);
        }

        protected override SensorData ReadAnalogData()
        {
            // Each property is null when its channel is unused or its read failed, so one bad
            // channel does not drop the others.
            var data = new SensorData()
                           {
                               ForceN = GetValueFromAnalog(_params.LoadChannel, _rangeInfo),
                               ExtensionMm = GetValueFromAnalog(_params.ExtensionChannel, _rangeInfo),
                               PositionMm = GetValueFromAnalog(_params.PositionChannel, _rangeInfo),
                               Sensor3 = GetValueFromAnalog(_params.Sensor3Channel, _rangeInfo),
                               Sensor4 = GetValueFromAnalog(_params.Sensor4Channel, _rangeInfo),
                               Sensor5 = GetValueFromAnalog(_params.Sensor5Channel, _rangeInfo),
                               Sensor6 = GetValueFromAnalog(_params.Sensor6Channel, _rangeInfo),
                               Sensor7 = GetValueFromAnalog(_params.Sensor7Channel, _rangeInfo)
                           };
            return data;
        }

        private double? GetValueFromAnalog(AnalogInputChannel channel, RangeInfo info)
        {
            // A negative channel number means the channel is not used, and the value is null.
            if (channel.ChannelNumber < 0)
                return null;

            var voltageOfChannel = GetVoltage(channel.ChannelNumber);
            if (voltageOfChannel == null)
                return null;
            // The conversion uses the channel's own settings together with the board-wide range
            // info.
            return MapAnalogValueToDigital(voltageOfChannel.Value, channel, info);
        }

        protected virtual double? GetVoltage(int channelNumber)
        {
            double voltageRead;
            try
            {
                // Boards with more than 16 bits need the 32-bit read and conversion calls; 16-bit
                // counts would not hold the value.
                if (_adResolution > 16)
                {
                    UInt32 counts;
                    CheckError(_daqBoard.AIn32(channelNumber, _range, out counts, 0));

                    CheckError(_daqBoard.ToEngUnits32(_range, counts, out voltageRead));
                }
                else
                {
                    UInt16 counts;
                    CheckError(_daqBoard.AIn(channelNumber, _range, out counts));

                    float ft;
                    CheckError(_daqBoard.ToEngUnits(_range, counts, out ft));

                    // The 16-bit conversion returns a float, which is widened to double here.
                    voltageRead = ft;
                }
            }
            catch (MccException e)
            {
                // A read failure is only logged and becomes null, so the sample is still built
                // from the other channels.
                Console.Error.WriteLine("MccAnalogInput value readout failed! " + e);
                return null;
            }
            return voltageRead;
        }

        private void CheckError(ErrorInfo ulStat)
        {
            // Any status other than NoErrors becomes an MccException, which GetVoltage catches, so
            // the first failed call ends that read.
            if (ulStat.Value != ErrorInfo.ErrorCode.NoErrors)
                throw new MccException(ulStat.Message);
        }
        #endregion

        protected override void DisposeManagedResources()
        {
            
        }
    }
}
