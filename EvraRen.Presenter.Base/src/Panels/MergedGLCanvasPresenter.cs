using System;
using System.Collections.Generic;
using System.Linq;
using EvraRen.Domain.Cameras;
using EvraRen.Domain.DataTypes.Settings;
using EvraRen.Domain.Repository;
using EvraRen.Domain.Workflow;
using EvraRen.Presenter.Base.Dialogs.Views;
using EvraRen.Presenter.Base.Panels.Views;
using EvraRen.Presenter.Base.Properties;
using EvraRen.Presenter.Base.Services;
using EvraRen.Utilities;
using EvraRen.Utilities.DomainTools;

namespace EvraRen.Presenter.Base.Panels
{
    /// <summary>
    /// Presenter of the merged canvas panel: one canvas showing the images of a scene group's
    /// cameras with the scene's reference or computed data. The subclasses decide which cameras
    /// are shown and which data are drawn (mono or stereo scene).
    /// </summary>
    public abstract class MergedGLCanvasPresenter : MasterViewProjectLifetimeAwarePresenter<IMergedGLCanvasPanelView>
    {
        /// <summary>
        /// Both settings objects are fetched once per presenter. Their PropertyChanged handlers are
        /// attached while a project is open.
        /// </summary>
        private readonly ComputationSettings _computationSettings = SettingsLocator.Instance.GetSettings<ComputationSettings>();
        private readonly PresentationSettings _presentationSettings = SettingsLocator.Instance.GetSettings<PresentationSettings>();

        protected MergedGLCanvasPresenter(ApplicationUiServices appServices, IMergedGLCanvasPanelView view)
            : base(appServices, view)
        {
        }

        protected ComputationSettings ComputationSettings
        {
            get { return _computationSettings; }
        }

        /// <summary>
        /// The storage of the scene group the panel shows; null while no project is open.
        /// </summary>
        protected ISceneStorage SceneStorage
        {
            get
            {
                ProjectStorage projectStorage = ProjectStorageOrNull;
                // The master view's scene group index selects the storage.
                return projectStorage == null ? null : projectStorage.SceneStorages[_masterView.Id.SceneGroupIndex];
            }
        }

        private ICameraStorage CameraStorage
        {
            // This needs an open project, because SceneStorage is null otherwise.
            get { return SceneStorage.CameraStorages[_masterView.Id.CamStorageIndex]; }
        }

        /// <summary>
        /// Indices (into the project's frame list) of the camera frames the canvas shows.
        /// </summary>
        protected abstract IReadOnlyList<int> GetCameraFrameIndices();

        public abstract bool SetCoordSystemShown(bool value);

        public abstract bool SetMetrologyToolShown(bool value);

        protected abstract void InitReferenceData();

        protected abstract void RefreshTemplates();

        protected abstract void ShowReferenceData();

        protected abstract void ShowDeformedData(int index);

        public void AdvanceFrame(int frameOffset)
        {
            ShownFramesManagerOrNull.AdvanceFrameIfPossible(frameOffset);
        }

        /// <summary>
        /// The dialog view is disposed whether or not it was confirmed.
        /// </summary>
        public void SaveVideoSequence()
        {
            // The save starts only when the dialog is confirmed.
            using (ISaveVideoDialogView view = _appUiServices.ViewFactory.CreateWindow<ISaveVideoDialogView>(_masterView.Id))
            {
                if (view.ShowModal() == EnhancedDialogResult.OK)
                {
                    TestManagerOrNull.SaveVideoSequence(view.ModalData, _masterView);
                }
            }
        }

        public void StopVideoSequence()
        {
            TestManagerOrNull.StopVideoSequence();
        }

        public bool UnlockReference()
        {
            // Unlocking clears the computed data, so it is refused while they are being written.
            if (TestManagerOrNull.LiveTestRunning || TestManagerOrNull.RecomputationRunning)
            {
                return false;
            }
            SystemSettings systemSettings = SettingsLocator.Instance.GetSettings<SystemSettings>();
            // The question can be suppressed by DoNotShowClearComputedDataDialog. A declined
            // question leaves the reference locked.
            if (!MessageReporter.ShowYesNoDialogIfNecessary(PresenterBaseStrings.clearComputedDataQuestion,
                                                            systemSettings.DebuggingParameters,
                                                            x => x.DoNotShowClearComputedDataDialog))
            {
                return false;
            }
            ProjectStorageOrNull.ClearAllData(false, false);   // this will unlock reference
            MessageReporter.ReportInfoSilent(PresenterBaseStrings.referenceUnlockedInfo, true);
            return true;
        }

        public void SetFlipV(bool isFlipped)
        {
            // Each toggle writes its result back into the camera storage's UI parameters, which
            // OnProjectOpened restores into the view.
            CameraStorage.UIParameters = CameraStorage.UIParameters.FlipV(isFlipped);
        }

        public void SetFlipH(bool isFlipped)
        {
            CameraStorage.UIParameters = CameraStorage.UIParameters.FlipH(isFlipped);
        }

        public void SetRotateL(bool isRotated)
        {
            CameraStorage.UIParameters = CameraStorage.UIParameters.RotateL(isRotated);
        }

        public void SetRotateR(bool isRotated)
        {
            CameraStorage.UIParameters = CameraStorage.UIParameters.RotateR(isRotated);
        }

        public void SetLabelsHidden(bool areHidden)
        {
            CameraStorage.UIParameters = CameraStorage.UIParameters.ShowOrHideLabels(areHidden);
        }

        public void UncheckRefDataModifiers()
        {
            TestManagerOrNull.UncheckRefDataModifiersForAllScenes();
        }

        /// <summary>
        /// Draws the reference data with the current template sizes; the caller checks that the
        /// reference is not locked.
        /// </summary>
        protected void ShowReferenceDataWithTemplatesAndRefreshCanvasOnUiThread()
        {
            _masterView.RunOnUiThread(() => {
                ShowReferenceData();
                RefreshTemplates();
                _masterView.RefreshCanvas();
            });
        }

        protected override void OnProjectOpened()
        {
            // View setup is queued on the UI thread. The subscriptions below are made on the
            // calling thread and may come before it runs.
            _masterView.RunOnUiThread(() => {
                _masterView.ArePrimitivesAdded = false;
                _masterView.IsReferenceFrameLocked = ProjectStorageOrNull.ReferenceDataLocked;
                _masterView.IsCoordinateSystemBtnEnabled = true;
                InitReferenceData();
                _masterView.RestoreCameraParameters(CameraStorage.UIParameters);
                _masterView.SetVideoSavingEnabled(true);
                _masterView.SetVectorMultiplier(_presentationSettings.PostProcessingParameters.VectorMultiplier, false);
                RefreshColorScale(false);
            });

            // The master view becomes the only image provider for the canvas; OnProjectClosing
            // passes null to clear it.
            TestManagerOrNull.SetCanvasImageProviders(new[] { _masterView });
            ShownFramesManagerOrNull.ShownFrames += ShownFramesManager_ShownFrames;
            ProjectStorageOrNull.DataCleared += ProjectStorage_DataCleared;
            SceneStorage.ReferenceDataChanged += SceneStorage_ReferenceDataChanged;
            _presentationSettings.PropertyChanged += PresentationSettings_PropertyChanged;
            _computationSettings.PropertyChanged += ComputationSettings_PropertyChanged;

            // A locked reference is not redrawn here; the shown frames handler draws the deformed
            // data instead.
            if (!ProjectStorageOrNull.ReferenceDataLocked)
            {
                ShowReferenceDataWithTemplatesAndRefreshCanvasOnUiThread();
            }
        }

        protected override void OnProjectClosing()
        {
            // Handlers are detached in reverse order of OnProjectOpened, while the project
            // storages are still reachable.
            _presentationSettings.PropertyChanged -= PresentationSettings_PropertyChanged;
            _computationSettings.PropertyChanged -= ComputationSettings_PropertyChanged;
            SceneStorage.ReferenceDataChanged -= SceneStorage_ReferenceDataChanged;
            ProjectStorageOrNull.DataCleared -= ProjectStorage_DataCleared;
            ShownFramesManagerOrNull.ShownFrames -= ShownFramesManager_ShownFrames;
            TestManagerOrNull.SetCanvasImageProviders(null);
        }

        protected override void OnTestStateChanged(object sender, TestStateEventArgs e)
        {
            base.OnTestStateChanged(sender, e);
            switch (e.TestState)
            {
                // A running live test feeds the canvas: no editing, no video.
                case DomainTestState.TestStarting:
                case DomainTestState.TestResuming:
                    _masterView.RunOnUiThread(() => SetToolsEnabled(false));
                    break;
                case DomainTestState.TestStopped:
                case DomainTestState.RecomputeStopped:
                    // The lock flag is read again when a run ends, because the view's copy is not
                    // updated during the run.
                    _masterView.RunOnUiThread(() => {
                        SetToolsEnabled(true);
                        _masterView.IsReferenceFrameLocked = ProjectStorageOrNull.ReferenceDataLocked;
                    });
                    break;
            }
        }

        private void SetToolsEnabled(bool enabled)
        {
            _masterView.SetMetrologyToolEnabled(enabled);
            _masterView.SetVideoSavingEnabled(enabled);
            _masterView.OverlayInteractivityEnabled = enabled;
        }

        protected override void OnApplicationStateChanging(UiTestManager.WorkflowState state)
        {
            base.OnApplicationStateChanging(state);
            switch (state)
            {
                case UiTestManager.WorkflowState.PlayerStarting:
                    _masterView.RunOnUiThread(() => _masterView.SetVideoSavingEnabled(false));
                    break;
                case UiTestManager.WorkflowState.PlayerStopped:
                    _masterView.RunOnUiThread(() => _masterView.SetVideoSavingEnabled(true));
                    break;
                case UiTestManager.WorkflowState.SaveVideoStarting:
                    _masterView.RunOnUiThread(() => _masterView.SetStopVideoVisible(true));
                    break;
                case UiTestManager.WorkflowState.SaveVideoStopped:
                    _masterView.RunOnUiThread(() => _masterView.SetStopVideoVisible(false));
                    break;
            }
        }

        protected virtual void PresentationSettings_PropertyChanged(object sender, PresentationSettingPropertyName name)
        {
            switch (name)
            {
                case PresentationSettingPropertyName.ColorScaleParameters:
                    _masterView.RunOnUiThread(() => RefreshColorScale(true));
                    break;
                case PresentationSettingPropertyName.PostProcessingParameters:
                    _masterView.RunOnUiThread(() => _masterView.SetVectorMultiplier(
                        _presentationSettings.PostProcessingParameters.VectorMultiplier, ProjectStorageOrNull.ReferenceDataLocked));
                    break;
            }
        }

        private void RefreshColorScale(bool refreshCanvas)
        {
            var colorScaleParams = _presentationSettings.ColorScaleParameters;
            // LevelCount and HueRange come from the presentation settings; the 0.5 is passed
            // unchanged.
            _masterView.SetColorScheme(CommonUtils.GetSimpleColorScheme(colorScaleParams.LevelCount, 0.5, colorScaleParams.HueRange), refreshCanvas);
        }

        private void ComputationSettings_PropertyChanged(object sender, ComputationSettingPropertyName name)
        {
            // Template sizes are drawn only with the editable reference shown.
            if (name <= ComputationSettingPropertyName.WidthMeasurementParameters &&
                ShownFramesManagerOrNull.FrameIndexOrNegative == ProjectStorageOrNull.ReferenceFrameIndexOrNegative &&
                !ProjectStorageOrNull.ReferenceDataLocked)
            {
                _masterView.RunOnUiThread(() => {
                    RefreshTemplates();
                    _masterView.RefreshCanvas();
                });
            }
        }

        private void ProjectStorage_DataCleared(object sender, EventArgs e)
        {
            // Clears during recomputation are ignored. During a live test the scale and lock flag
            // are reset, but the reference is not redrawn.
            if (TestManagerOrNull.RecomputationRunning)
            {
                return;
            }
            _masterView.RunOnUiThread(() => {
                _masterView.ResetScaleRange();
                _masterView.IsReferenceFrameLocked = false;
            });
            if (!TestManagerOrNull.LiveTestRunning)
            {
                ShowReferenceDataWithTemplatesAndRefreshCanvasOnUiThread();
            }
        }

        private void SceneStorage_ReferenceDataChanged(object sender, EvraRen.Domain.DataTypes.TrackedData.ReferenceTrackedDataChangedEventArgs e)
        {
            int momentIndex = ShownFramesManagerOrNull.FrameIndexOrNegative;
            // With no frame shown (-1) or the reference frame shown, an unlocked reference is
            // redrawn. A locked one falls through to the deformed data.
            if (momentIndex < 0 || momentIndex == ProjectStorageOrNull.ReferenceFrameIndexOrNegative)
            {
                if (!ProjectStorageOrNull.ReferenceDataLocked)
                {
                    ShowReferenceDataWithTemplatesAndRefreshCanvasOnUiThread();
                    return;
                }
            }
            // Only frames with a slot in ComputedData are redrawn as deformed.
            if (0 <= momentIndex && momentIndex < SceneStorage.ComputedData.Count)
            {
                _masterView.RunOnUiThread(() => {
                    ShowDeformedData(momentIndex);
                    _masterView.RefreshCanvas();
                });
            }
        }

        // Thread: UI (the shown frames manager raises it on the heart beat)
        private void ShownFramesManager_ShownFrames(object sender, ShownFramesEventArgs e)
        {
            if (e.EventType == ShownFramesEventType.None || !IsProjectOpen)
            {
                return;
            }
            IReadOnlyList<int> frameIndices = GetCameraFrameIndices();
            // Frame ids past e.Frames.Count map to null, so that camera gets no image.
            CameraFrameData[] frames = frameIndices.Select(id => id < e.Frames.Count ? e.Frames[id].GetValueOrNull() : null).ToArray();
            // A running camera with no new frame keeps the last image rather than blanking the canvas.
            if (e.EventType != ShownFramesEventType.FrameDataComputed || frames.Any(frame => frame != null))
            {
                _masterView.SetCameraFrameData(frames);
            }

            int momentIndex = e.FrameIndexOrNegative;
            // With no frame shown, momentIndex is -1, so hasData is false and the reference branch
            // runs.
            bool hasData = 0 <= momentIndex && momentIndex < SceneStorage.ComputedData.Count && SceneStorage.ComputedData[momentIndex] != null;
            // && binds before ||: the reference is chosen at an unlocked reference frame or when
            // the frame has no data. With a locked reference and no data, nothing is redrawn
            // except the refresh.
            if (momentIndex == ProjectStorageOrNull.ReferenceFrameIndexOrNegative && !ProjectStorageOrNull.ReferenceDataLocked || !hasData)
            {
                if (!ProjectStorageOrNull.ReferenceDataLocked)
                {
                    ShowReferenceData();
                    RefreshTemplates();
                }
            }
            else
            {
                ShowDeformedData(momentIndex);
            }
            _masterView.RefreshCanvas();
        }
    }
}
