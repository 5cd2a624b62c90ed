/*
 * Fills the save-video dialog from the open project's state and answers its seek and frame-count
 * requests. When a project opens, OnProjectOpened either disables saving for an empty measurement
 * or stops any running cameras. It then pushes the playback settings, the frame range and the
 * current frame into the view, and finally asks the view to update the video length. SeekToFrame
 * and GetSavedFrameCount are called while the dialog is shown and read the same project storage.
 */
using System;
using EvraRen.Domain.DataTypes.Settings;
using EvraRen.Domain.Workflow;
using EvraRen.Presenter.Base.Dialogs.Views;
using EvraRen.Presenter.Base.Properties;
using EvraRen.Utilities.DomainTools;
using EvraRen.Presenter.Base.DataTypes;

namespace EvraRen.Presenter.Base.Dialogs
{
    #region Class SaveVideoDialogPresenter

    /// <summary>
    /// Presenter for <see cref="ISaveVideoDialog" />.
    /// </summary><remarks>
    /// Does not uses <see cref="ProjectStorageWorkflow" /> nor <see cref="UiProjectActionsWorkflow" />,
    /// it only presents state of <see cref="ProjectStorage" />.
    /// </remarks>
    public class SaveVideoDialogPresenter
        : MasterViewProjectLifetimeAwarePresenter<ISaveVideoDialogView>
    {
        #region Construction and disposal

        protected SaveVideoDialogPresenter(ApplicationUiServices appServices,
            ISaveVideoDialogView view) : base(appServices, view)
        {
        }

        #endregion Construction and disposal

        #region IProjectLifetime implementation

        protected override void OnProjectOpened()
        {
            if (ProjectStorageOrNull.IsEmpty)
            {
                MessageReporter.ReportWarning(PresenterBaseStrings.SaveVideoDialogPresenter_EmptyMeasurement, true);
                // Returning here skips all playback and range setup, leaving the view with saving
                // disabled.
                _masterView.SuppressSaveFunction();
                return;
            }
            var cameraSet = ProjectStorageOrNull.CameraSet;
            if (cameraSet != null && cameraSet.IsRunning)
                cameraSet.StopAll(); // make sure the camera is stopped, since we may seek
            RecordedDataPlaybackParameters parameters = SettingsLocator.Instance.GetSettings<PresentationSettings>().RecordedDataPlaybackParameters;
            _masterView.InitPlaybackParameters(parameters.Fps, parameters.PlayOnlyComputedFrames, ProjectStorageOrNull.ReferenceDataLocked);

            // The view always gets an ascending range; the direction is passed separately as the
            // last argument, true when the reference frame lies after the end frame.
            int rangeStart = Math.Min(ProjectStorageOrNull.ReferenceFrameIndexOrNegative, ProjectStorageOrNull.EndFrameIndexOrNegative);
            int rangeEnd = Math.Max(ProjectStorageOrNull.ReferenceFrameIndexOrNegative, ProjectStorageOrNull.EndFrameIndexOrNegative);
            // Clamps the shown frame to at least the range start, so a negative index (no frame
            // shown) becomes rangeStart.
            int currentFrameIndex = Math.Max(ShownFramesManagerOrNull.FrameIndexOrNegative, rangeStart);
            _masterView.InitRangeSelection(ProjectStorageOrNull.FrameStorage.Count, currentFrameIndex, rangeStart, rangeEnd,
                ProjectStorageOrNull.ReferenceFrameIndexOrNegative > ProjectStorageOrNull.EndFrameIndexOrNegative);
            _masterView.UpdateVideoLength();
        }

        protected override void OnProjectClosing()
        {
        }

        #endregion IProjectLifetime implementation

        #region Public methods

        public void SeekToFrame(int frameIndex)
        {
            if (ProjectStorageOrNull == null)
                throw new InvalidOperationException("Project must be open for seek.");
            ShownFramesManagerOrNull.SeekToFrame(frameIndex, false);
        }

        public int GetSavedFrameCount(int rangeStart, int rangeEnd, int frameStep, bool computedFramesOnly)
        {
            var count = 0;
            // Computed-only filtering applies only when the range check also passes; otherwise
            // every stepped frame is counted.
            var onlyComputedFrames = computedFramesOnly & ProjectStorageOrNull.CheckRangeForComputedData(rangeStart, rangeEnd);
            // Visits rangeStart, rangeStart + frameStep and so on up to rangeEnd inclusive; for
            // example 0..10 with step 3 visits 0, 3, 6 and 9, giving 4. Expects a positive
            // frameStep.
            for (int i = rangeStart; i <= rangeEnd; i += frameStep)
            {
                if (!onlyComputedFrames || ProjectStorageOrNull.CheckMomentForComputedData(i))
                    count++;
            }
            return count;
        }

        #endregion Public methods
    }

    #endregion Class SaveVideoDialogPresenter
}
