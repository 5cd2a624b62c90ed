/*
 * View contract for the camera panel. Camera properties are passed in one struct, and control
 * enabling is driven by feature and state flags.
 */
using System.Drawing;

using EvraRen.Presenter.Base;
using EvraRen.Domain.Cameras;



namespace EvraRen.Presenter.Panels.Views
{
  /// <summary>
  /// A struct passed by value, so reassigning its fields after SetCameraProperties does not alter
  /// the argument already handed over.
  /// </summary>
  public struct CameraPropertiesDTO
  {
    public DecimalValueAndRange ShutterMs;
    public DecimalValueAndRange GainISO;
    public DecimalValueAndRange FPS;
    public DecimalValueAndRangeItems HighSNR;
    public Rectangle AOI;
    public Size MaxSize;
    public bool IsHighSpeed;
  }

  /// <summary>
  /// View of 'Camera' panel.
  /// </summary>
  public interface ICameraPanelView : IPanelView
  {
    bool RunCameraButtonChecked { get; set; }
    bool AoiSelectionActiveButtonChecked { get; set; }
    Size AoiFrameSize { get; set; }

    void SetCameraProperties(CameraPropertiesDTO props);
    /// <summary>
    /// Enabling depends on supported features, on whether the camera and recording are running, and
    /// on auto shutter and AOI size and position support.
    /// </summary>
    void EnableDisableCameraControls(CameraSupportedFeature currentFeatures, bool cameraRunning, bool isRecordingRunning,
      bool autoShutterEnabled, bool aoiSizeSupported, bool aoiPositionSupported);
    void EnableTurningLightsOnOff(bool enabled);
  }
}
