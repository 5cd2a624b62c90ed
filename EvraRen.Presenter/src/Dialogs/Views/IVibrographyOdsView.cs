/*
 * Modal view showing operating deflection shape data at one frequency together with a camera
 * frame.
 */
using EvraRen.Presenter.Base;
using EvraRen.Domain.Cameras;
using EvraRen.Domain.DataTypes.Geometry;
using EvraRen.Domain.DataTypes.GraphData;

using SharedCvTypes;

namespace EvraRen.Presenter.Dialogs.Views
{
  /// <summary>
  /// View of 'VibrographyOds' modal dialog.
  /// </summary>
  public interface IVibrographyOdsView : IModalDialog
  {
    /// <summary>
    /// Grid points are passed twice, once as given and once on the frame. Triangles come as Vec3I
    /// values, and amplitudes may be null per point.
    /// </summary>
    void SetupDisplay(GraphDataValueType valueType, double frequencyHz, DoublePoint[] gridPoints,
      double?[] zeroFrequencyAmplitudes, double[][] values, Vec3I[] triangles,
      DoublePoint[] gridPointsOnFrame, CameraFrameData frame);
  }
}
