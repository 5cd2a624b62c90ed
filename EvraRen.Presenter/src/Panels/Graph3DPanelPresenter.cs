/*
 * Drives the 3D stereo graph panel. On window open it subscribes to capture requests, shown-frame
 * notifications, presentation settings, project clearing, reference-data changes and, for stereo
 * scenes, coordinate-system changes, and it pushes the initial vector multiplier, origin
 * visibility and color scheme to the view; window close removes the same subscriptions.
 * Shown-frame and reference-data notifications both go through UpdateData, which hands the
 * computed tracked data for one frame index, and optionally its texture, to the view. Test state,
 * workflow state and the first shown frame after opening toggle whether video saving is enabled.
 * The public methods forward color-scale, data-type and video requests to the first camera's
 * reference data or to the test manager.
 */
using System;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Windows.Forms;

using log4net;

using EvraRen.Domain.DataTypes.Geometry;
using EvraRen.Domain.DataTypes.GraphData;
using EvraRen.Domain.DataTypes.Primitives;
using EvraRen.Domain.DataTypes.Settings;
using EvraRen.Domain.DataTypes.TrackedData;
using EvraRen.Domain.Repository.Scenes;
using EvraRen.Domain.Workflow;
using EvraRen.Presenter.Base;
using EvraRen.Presenter.Base.DataTypes;
using EvraRen.Presenter.Base.Dialogs.Views;
using EvraRen.Presenter.Base.Services;
using EvraRen.Presenter.Panels.Views;
using EvraRen.Presenter.Properties;
using EvraRen.Utilities;
using EvraRen.Utilities.DomainTools;
using EvraRen.Domain.Computation;

namespace EvraRen.Presenter.Panels
{
  /// <summary>
  /// This defines a presenter for the 3D graph panel.
  /// </summary>
  public class Graph3DPanelPresenter : SingleViewSceneProjectPresenter<IGraph3DPanelView>
  {
    // static logger output for this class
    private static readonly ILog _log = LogManager.GetLogger(MethodInfo.GetCurrentMethod().DeclaringType);


    // data members of this class
    private readonly IViewFactory _viewFactory;
    /// <summary>
    /// Set on open when the project has locked reference data, so that video saving is enabled only
    /// once a seek or computed frame is actually shown; the shown-frames handler clears it either
    /// way.
    /// </summary>
    private bool _initContextMenuItems = false;
    private PresentationSettings _presentationSettings = null;
    /// <summary>
    /// The scene storage cast to StereoSceneStorage on open; it is null before the window opens and
    /// for non-stereo scenes, which the bounding box and coordinate-system code check.
    /// </summary>
    private StereoSceneStorage _stereoSceneStorage = null;


    //constructor of this class
    protected Graph3DPanelPresenter(ApplicationUiServices appServices, IGraph3DPanelView view)
      : base(appServices, view)
    {
      _viewFactory = appServices.ViewFactory;
    }


    //public members of the class
    /// <summary>
    /// This can be used to persist the selected bounding box.
    /// </summary>
    public DoubleRectangle StoredBoundingBox
    {
      // Without stereo storage the getter returns a default rectangle and the setter drops the
      // value, so a box set before open or in a non-stereo scene is not kept.
      get { return _stereoSceneStorage?.BoundingBox ?? default(DoubleRectangle); }
      set { if (_stereoSceneStorage != null) _stereoSceneStorage.BoundingBox = value; }
    }


    //overridden base class members
    protected override void OnWindowOpen()
    {
      base.OnWindowOpen();

      TestManager.CaptureRequested += TestManager_CaptureRequested;//listen to server capture requests
      ShownFramesManager.ShownFrames += ShownFramesManager_ShownFrames;
      // The settings are fetched once here and kept for the handlers and RefreshColorScale, so
      // RefreshColorScale must not run before this assignment.
      _presentationSettings = SettingsLocator.Instance.GetSettings<PresentationSettings>();
      _stereoSceneStorage = _sceneStorage as StereoSceneStorage;
      _presentationSettings.PropertyChanged += PresentationSettings_PropertyChanged;
      ProjectStorage.DataCleared += ProjectStorage_DataCleared;
      _sceneStorage.ReferenceDataChanged += SceneStorage_ReferenceDataChanged;

      // The open path passes false here, while the settings-change handler passes true for the
      // same multiplier.
      View.SetVectorMultiplier(_presentationSettings.PostProcessingParameters.VectorMultiplier, false);

      if (_stereoSceneStorage != null)
      {
        View.SetCoordinateSystemOriginShown(_stereoSceneStorage.CoordinateSystem.Value.IsEnabled);
        _stereoSceneStorage.CoordinateSystem.Value.PropertyChanged += CoordinateSystem_PropertyChanged;
      }

      // The same 0.5 alpha is used again when the color scale settings change.
      RefreshColorScale(0.5f);

      // Disable video saving when there is no locked reference data; otherwise enable it once frames are shown.
      if (ProjectStorage.IsEmpty || !ProjectStorage.ReferenceDataLocked)
      {
        View.SetVideoSavingEnabled(false);
      }
      else
      {
        // Enabling is deferred to ShownFramesManager_ShownFrames, which enables saving on the next
        // seek or computed frame and resets the flag.
        _initContextMenuItems = true;
      }
    }


    protected override void OnWindowClose()
    {
      // The view is cleared while the subscriptions are still in place; base cleanup runs last,
      // mirroring open where the base runs first.
      View.ClearEverything();
      _presentationSettings.PropertyChanged -= PresentationSettings_PropertyChanged;
      ProjectStorage.DataCleared -= ProjectStorage_DataCleared;
      _sceneStorage.ReferenceDataChanged -= SceneStorage_ReferenceDataChanged;
      // The coordinate-system handler was attached only for stereo scenes, so it is detached under
      // the same condition.
      if (_stereoSceneStorage?.CoordinateSystem != null)
      {
        _stereoSceneStorage.CoordinateSystem.Value.PropertyChanged -= CoordinateSystem_PropertyChanged;
      }

      TestManager.CaptureRequested -= TestManager_CaptureRequested;
      ShownFramesManager.ShownFrames -= ShownFramesManager_ShownFrames;

      base.OnWindowClose();
    }


    protected override void OnTestStateChanged(object sender, TestStateEventArgs e)
    {
      base.OnTestStateChanged(sender, e);

      // Starting or resuming a test disables video saving, while stopping, pausing or ending a
      // recompute enables it; other states leave it as it is.
      switch (e.TestState)
      {
        case Domain.Workflow.DomainTestState.TestStarting:
        case Domain.Workflow.DomainTestState.TestResuming:
          View.SetVideoSavingEnabled(false);
          break;

        case Domain.Workflow.DomainTestState.TestStopped:
        case Domain.Workflow.DomainTestState.RecomputeStopped:
        case Domain.Workflow.DomainTestState.TestPaused:
          View.SetVideoSavingEnabled(true);
          break;
      }
    }


    protected override void OnApplicationStateChanging(UiTestManager.WorkflowState state)
    {
      base.OnApplicationStateChanging(state);

      switch (state)
      {
        case UiTestManager.WorkflowState.PlayerStarting:
          View.SetVideoSavingEnabled(false);
          break;

        case UiTestManager.WorkflowState.PlayerStopped:
          View.SetVideoSavingEnabled(true);
          break;

        // Saving a video only toggles the stop control and leaves the saving-enabled state
        // untouched.
        case UiTestManager.WorkflowState.SaveVideoStarting:
          View.SetStopVideoVisible(true);
          break;

        case UiTestManager.WorkflowState.SaveVideoStopped:
          View.SetStopVideoVisible(false);
          break;
      }
    }


    /// <summary>
    /// Returns without touching the view when no computed data exists at dataIndex. The flag passed
    /// to UpdateStereoData is the inverse of updateTextureData, and the texture step runs only when
    /// texture data is requested. The reference-data path passes null frames and false, so only
    /// stereo data is refreshed.
    /// </summary>
    private void UpdateData(int dataIndex, System.Collections.Generic.IReadOnlyList<CountedRef<Domain.Cameras.CameraFrameData>> frames, bool updateTextureData)
    {
      RealTrackedData computedData = _sceneStorage.ComputedData[dataIndex];
      if (computedData == null)
      {
        return;
      }
      // Both callers pass an index of zero or more, so a negative reference index never marks the
      // frame as reference.
      bool isReference = ProjectStorage.ReferenceFrameIndexOrNegative == dataIndex;
      View.UpdateStereoData(_sceneStorage.CameraStorages[0].ReferenceData, computedData, isReference, !updateTextureData);

      if (updateTextureData)
      {
        // Frames are indexed by the frame index of the scene's first camera; when frames is null
        // the whole expression yields null.
        int frameIndex = ProjectStorage.FrameStorage.GetCameraFrameIndices(_sceneIndex)[0];
        View.UpdateTextureData(_sceneStorage.CameraStorages[0].ComputedImageData[dataIndex], frames?[frameIndex].GetValueOrNull());
      }
    }


    //public methods of the class
    public void RefreshColorScale(float alpha)
    {
      ColorScaleParameters parameters = _presentationSettings.ColorScaleParameters;
      // The scheme is built from the configured level count and hue range with the caller's alpha.
      View.SetColorScheme(CommonUtils.GetSimpleColorScheme(parameters.LevelCount, alpha, parameters.HueRange));
    }


    //public methods of the class
    public RangeF Get3DAreaMinScaleLength(GraphDataValueType selectedDataType)
    {
      return ScaleComputer.GetAreaMinScaleLengthStereo(selectedDataType);
    }


    public void SaveVideoSequence()
    {
      // The dialog is disposed after use, and saving starts only on OK, with its ModalData taken
      // as the SaveVideoInfo.
      using (ISaveVideoDialogView view = _viewFactory.CreateWindow<ISaveVideoDialogView>(View.Id))
      {
        if (view.ShowModal() == EnhancedDialogResult.OK)
        {
          TestManager.SaveVideoSequence((SaveVideoInfo)view.ModalData, View);
        }
      }
    }


    public void StopVideoSequence()
    {
      TestManager.StopVideoSequence();
    }


    public void ChangeAreaColorScale(Domain.DataTypes.GraphData.DataRangeType rangeType, RangeF range)
    {
      _stereoSceneStorage.CameraStorages[0].ReferenceData.ResultingGridModifier.ChangeColorScale(PrimitiveType.GridArea, rangeType, range);
    }


    public void ChangeAreaSelectedData(GraphDataValueType valueType)
    {
      _stereoSceneStorage.CameraStorages[0].ReferenceData.ResultingGridModifier.ChangeDisplayedDataType(PrimitiveType.GridArea, valueType);
    }


    //event handler methods of the class
    /// <summary>
    /// This is an event handler for SW API commands.
    /// - typically this allows for the client software to take a screencapture and save it. This is done on the presenter side
    ///   because it must be done on the StaMta
    /// </summary>
    private void TestManager_CaptureRequested(object sender, CaptureRequestedEventArgs e)
    {
      // Only requests for this panel's scene group with camera id 2 are handled; every other
      // request is ignored.
      if ((View.Id.SceneGroupIndex != e.SceneId) || (e.CameraId != 2))
      {
        return;
      }

      // A true flag saves the displayed image to the path, and a false flag starts a video
      // sequence save instead.
      if (e.ImageOrVideo)
      {
        //only save png when ImageOrVideo is true
        try
        {
          // A null image saves nothing. Only ExternalException is caught here, whereas the video
          // branch logs any exception.
          using (var image = View.AcquireDisplayedImage(true))
          {
            if (image != null)
            {
              image.Save(e.FilePath);
            }
          }
        }
        catch (ExternalException ex)
        {
          _log.Error("Failed to save image via API command!", ex);
        }
      }
      else
      {
        //seq save
        try
        {
          // The save info is built from the request path and project storage rather than from a
          // dialog.
          var saveVideoInfo = new SaveVideoInfo(e.FilePath, ProjectStorage);
          TestManager.SaveVideoSequence(saveVideoInfo, View);
        }
        catch (Exception ex)
        {
          _log.Error("Failed to save video via API command!", ex);
        }
      }
    }


    private void ShownFramesManager_ShownFrames(object sender, ShownFramesEventArgs e)
    {
      switch (e.EventType)
      {
        case ShownFramesEventType.SeekPerformed:
        case ShownFramesEventType.FrameDataComputed:
          if (ProjectStorage.IsEmpty)
          {
            // Clearing the flag here means an empty project also cancels the deferred enabling of
            // video saving.
            _initContextMenuItems = false;
            return;//This typically happens when the refresh scene thread is selecting a project from the project list.
          }

          //update shown frame
          int index = e.FrameIndexOrNegative >= 0 ? e.FrameIndexOrNegative : 0;
          // A negative frame index is shown as frame 0, so -1 displays frame 0 with its texture.
          UpdateData(index, e.Frames, true);
          if (_initContextMenuItems)
          {
            View.SetVideoSavingEnabled(true);
            _initContextMenuItems = false;
          }
          break;
      }
    }


    private void ProjectStorage_DataCleared(object sender, EventArgs e)
    {
      // While a recomputation runs, the view keeps its data; otherwise it is cleared.
      if (TestManager.RecomputationRunning)
      {//This is done to avoid losing UI data after the project has changed is saved using license-save-as.
        return;
      }

      View.ClearEverything();//This removes temporary point probes and grids
    }


    private void PresentationSettings_PropertyChanged(object sender, PresentationSettingPropertyName name)
    {
      switch (name)
      {
        case PresentationSettingPropertyName.ColorScaleParameters:
          RefreshColorScale(0.5f);
          break;

        case PresentationSettingPropertyName.PostProcessingParameters:
          View.SetVectorMultiplier(_presentationSettings.PostProcessingParameters.VectorMultiplier, true);
          break;
      }
    }


    private void CoordinateSystem_PropertyChanged(object sender, CoordSystem3DPropertyName name)
    {
      if (name == CoordSystem3DPropertyName.IsEnabled)
      {
        // The current IsEnabled value is read from storage instead of from the event.
        View.SetCoordinateSystemOriginShown(_stereoSceneStorage.CoordinateSystem.Value.IsEnabled);
      }
    }


    private void SceneStorage_ReferenceDataChanged(object sender, Domain.DataTypes.TrackedData.ReferenceTrackedDataChangedEventArgs e)
    {
      int index = ShownFramesManager.FrameIndexOrNegative;
      // Nothing is refreshed when no frame is shown (negative index) or for post-processing or
      // video frame moves; otherwise the shown frame's stereo data is updated without texture.
      if ((index >= 0) && (e.Reason != Domain.DataTypes.TrackedData.DataChangeReason.PostProcessingOrVideoFrameMove))
      {
        UpdateData(index, null, false);
      }
    }
  }
}
