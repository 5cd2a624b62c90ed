/*
 * Edits vibrography parameters in a modal dialog. On window open the stored presentation settings
 * are copied into the view. On close a clone is filled from the view. Data step and window size
 * are applied in separate try blocks, so a rejected value only raises a warning and keeps the
 * clone's previous value. The band frequencies and octave fraction are then copied, and the clone
 * becomes the view's ModalData.
 */
using System;

using log4net;

using EvraRen.Presenter.Base;
using EvraRen.Utilities.DomainTools;
using EvraRen.Domain.DataTypes.Settings;
using EvraRen.Presenter.Panels.Views;
using EvraRen.Presenter.Dialogs.Views;
using EvraRen.Presenter.Properties;

namespace EvraRen.Presenter.Dialogs
{
  /// <summary>
  /// Presenter of 'VibrographySettings' modal dialog.
  /// </summary>
  public class VibrographySettingsPresenter : MasterViewProjectLifetimeAwarePresenter<IVibrographySettingsView>
  {
    /// <summary>
    /// Fetched once when the presenter is created.
    /// </summary>
    private readonly PresentationSettings _presentationSettings = SettingsLocator.Instance.GetSettings<PresentationSettings>();

    protected VibrographySettingsPresenter(ApplicationUiServices appServices, IVibrographySettingsView view)
      : base(appServices, view) { }

    protected override void OnWindowOpen()
    {
      base.OnWindowOpen();

      _masterView.Method = _presentationSettings.VibrographyParameters.Method;
      _masterView.WindowType = _presentationSettings.VibrographyParameters.WindowType;
      _masterView.DataStep = _presentationSettings.VibrographyParameters.DataStep;
      _masterView.WindowSize = _presentationSettings.VibrographyParameters.WindowSize;
      _masterView.LastBandFrequency = _presentationSettings.VibrographyParameters.OctaveAnalysisParameters.MaxAllowedCenter;
      _masterView.FirstBandFrequency = _presentationSettings.VibrographyParameters.OctaveAnalysisParameters.FirstNominalCenter;
      _masterView.OctaveFractionNumber = _presentationSettings.VibrographyParameters.OctaveAnalysisParameters.OctaveFraction;
    }

    protected override void OnWindowClose()
    {
      // Edits go to a clone, so the stored settings stay as they were.
      VibrographyParameters modalData = (VibrographyParameters)_presentationSettings.VibrographyParameters.Clone();
      modalData.Method = _masterView.Method;
      modalData.WindowType = _masterView.WindowType;
      try
      {
        // If the setter throws, the clone keeps its old DataStep and the remaining fields are
        // still applied.
        modalData.DataStep = _masterView.DataStep;
      }
      catch (Exception)
      {
        // The warning shows the rejected value followed by a space and the fixed text.
        MessageReporter.ReportWarning(_masterView.DataStep + " " + PresenterStrings.dataStepInvalidWarning, false);
      }

      try
      {
        modalData.WindowSize = _masterView.WindowSize;
      }
      catch (Exception)
      {
        MessageReporter.ReportWarning(_masterView.WindowSize + " " + PresenterStrings.windowSizeInvalidWarning, false);
      }

      // The assignment order depends on the old first centre. Example: stored first 100 and max
      // 200, new first 10 and last 50; since 100 > 50, first becomes 10 while max is still 200,
      // then max becomes 50. With stored first 20 and new first 80, last 200, max is set first. If
      // the stored pair and the new pair each keep first at or below max, every intermediate pair
      // does too.
      if (modalData.OctaveAnalysisParameters.FirstNominalCenter > _masterView.LastBandFrequency)
      {
        modalData.OctaveAnalysisParameters.FirstNominalCenter = _masterView.FirstBandFrequency;
        modalData.OctaveAnalysisParameters.MaxAllowedCenter = _masterView.LastBandFrequency;
      }
      else
      {
        modalData.OctaveAnalysisParameters.MaxAllowedCenter = _masterView.LastBandFrequency;
        modalData.OctaveAnalysisParameters.FirstNominalCenter = _masterView.FirstBandFrequency;
      }
      modalData.OctaveAnalysisParameters.OctaveFraction = _masterView.OctaveFractionNumber;

      _masterView.ModalData = modalData;
      base.OnWindowClose();
    }

    protected override void OnProjectOpened()
    { }

    protected override void OnProjectClosing()
    { }
  }
}
