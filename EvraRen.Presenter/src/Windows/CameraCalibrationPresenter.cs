/*
 * Runs a camera calibration window for one scene. It builds one calibration group per calibration
 * unit, which is one camera for mono or stitched-mono scenes and one camera pair for stereo
 * scenes, and tracks which group is active. Grid images reach the active group's calibrator from
 * disk files or from live frames captured on request. The user can compute, load or save a
 * calibration. Applying writes the results into scene storage. CalibrationStructureInfo and its
 * subclasses turn the scene type and camera count into group counts, frame indices, filename
 * groups and frame file paths.
 */
using System;
using System.IO;
using System.Linq;
using EvraRen.Domain.Calibrations;
using EvraRen.Domain.DataTypes;
using EvraRen.Domain.DataTypes.Settings;
using EvraRen.Domain.DataTypes.TrackedData;
using EvraRen.Domain.Cameras;
using EvraRen.Domain.Computation;
using EvraRen.Domain.Repository.Scenes;
using EvraRen.Domain.Scenes.Cameras;
using EvraRen.Presenter.Base;
using EvraRen.Presenter.Base.Services;
using EvraRen.Presenter.Windows.Views;
using EvraRen.Utilities;
using EvraRen.Utilities.DomainTools;
using EvraRen.Presenter.Properties;
using System.Collections.Generic;

namespace EvraRen.Presenter.Windows
{
	/// <summary>
	/// Hooks onto frame, storage and camera events on open and unhooks them on close, so no handler
	/// fires after the window is gone.
	/// </summary>
	public class CameraCalibrationPresenter : SingleViewSceneProjectPresenter<ICameraCalibrationView>
	{
		/// <summary>
		/// Read once when the presenter is built. It supplies the remote key check and the flag
		/// that can suppress the apply dialog.
		/// </summary>
		private readonly SystemSettings _systemSettings =
			SettingsLocator.Instance.GetSettings<SystemSettings>();

		/// <summary>
		/// Set by a capture request and cleared by the first camera-frames event that follows it.
		/// While it is set, the UI-state flags keep new-calibration, apply and cancel disabled.
		/// </summary>
		private bool _captureRequested;
		/// <summary>
		/// Built when the window opens and set to null when it closes. Most public methods read it,
		/// so they rely on the window being open.
		/// </summary>
		private CalibrationStructureInfo _info;
		/// <summary>
		/// Holds every calibration group together with the active index. ActiveGroup and
		/// ActiveCalibrator read the item at that index, and the index is nullable after ResetAll.
		/// </summary>
		private DisposableArrayAdapter<LogicalCameraCalibrationGroup> _multiCalibrationGroup;

		#region Construction and cleanup.
		protected CameraCalibrationPresenter(
			ApplicationUiServices appServices,
			ICameraCalibrationView view)
			: base(appServices, view)
		{ }

		protected override void OnWindowOpen()
		{
			base.OnWindowOpen();
			// Starts with an empty group array so that the later ResetAll and
			// SetEnabledDisabledUiStates calls have something to read.
			_multiCalibrationGroup = new DisposableArrayAdapter<LogicalCameraCalibrationGroup>(null, new LogicalCameraCalibrationGroup[0]);
			ShownFramesManager.ShownFrames += ShownFramesManager_ShownFrames;

			// Must come before the title and the group creation, because both read
			// CalibrationCount from it.
			_info = CalibrationStructureInfo.Create(View.Id.SceneType, View.Id.CameraCount);
			View.Text = _info.GetWindowTitle(_sceneIndex);
			View.ReinitializeForNewSceneType(_info.CalibrationCount);

			_sceneStorage.ExtensometerCalibrationChanged += SceneStorage_ExtensometerCalibrationChanged;
			TestManager.StartAllCameras();
			if (SceneCameraOrNull != null)
				SceneCameraOrNull.PropertyChanged += SceneCamera_PropertyChanged;
			ResetAll();
			// Groups built without a calibrator only let the user pick a group and load a
			// calibration file. Capture, disk loading and computing stay disabled until
			// StartNewCalibration builds groups with real calibrators.
			RecreateInactiveMultiCalibrationGroup(0);
			SetCurrentCalibrationIndex(0);
		}

		protected override void OnWindowClose()
		{
			_sceneStorage.ExtensometerCalibrationChanged -= SceneStorage_ExtensometerCalibrationChanged;
			if (SceneCameraOrNull != null)
				SceneCameraOrNull.PropertyChanged -= SceneCamera_PropertyChanged;
			ResetAll();
			_info = null;
			_multiCalibrationGroup.Dispose();
			ShownFramesManager.ShownFrames -= ShownFramesManager_ShownFrames;
			base.OnWindowClose();
		}
		#endregion

		/// <summary>
		/// Any change to the test, to the extensometer calibration or to the camera shutter hides
		/// the window. Frames captured under the earlier conditions would no longer match.
		/// </summary>
		protected override void OnTestStateChanged(object sender, Domain.Workflow.TestStateEventArgs e)
		{
			base.OnTestStateChanged(sender, e);
			switch (e.TestState)
			{
				case Domain.Workflow.DomainTestState.TestStopping:
				case Domain.Workflow.DomainTestState.RecomputeStopping:
					View.HideUi();
					break;
			}
		}

		public int CameraCountPerCalibration
		{
			get { return _info.CameraCountPerCalibration; }
		}
		private LogicalCameraCalibrationGroup ActiveGroup
		{
			get { return _multiCalibrationGroup.Item; }
		}
		private GenericCameraCalibrator ActiveCalibrator
		{
			get { return _multiCalibrationGroup.Item.Calibrator; }
		}

		/// <summary>
		/// Redraws the view from the chosen group's stored frame descriptions and, if it has been
		/// computed, its errors. Switching groups therefore shows no data from other groups.
		/// </summary>
		public void SetCurrentCalibrationIndex(int calibrationIndex)
		{
			_multiCalibrationGroup.Index = calibrationIndex;
			View.ClearAllCalibrationData();
			foreach (var description in ActiveGroup.FrameDescriptions)
				View.AppendCalibrationInfo(description);
			// The reprojection errors exist only after a successful Compute. A group with no
			// calibrator is skipped here.
			if (ActiveCalibrator != null && ActiveCalibrator.IsCalibrated)
				View.UpdateReprojectionErrors(ActiveGroup.Calibration.ReprojectionError, ActiveCalibrator.ComputedErrors);
			SetEnabledDisabledUiStates();
		}

		/// <summary>
		/// Every group gets its own calibrator, built from the grid parameters current at this
		/// moment. Any frames and calibrations gathered before are dropped.
		/// </summary>
		private void RecreateMultiCalibrationGroup(int initialCameraIndex)
		{
			var gridPars = SettingsLocator.Instance.GetSettings<ComputationSettings>()
				.CalibrationParameters;
			var array = Enumerable.Range(0, _info.CalibrationCount)
				.Select(i => new LogicalCameraCalibrationGroup(_info.UsesStereoCalibration, gridPars))
				.ToArray();
			_multiCalibrationGroup.Reset(initialCameraIndex, array);
		}

		/// <summary>
		/// Groups built here have a null calibrator, so canDoCalibration comes out false for them.
		/// </summary>
		private void RecreateInactiveMultiCalibrationGroup(int initialCameraIndex)
		{
			var array = Enumerable.Range(0, _info.CalibrationCount)
				.Select(i => new LogicalCameraCalibrationGroup())
				.ToArray();
			_multiCalibrationGroup.Reset(initialCameraIndex, array);
		}

		public void RequestCameraCalibrationImage()
		{
			// StartAllCameras makes camera frames arrive, and the flag set here tells the
			// handler to grab that frame set.
			_captureRequested = true;
			TestManager.StartAllCameras();
		}

		/// <summary>
		/// Loads grid images from files into the active calibrator, one unit at a time. A group is
		/// accepted or rejected as a whole, and one bad group does not stop the rest.
		/// </summary>
		public void AddCameraCalibrationImagesFromDisk(string[] filenames)
		{
			View.SetGridImageFound(true);

			try
			{
				// Fails when the list is null or its length is not a multiple of the cameras per
				// calibration. For stereo, three files are rejected here before any file is
				// loaded.
				_info.CheckFilenamesForGrouping(filenames);
			}
			catch (Exception)
			{
				MessageReporter.ReportWarning(PresenterStrings.namesOfCalibrationImageFilesHaveIncorrectFormat);
				return;
			}

			var someErrorOccured = false;

			MessageReporter.RunBlockingWithReporting(() =>
			{
				// Grouping takes consecutive names after sorting. For stereo, the sort must put
				// each pair's two files next to each other, left before right.
				Array.Sort(filenames);

				foreach (var groupedFilenames in _info.GetGroupedFilenames(filenames))
				{
					var frames = new CameraFrameData[groupedFilenames.Length];
					try
					{
						for (var i = 0; i < groupedFilenames.Length; i++)
							frames[i] = CameraFrameData.Load(groupedFilenames[i], null, false);
						// A false result means the grid was not found. Descriptions are added only
						// for accepted groups, so the list stays in step with the images the
						// calibrator holds.
						if (ActiveCalibrator.AddImages(frames))
						{
							foreach (var filename in groupedFilenames)
							{
								var description = new CalibrationFrameDescriptionInfo(
									UniqueIdService.Instance.ProjectIdProvider.GetId(ProjectUniqueIdType.Frame))
							 {
								 Description = filename,
								 SpacingMm = ActiveCalibrator.GridSpacingMm
							 };
								View.AppendCalibrationInfo(description);
								ActiveGroup.FrameDescriptions.Add(description);
							}
						}
						else
							someErrorOccured = true;
					}
					catch (Exception)
					{
						someErrorOccured = true;
					}
					// The frames are disposed whether loading and adding succeed or fail. An entry
					// left null by a load failure is skipped.
					foreach (var frame in frames)
					{
						if (frame != null)
							frame.Dispose();
					}
				}
			}, PresenterStrings.loadingCameraCalibrationImagesInfo);

			// A single warning covers all failed groups, so a batch of files does not produce one
			// message per file.
			if (someErrorOccured)
				MessageReporter.ReportWarning(PresenterStrings.failedToDetectCalibrationGrid);
		}

		/// <summary>
		/// The view's mask has one entry per camera frame. It is reduced to one entry per unit
		/// before the calibrator checks and computes it.
		/// </summary>
		public void CalibrateSelected(bool[] mask)
		{
			View.SetGridImageFound(true);
			MessageReporter.RunBlockingWithReporting(() =>
			{
				var filteredMask = _info.GetFilteredFrameMask(mask);
				if (ActiveCalibrator.CanCompute(filteredMask))
				{
					try
					{
						ActiveGroup.Calibration = ActiveCalibrator.Compute(filteredMask);
						// Treats a Compute that returns without marking the calibrator calibrated
						// as an error. The error handler then reports it like any other failure.
						if (!ActiveCalibrator.IsCalibrated)
							throw new InvalidOperationException("Calibration is being reported as not calibrated despite calling Compute().");
						MessageReporter.ReportInfoSilent(PresenterStrings.cameraCalibrationComputed);
						View.UpdateReprojectionErrors(ActiveGroup.Calibration.ReprojectionError, ActiveCalibrator.ComputedErrors);
					}
					catch (Exception exception)
					{
						MessageReporter.ReportError(PresenterStrings.failedToComputeCalibrationError, exception);
					}
				}
				else
					MessageReporter.ReportWarning(PresenterStrings.cannotComputeCalibration);
			}, PresenterStrings.cameraCalibrationComputing);
			SetEnabledDisabledUiStates();
		}

		private void ShownFramesManager_ShownFrames(object sender, ShownFramesEventArgs e)
		{
			// A capture is taken only from the first camera frames that arrive after
			// RequestCameraCalibrationImage. The flag is cleared here so later restarts add
			// nothing.
			if (e.EventType != ShownFramesEventType.CameraFramesArrived)
				return;
			if (!_captureRequested)
				return;
			_captureRequested = false;

			// Disposing the shown-frames collection at the end of the block also covers frames
			// saved from it.
			using (var allFrames = ShownFramesManager.GetShownFrames(_sceneIndex))
			{
				// Picks the cameras of the active unit. For example, stereo group 1 of a
				// four-camera scene takes frames 2 and 3.
				var frameIndices = _info.GetCameraFrameIndices(_multiCalibrationGroup.Index.Value);
				var frames = frameIndices.Select(i => allFrames[i].GetValueOrNull()).ToArray();
				// Every camera of the unit must have a frame before the set is given to the
				// calibrator. If any frame is missing, the grid is reported as not found.
				if (frames.All(item => item != null) && ActiveCalibrator.AddImages(frames))
				{
					for (var i = 0; i < frameIndices.Length; i++)
					{
						var frameId = UniqueIdService.Instance.ProjectIdProvider.GetId(ProjectUniqueIdType.Frame);
						var description = _info.GetFrameDescriptions(frameId, frameIndices[i], _sceneStorage.FilePaths);
						description.SpacingMm = ActiveCalibrator.GridSpacingMm;
						View.AppendCalibrationInfo(description);
						try
						{
							// When saving the image fails, the error is reported and the
							// description is still kept. The calibrator already holds the image.
							frames[i].SaveImageData(description.FilePath);
						}
						catch (Exception exception)
						{
							MessageReporter.ReportError(PresenterStrings.CameraCalibrationPresenter_SaveCalibrationImageFailed, exception);
						}
						ActiveGroup.FrameDescriptions.Add(description);
					}
					View.SetGridImageFound(true);
				}
				else
					View.SetGridImageFound(false);
			}
		}

		/// <summary>
		/// Clears the view and leaves the adapter empty with no active index. Callers that need a
		/// usable state must then rebuild groups and select an index.
		/// </summary>
		private void ResetAll()
		{
			SetEnabledDisabledUiStates();
			View.SetGridImageFound(true);
			View.ClearAllCalibrationData();
			_multiCalibrationGroup.Reset(null, new LogicalCameraCalibrationGroup[0]);
		}

		private void SetEnabledDisabledUiStates()
		{
			// Apply needs a computed calibration in every group, not just the active one. An empty
			// group list never allows Apply.
			var canApply = _multiCalibrationGroup.Items.Count > 0 && _multiCalibrationGroup.Items.All(cal => cal.Calibration != null);
			var canDoCalibration = ActiveGroup != null && ActiveCalibrator != null;
			View.SetUiState(new CameraCalibrationViewState
			{
				CanStartNewCalibration = !_captureRequested,
				CanCaptureCameraImage = canDoCalibration && SceneCameraOrNull != null,
				CanLoadDiskImages = canDoCalibration,
				CanComputeCalibration = canDoCalibration,
				CanLoadCalibrationFile = ActiveGroup != null,
				CanSaveCalibrationFile = ActiveGroup != null && ActiveGroup.Calibration != null,
				CanSwitchActiveCalibration = _multiCalibrationGroup.Items.Count > 0,
				CanApplyCalibration = canApply && !_captureRequested,
				CanCancelCalibration = !_captureRequested
			});
			// Sends one flag per group, true when that group has a calibration, so the view can
			// mark which units are done.
			var enabledStates = _multiCalibrationGroup.Items
				.Select(item => item.Calibration != null)
				.ToArray();
			View.UpdateCalibratedStates(_multiCalibrationGroup.Index,
				enabledStates);
			View.SetCameraCalibrationLabel(ActiveGroup != null ?
				ActiveGroup.Calibration : null);
		}

		private void SceneStorage_ExtensometerCalibrationChanged(object sender, EventArgs e)
		{
			View.HideUi();
		}

		private void SceneCamera_PropertyChanged(object sender, LiveCameraPropertyName args)
		{
			if (args == LiveCameraPropertyName.ShutterMs)
				View.HideUi();
		}

		#region calibration load and save

		/// <summary>
		/// A null result from the project manager leaves the active group unchanged. A loaded
		/// calibration clears the view's frame list, because those frames did not produce it.
		/// </summary>
		public void LoadCameraCalibrationFromFile(string calibrationFilePath)
		{
			View.SetGridImageFound(true);
			var calibration = ProjectManager.LoadCameraCalibration(calibrationFilePath,
				_info.UsesStereoCalibration);
			if (calibration != null)
			{
				ActiveGroup.Calibration = calibration;
				View.ClearAllCalibrationData();
			}
			SetEnabledDisabledUiStates();
		}

		/// <summary>
		/// Expects the active group to have a calibration. The UI only enables saving in that case,
		/// and any save failure is reported rather than thrown.
		/// </summary>
		public void SaveCameraCalibrationToFile(string calibrationFilePath)
		{
			View.SetGridImageFound(true);
			try
			{
				ActiveGroup.Calibration.Save(calibrationFilePath);
			}
			catch (Exception exception)
			{
				MessageReporter.ReportError(PresenterStrings.CameraCalibrationPresenter_SaveCameraCalibrationFailed, exception);
				return;
			}
			MessageReporter.ReportInfoSilent(PresenterStrings.cameraCalibrationSavedTo + " " + calibrationFilePath);
		}
		#endregion calibration load and save

		/// <summary>
		/// Lets a remote presenter key trigger the same capture as the capture button. Only the
		/// configured activation key does so.
		/// </summary>
		public void ImageRetrievalButtonPossiblyClicked(PresenterKeyCode code)
		{
			if (_systemSettings.RemotePresenterParameters.IsActivationKeyPressed(code))
				RequestCameraCalibrationImage();
		}

		public void StartNewCalibration()
		{
			// Stops without touching the current groups when the user cancels the grid parameter
			// dialog.
			if (!ProjectManager.AskForCalibrationGridParameters(View.Id))
				return;
			ResetAll();
			RecreateMultiCalibrationGroup(0);
			SetCurrentCalibrationIndex(0);
			MessageReporter.ReportInfoSilent(PresenterStrings.cameraCalibrationStarted);
		}

		/// <summary>
		/// Returns false only when the user declines the mono confirmation dialog.
		/// </summary>
		public bool ApplyCalibration()
		{
			View.SetGridImageFound(true);

			if (_info.UsesStereoCalibration)
				return ApplyCalibrationOfStereoType();
			return ApplyCalibrationOfMonoType();
		}

		private bool ApplyCalibrationOfMonoType()
		{
			using (var items = ((IMonoStorage)_sceneStorage).CoordinateSystems.Copy().AsDisposable())
			{
				// Any user-defined coordinate system triggers the confirmation, because new
				// distortions change what that system refers to.
				var cameraPlaneCoordinateSys = items.Any(item => item.Value.UserDefined);
				var reference = _sceneStorage.CameraStorages[0].ReferenceData;
				// True only outside calibration projects, with more than one camera and existing
				// reference data. When the user confirms, that reference data is removed.
				var calibratedMoreThanOneCamera = items.Count > 1 &&
					!ProjectStorage.IsCalibrationProject && !reference.IsEmpty;
				if (cameraPlaneCoordinateSys &&
					!MessageReporter.ShowYesNoDialogIfNecessary(calibratedMoreThanOneCamera ?
					PresenterStrings.modifyDistortionsAltQuestion : PresenterStrings.modifyDistortionsQuestion,
					_systemSettings.DebuggingParameters,
					pars => pars.DoNotShowApplyCameraCalibrationDialog))
				{
					return false;
				}
				if (cameraPlaneCoordinateSys && calibratedMoreThanOneCamera)
					reference.RemoveEverything();

				var lastSavedPath = "";
				// Group i goes to coordinate system i, so the group and system counts are expected
				// to match. Running from last to first leaves camera 0's path in lastSavedPath,
				// which the one-camera message shows.
				for (var i = items.Count - 1; i >= 0; i--)
				{
					items[i].Value.CameraCalibration = (MonoCameraCalibration)_multiCalibrationGroup.Items[i].Calibration.Clone();
					lastSavedPath = TrySaveCameraCalibrationIfAny(i);
				}
				MessageReporter.ReportInfoSilent(items.Count == 1 ?
					string.Format(PresenterStrings.cameraCalibrationFileSaved, 0, lastSavedPath) :
					PresenterStrings.cameraCalibrationFilesSaved);
				return true;
			}
		}

		/// <summary>
		/// Turns a save failure into a reported error and returns an empty path, so applying
		/// carries on with the other cameras.
		/// </summary>
		private string TrySaveCameraCalibrationIfAny(int cameraIndex)
		{
			var path = string.Empty;
			try
			{
				path = _sceneStorage.SaveCameraCalibrationIfAny(cameraIndex);
			}
			catch (Exception exception)
			{
				MessageReporter.ReportError(PresenterStrings.CameraCalibrationPresenter_SaveCameraCalibrationFailed, exception);
			}
			return path;
		}

		/// <summary>
		/// Stereo scenes have a single calibration, taken from the active group and saved under
		/// camera index 0.
		/// </summary>
		private bool ApplyCalibrationOfStereoType()
		{
			((StereoSceneStorage)_sceneStorage).CameraCalibration
				= (StereoCameraCalibration)ActiveGroup.Calibration.Clone();
			var path = TrySaveCameraCalibrationIfAny(0);
			MessageReporter.ReportInfoSilent(string.Format(PresenterStrings.stereoCameraCalibrationFileSaved, path));
			return true;
		}
	}

	/// <summary>
	/// Holds one unit's calibrator, the frame descriptions shown for it, and its computed or loaded
	/// calibration.
	/// </summary>
	public class LogicalCameraCalibrationGroup : IDisposable
	{
		private readonly List<CalibrationFrameDescriptionInfo> _frameDescriptions
			= new List<CalibrationFrameDescriptionInfo>();

		/// <summary>
		/// Builds a calibrator from the grid parameters, which must not be null.
		/// </summary>
		public LogicalCameraCalibrationGroup(bool isStereo, CalibrationParameters gridPars)
		{
			if (gridPars == null)
				throw new ArgumentNullException();
			Calibrator = new GenericCameraCalibrator(isStereo, gridPars);
		}
		/// <summary>
		/// Builds a placeholder group with no calibrator. Dispose has nothing to release for it.
		/// </summary>
		public LogicalCameraCalibrationGroup() { Calibrator = null; }

		public GenericCameraCalibrator Calibrator { get; private set; }
		public List<CalibrationFrameDescriptionInfo> FrameDescriptions { get { return _frameDescriptions; } }
		public CameraCalibrationBase Calibration { get; set; }

		public void Dispose()
		{
			if (Calibrator != null)
				Calibrator.Dispose();
		}
	}


	/// <summary>
	/// Maps the total camera count onto calibration units. Subclasses fix the cameras per unit and
	/// the naming and paths of frame files.
	/// </summary>
	internal abstract class CalibrationStructureInfo
	{
		private readonly int _totalCameraCount;

		public abstract int CameraCountPerCalibration { get; }
		protected abstract string WindowDescription { get; }
		public abstract CalibrationFrameDescriptionInfo GetFrameDescriptions(int frameId, int cameraIndex, SceneFilePaths filePaths);

		protected CalibrationStructureInfo(int totalCameraCount)
		{
			if (totalCameraCount <= 0)
				throw new ArgumentException("Invalid number of cameras.");
			_totalCameraCount = totalCameraCount;
		}

		public int CalibrationCount
		{
			// Integer division. For example, 4 cameras at 2 per unit give 2 stereo calibrations,
			// and any leftover camera gets none.
			get { return _totalCameraCount / CameraCountPerCalibration; }
		}
		
		/// <summary>
		/// Only one or two cameras per unit are valid. Any other value throws, so stereo use means
		/// exactly a camera pair.
		/// </summary>
		public bool UsesStereoCalibration
		{
			get
			{
				if (CameraCountPerCalibration == 1)
					return false;
				if (CameraCountPerCalibration == 2)
					return true;
				throw new ArgumentException("Invalid number of cameras per calibration.");
			}
		}


		/// <summary>
		/// Each supported scene type maps to one subclass. Any other type throws, so the window
		/// cannot open for it.
		/// </summary>
		public static CalibrationStructureInfo Create(SceneGroupConfigType sceneType, int totalCameraCount)
		{
			switch (sceneType)
			{
				case SceneGroupConfigType.Mono:
					return new MonoCalibrationStructureInfo(totalCameraCount);
				case SceneGroupConfigType.StitchedMono:
					return new StitchedMonoCalibrationStructureInfo(totalCameraCount);
				case SceneGroupConfigType.Stereo:
					return new StereoCalibrationStructureInfo(totalCameraCount);
				default:
					throw new NotImplementedException("Unsupposted scene type.");
			}
		}

		public string GetWindowTitle(Int32 sceneIndex)
		{
			return String.Format("{0}: {1} {2}",
				PresenterStrings.cameraCalibrationTitle, WindowDescription, sceneIndex);
		}

		public int[] GetCameraFrameIndices(int currentCalibrationIndex)
		{
			if (0 > currentCalibrationIndex || currentCalibrationIndex >= CalibrationCount)
				throw new ArgumentException("Calibration index is invalid.");
			// Gives the consecutive camera indices of a unit. For example, index 2 with 2 cameras
			// per unit gives [4, 5].
			return Enumerable.Range(currentCalibrationIndex * CameraCountPerCalibration, CameraCountPerCalibration).ToArray();
		}

		public void CheckFilenamesForGrouping(string[] filenames)
		{
			if (filenames == null)
				throw new ArgumentNullException();
			if (filenames.Length % CameraCountPerCalibration != 0)
			{
				throw new ArgumentException("Number of filename items must be divisible " +
											"by the number of cameras per calibration.");
			}
		}

		/// <summary>
		/// Runs lazily and checks the list again when enumeration begins. For example, [a, b, c, d]
		/// with 2 per unit gives [a, b] and then [c, d].
		/// </summary>
		public IEnumerable<string[]> GetGroupedFilenames(string[] filenames)
		{
			CheckFilenamesForGrouping(filenames);
			for (var i = 0; i < filenames.Length; i += CameraCountPerCalibration)
			{
				yield return Enumerable.Range(i, CameraCountPerCalibration)
					.Select(index => filenames[index])
					.ToArray();
			}
		}

		public bool[] GetFilteredFrameMask(bool[] mask)
		{
			if (mask == null)
				throw new ArgumentNullException();
			if (mask.Length % CameraCountPerCalibration != 0)
			{
				throw new ArgumentException("Number of mask items must " +
					"be divisible by the number of cameras per calibration.");
			}
			// Keeps the flag of each unit's first camera. For example, stereo [true, false, false,
			// true] becomes [true, false].
			return mask.Where((item, i) => i % CameraCountPerCalibration == 0).ToArray();
		}
	}

	/// <summary>
	/// One camera per calibration. The file path depends on the frame id alone.
	/// </summary>
	internal class MonoCalibrationStructureInfo : CalibrationStructureInfo
	{
		public MonoCalibrationStructureInfo(int totalCameraCount) : base(totalCameraCount)	{ }
		public override int CameraCountPerCalibration { get { return 1; } }
		protected override string WindowDescription { get { return PresenterStrings.monoCameraStr; } }
		public override CalibrationFrameDescriptionInfo GetFrameDescriptions(int frameId, int cameraIndex, SceneFilePaths filePaths)
		{
			return new CalibrationFrameDescriptionInfo(frameId)
			{
				FilePath = filePaths.GetMonoCalibrationFrameFilePath(frameId)
			};
		}
	}

	/// <summary>
	/// One camera per calibration, like mono. The file path also includes the camera index, so
	/// cameras with the same frame id get separate files.
	/// </summary>
	internal class StitchedMonoCalibrationStructureInfo : CalibrationStructureInfo
	{
		public StitchedMonoCalibrationStructureInfo(int totalCameraCount) : base(totalCameraCount) { }
		public override int CameraCountPerCalibration { get { return 1; } }
		protected override string WindowDescription { get { return PresenterStrings.monoStitchingStr; } }
		public override CalibrationFrameDescriptionInfo GetFrameDescriptions(int frameId, int cameraIndex, SceneFilePaths filePaths)
		{
			return new CalibrationFrameDescriptionInfo(frameId)
			{
				FilePath = filePaths.GetMonoCalibrationFrameFilePath(cameraIndex, frameId)
			};
		}
	}

	/// <summary>
	/// Two cameras per calibration. Camera index 0 is treated as left and any other index as right,
	/// in both the description and the path.
	/// </summary>
	internal class StereoCalibrationStructureInfo : CalibrationStructureInfo
	{
		public StereoCalibrationStructureInfo(int totalCameraCount) : base(totalCameraCount) { }
		public override int CameraCountPerCalibration { get { return 2; } }
		protected override string WindowDescription { get { return PresenterStrings.stereoPairStr; } }
		public override CalibrationFrameDescriptionInfo GetFrameDescriptions(int frameId, int cameraIndex, SceneFilePaths filePaths)
		{
			return new CalibrationFrameDescriptionInfo(frameId)
			{
				Description = cameraIndex == 0 ? "LeftFrame" : "RightFrame",
				FilePath = filePaths.GetStereoCalibrationFrameFilePath(frameId, (cameraIndex == 0 ? 'L' : 'R'))
			};
		}
	}
}
