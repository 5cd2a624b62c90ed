/*
 * Modal view yielding VibrographyParameters, exposing method, window, step and octave-band fields.
 */
namespace EvraRen.Presenter.Dialogs.Views
{
  using EvraRen.Presenter.Base;
  using EvraRen.Domain.DataTypes.Settings;


  /// <summary>
  /// View of 'VibrographySettings' modal dialog.
  /// </summary>
  public interface IVibrographySettingsView : IModalDialog<VibrographyParameters>
  {
    VibrographyComputationMethod Method { get; set; }
    VibrographyWindowFunctionType WindowType { get; set; }

    /// <summary>
    /// The vibrography presenter may find these values rejected by the parameters on close; it then
    /// warns and keeps the previous values.
    /// </summary>
    int DataStep { get; set; }
    int WindowSize { get; set; }

    double FirstBandFrequency { get; set; }
    double LastBandFrequency { get; set; }
    int OctaveFractionNumber { get; set; }
  }
}
