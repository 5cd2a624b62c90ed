using EvraRen.Presenter.Base;
using EvraRen.Domain.Computation.Computers;

namespace EvraRen.Presenter.Panels.Views
{
  /// <summary>
  /// View of 'ExtensometerCalibration' panel.
  /// </summary>
  public interface IExtensometerCalibrationView : IPanelView
  {
    /// <summary>
    /// Gets displacement of calibration points measured from point clouds.
    /// </summary>
    double?[] MeasuredDisplacements { get; }

    /// <summary>
    /// Gets selected calibration axis.
    /// </summary>
    MeasurementCalibrationAxis CalibrationAxis { get; }

    /// <summary>
    /// Enables saving of the calibration.
    /// </summary>
    void EnableCalibrationSaving();

    void ReinitSceneComboBox(int sceneCount);
    /// <summary>
    /// The Z axis is offered only when zAxisAvailable is true.
    /// </summary>
    void ResetAxisComboBox(bool zAxisAvailable, int selectedAxisIndex);
    void AddCalibrationData(MeasuredDisplacementInfo measuredDisplacementInfo);
    /// <summary>
    /// Replaces the shown calibration rows with the given data.
    /// </summary>
    void SetCalibrationData(MeasuredDisplacementInfo[] measuredDisplacementInfos, double?[] calibrationDisplacements);
    void ClearCalibrationData();
    /// <summary>
    /// Selects the row only when the index exists.
    /// </summary>
    void SelectCalibrationDataIfAble(int rowIndex);
  }
}
