/*
 * Drives the group-operations panel for one camera's reference tracked data. On open it caches the
 * computation settings and the camera's reference data and mirrors the probe-pairing flag into the
 * view, and it detaches on close. The public methods check preconditions, warn or ask through
 * MessageReporter, then delegate to the reference data's grouping modifier, its removal methods or
 * the settings. SpecifyProbeCoordinates collects 3D coordinates for the first camera's point
 * probes and passes the valid ones to Define3DCoordinateSystem, which defines the stereo
 * coordinate system from them and both cameras' matching probe positions. It then removes those
 * probes, and a previous custom-point system is defined again if no new one results.
 */
using System;
using System.Linq;

using EvraRen.Domain.DataTypes.Primitives;
using EvraRen.Domain.DataTypes.Settings;
using EvraRen.Domain.DataTypes.TrackedData;
using EvraRen.Presenter.Base;
using EvraRen.Presenter.Base.Services;
using EvraRen.Presenter.Dialogs.Views;
using EvraRen.Presenter.Panels.Views;
using EvraRen.Presenter.Properties;
using EvraRen.Utilities.DomainTools;
using EvraRen.Domain.Repository.Scenes;
using EvraRen.Domain.Cameras;
using EvraRen.Domain.Computation;
using EvraRen.Domain.Workflow.HwDevices;
using EvraRen.Domain.Utilities.MovementKinematics;
using EvraRen.Domain.DataTypes.Cameras;
using EvraRen.Domain.HwDevices;
using EvraRen.Domain.Testers;

namespace EvraRen.Presenter.Panels
{
  /// <summary>
  /// This defines a presenter for the group operations panel.
  /// </summary>
  public class GroupOperationsPanelPresenter : CameraSingleViewSceneProjectPresenter<IGroupOperationsPanelView>
  {
    private readonly IViewFactory _viewFactory;
    private ComputationSettings _computationSettings = null;
    /// <summary>
    /// Taken from the camera storage on open and nulled on close, so the public members that use it
    /// require an open window.
    /// </summary>
    private ReferenceTrackedData _refDataPx = null;

    protected GroupOperationsPanelPresenter(ApplicationUiServices appServices, IGroupOperationsPanelView view)
      : base(appServices, view)
    {
      _viewFactory = appServices.ViewFactory;
    }


    //Overridden methods of the base class
    protected override void OnWindowOpen()
    {
      base.OnWindowOpen();

      _computationSettings = SettingsLocator.Instance.GetSettings<ComputationSettings>(); //set this once to avoid repeated return by value
      _refDataPx = _cameraStorage.ReferenceData;
      _refDataPx.PropertyChanged += RefDataPx_PropertyChanged;

      View.SetPairingActiveInUI(_refDataPx.IsProbePairingActive);
    }


    protected override void OnWindowClose()
    {
      _computationSettings = null;
      _refDataPx.PropertyChanged -= RefDataPx_PropertyChanged;
      _refDataPx = null;

      base.OnWindowClose();
    }


    //Private helper methods of the class
    private void Define3DCoordinateSystem(NameCoordinatesPair[] validCoordinateData)
    {
      //- if 3D coordinates defined, build coordinate system
      if (validCoordinateData.Length < 4)
      {
        // Fewer than four points only warns and changes nothing.
        MessageReporter.ReportWarning(Properties.PresenterStrings.notEnoughDataWarning);
        return;
      }

      // The coordinate data and both cameras' probes are filtered to the same names and sorted by
      // name, so index i refers to one probe in all four arrays. For example, the inputs B and A
      // both become A, B. This lines up only when each name has exactly one probe in each camera.
      var sortedProbeData = validCoordinateData.OrderBy(item => item.Name);
      var cameraOneProbes = _sceneStorage.CameraStorages[0].ReferenceData.GetPointProbes().
        Where(item => validCoordinateData.Any(data => data.Name == item.Name)).OrderBy(item => item.Name).ToArray();
      var cameraTwoProbes = _sceneStorage.CameraStorages[1].ReferenceData.GetPointProbes().
        Where(item => validCoordinateData.Any(data => data.Name == item.Name)).OrderBy(item => item.Name).ToArray();

      ((StereoSceneStorage)_sceneStorage).DefineCoordinateSystemByPoints(sortedProbeData.Select(item => item.Name).ToArray(),
        sortedProbeData.Select(item => item.Coordinates).ToArray(),
        cameraOneProbes.Select(item => item.Position).ToArray(),
        cameraTwoProbes.Select(item => item.Position).ToArray());

      // The used probes are removed by name lookup from this panel's camera reference data after
      // the system is defined.
      foreach (var item in validCoordinateData)
      {
        int index = _cameraStorage.ReferenceData.GetPrimitiveIndexFromName(PrimitiveType.PointProbe, item.Name);
        _cameraStorage.ReferenceData.RemovePrimitive(PrimitiveType.PointProbe, index);
      }
    }

    //Event handler methods and helper methods of the class
    private void RefDataPx_PropertyChanged(object sender, ReferenceTrackedDataPropertyName name)
    {
      if (name == ReferenceTrackedDataPropertyName.ProbePairingActive)
      {
        // Reads the current flag from the reference data rather than from the event.
        View.SetPairingActiveInUI(_refDataPx.IsProbePairingActive);
      }
    }


    //Public properties and members of the class
    public bool IsCanvasEmpty
    {
      // Mirrors the emptiness of the cached reference data.
      get { return _refDataPx.IsEmpty; }
    }


    public void SetPairingActive(bool value)
    {
      _refDataPx.IsProbePairingActive = value;
    }


    public bool LineProbeLicenseLimitExceed()
    {
      // Reports whether adding one more line probe would exceed the licensing limits, warning when
      // it would; the caller decides whether to add it.
      bool exceedingLineProbeLimit = _refDataPx.WillAddingAPrimitiveExceedLicensingLimits(PrimitiveType.LineProbe);
      if (exceedingLineProbeLimit)
      {
        MessageReporter.ReportWarning(PresenterStrings.licensePolicyWarning, false);
      }
      return exceedingLineProbeLimit;
    }


    public void GroupAllPointProbesAsAverage()
    {
      // A false return from the grouping is reported as a warning and nothing else happens.
      if (!_refDataPx.GroupingModifier.GroupProbesToPointGroup())
      {
        MessageReporter.ReportWarning(PresenterStrings.failedToGroupProbesWarning, false); 
      }
    }


    public void GroupAllPointProbesAsArea(PrimitiveType areaType)
    {
      var probes = _refDataPx.GetPointProbes();
      var area = _refDataPx.FindPrimitiveByTypeIndex(areaType, -1) as ReferencePolygonalArea;
      // With fewer than three probes, grouping proceeds only if an area with user-defined grid
      // points exists. For example, two probes and no area gives a warning.
      if (probes.Length < 3)
      {//- no fresh probes defined, see if user-defined grid points exist
        if ((area == null) || (!area.UserDefinedGridPoints))
        {
          MessageReporter.ReportWarning(PresenterStrings.failedToGroupProbesWarning, false);
          return;
        }
      }

      if ((area != null) && (!area.UserDefinedGridPoints))
      {//- existing area is not user defined, so warn about overwrite
        // Answering No cancels; with no existing area the question is skipped.
        if (MessageReporter.AskYesNoQuestion(PresenterStrings.clearAreaQuestion, false).Result == EnhancedDialogResult.No)
        {
          return;
        }
      }
      _refDataPx.GroupingModifier.GroupProbesToArea(areaType);
    }


    public void DetectMarkers()
    {
      // Detection runs through the blocking reporter, and the detected count is reported with the
      // scene group index.
      MessageReporter.RunBlockingWithReporting(
        () =>
        {
          int detectedMarkerCount = _refDataPx.GroupingModifier.DetectMarkers();
          MessageReporter.ReportInfoSilent(string.Format(PresenterStrings.markersDetectedInfo, detectedMarkerCount, View.Id.SceneGroupIndex));
        });
    }


    public void ModifyDetectionSettings()
    {
      using (IMarkerDetectorView view = _viewFactory.CreateWindow<IMarkerDetectorView>(View.Id))
      {
        if (view.ShowModal() == EnhancedDialogResult.OK)
        {
          // Settings change and are committed only when the dialog returns OK.
          _computationSettings.MarkerDetectionParameters = view.ModalData;
          SettingsLocator.Instance.CommitChangesInSettings<ComputationSettings>();
        }
      }
    }


    public void SpecifyProbeCoordinates()
    {
      StereoSceneStorage stereoSceneStorage = _sceneStorage as StereoSceneStorage;
      // Only stereo scenes have a coordinate system to define, so any other scene throws.
      if (stereoSceneStorage == null) { throw new InvalidOperationException("This functionality is only available in stereo!"); }

      if (stereoSceneStorage.CameraCalibration == null)
      {
        MessageReporter.ReportWarning(PresenterStrings.stereoCalibrationMissingWarning);
        return;
      }
      var coordSystem = stereoSceneStorage.CoordinateSystem.Value;
      var oldCustomPoints = coordSystem.CustomPoints;
      // A custom-point system is disabled before the dialog, and its points are kept from the line
      // above so they can be restored afterwards.
      if (coordSystem.IsDefinedByCustomPoints)
      {
        coordSystem.IsEnabled = false;
      }

      var pointProbes = _sceneStorage.CameraStorages[0].ReferenceData.GetPointProbes();
      // Fewer than four point probes returns before the dialog opens.
      if (pointProbes.Length < 4)
      {
        MessageReporter.ReportWarning(PresenterStrings.pointProbesMissingWarning);
        return;
      }

      using (IProbeCoordinatesView view = _viewFactory.CreateWindow<IProbeCoordinatesView>(View.Id))
      {
        string[] probeNames = pointProbes.Select(p => p.Name).ToArray();
        view.AddPointProbes(probeNames);

        if (view.ShowModal() == EnhancedDialogResult.OK)
        {
          //- view returns a name-coordinate dictionary, which also contains invalid and non-needed data
          NameCoordinatesPair[] validCoordinateData = view.GetCoordinateData().Where(
            item => probeNames.Any(name => name == item.Name) && item.Coordinates.IsValid).ToArray();

          // Only entries whose names are in the probe list and whose coordinates are valid are
          // passed on.
          Define3DCoordinateSystem(validCoordinateData);
        }

        // A cancelled dialog or too few coordinates defines no new system, so the disabled one is
        // defined again from its own points.
        if (oldCustomPoints != null && !coordSystem.IsDefinedByCustomPoints)
        {
          // Names are paired by index with the stored millimetre points. Define3DCoordinateSystem
          // again warns if there are fewer than four and removes probes with these names from this
          // camera's data.
          Define3DCoordinateSystem(oldCustomPoints.Names.Select((name, i) => new NameCoordinatesPair(name, oldCustomPoints.PointsMm[i])).ToArray());
        }
      }
    }


    public void ClearAllPrimitives()
    {
      // Whether the confirmation appears depends on the DoNotShowClearAllDialog debugging setting;
      // an empty canvas returns before any question.
      SystemSettings appSettings = SettingsLocator.Instance.GetSettings<SystemSettings>();//no persisting
      //nothing to clear if empty, otherwise warn user
      if (_refDataPx.IsEmpty || !MessageReporter.ShowYesNoDialogIfNecessary(PresenterStrings.clearAllQuestion, appSettings.DebuggingParameters, x => x.DoNotShowClearAllDialog))
        return;//nothing to clear or reset cancelled by user, return

      //clear ui data
      _refDataPx.RemoveEverything();
    }
  }
}
