/*
 * Controls a compact frame slider for a single scene camera. It sizes the slider to the project's
 * stored frame count, moves it when frames are seeked elsewhere, and seeks when the user drags it.
 * The slider is disabled while a test or recomputation is starting or resuming, and refreshed when
 * one pauses or stops or when a high-speed download completes. The shown-frames subscription lasts
 * from window open to window close.
 */
using System;
using System.Linq;
using EvraRen.Domain.Workflow;
using EvraRen.Presenter.Base;
using EvraRen.Presenter.Base.Services;
using EvraRen.Presenter.Panels.Views;

namespace EvraRen.Presenter.Panels
{
    public class CompactSeekPanelPresenter : CameraSingleViewSceneProjectPresenter<ICompactSeekPanelView>
    {
        protected CompactSeekPanelPresenter(ApplicationUiServices appServices, ICompactSeekPanelView view)
            : base(appServices, view)
        {
        }

        protected override void OnWindowOpen()
        {
            base.OnWindowOpen();
            ShownFramesManager.ShownFrames += ShownFramesManager_ShownFrames;
            // Initial sizing; an empty project leaves the slider disabled.
            RefreshFrameSeeker();
        }

        protected override void OnWindowClose()
        {
            ShownFramesManager.ShownFrames -= ShownFramesManager_ShownFrames;
            base.OnWindowClose();
        }

        protected override void OnTestStateChanged(object sender, TestStateEventArgs e)
        {
            base.OnTestStateChanged(sender, e);
            switch (e.TestState)
            {
                case DomainTestState.RecomputeStarting:
                case DomainTestState.TestStarting:
                case DomainTestState.TestResuming:
                    // Nothing re-enables the slider here; the paused and stopped cases below
                    // restore it through RefreshFrameSeeker.
                    View.EnableUi(false);
                    break;
                case DomainTestState.TestPaused:
                    RefreshFrameSeeker();
                    break;
                case DomainTestState.TestStopped:
                case DomainTestState.RecomputeStopped:
                    RefreshFrameSeeker();
                    break;
            }
        }

        protected override void OnApplicationStateChanging(
            UiTestManager.WorkflowState state)
        {
            base.OnApplicationStateChanging(state);
            if (state == UiTestManager.WorkflowState.HighSpeedDownloadCompleted)
                RefreshFrameSeeker();
        }

        /// <summary>
        /// If frame files for the index exist on disk, all cameras are stopped first so the seek
        /// shows stored frames; the seek itself runs either way.
        /// </summary>
        public void SeekToFrame(int frameIndex)
        {
            if (ProjectStorage.FrameStorage.CameraFrameFilesExist(frameIndex))
                TestManager.StopAllCameras();
            ShownFramesManager.SeekToFrame(frameIndex, false);
        }

        private void ShownFramesManager_ShownFrames(object sender, ShownFramesEventArgs e)
        {
            // Only seeks (a full frame) with a valid index move the slider; a negative index means
            // no frame and is ignored. Frames computed while a live test runs lie beyond its length.
            if (e.EventType == ShownFramesEventType.SeekPerformed && e.FrameIndexOrNegative >= 0)
                View.SetFrameSeekerPosition(e.FrameIndexOrNegative);
        }

        /// <summary>
        /// Example: a project holding 250 stored frames enables the slider with length 250, while
        /// an empty project disables it without touching its length.
        /// </summary>
        private void RefreshFrameSeeker()
        {
            if (!ProjectStorage.IsEmpty)
            {
                View.EnableUi(true);
                View.SetFrameSeekerLength(ProjectStorage.FrameStorage.Count);
            }
            else
            {
                View.EnableUi(false);
            }
        }
    }
}
