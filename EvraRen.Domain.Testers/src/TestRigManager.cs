/*
 * Starts the separate testers32bExe process that hosts the test rig services and ties it to a Job.
 * Through TestRigFactoryClientChannel it obtains an ITestRig channel with itself as the callback;
 * if any step fails, TestRig becomes a NullTestRig, so TestRig is never null after construction.
 * Rig callbacks are turned into the public events, and StartTestRig and
 * StopTestRigAndReturnToOrigin drive a controllable rig using the active preset. Disposal shuts
 * the factory down, waits for the process, kills it if it is still running and releases the job
 * and the process, which leaves TestRig null.
 */
using System;
using System.Diagnostics;
using System.Reflection;
using System.ServiceModel;

using log4net;

using EvraRen.Domain.DataTypes.Settings;
using EvraRen.LicenseManager;
using EvraRen.Utilities;

namespace EvraRen.Domain.Testers
{
    /// <summary>
    /// WCF may deliver callbacks concurrently and on its own threads rather than through the
    /// creating thread's synchronization context, so the events below are raised on those threads.
    /// </summary>
    [CallbackBehavior(ConcurrencyMode = ConcurrencyMode.Multiple, UseSynchronizationContext = false)]
    public class TestRigManager : SingleDisposeThreadInstanceObject, ITestRigCallback
    {
        private static readonly ILog _log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        private Job _testers32bProcessJobOrNull;
        private Process _testers32bProcessOrNull;
        private TestRigFactoryClientChannel _testRigFactoryClientChannelOrNull;

        public TestRigManager(string testers32bExe, TestRigParameters testRigParameters, TensoampChannelConfigs tensoampChannelConfigs, DeferredErrorLogger encounteredErrors)
            :base(ThreadAccessCheckerMode.SingleThread)
        {
            // The process starts only when a path is given, the rig type is not None, and either
            // the test rig module is licensed or no controllable rig is selected.
            if (!string.IsNullOrEmpty(testers32bExe)
                && (RegistrationManager.Instance.IsTestRigModuleActive || !testRigParameters.IsControllableTestRigActive)
                && testRigParameters.ActiveTestRig != TestRigType.None
            )
            {
                _testers32bProcessOrNull = new ProcessCreatorWithAcknowledgement("init").TryCreate(testers32bExe);
                // A null process means TryCreate failed, and in that case the channel is never
                // created.
                if (_testers32bProcessOrNull != null)
                {
                    // Lines the process reports through these events go to this class's log:
                    // standard output as Info and standard error as Warn, with blank lines
                    // dropped.
                    _testers32bProcessOrNull.OutputDataReceived += this.Testers32bProcess_OutputDataReceived;
                    _testers32bProcessOrNull.ErrorDataReceived += this.Testers32bProcess_ErrorDataReceived;

                    _testers32bProcessJobOrNull = new Job();
                    _testers32bProcessJobOrNull.AddProcess(_testers32bProcessOrNull.Handle);

                    _testRigFactoryClientChannelOrNull = new TestRigFactoryClientChannel();
                    TestRig = _testRigFactoryClientChannelOrNull.TryCreateTestRigWithCallback(testRigParameters, tensoampChannelConfigs, this, encounteredErrors);
                }
            }

            if (TestRig == null)
            {
                // Cleanup must run before the fallback is assigned, because it ends by setting
                // TestRig to null; in the reverse order TestRig would end up null.
                DisposeTestRigProcessObjectsIfAny();
                TestRig = new NullTestRig();
            }

        }

        private void Testers32bProcess_OutputDataReceived(object sender, DataReceivedEventArgs e)
        {
            if (string.IsNullOrWhiteSpace(e.Data))
            {
                return;
            }

            _log.Info($"Testers32bProcess: {e.Data}");
        }

        private void Testers32bProcess_ErrorDataReceived(object sender, DataReceivedEventArgs e)
        {
            if (string.IsNullOrWhiteSpace(e.Data))
            {
                return;
            }

            _log.Warn($"Testers32bProcess: {e.Data}");
        }

        public event EventHandler TestRigTestFinished;
        public event EventHandler TestRigStartOrStopButtonPressed;
        public event EventHandler<MessageEventArgs> TestRigLogMessageReceived;
        public event EventHandler<MessageEventArgs> TestRigLocalizedMessageReceived;

        public ITestRig TestRig
        {
            get;
            private set;
        }

        /// <summary>
        /// Null for NullTestRig and for rigs whose channel contract is not IControllableTestRig,
        /// and in those cases the start and stop commands do nothing.
        /// </summary>
        public IControllableTestRig ControlableTestRigOrNull => TestRig as IControllableTestRig;

        public void StartTestRig()
        {
            if (this.ControlableTestRigOrNull != null && this.ControlableTestRigOrNull.GetIsConnected())
            {
                var generalParams = TestRigPresetManager.Instance.ActivePreset.GeneralParameters;
                var cycleParams = TestRigPresetManager.Instance.ActivePreset.CycleParameters;
                var channelSupervision = TestRigPresetManager.Instance.ActivePreset.ChannelSupervision;

                // RMC is locked before the movement starts; it is unlocked by
                // StopTestRigAndReturnToOrigin or by the OnTestFinished callback.
                this.ControlableTestRigOrNull.LockRMC();

                if (cycleParams.Enabled)
                {
                    this.ControlableTestRigOrNull.StartCycle(cycleParams, channelSupervision);
                }
                else
                {
                    double movementSpeedMmPerSec = generalParams.TestMovementSpeedMmPerSec;
                    // MoveDirection.Up maps to the positive direction, and any other value moves
                    // in the negative direction.
                    var dirPos = generalParams.MoveDirection == MoveDirection.Up;
                    this.ControlableTestRigOrNull.MoveContinuously(dirPos, movementSpeedMmPerSec, channelSupervision);
                }
            }
        }

        public void StopTestRigAndReturnToOrigin()
        {
            if (this.ControlableTestRigOrNull != null && this.ControlableTestRigOrNull.GetIsConnected())
            {
                // Stops and unlocks first, then, if the preset asks for it, drives back to
                // position 0 at the slow manual speed.
                this.ControlableTestRigOrNull.Stop();
                this.ControlableTestRigOrNull.UnlockRMC();

                var generalParams = TestRigPresetManager.Instance.ActivePreset.GeneralParameters;
                if (generalParams.ReturnToOriginAfterTest)
                {
                    this.ControlableTestRigOrNull.MoveToPos(0, generalParams.ManualMovementSpeedSlowMmPerSec);
                }
            }
        }

        private void DisposeTestRigProcessObjectsIfAny()
        {
            if (_testRigFactoryClientChannelOrNull != null)
            {
                // Disposing the channel sends Shutdown to the service, and the process then gets
                // up to 60000 ms to exit. The process is known to exist here, because the channel
                // is only created after it. If the shutdown throws a CommunicationException, the
                // wait is skipped, the channel reference is kept and the failure is logged; other
                // exceptions propagate.
                try
                {
                    _testRigFactoryClientChannelOrNull.Dispose();
                    _testRigFactoryClientChannelOrNull = null;

                    _testers32bProcessOrNull.WaitForExit(60000);
                }
                catch (CommunicationException ex)
                {
                    _log.Error($"Failed to perform a clean exit of the test rig process!", ex);
                }
            }

            // Only on Windows does the job end the process (013's Job); where it did not exit on
            // Shutdown, it is ended here.
            if (_testers32bProcessOrNull != null && !_testers32bProcessOrNull.HasExited)
            {
                _testers32bProcessOrNull.Kill();
            }

            if (_testers32bProcessJobOrNull != null)
            {
                _testers32bProcessJobOrNull.Dispose();
                _testers32bProcessJobOrNull = null;
            }

            if (_testers32bProcessOrNull != null)
            {
                _testers32bProcessOrNull.OutputDataReceived -= this.Testers32bProcess_OutputDataReceived;
                _testers32bProcessOrNull.ErrorDataReceived -= this.Testers32bProcess_ErrorDataReceived;

                _testers32bProcessOrNull.Dispose();
                _testers32bProcessOrNull = null;
            }

            // After disposal TestRig is null, not a NullTestRig.
            this.TestRig = null;
        }

        protected override void DisposeManagedResources()
        {
            this.DisposeTestRigProcessObjectsIfAny();
        }

        #region ITestRigCallback callback implementation

        void ITestRigCallback.OnTestFinished()
        {
            // The RMC lock taken in StartTestRig is released when the rig reports that the test
            // has finished, before subscribers are told.
            if (this.ControlableTestRigOrNull != null && this.ControlableTestRigOrNull.GetIsConnected())
            {
                this.ControlableTestRigOrNull.UnlockRMC();
            }

            this.TestRigTestFinished.SafeInvoke(this);
        }

        void ITestRigCallback.OnTestStartButtonPressed()
        {
            this.TestRigStartOrStopButtonPressed.SafeInvoke(this);
        }

        void ITestRigCallback.OnLogMessage(string msg)
        {
            this.TestRigLogMessageReceived.SafeInvoke(this, new MessageEventArgs(msg));
        }

        void ITestRigCallback.OnLocalizedUserMessage(string msg)
        {
            this.TestRigLocalizedMessageReceived.SafeInvoke(this, new MessageEventArgs(msg));
        }

        #endregion
    }
}
