/*
 * Panel view for the 3D graph. It takes stereo and texture data, color scale, vector multiplier
 * and origin display, and also provides its displayed canvas image.
 */
using EvraRen.Presenter.Base;
using EvraRen.Presenter.Base.DataTypes;
using EvraRen.Domain.Computation;
using EvraRen.Domain.Cameras;
using EvraRen.Domain.DataTypes.TrackedData;

namespace EvraRen.Presenter.Panels.Views
{
  /// <summary>
  /// View of 'Graph3D' panel.
  /// </summary>
  public interface IGraph3DPanelView : IPanelView, IDisplayedCanvasImageProvider
  {
    void SetVideoSavingEnabled(bool value);
    void SetStopVideoVisible(bool visible);
    void ClearEverything();
    /// <summary>
    /// The same call carries reference or current stereo data, distinguished by isReference.
    /// </summary>
    void UpdateStereoData(ReferenceTrackedData info, RealTrackedData data, bool isReference, bool refreshCanvas);
    void UpdateTextureData(ImageTrackedData imageData, CameraFrameData frame);
    void SetColorScheme(uint[] colorScale);
    void ResetScaleRange();
    void SetVectorMultiplier(float vectorMultiplier, bool refreshCanvas);
    void SetCoordinateSystemOriginShown(bool shown);
  }
}
