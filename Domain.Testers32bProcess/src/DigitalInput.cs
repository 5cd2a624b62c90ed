/*
 * Turns semicolon-separated ASCII messages from a serial port into sensor readings and applies
 * per-sensor zero offsets to them. Opening the port hooks a handler that parses each message into
 * a new latest snapshot held in _originalData. Taring copies values from that snapshot into
 * _tareData without reading the port, so a message has to have arrived before a tare gives a real
 * offset. GetLastSensorData subtracts those offsets from the snapshot, which means the two fields
 * shared by the handler and the tare and read methods together decide every returned value.
 */
namespace EvraRen.Domain.Testers
{
    #region using directives

    using System;
    using System.ServiceModel;
    using EvraRen.Domain.Testers.Properties;
    using EvraRen.Utilities;
    using EvraRen.Utilities.InputOutputHelper;

    #endregion

    [ServiceBehavior(IncludeExceptionDetailInFaults = true, InstanceContextMode = InstanceContextMode.Single)]
    public class DigitalInput : TestRigBase, ITestRig
    {
        protected ComPortAsciiWrapper _comPort;
        protected SensorData _originalData;
        protected SensorData _tareData;

        public DigitalInput(ComDataParameters pars)
        {
            Initialize(pars);
        }

        protected virtual void Initialize(ComDataParameters pars)
        {
            _comPort = new ComPortAsciiWrapper(false);
            // The handler is attached before Open, so any message raised once the port is open
            // already reaches it.
            _comPort.MessageReceived += ComPort_MessageReceived;

            try
            {
                // Messages are split on the EOT character (0x04).
                _comPort.Open(pars, "\x04");
            }
            catch (Exception ex)
            {
                // The original exception text is passed as the fault reason, so the caller sees
                // both the rig-level message and the underlying cause.
                throw new FaultException<TestRigFault>(
                    new TestRigFault(TesterTypes.digitalInput + " " + TesterTypes.initFailed), ex.ToString());
            }
        }

        /// <summary>
        /// Fields are separated by ';' in the order force, position, extension, sensor 3 to 7;
        /// missing trailing fields become null.
        /// </summary>
        protected void ComPort_MessageReceived(object sender, MsgReceivedEventArgs<string> e)
        {
            // An empty message splits into a single empty field, so only index 0 is parsed and
            // indices 1 to 7 come back null.
            string[] rawData = e.Message.Split(';');

            // The whole snapshot is replaced, not merged, so a sensor left out of the newest
            // message turns null even if an earlier message carried it.
            _originalData = new SensorData
            {
                ForceN = GetValueOrNullFromStringArray(0, rawData),
                PositionMm = GetValueOrNullFromStringArray(1, rawData),
                ExtensionMm = GetValueOrNullFromStringArray(2, rawData),
                Sensor3 = GetValueOrNullFromStringArray(3, rawData),
                Sensor4 = GetValueOrNullFromStringArray(4, rawData),
                Sensor5 = GetValueOrNullFromStringArray(5, rawData),
                Sensor6 = GetValueOrNullFromStringArray(6, rawData),
                Sensor7 = GetValueOrNullFromStringArray(7, rawData)
            };
        }

        /// <summary>
        /// An index beyond the array gives null silently, while a field that cannot be parsed gives
        /// null and logs the bad text.
        /// </summary>
        private double? GetValueOrNullFromStringArray(int index, string[] values)
        {
            double? result = null;
            // This bounds check gives the silent null for short messages; for example "12.5;3"
            // fills force and position and leaves indices 2 to 7 null with nothing logged.
            if (values.Length > index)
            {
                result = values[index].ConvertToNullable<double>();
                if (result == null)
                    Console.Error.WriteLine("DigitalInput: Received data [{0}] on COM port has invalid format", values[index]);
            }
            return result;
        }

        protected override void DisposeManagedResources()
        {
            if (_comPort != null)
            {
                // The field is cleared after disposal, so a second disposal skips this block and
                // GetIsConnected reports false.
                _comPort.Dispose();
                _comPort = null;
            }
        }

        public bool GetIsConnected()
        {
            return _comPort != null && _comPort.IsOpen;
        }

        /// <summary>
        /// No call here touches the port, so all eight sensors normally zero against the same
        /// stored message unless a new one arrives between calls.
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

        /// <summary>
        /// Zeroes against the last received message, not a new read, so it takes whatever value
        /// arrived most recently.
        /// </summary>
        public void TareSensor(SensorType sensorType)
        {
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
                // Unlike the analog base, an unknown sensor type here throws instead of being
                // ignored.
                default:
                    throw new NotSupportedException();
            }
        }

        /// <summary>
        /// Raw minus the stored offset; a sensor with no offset is left as received, and a missing
        /// reading stays null.
        /// </summary>
        public SensorData GetLastSensorData()
        {
            SensorData tared = new SensorData();
            // Example: raw force 105 with a stored offset of 100 gives 5, and a sensor never tared
            // keeps its raw value because the offset falls back to 0.
            tared.ForceN = _originalData.ForceN - (_tareData.ForceN ?? 0);
            tared.PositionMm = _originalData.PositionMm - (_tareData.PositionMm ?? 0);
            tared.ExtensionMm = _originalData.ExtensionMm - (_tareData.ExtensionMm ?? 0);
            tared.Sensor3 = _originalData.Sensor3 - (_tareData.Sensor3 ?? 0);
            tared.Sensor4 = _originalData.Sensor4 - (_tareData.Sensor4 ?? 0);
            tared.Sensor5 = _originalData.Sensor5 - (_tareData.Sensor5 ?? 0);
            tared.Sensor6 = _originalData.Sensor6 - (_tareData.Sensor6 ?? 0);
            tared.Sensor7 = _originalData.Sensor7 - (_tareData.Sensor7 ?? 0);
            return tared;
        }
    }
}
