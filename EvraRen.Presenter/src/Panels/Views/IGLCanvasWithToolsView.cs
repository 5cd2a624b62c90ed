/*
 * Panel view for the main image canvas and its tools. It receives scene images, reference and
 * deformed tracked data, coordinate systems, AOI, caliper and distortion map settings. It also
 * reports the displayed image as an image provider. Pixel-space tracked data is paired with graph
 * data in millimetres.
 */
using System.Drawing;

using EvraRen.Presenter.Base;
using EvraRen.Presenter.Base.DataTypes;
using EvraRen.Domain.Computation;
using EvraRen.Domain.Cameras;
using EvraRen.Domain.DataTypes.Settings;
using EvraRen.Domain.DataTypes;
using EvraRen.Domain.DataTypes.Geometry;
using EvraRen.Domain.DataTypes.TrackedData;
using EvraRen.Domain.DataTypes.GraphData;



namespace EvraRen.Presenter.Panels.Views
{
  /// <summary>
  /// View of 'GLCanvasWithTools' panel.
  /// </summary>
  public interface IGLCanvasWithToolsView : IPanelView, IDisplayedCanvasImageProvider
  {
    /// <summary>
    /// Write-only, so the presenter cannot read these states back from the view.
    /// </summary>
    bool ArePrimitivesAdded { set; }
    bool OverlayInteractivityEnabled { set; }

    bool IsReferenceFrameLocked { get; set; }
    bool IsCoordinateSystemBtnEnabled { get; set; }
    bool IsCoordinateSystemBtnChecked { get; set; }

    void SetColorScheme(uint[] colorScale);
    void RestoreCameraParameters(CameraUIParameters cameraParams);
    /// <summary>
    /// Several setters take a refreshCanvas flag, separate from the RefreshCanvas method below.
    /// </summary>
    void SetAoiProperties(bool activeAoi, Rectangle aoi, bool centeredAoi, bool refreshCanvas);
    void SetStereoCameraCalibrated(bool value);
    void SetImageToolsEnabled(bool value);
    void SetVideoSavingEnabled(bool value);
    void SetStopVideoVisible(bool visible);
    void UpdateCoordinateSystem3DVisibilityAndInteractivity();
    void SetCoordinateSystem2D(CoordinateSystem2D coordinateSystem, bool refreshCanvas);
    void SetCoordinateSystem3D(CoordinateSystem3D coordinateSystem, bool refreshCanvas);
    void SetVectorMultiplier(float vectorMultiplier, bool refreshCanvas);
    void InitReferenceData(ReferenceTrackedData trackedDataPx);
    /// <summary>
    /// The map is a two-dimensional float array given with its minimum and maximum; showNotHide
    /// selects showing or hiding.
    /// </summary>
    void ShowOrHideDistortionsMap(bool showNotHide, float[,] map, double min, double max);
    void ResetScaleRange();
    void FinalizeProbeIfAny();
    void SetExtensometerCalibrationActive(bool active);
    /// <summary>
    /// Caliper end points come with found flags, and the length is null when not available.
    /// </summary>
    void SetCaliperParameters(bool visible, bool startPointFound, bool endPointFound,
        DoublePoint startPointPx, DoublePoint endPointPx, double? length);
    void HideCaliper();
    void RefreshCanvas();
    void SetTemplateSize(Size templateSize, Size widthTemplateSize);
    /// <summary>
    /// The frame is shown with a perspective transform; the motion removal system is optional and
    /// may be null.
    /// </summary>
    void DisplaySceneImage(CameraFrameData frame, PerspectiveTransformMatrix transform, DoubleCoordinateSystem? motionRemovalSystem);
    /// <summary>
    /// Reference data is paired with graph frame data, as is deformed data in the next method.
    /// </summary>
    void ShowReferenceTrackedData(ReferenceTrackedData trackedDataPx, GraphFrameData graphDataMm);
    void ShowDeformedTrackedData(ImageTrackedData trackedDataPx, GraphFrameData graphDataMm);
  }
}
