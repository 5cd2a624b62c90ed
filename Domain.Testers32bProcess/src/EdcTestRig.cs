/*
 * Drives a DOLI EDC controller through the DoPE library as a WCF-hosted test rig. It opens the
 * device, maps rig commands (moves, cycles, preload, tare, stop, keypad locking) onto EDC calls,
 * and turns EDC callbacks into rig events. Every command result passes through IsEdcOk, which
 * reports a failure as a user message instead of throwing. OnData keeps the latest sample in
 * _lastSensorData, and a periodic timer reads it to write force and position to the remote control
 * display. Supervision is armed only after a move has started. It is either a single stop check,
 * or a two-stage chain in which OnCheckMsg arms the stop check once the first check fires.
 */
using System;
using System.ServiceModel;
using Doli.DoPE;
using EvraRen.Domain.Testers.Properties;
using EvraRen.Utilities;

namespace EvraRen.Domain.Testers
{
    /// <summary>
    /// A single service instance handles every call, so the device, _lastSensorData and _tan are
    /// shared by all clients.
    /// </summary>
    [ServiceBehavior(IncludeExceptionDetailInFaults = true, InstanceContextMode = InstanceContextMode.Single)]
    public class EdcTestRig : TestRigBase, IControllableTestRig, ITestRig
    {
        /// <summary>
        /// Transaction number, passed by ref into every EDC command call; it starts at -1.
        /// </summary>
        private short _tan = -1;
        private Edc _edc;
        private SensorData _lastSensorData;
        private PeriodicThreadTimer _refreshDisplayTimer;
        /// <summary>
        /// Termination check waiting to be armed once the first stage of a two-stage supervision
        /// fires; OnCheckMsg clears it when the termination check fires.
        /// </summary>
        private TestRigChannelSupervisionParams _terminationCondition;
        /// <summary>
        /// CHK_1 carries the first stage with a switch action and CHK_2 the final stop check;
        /// OnCheckMsg tells the stages apart by these ids.
        /// </summary>
        private const DoPE.CHK_ID _initialCheckId = DoPE.CHK_ID.CHK_1;
        private const DoPE.CHK_ID _terminationCheckId = DoPE.CHK_ID.CHK_2;

        public EdcTestRig(DoliEdcParameters pars, string productName)
        {
            Initialize(pars, productName);
        }

        private void Initialize(DoliEdcParameters pars, string productName)
        {
            try
            {
                DoPE.CheckApi(pars.Version);
                _edc = new Edc(DoPE.OpenBy.SerNo, pars.DeviceId);
                // Drive position and extension get a scale factor of 1000, force and the user
                // sensors 1; OnData reads the same sensor indexes back.
                var scale = new DoPE.UserScale
                {
                    [DoPE.SENSOR.DRIVE_POSITION] = 1000,
                    [DoPE.SENSOR.FORCE] = 1,
                    [DoPE.SENSOR.EXTENSION] = 1000,
                    [DoPE.SENSOR.USER3] = 1,
                    [DoPE.SENSOR.USER4] = 1,
                    [DoPE.SENSOR.USER5] = 1,
                    [DoPE.SENSOR.USER6] = 1,
                    [DoPE.SENSOR.USER7] = 1
                };
                // The same _tan field is passed for both ref transaction arguments.
                var result = _edc.Setup.SelSetup((DoPE.SETUP_NUMBER)pars.SetupNumber, scale, ref _tan, ref _tan);
                // On a failed setup initialization is aborted with a fault.
                if (!IsEdcOk(result))
                {
                    throw new FaultException<TestRigFault>(new TestRigFault(TesterTypes.doliEdc + " " + TesterTypes.initFailed), result.ToString());
                }
                // Register event handlers
                _edc.Eh.OnLineHdlr += OnLine;
                _edc.Eh.OnDataHdlr += OnData;
                _edc.Eh.OnCommandErrorHdlr += OnCommandError;
                _edc.Eh.OnPosMsgHdlr += OnPosMsg;
                _edc.Eh.OnCheckMsgHdlr += OnCheckMsg;
                _edc.Eh.OnRuntimeErrorHdlr += OnRuntimeErrorMsg;
                _edc.Eh.OnShieldMsgHdlr += OnShieldMsgHdlr;
                _edc.Eh.OnKeyMsgHdlr += OnKeyMsgHdlr;

                // The display is prepared, keys unlocked and the motor switched on before the
                // refresh timer starts; failures in these steps are only reported, not thrown.
                _edc.Display.Clear();
                _edc.Display.HeadLine(productName);
                UnlockRMC();
                SetMotorState(true);

                // Each tick calls UpdateRMCDisplay, which reads the sample that OnData stores.
                _refreshDisplayTimer = TimerFactory.CreateTimerWithTickInterval(1000);
                _refreshDisplayTimer.NextTick += RefreshDisplayTimer_NextTick;
                _refreshDisplayTimer.Start();
            }
            catch (DoPEException ex)
            {
                // Library exceptions are wrapped into the same fault as a failed setup, with the
                // exception text as the reason.
                throw new FaultException<TestRigFault>(new TestRigFault(TesterTypes.doliEdc + " " + TesterTypes.initFailed), ex.ToString());
            }
        }

        /// <summary>
        /// With an additional condition, only the first stage is armed now, with a switch action,
        /// and the termination condition is stored for OnCheckMsg; otherwise the termination check
        /// is armed directly with a stop action.
        /// </summary>
        private void SetCheck(TestRigChannelSupervision pars)
        {
            if (pars.AdditionalCondEnabled)
            {
                SetCheck(pars.AdditionalCondition, _initialCheckId, DoPE.ACTION.PRA_SWITCH);
                _terminationCondition = pars.TerminationCondition;
            }
            else
            {
                SetCheck(pars.TerminationCondition, _terminationCheckId, DoPE.ACTION.PRA_STOP);
            }
        }

        /// <summary>
        /// Reads the sensor's current basic tare and hands it to the device together with the
        /// limit. SensorType and Mode are cast straight to DoPE values, so their numbering must
        /// match.
        /// </summary>
        private void SetCheck(TestRigChannelSupervisionParams pars, DoPE.CHK_ID id, DoPE.ACTION action)
        {
            double basicTare = 0;
            double limit = pars.Limit;
            var sensor = (DoPE.SENSOR)(short)pars.SensorType;
            var mode = (DoPE.CHK_MODE)(short)pars.Mode;

            _edc.Tare.GetBasicTare(sensor, ref basicTare);

            // For the two "plus basic tare" modes the tare is taken off the limit first. For
            // example, a limit of 500 with a basic tare of 20 is sent as 480.
            if (mode == DoPE.CHK_MODE.ABOVE_TIME_PLUS_BASIC_TARE || mode == DoPE.CHK_MODE.UNDER_TIME_PLUS_BASIC_TARE)
            {
                limit -= basicTare;
            }

            var result = _edc.Check.SetCheckX(id, sensor, limit, basicTare, mode, action, DoPE.CTRL.SPEED, 0, 0, 0, 0, ref _tan);
            // A failed check is reported and the move started before it is halted, so it does not
            // run on unsupervised.
            if (!IsEdcOk(result))
            {
                Stop();
            }
        }

        /// <summary>
        /// Builds a one-bit mask for a key index. For example, key 8 gives 1 &lt;&lt; 8 = 256;
        /// LockRMC and UnlockRMC OR these masks together.
        /// </summary>
        private long GetKeyCode(DoPE.KEY key)
        {
            return (long)1 << (short)key;
        }

        /// <summary>
        /// Central result check for every command. Success returns true; any other code posts "EDC
        /// Error: " plus the code as a user message and returns false.
        /// </summary>
        private bool IsEdcOk(DoPE.ERR rc)
        {
            if (rc == DoPE.ERR.SUCCESS)
            {
                return true;
            }

            var text = "EDC Error: " + rc;
            OnLocalizedUserMessage(text);
            return false;
        }

        /// <summary>
        /// Detaches the device handlers before disposing the device, then disposes the timer; each
        /// field is nulled, so a second call does nothing.
        /// </summary>
        protected override void DisposeManagedResources()
        {
            if (_edc != null)
            {
                _edc.Eh.OnLineHdlr -= OnLine;
                _edc.Eh.OnDataHdlr -= OnData;
                _edc.Eh.OnCommandErrorHdlr -= OnCommandError;
                _edc.Eh.OnPosMsgHdlr -= OnPosMsg;
                _edc.Eh.OnCheckMsgHdlr -= OnCheckMsg;
                _edc.Eh.OnRuntimeErrorHdlr -= OnRuntimeErrorMsg;
                _edc.Dispose();
                _edc = null;
            }

            if (_refreshDisplayTimer != null)
            {
                _refreshDisplayTimer.Dispose();
                _refreshDisplayTimer = null;
            }
        }

        #region *** IControllableTestRig Members ***

        public bool GetIsConnected()
        {
            // Returns false after disposal, because _edc is nulled there.
            return _edc != null && _edc.IsConnected();
        }

        public void SetMotorState(bool onNotOff)
        {
            // Both branches go through IsEdcOk, so a refused command is only reported.
            var command = onNotOff ? _edc.Move.On() : _edc.Move.Off();
            IsEdcOk(command);
        }

        /// <summary>
        /// Zeros the basic tare of all eight sensors in turn; a failure on one is reported and the
        /// rest still run.
        /// </summary>
        public void TareAll()
        {
            TareSensor(SensorType.PositionMm);
            TareSensor(SensorType.ForceN);
            TareSensor(SensorType.ExtensionMm);
            TareSensor(SensorType.Sensor3);
            TareSensor(SensorType.Sensor4);
            TareSensor(SensorType.Sensor5);
            TareSensor(SensorType.Sensor6);
            TareSensor(SensorType.Sensor7);
        }

        public void TareSensor(SensorType sensorType)
        {
            // The SensorType value is cast straight to a DoPE sensor index, so the two enums must
            // share numbering.
            var cmd = _edc.Tare.SetBasicTare((DoPE.SENSOR)(short)sensorType, DoPE.BASICTARE.ZERO, 0);
            IsEdcOk(cmd);
        }

        /// <summary>
        /// Pulls the test rig.
        /// </summary>
        /// <param name="moveUpNotDown">
        /// Starts upwards movement (pulling the test rig) or downwards movement (pushing the test rig).
        /// </param>
        /// <param name="speedMmPerSec">
        /// The speed mm per sec.
        /// </param>
        /// <param name="pars">
        /// Termination conditions
        /// </param>
        public void MoveContinuously(bool moveUpNotDown, double speedMmPerSec, TestRigChannelSupervision pars = null)
        {
            // go to full length or full compression
            var destination = moveUpNotDown ? 10000 : -10000;
            // The move starts before any check is armed. Without enabled supervision it runs until
            // the ±10000 target is reached or Stop is called.
            MoveToPos(destination, speedMmPerSec);
            if (pars != null && pars.Enabled)
            {
                SetCheck(pars);
            }
        }

        public void MoveToPos(double position, double speedMmPerSec)
        {
            // Speed-controlled position move; a failed result is only reported.
            var cmd = _edc.Move.Pos(DoPE.CTRL.SPEED, speedMmPerSec, position, ref _tan);
            IsEdcOk(cmd);
        }

        public void StartCycle(TestRigCycleParams pars, TestRigChannelSupervision supervisionPars = null)
        {
            var sweepFrequency = pars.SweepFrequency;
            var sweepOffset = pars.SweepOffset;
            var sweepAmplitude = pars.SweepAmplitude;
            var sweepSuperposition = pars.Superposition;
            // An Unknown waveform falls back to sine.
            var waveForm = pars.WaveForm == WaveForm.Unknown ? WaveForm.Sine : pars.WaveForm;
            // CycleCount is doubled when passed, so 5 cycles are sent as 10; SpeedToStart and
            // Amplitude are each passed twice.
            var cmd = _edc.Move.DynCycles(
                    waveForm, false, DoPE.DYN_PEAKCTRL.Peak, (DoPE.CTRL) (short) pars.SensorType,
                    pars.Relative, pars.SpeedToStart, pars.Offset, pars.Amplitude, pars.HaltAtPlusAmplitude,
                    pars.HaltAtMinusAmplitude, pars.Frequency, pars.CycleCount * 2, pars.SpeedToStart, pars.Amplitude,
                    sweepFrequency.Mode, sweepFrequency.End, sweepFrequency.Time, sweepFrequency.Count,
                    sweepOffset.Mode, sweepOffset.End, sweepOffset.Time, sweepOffset.Count,
                    sweepAmplitude.Mode, sweepAmplitude.End, sweepAmplitude.Time, sweepAmplitude.Count,
                    sweepSuperposition.Mode, sweepSuperposition.Frequency, sweepSuperposition.Amplitude,
                    pars.SoftLoopPars.Mode, (DoPE.SENSOR)(short)pars.SoftLoopPars.SensorType,
                    pars.SoftLoopPars.Value1, pars.SoftLoopPars.Value2, pars.SoftLoopPars.Scale,
                    ref _tan);
            IsEdcOk(cmd);
            // As in MoveContinuously, supervision is armed only after the cycle command has been
            // issued.
            if (supervisionPars != null && supervisionPars.Enabled)
            {
                SetCheck(supervisionPars);
            }
        }

        public void Stop()
        {
            // Called directly by clients and by SetCheck when arming a check fails.
            var cmd = _edc.Move.SHalt(ref _tan);
            IsEdcOk(cmd);
        }

        public void Preload(TestRigPreloadParams pars)
        {
            var limitMode = pars.LimitMode;
            // Speed-controlled move toward DestinationLoadN on the force channel, bounded by
            // LimitPositionMm under the given limit mode.
            var cmd = _edc.Move.PosExt(DoPE.CTRL.SPEED, pars.SpeedMmPerSec, limitMode, pars.LimitPositionMm,
                DoPE.CTRL.FORCE, pars.DestinationLoadN, DoPE.DESTMODE.STOPPED, ref _tan);
            IsEdcOk(cmd);
        }

        public SensorData GetLastSensorData()
        {
            // Returns the most recent sample stored by OnData; before the first data callback this
            // is the field's default value.
            return _lastSensorData;
        }

        public void LockRMC()
        {
            // Enables a subset of the keys that UnlockRMC enables, passing the same mask for both
            // Enable arguments.
            long keyCode = GetKeyCode((DoPE.KEY)4) |
                         GetKeyCode((DoPE.KEY)5) |
                         GetKeyCode((DoPE.KEY)6) |
                         GetKeyCode((DoPE.KEY)7) |
                         GetKeyCode((DoPE.KEY)23) |
                         GetKeyCode((DoPE.KEY)8) |
                         GetKeyCode((DoPE.KEY)28) |
                         GetKeyCode((DoPE.KEY)26);
            var cmd = _edc.Rmc.Enable(keyCode, keyCode);
            IsEdcOk(cmd);
        }

        public void UnlockRMC()
        {
            long keyCode = GetKeyCode((DoPE.KEY)1) |
                         GetKeyCode((DoPE.KEY)24) |
                         GetKeyCode((DoPE.KEY)2) |
                         GetKeyCode((DoPE.KEY)25) |
                         GetKeyCode((DoPE.KEY)4) |
                         GetKeyCode((DoPE.KEY)5) |
                         GetKeyCode((DoPE.KEY)6) |
                         GetKeyCode((DoPE.KEY)0) |
                         GetKeyCode((DoPE.KEY)3) |
                         GetKeyCode((DoPE.KEY)17) |
                         GetKeyCode((DoPE.KEY)7) |
                         GetKeyCode((DoPE.KEY)23) |
                         GetKeyCode((DoPE.KEY)9) |
                         GetKeyCode((DoPE.KEY)10) |
                         GetKeyCode((DoPE.KEY)11) |
                         GetKeyCode((DoPE.KEY)12) |
                         GetKeyCode((DoPE.KEY)8) |
                         GetKeyCode((DoPE.KEY)28) |
                         GetKeyCode((DoPE.KEY)26);
            var cmd = _edc.Rmc.Enable(keyCode, keyCode);
            IsEdcOk(cmd);
        }

        public void SetValue(double value, DInSensorType sensorType)
        {
            // Always faults; this rig cannot set values.
            throw new FaultException<TestRigFault>(new TestRigFault(TestersStrings.DoliSetValueError), "SetValue is not supported by EDC device.");
        }
        #endregion

        #region *** DOLI EDC event handlers ***
        /// <summary>
        /// Line state changes are only logged.
        /// </summary>
        private int OnLine(DoPE.LineState lineState, object parameter)
        {
            var msg = string.Format("OnLine: {0}", lineState);
            OnLogMessage(msg);
            return 0;
        }

        /// <summary>
        /// If the data record carries an error, nothing is stored and -1 is returned, so
        /// _lastSensorData keeps the previous sample.
        /// </summary>
        private int OnData(ref DoPE.OnData data, object parameter)
        {
            if (!IsEdcOk(data.DoPError))
            {
                return -1;
            }

            var sensor = data.Data;
            _lastSensorData = new SensorData
            {
                ForceN = sensor.Sensor[(int) DoPE.SENSOR.FORCE],
                PositionMm = sensor.Sensor[(int) DoPE.SENSOR.DRIVE_POSITION],
                ExtensionMm = sensor.Sensor[(int) DoPE.SENSOR.EXTENSION],
                Sensor3 = sensor.Sensor[(int)DoPE.SENSOR.USER3],
                Sensor4 = sensor.Sensor[(int)DoPE.SENSOR.USER4],
                Sensor5 = sensor.Sensor[(int)DoPE.SENSOR.USER5],
                Sensor6 = sensor.Sensor[(int)DoPE.SENSOR.USER6],
                Sensor7 = sensor.Sensor[(int)DoPE.SENSOR.USER7]
            };
            return 0;
        }

        private int OnCommandError(ref DoPE.OnCommandError commandError, object parameter)
        {
            var msg = string.Format("CommandNumber={0} ErrorNumber={1} usTAN={2}", commandError.CommandNumber,
                commandError.ErrorNumber, commandError.usTAN);
            OnLocalizedUserMessage(TestersStrings.DoliCmdError + " " + msg);
            return 0;
        }

        private int OnCheckMsg(ref DoPE.OnCheckMsg checkMsg, object Parameter)
        {
            // When the first stage fires, the stored termination condition is armed on CHK_2 with
            // a stop action, completing the two-stage chain.
            if (checkMsg.CheckId == _initialCheckId)
            {
                SetCheck(_terminationCondition, _terminationCheckId, DoPE.ACTION.PRA_STOP);
            }
            else
            {
                // Any other check id ends supervision: the pending condition is cleared, then the
                // test is reported finished and the user is told.
                _terminationCondition = null;
                OnTestFinished();

                OnLocalizedUserMessage(TestersStrings.SupervisionCndHit);
            }
           
            return 0;
        }

        private int OnPosMsg(ref DoPE.OnPosMsg posMsg, object parameter)
        {
            // Every position message ends the test, whatever move produced it.
            OnTestFinished();
            return 0;
        }

        private int OnRuntimeErrorMsg(ref DoPE.OnRuntimeError errorMsg, object parameter)
        {
            // Only runtime error 201 is shown to the user; all others are ignored.
            if ((int)errorMsg.ErrorNumber == 201)
                OnLocalizedUserMessage(TestersStrings.DoliDriveOff + " " + errorMsg.ErrorNumber);

            return 0;
        }

        private int OnShieldMsgHdlr(ref DoPE.OnShieldMsg onShieldMsg, object parameter)
        {
            var msg = string.Format("DoPError={0}, SensorNo={1}", onShieldMsg.DoPError, onShieldMsg.SensorNo);
            // A shield message ends the test and reports the error and the sensor number.
            OnTestFinished();
            OnLocalizedUserMessage(msg);
            return 0;
        }

        private int OnKeyMsgHdlr(ref DoPE.OnKeyMsg onKeyMsg, object parameter)
        {
            // Only key 8 is checked; presses of other keys are ignored.
            if (_edc.Key.KeyPressed((DoPE.KEY)8, onKeyMsg.Keys, onKeyMsg.OemKeys))
            {
                OnTestButtonPressed();
            }

            return 0;
        }
        #endregion

        #region Event handling methods

        private void RefreshDisplayTimer_NextTick(object sender, EventArgs e)
        {
            UpdateRMCDisplay();
        }
        #endregion

        #region Utilities

        /// <summary>
        /// Updates force and position data on RMC display.
        /// </summary>
        private void UpdateRMCDisplay()
        {
            // One local copy is taken so the clamping below works on a single sample without
            // changing the shared snapshot.
            var lastData = _lastSensorData;

            // Clamping keeps the text inside the fixed display width. For example, a force of
            // 123456 is shown as 99999.9 and a position of -2000 as -999.99.
            if (lastData.ForceN != null)
            {
                if (lastData.ForceN.Value > 99999.9) lastData.ForceN = 99999.9;
                if (lastData.ForceN.Value < -9999.9) lastData.ForceN = -9999.9;
            }

            if (lastData.PositionMm != null)
            {
                if (lastData.PositionMm.Value > 9999.99) lastData.PositionMm = 9999.99;
                if (lastData.PositionMm.Value < -999.99) lastData.PositionMm = -999.99;
            }

            // We do not measure values on start of the test - so this is the first data measure
            if (lastData.ForceN == null)
                lastData.ForceN = 0;
            if (lastData.PositionMm == null)
                lastData.PositionMm = 0;

            // For example, a force of 1234.5 becomes "F 01234.5" and a position of -12.3 becomes
            // "s -012.30".
            string forceString = string.Format("F {0:00000.0;-0000.0}", lastData.ForceN);
            string positionString = string.Format("s {0:0000.00;-000.00}", lastData.PositionMm);

            // Writes the two values with their units N and mm to the remote control display.
            _edc.Display.MValue(forceString, positionString, "N", "mm");
        }
        #endregion
    }
}
