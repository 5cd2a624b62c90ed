/*
 * Modal view yielding MarkerDetectionParameters, with line and edge options exposed separately and
 * counts typed as int.
 */
namespace EvraRen.Presenter.Dialogs.Views
{
  using EvraRen.Domain.Computation;
  using EvraRen.Domain.Computation.Trackers;
  using EvraRen.Domain.DataTypes.Settings;
  using EvraRen.Presenter.Base;

  /// <summary>
  /// View of 'MarkerDetector' modal dialog.
  /// </summary>
  public interface IMarkerDetectorView : IModalDialog<MarkerDetectionParameters>
  {
    MarkerDetectorType MarkerType { get; set; }
    AutoPairingType AutoPair { get; set; }

    /// <summary>
    /// The marker detector presenter reads the line values only for a Line detector, and the edge
    /// values only for an Edge detector.
    /// </summary>
    Direction LineDirection { get; set; }
    int LineCount { get; set; }

    Direction EdgeDirection { get; set; }
    int EdgeBeforeCount { get; set; }
    int EdgeAfterCount { get; set; }
  }
}
