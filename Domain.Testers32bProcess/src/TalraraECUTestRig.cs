namespace EvraRen.Domain.Testers
{
    #region using directives

    using System.ServiceModel;
    using EvraRen.Utilities;
    using EvraRen.Utilities.InputOutputHelper;

    #endregion

    /// <summary>
    /// The Talrara ECU controller on a serial link. It sends its sensor values as a digital input
    /// does (';'-separated ASCII, each message ending in EOT), and every message it sends is also
    /// passed on as a log message, so the test-rig communications dialog shows its replies. Commands
    /// typed there go to the controller as they are, ended with EOT; SetValue sends a computed value
    /// for one of its digital input lines as "In1;value" or "In2;value". The controller runs its own
    /// motion, so the motion and pendant operations are only logged as not supported.
    /// </summary>
    [ServiceBehavior(IncludeExceptionDetailInFaults = true, InstanceContextMode = InstanceContextMode.Single)]
    public class TalraraECUTestRig : DigitalInput, IComPortControllableTestRig
    {
        private const string EndOfMessage = "\x04";

        /// <summary>
        /// The controller paces its own messages; the sampling rate is not sent to it.
        /// </summary>
        public TalraraECUTestRig(ComDataParameters pars, int samplingRateHz)
            : base(pars)
        {
        }

        protected override void Initialize(ComDataParameters pars)
        {
            base.Initialize(pars);
            _comPort.MessageReceived += (sender, e) => OnLogMessage(e.Message);
        }

        public void SendCommand(string cmd)
        {
            _comPort.SendMessage(cmd + EndOfMessage);
        }

        public void SetValue(double value, DInSensorType sensorType)
        {
            _comPort.SendMessage(sensorType + ";" + value.ToStringWithPoint() + EndOfMessage);
        }

        public void SetMotorState(bool onNotOff) { NotSupported("SetMotorState"); }

        public void MoveContinuously(bool moveUpNotDown, double speedMmPerSec, TestRigChannelSupervision supervisionParams = null) { NotSupported("MoveContinuously"); }

        public void MoveToPos(double position, double speedMmPerSec) { NotSupported("MoveToPos"); }

        public void StartCycle(TestRigCycleParams cycleParams, TestRigChannelSupervision supervisionParams = null) { NotSupported("StartCycle"); }

        public void Stop() { NotSupported("Stop"); }

        public void Preload(TestRigPreloadParams preloadParams) { NotSupported("Preload"); }

        public void LockRMC() { NotSupported("LockRMC"); }

        public void UnlockRMC() { NotSupported("UnlockRMC"); }

        private void NotSupported(string operation)
        {
            OnLogMessage("Talrara ECU: " + operation + " is not supported.");
        }
    }
}
