/*
 * Runs a measurement recording timer for the test manager alongside a countdown timer. On each
 * tick while no recording is running, the countdown posts a silent info message with the time left
 * until the next recording. Both timers start in the constructor and are stopped and disposed in
 * Dispose.
 */
using System;
using EvraRen.Domain.Testers;
using EvraRen.Domain.Workflow;
using EvraRen.Presenter.Base.Properties;
using EvraRen.Utilities;

namespace EvraRen.Presenter.Base.Services
{
    internal sealed class MeasurementRecordingTimerService : IDisposable
    {
        private readonly PeriodicThreadTimer _countdownTimer;
        private readonly IMessageReporter _messageReporter;
        private readonly MeasurementRecordingTimer _recordingTimer;
        private const string ReportInfoFormat = "{0}m {1}s";

        public MeasurementRecordingTimerService(IMessageReporter messageReporter, DomainTestManager testManager, bool testRigAutoStart)
        {
            if (messageReporter == null) { throw new ArgumentNullException("messageReporter"); }

            _messageReporter = messageReporter;

            _recordingTimer = new MeasurementRecordingTimer(testManager, testRigAutoStart);
            _recordingTimer.Start();

            // The countdown timer is created with a requested frequency of 1, and each tick
            // refreshes the countdown message.
            _countdownTimer = TimerFactory.CreateTimerWithRequestedFrequency(1);
            _countdownTimer.NextTick += CountdownTimer_NextTick;
            _countdownTimer.Start();
        }

        public void Dispose()
        {
            _recordingTimer.Stop();
            _recordingTimer.Dispose();

            _countdownTimer.NextTick -= CountdownTimer_NextTick;
            _countdownTimer.Stop();
            _countdownTimer.Dispose();
        }

        // ---

        private void CountdownTimer_NextTick(object sender, EventArgs e)
        {
            // While a recording runs, no message is posted on a tick.
            if (!_recordingTimer.IsRunning)
            {
                var tillNext = _recordingTimer.TimeUntilNextRecording;
                // Example: 125 seconds left gives "2m 5s", which is appended after the localized
                // prefix and a space.
                var report = String.Format(ReportInfoFormat, tillNext.Minutes, tillNext.Seconds);
                _messageReporter.ReportInfoSilent(PresenterBaseStrings.measurementNextRecord + ' ' + report, false);
            }
        }
    }
}
