using System;
using System.Linq;
using EvraRen.Domain.DataTypes.Settings;
using EvraRen.Domain.Repository;
using EvraRen.Domain.Workflow;
using EvraRen.Presenter.Base;
using EvraRen.Presenter.Base.Properties;
using EvraRen.Presenter.Base.Services;
using static EvraRen.Presenter.Base.Services.UiTestManager;
using EvraRen.Presenter.Panels.Views;
using EvraRen.Utilities;
using EvraRen.Utilities.DomainTools;
using EvraRen.Presenter.Properties;

namespace EvraRen.Presenter.Panels
{
    /// <summary>
    /// Enables to seek trough frames.
    /// </summary>
    public class SeekPanelPresenter : MasterViewProjectLifetimeAwarePresenter<ISeekPanelView>
    {
        bool _isBackplayActive;
        bool _isReferenceChanging;
        PresentationSettings _presentationSettings;
        PeriodicThreadTimer _timer;

        protected SeekPanelPresenter(ApplicationUiServices appServices, ISeekPanelView view)
            : base(appServices, view)
        {
        }

        public bool IsLoopActive { get; set; }
        public bool IsBidirectionalLoopActive { get; set; }
        private int TimerPeriodMs
        {
            get
            {
                int ms = (int)Math.Round(1000.0 / _presentationSettings.RecordedDataPlaybackParameters.Fps);
                // The period is clamped to 1..1000 ms; for example, 30 fps gives a 33 ms period,
                // 2000 fps clamps to 1 ms and 0.5 fps clamps to 1000 ms.
                return Math.Min(1000, Math.Max(1, ms));
            }
        }

        protected override void OnWindowOpen()
        {
            base.OnWindowOpen();

            _masterView.SetFrameSeekerLength(0);

            // The real interval is set from the playback fps each time playback starts, so 0 here
            // is only an initial value.
            _timer = TimerFactory.CreateTimerWithTickInterval(0);
            _timer.NextTick += SwitchToNextFrame;
        }

        protected override void OnWindowClose()
        {
            _timer.NextTick -= SwitchToNextFrame;
            _timer.Dispose();
            base.OnWindowClose();
        }

        protected override void OnTestStateChanged(object sender, TestStateEventArgs e)
        {
            base.OnTestStateChanged(sender, e);

            switch (e.TestState)
            {
                case DomainTestState.TestStopped:
                case DomainTestState.RecomputeStopped:
                    RefreshFrameSeeker();
                    break;
            }
        }

        protected override void OnApplicationStateChanging(WorkflowState state)
        {
            base.OnApplicationStateChanging(state);

            if (state == WorkflowState.HighSpeedDownloadCompleted)
            {
                RefreshFrameSeeker();
            }
        }

        protected override void OnProjectOpened()
        {
            ShownFramesManagerOrNull.ShownFrames += ShownFramesManager_ShownFrames;
            ProjectStorageOrNull.DataCleared += ProjectStorage_DataCleared;
            _presentationSettings = SettingsLocator.Instance.GetSettings<PresentationSettings>();

            InitFrameSeeker();
            UpdateComputedRange();
            _masterView.EnableRangeManipulation(!ProjectStorageOrNull.IsCalibrationProject
                && ProjectStorageOrNull.SceneStorages.Count > 0);
        }

        protected override void OnProjectClosing()
        {
            ShownFramesManagerOrNull.ShownFrames -= ShownFramesManager_ShownFrames;
            ProjectStorageOrNull.DataCleared -= ProjectStorage_DataCleared;
        }

        private void UpdateComputedRange()
        {
            if (!IsProjectOpen || ProjectStorageOrNull.ReferenceFrameIndexOrNegative == -1
                || ProjectStorageOrNull.EndFrameIndexOrNegative == -1)
            {
                return;
            }

            // If reference frame and end frame are the same, nothing is computed.
            if (ProjectStorageOrNull.ReferenceFrameIndexOrNegative == ProjectStorageOrNull.EndFrameIndexOrNegative)
            {
                _masterView.SetComputedRange(ProjectStorageOrNull.ReferenceFrameIndexOrNegative,
                    ProjectStorageOrNull.ReferenceFrameIndexOrNegative, false);
                return;
            }

            // Since data can be computed only if reference does not have to be recomputed, it is enough
            // to look for the computed frame scanning only two ranges: <reference,lastComputed> or <lastComputed, reference>.
            int start = ProjectStorageOrNull.ReferenceFrameIndexOrNegative;
            int end = FindLastComputedFrameIndex();

            // If nothing is computed, reference is.
            if (end == -1)
                end = ProjectStorageOrNull.ReferenceFrameIndexOrNegative;
            // Swap so that start < end.
            CommonUtilities.SwapIfGreater(ref start, ref end);

            bool noFramesSkipped = ProjectStorageOrNull.SceneStorages
                .All(ss => ss.GetNumberOfSkippedFrames() == 0);
            _masterView.SetComputedRange(start, end, noFramesSkipped);
        }

        private int FindLastComputedFrameIndex()
        {
            int lastComputed = -1;
            // Select range which contains reference data, <end-reference> or <reference-end>.
            int start = ProjectStorageOrNull.ReferenceFrameIndexOrNegative;
            int end = ProjectStorageOrNull.EndFrameIndexOrNegative;
            bool reverse = CommonUtilities.SwapIfGreater(ref start, ref end);

            // The loop walks from the reference toward the end frame in either direction; the
            // bounds check ends it once the index leaves the range.
            for (int index = ProjectStorageOrNull.ReferenceFrameIndexOrNegative;
                index >= start && index <= end;
                index = reverse ? index - 1 : index + 1)
            {
                // Find frame in which any scene is computed.
                foreach (ISceneStorage ss in ProjectStorageOrNull.SceneStorages)
                {
                    if (ss.ComputedData[index] != null)
                        lastComputed = index;
                }
            }

            return lastComputed;
        }

        private void InitFrameSeeker()
        {
            if (!IsProjectOpen)
                return;

            _masterView.SetFrameSeekerLength(ProjectStorageOrNull.FrameStorage.Count);
            _masterView.SetReferenceIndex(ProjectStorageOrNull.ReferenceFrameIndexOrNegative);
            _masterView.SetEndIndex(ProjectStorageOrNull.EndFrameIndexOrNegative);
            _masterView.SetTimeSliceMark(ProjectStorageOrNull.TimeSliceMark);
        }

        /// <summary>
        /// If frame index is not valid, nothing happends. Otherwise,
        /// main image is changed and also frame index is set in all scenes.
        /// If needed, this method will request cancelation od all cameras.
        /// Warning: All pending acquisitions will be lost.
        /// </summary>
        public void SeekToFrame(int frameIndex, bool bypassHeartbeat = false)
        {
            if (!IsProjectOpen)
                return;

            // Cameras are only stopped when recorded frame files exist for that index.
            if (ProjectStorageOrNull.FrameStorage.CameraFrameFilesExist(frameIndex))
            {
                TestManagerOrNull.StopAllCameras();
            }
            ShownFramesManagerOrNull.SeekToFrame(frameIndex, bypassHeartbeat);
        }

        public void SetAsTimeSliceMark(int? frameIndex)
        {
            if (!IsProjectOpen)
                return;

            ProjectStorageOrNull.TimeSliceMark = frameIndex;
        }

        /// <summary>
        /// Sets the reference frame in all scenes except in calibration scene.
        /// </summary>
        public bool SetAsReference(int frameIndex)
        {
            if (!IsProjectOpen)
                return false;

            SystemSettings systemSettings = SettingsLocator.Instance.GetSettings<SystemSettings>();

            // Ask whether computed data should be cleared.
            if (ProjectStorageOrNull.ReferenceDataLocked)
            {
                if (
                    !MessageReporter.ShowYesNoDialogIfNecessary(PresenterBaseStrings.clearComputedDataQuestion,
                        systemSettings.DebuggingParameters,
                        x => x.DoNotShowClearComputedDataDialog))
                {
                    return false;
                }
            }

            // This flag suppresses the seeker refresh in ProjectStorage_DataCleared, which setting
            // a new reference may trigger, so the seeker does not jump back to the reference.
            _isReferenceChanging = true;
            ProjectStorageOrNull.ReferenceFrameIndexOrNegative = frameIndex;
            UpdateComputedRange();
            _isReferenceChanging = false;

            MessageReporter.ReportInfoSilent(PresenterStrings.frame + " " + frameIndex + " "
                + PresenterStrings.setAsReference);

            return true;
        }

        public void SetAsEndFrame(int frameIndex)
        {
            if (!IsProjectOpen)
                return;

            // In normal cases, changes to the end frame dont need the reference frozen.
            ProjectStorageOrNull.EndFrameIndexOrNegative = frameIndex;
        }

        /// <summary>
        /// Sets the frame index on the reference frame.
        /// </summary>
        public void SeekToReference()
        {
            ShownFramesManagerOrNull.SeekToReference();
        }

        /// <summary>
        /// Plays all recorded images in all presenters. Since it uses timer and delegate to
        /// seek the frames, it is possible, in rear cases, that all frames are played.
        /// </summary>
        public void PlayerPlayStart()
        {
            TestManagerOrNull.PrepareForSeekerPlaying();

            _isBackplayActive = false;
            _timer.ChangeInterval(TimerPeriodMs);
            _timer.Start();
        }

        /// <summary>
        /// Backplays all recorded images in all presenters. Since it uses timer and delegate to
        /// seek the frames, it is possible, in rear cases, that all frames are played.
        /// </summary>
        public void PlayerBackplayStart()
        {
            TestManagerOrNull.PrepareForSeekerPlaying();

            _isBackplayActive = true;
            _timer.ChangeInterval(TimerPeriodMs);
            _timer.Start();
        }

        public void PlayerPause()
        {
            _timer.Stop();
            TestManagerOrNull.FinalizeSeekerPlaying();
        }

        public void PlayerStopAndSeekToReference()
        {
            PlayerStop();
            SeekToReference();
        }

        private void SwitchToNextFrame(object sender, EventArgs e)
        {
            // The timer ticks off the UI thread, so the view is read and changed only inside this
            // marshalled call.
            _masterView.RunOnUiThread(() =>
            {
                int nextIndex = GetFollowingFrameIndex();

                if (nextIndex == -1)
                {
                    PlayerStop();
                    return;
                }

                // Playback seeks pass true to bypass the heartbeat.
                SeekToFrame(nextIndex, true);
            });
        }

        private void ShownFramesManager_ShownFrames(object sender, ShownFramesEventArgs e)
        {
            // Only seek events with a valid index move the seeker; a negative index means no
            // frame.
            if (e.EventType == ShownFramesEventType.SeekPerformed && IsProjectOpen && e.FrameIndexOrNegative >= 0)
            {
                bool isReferenceFrame = e.FrameIndexOrNegative
                    == ProjectStorageOrNull.ReferenceFrameIndexOrNegative;
                _masterView.SetFrameSeekerPosition(e.FrameIndexOrNegative, isReferenceFrame);
            }
        }
        private void ProjectStorage_DataCleared(object sender, EventArgs e)
        {
            // While a live test or recomputation runs, or while the reference changes, data clears
            // are expected and must not reset the seeker.
            if (_isReferenceChanging || TestManagerOrNull.LiveTestRunning
                || TestManagerOrNull.RecomputationRunning)
            {
                return;
            }

            RefreshFrameSeeker();
        }

        private void RefreshFrameSeeker()
        {
            // Refresh seeker whenever wer start/close project, end live test
            // or recomputataion and when data is cleared.
            InitFrameSeeker();
            UpdateComputedRange();
            ShownFramesManagerOrNull.SeekToReference();
        }

        private void PlayerStop()
        {
            if (_timer.IsRunning)
            {
                _timer.Stop();
                TestManagerOrNull.FinalizeSeekerPlaying();

                _masterView.UncheckPlayButtons();
            }
        }

        private int GetFollowingFrameIndex()
        {
            int frameIndex = _masterView.CurrentValue;
            int start = ProjectStorageOrNull.ReferenceFrameIndexOrNegative;
            int end = ProjectStorageOrNull.EndFrameIndexOrNegative;
            CommonUtilities.SwapIfGreater(ref start, ref end);

            // Frames are skipped until one with computed data is found; if the range has no
            // computed data at all, the next frame is taken to avoid looping forever.
            if (_presentationSettings.RecordedDataPlaybackParameters.PlayOnlyComputedFrames)
            {
                //Check if there are any comptued frames in the range
                bool rangeHasComputedFrames = ProjectStorageOrNull.CheckRangeForComputedData(start, end);

                bool computedMoment;
                do
                {
                    frameIndex = GetNextOrPrevFrameIndex(frameIndex, start, end);

                    // frameIndex < 0 for "break" in loop, since it means no more frames left to check
                    computedMoment = frameIndex < 0 || ProjectStorageOrNull.CheckMomentForComputedData(frameIndex);
                } while (rangeHasComputedFrames && !computedMoment);
            }
            else
            {
                frameIndex = GetNextOrPrevFrameIndex(frameIndex, start, end);
            }

            return frameIndex;
        }

        private int GetNextOrPrevFrameIndex(int currentIndex, int start, int end)
        {
            int frame = _isBackplayActive ? currentIndex - 1 : currentIndex + 1;

            if (_isBackplayActive ? frame < start : frame > end)
            {
                if (IsLoopActive)
                {
                    // The direction reverses at an edge, and playback continues from the frame
                    // next to that edge so the edge frame is not shown twice. With start equal to
                    // end there is no other frame to move to, so it falls through to a plain wrap.
                    if (IsBidirectionalLoopActive && end != start)
                    {
                        _isBackplayActive = !_isBackplayActive;

                        frame = _isBackplayActive ? end - 1 : start + 1;
                    }
                    else
                    {
                        // A one-way loop wraps to the opposite edge; for example, forward past end
                        // restarts at start.
                        frame = _isBackplayActive ? end : start;
                    }
                }
                else
                {
                    // -1 tells the caller to stop playback.
                    frame = -1;
                }
            }

            return frame;
        }
    }
}
