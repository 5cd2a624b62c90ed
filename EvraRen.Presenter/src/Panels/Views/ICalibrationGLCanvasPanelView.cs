/*
 * Panel view for the calibration canvas. It shows camera frames, places markers by id and
 * position, and holds pixel-space reference data.
 */
using System.Drawing;

using EvraRen.Presenter.Base;
using EvraRen.Domain.Cameras;
using EvraRen.Domain.DataTypes.Settings;
using EvraRen.Domain.DataTypes.TrackedData;
using EvraRen.Presenter.Services;


namespace EvraRen.Presenter.Panels.Views
{
    /// <summary>
    /// View of 'CalibrationGLCanvas' panel.
    /// </summary>
    public interface ICalibrationGLCanvasPanelView : IPanelView
  {
    bool AddMarkerByClickActive { get; set; }
    ReferenceTrackedData ReferenceDataPx { get; set; }
    void DisplayImage(CameraFrameData cameraFrameData);
    /// <summary>
    /// Markers are keyed by an integer id and placed at a floating-point pixel position.
    /// </summary>
    void AddMarker(int markerId, PointF markerPos);
    void UpdateMarkers();
    void ClearAll();
    void SetTemplateSize(Size size);
  }
}
