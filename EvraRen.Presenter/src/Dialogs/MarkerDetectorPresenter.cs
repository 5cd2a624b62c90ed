/*
 * Edits marker detection settings in a modal dialog. On window open it copies the stored
 * parameters into the view, casting orientations to the view's Direction type and the unsigned
 * edge counts to int. On close it clones the stored parameters and overwrites type and
 * auto-pairing. It copies line or edge options only for the selected detector type, then hands the
 * clone to the view as ModalData. The shared settings object is never modified here.
 */
using System;

using log4net;

using EvraRen.Presenter.Base;
using EvraRen.Domain.Cameras;
using EvraRen.Domain.Computation;
using EvraRen.Domain.Computation.Trackers;
using EvraRen.Domain.Workflow;
using EvraRen.Presenter.UiServices;
using EvraRen.Domain.DataTypes.Settings;
using EvraRen.Domain.DataTypes.Geometry;
using EvraRen.Presenter.Dialogs.Views;
using EvraRen.Utilities.DomainTools;


namespace EvraRen.Presenter.Dialogs
{
  /// <summary>
  /// Presenter of 'MarkerDetector' modal dialog.
  /// </summary>
  public class MarkerDetectorPresenter : CameraSingleViewSceneProjectPresenter<IMarkerDetectorView>
  {
    /// <summary>
    /// Fetched once when the presenter is created, so later replacement of the settings instance is
    /// not seen.
    /// </summary>
    private readonly ComputationSettings _computationSettings = SettingsLocator.Instance.GetSettings<ComputationSettings>();

    protected MarkerDetectorPresenter(ApplicationUiServices appServices, IMarkerDetectorView view)
      : base(appServices, view) { }


    protected override void OnWindowOpen()
    {
      base.OnWindowOpen();

      View.MarkerType = _computationSettings.MarkerDetectionParameters.Type;
      View.AutoPair = _computationSettings.MarkerDetectionParameters.AutoPair;
      // Casts between different enum types map by underlying numeric value, so Direction and
      // LocalizedOrientation must keep matching values.
      View.LineDirection = (Direction)_computationSettings.MarkerDetectionParameters.LineOptions.Direction;
      View.LineCount = _computationSettings.MarkerDetectionParameters.LineOptions.Count;

      View.EdgeDirection = (Direction)_computationSettings.MarkerDetectionParameters.EdgeOptions.Direction;
      View.EdgeBeforeCount = (int)_computationSettings.MarkerDetectionParameters.EdgeOptions.BeforeCenterCount;
      View.EdgeAfterCount = (int)_computationSettings.MarkerDetectionParameters.EdgeOptions.AfterCenterCount;
    }

    protected override void OnWindowClose()
    {
      // Working on a clone keeps the stored settings unchanged until the dialog result is used
      // elsewhere.
      MarkerDetectionParameters modalData = (MarkerDetectionParameters)_computationSettings.MarkerDetectionParameters.Clone();
      modalData.Type = View.MarkerType;
      modalData.AutoPair = View.AutoPair;

      // For a Line detector the edge options in the clone keep their stored values, and vice
      // versa. Any other type keeps both option sets unchanged.
      if (modalData.Type == MarkerDetectorType.Line)
      {
        modalData.LineOptions.Direction = (LocalizedOrientation)View.LineDirection;
        modalData.LineOptions.Count = View.LineCount;
      }
      else if (modalData.Type == MarkerDetectorType.Edge)
      {
        modalData.EdgeOptions.Direction = (LocalizedOrientation)View.EdgeDirection;
        modalData.EdgeOptions.BeforeCenterCount = (uint)View.EdgeBeforeCount;
        modalData.EdgeOptions.AfterCenterCount = (uint)View.EdgeAfterCount;
      }

      View.ModalData = modalData;
      base.OnWindowClose();
    }

  }
}
