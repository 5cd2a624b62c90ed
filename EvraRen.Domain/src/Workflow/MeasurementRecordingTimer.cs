/*
 * Runs a live test that is recorded in periods. Start begins the live test and a periodic timer.
 * Whenever the test manager reports the test paused, recording is marked paused until the next
 * timer tick resumes it. The pause flag is volatile because it is written from the tick handler,
 * the test-state event and the public methods. Dispose unhooks both handlers and disposes the
 * timer.
 */
using System;
using EvraRen.Domain.DataTypes.Settings;
using EvraRen.Utilities;
using EvraRen.Utilities.DomainTools;

namespace EvraRen.Domain.Workflow
{
    /// <summary>
    /// Implements the repeated recording of measurements for live tests on a timer.
    /// </summary>
    public sealed class MeasurementRecordingTimer : IDisposable
    {
        private readonly DomainTestManager _testManager;
        private readonly bool _testRigAutoStart;
        private readonly PeriodicThreadTimer _timer;

        private DateTime _lastTick = DateTime.MinValue;
        private volatile bool _recordingPaused = true;

        #region Construction

        public MeasurementRecordingTimer(DomainTestManager testManager, bool testRigAutoStart)
        {
            if (testManager == null)
                throw new ArgumentNullException("testManager");

            _testManager = testManager;
            _testRigAutoStart = testRigAutoStart;

            var liveTestParameters = SettingsLocator.Instance.GetSettings<ComputationSettings>().LiveTestParameters;
            // The settings give minutes; they are converted to milliseconds and truncated, so 1.5
            // minutes becomes 90000 ms.
            _timer = TimerFactory.CreateTimerWithTickInterval(
                (int)(liveTestParameters.TimerIntervalMinutes * 60 * 1000));

            _timer.NextTick += Timer_NextTick;
            _testManager.TestStateChanging += TestManager_TestLifetimeEvent;
        }

        #endregion

        #region Public Interface

        public bool IsRunning
        {
            get { return !_recordingPaused; }
        }

        public TimeSpan TimeUntilNextRecording
        {
            get
            {
                // Counted from the last start or resume. The value is negative once the expected
                // tick has passed, and also before the first Start, because _lastTick is then
                // DateTime.MinValue.
                return _lastTick + TimeSpan.FromMilliseconds(_timer.TimerPeriodMs) - DateTime.Now;
            }
        }

        public void Dispose()
        {
            _timer.NextTick -= Timer_NextTick;

            _timer.Dispose();

            _testManager.TestStateChanging -= TestManager_TestLifetimeEvent;
        }

        /// <summary>
        /// Initiates the periodic recording of the test data.
        /// </summary>
        public void Start()
        {
            _recordingPaused = false;
            _lastTick = DateTime.Now;
            _testManager.StartLiveTest(_testRigAutoStart, true);
            _timer.Start();
        }

        public void Stop()
        {
            _testManager.StopLiveTest(_testRigAutoStart, true);
            _timer.Stop();
            _recordingPaused = true;
        }

        #endregion

        #region Event Handlers

        private void Timer_NextTick(object sender, EventArgs e)
        {
            // Ticks while recording is active do nothing. Only a paused test is resumed, and
            // resetting _lastTick restarts the countdown reported by TimeUntilNextRecording.
            if (_recordingPaused)
            {
                _lastTick = DateTime.Now;
                _testManager.ResumePausedLiveTest();
                _recordingPaused = false;
            }
        }

        private void TestManager_TestLifetimeEvent(object sender, TestStateEventArgs e)
        {
            // Only the paused state sets the flag; other state changes leave it as it is, and
            // Start and Timer_NextTick clear it.
            if (e.TestState == DomainTestState.TestPaused)
            {
                _recordingPaused = true;
            }
        }

        #endregion
    }
}
