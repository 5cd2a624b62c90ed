/*
 * Runs the high-speed capture window, which records a sequence on a group of high-speed cameras
 * and then shows or downloads its frames. When a project opens, it checks that a high-speed camera
 * is connected, stops all cameras and loads the saved preferences into the view. It also
 * subscribes to the group's FramesExposed event. A recording is armed with ReadyRecording and
 * started with TriggerRecording, which blocks on a ManualResetEvent until the FramesExposed
 * handler sets it. The event exists only between OnWindowOpen and OnWindowClose. When the project
 * closes, the subscription is removed, the group is disposed and the view's current values are
 * written back to settings.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Threading;
using EvraRen.Domain.Cameras;
using EvraRen.Domain.Cameras.Devices.HighSpeed;
using EvraRen.Domain.DataTypes.Settings;
using EvraRen.Presenter.Base;
using EvraRen.Presenter.Base.Services;
using EvraRen.Presenter.Dialogs.Views;
using EvraRen.Presenter.Panels.Views;
using EvraRen.Presenter.Windows.Views;
using EvraRen.Utilities;
using EvraRen.Utilities.DomainTools;
using JetBrains.Annotations;
using log4net;

namespace EvraRen.Presenter.Windows
{
    public class HighSpeedCaptureToolPresenter : MasterViewProjectLifetimeAwarePresenter<IHighSpeedCaptureToolView>
    {
        #region ctor

        /// <summary>
        /// Taken from the app services and used only by DownloadFrames to create the modal download
        /// window.
        /// </summary>
        private readonly IViewFactory _viewFactory;

        protected HighSpeedCaptureToolPresenter([NotNull] ApplicationUiServices appServices, IHighSpeedCaptureToolView view)
            : base(appServices, view)
        {
            _viewFactory = appServices.ViewFactory;
        }

        #endregion


        #region Life cycle

        protected override void OnWindowOpen()
        {
            base.OnWindowOpen();
            // Created non-signalled; TriggerRecording resets it before each trigger, and
            // HighSpeedCamera_FramesExposed sets it to release the waiting call.
            _manualResetEvent = new ManualResetEvent(false);
        }

        protected override void OnWindowClose()
        {
            // Pairs with the creation in OnWindowOpen; after this call the event can no longer be
            // set or waited on.
            _manualResetEvent.Dispose();
            base.OnWindowClose();
        }

        protected override void OnProjectOpened()
        {
            // Both checks throw before any field is assigned or any camera is stopped.
            if (ProjectStorageOrNull.CameraSet == null)
                throw new InvalidOperationException("No camera is connected.");

            if (ProjectStorageOrNull.CameraSet.HighSpeedCameraCount == 0)
                throw new InvalidOperationException("At least one high-speed camera must be connected.");

            _cameras = ProjectStorageOrNull.CameraSet.GetHighSpeedCameras();
            TestManagerOrNull.StopAllCameras();

            var hscPreferences = SettingsLocator.Instance.GetSettings<SystemSettings>().HiddenSystemInfo.HsCaptureToolPreferences;
            // Example: no saved length gives the group maximum; a saved 5000 with a maximum of
            // 3000 becomes 3000 after Math.Min, so the view never starts above what the current
            // cameras can record.
            var recLength = hscPreferences.RecordedSequenceLength ?? _cameras.MaxSequenceLength;
            recLength = Math.Min(recLength, _cameras.MaxSequenceLength);

            _masterView.CameraCount = _cameras.CameraCount;
            _masterView.MaxRecordedFrames = _cameras.MaxSequenceLength;
            _masterView.SequenceLengthInFrames = recLength;
            _masterView.Fps = _cameras.FPS;
            _masterView.SequenceLengthUnit = hscPreferences.SequenceLengthUnit;
            _masterView.PretriggerLengthPercentage = hscPreferences.PretriggerLengthPercentage;
            // Removed again in OnProjectClosing before the group is disposed.
            _cameras.FramesExposed += HighSpeedCamera_FramesExposed;
        }

        protected override void OnProjectClosing()
        {
            // Unsubscribing before Dispose keeps events raised during disposal from reaching the
            // handler.
            _cameras.FramesExposed -= HighSpeedCamera_FramesExposed;
            _cameras.Dispose();

            // save settings that have changed
            var hscPreferences = SettingsLocator.Instance.GetSettings<SystemSettings>().HiddenSystemInfo.HsCaptureToolPreferences;
            // The values are read back from the view, so the user's edits in the window persist
            // once CommitChangesInSettings stores them.
            hscPreferences.SequenceLengthUnit = _masterView.SequenceLengthUnit;
            hscPreferences.RecordedSequenceLength = _masterView.SequenceLengthInFrames;
            hscPreferences.PretriggerLengthPercentage = _masterView.PretriggerLengthPercentage;

            SettingsLocator.Instance.CommitChangesInSettings<SystemSettings>();
        }

        /// <summary>
        /// Setting the event releases the WaitOne in TriggerRecording, and then the recorded frame
        /// count is passed to the view.
        /// </summary>
        private void HighSpeedCamera_FramesExposed(object sender, FramesExposedEventArgs e)
        {
            _manualResetEvent.Set();
            _masterView.NotifyRecordingFinished(e.RecordedFrameCount);
        }

        #endregion

        private static readonly ILog Log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
        private IHighSpeedCameraGroup _cameras;
        private ManualResetEvent _manualResetEvent;

        #region Presenter Methods

        public bool IsProjectStorageEmpty
        {
            // Reads ProjectStorageOrNull without a null check, so it is only meaningful while a
            // project is open.
            get { return ProjectStorageOrNull.FrameStorage.IsEmpty; }
        }

        public decimal FPS
        {
            // Only Value is assigned on the new DecimalValueAndRange before it is handed to the
            // camera group.
            set { _cameras.FPS = new DecimalValueAndRange { Value = value }; }
        }

        /// <summary>
        /// First step of a recording: arms the cameras with the sequence and pretrigger lengths,
        /// and TriggerRecording then starts the capture.
        /// </summary>
        public void ReadyRecording(int sequenceLength, int preTriggerLength)
        {
            Log.Info("Starting high-speed recording.");
            _cameras.ReadyCameraRecording(sequenceLength, preTriggerLength);
        }

        public void CancelRecording()
        {
            _cameras.CancelCameraRecording();
            Log.Info("High-speed recording canceled.");
        }


        public void TriggerRecording()
        {
            Log.Info("High-speed recording triggered.");
            // The event is reset before triggering so that a Set left over from an earlier
            // recording cannot let WaitOne return at once; the wait has no timeout and ends only
            // when FramesExposed fires.
            MessageReporter.RunBlockingWithReporting(() =>
            {
                _manualResetEvent.Reset();
                _cameras.TriggerCameraRecording();
                _manualResetEvent.WaitOne();
            });
        }

        public void RetrieveFrame(int frameNum, int cameraIndex)
        {
            // Valid indices run from 0 to CameraCount - 1; with 2 cameras, index 2 throws before
            // any frame is requested.
            if (cameraIndex < 0 || cameraIndex >= _cameras.CameraCount)
                throw new ArgumentOutOfRangeException("cameraIndex");

            MessageReporter.RunBlockingWithReporting(() =>
            {
                // The retrieved frame is disposed as soon as DisplayFrame returns.
                using (var frame = _cameras.RetrieveHSFrame(frameNum, cameraIndex))
                {
                    _masterView.DisplayFrame(frame.Value);
                }
            });
        }

        public EnhancedDialogResult DownloadFrames(IReadOnlyList<RangeI> frameRangesToDownload)
        {
            // The download window is created for the master view's Id and shown modally; its
            // result is returned, and the window is disposed once ShowModal ends.
            using (var view = _viewFactory.CreateWindow<IHighSpeedDownloadView>(_masterView.Id))
            {
                view.InitParameters(frameRangesToDownload);
                return view.ShowModal();
            }
        }

        #endregion

    }
}
