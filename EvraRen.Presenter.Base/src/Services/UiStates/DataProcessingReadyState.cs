/*
 * Describes the UI when a project is open and idle, ready for a test run, a recomputation or
 * post-processing. Fixed flags turn on nearly every control. The three string-valued checks
 * inspect the open project and the global computation settings each time they are read, and each
 * returns the first warning that applies, or null when the action may start. Recompute and
 * post-processing both pass the shared private prerequisite check first and then add their own
 * tests, while the run-test check repeats some of those tests itself. All project reads go through
 * the base class, so reading these checks with no project open throws InvalidOperationException.
 */
using System;
using System.Drawing;
using System.Linq;
using EvraRen.Domain.DataTypes.GraphData;
using EvraRen.Domain.DataTypes.Primitives;
using EvraRen.Domain.DataTypes.Settings;
using EvraRen.Domain.Repository;
using EvraRen.Domain.Repository.Scenes;
using EvraRen.Domain.Workflow;
using EvraRen.Presenter.Base.Properties;
using EvraRen.Utilities.DomainTools;

namespace EvraRen.Presenter.Base.Services.UiStates
{
    public class DataProcessingReadyState
        : UiStateForOpenedProject
        , IUiState
    {
        /// <summary>
        /// Every menu entry is on in this state; the getter below returns a copy of this struct, so
        /// callers cannot change the preset.
        /// </summary>
        private readonly MainMenuState _menuState =
            new MainMenuState
            {
                CreateNewProjectEnabled = true,
                LoadProjectEnabled = true,
                SaveProjectEnabled = true,
                CloseProjectEnabled = true,
                ImportEnabled = true,
                ExportEnabled = true,
                PresentationSettingsEnabled = true,
                CommputationSettingsEnabled = true,
                ToolsEnabled = true
            };

        /// <summary>
        /// The recompute button is unchecked and shown in its idle colour; the recompute state uses
        /// a checked LightCoral button instead.
        /// </summary>
        private readonly CheckboxButtonStateProperties _recomputeButtonStateProperties =
            new CheckboxButtonStateProperties
            {
                BackColor = Color.YellowGreen,
                ButtonIsChecked = false
            };

        private readonly CheckboxButtonStateProperties _runTestButtonStateProperties =
            new CheckboxButtonStateProperties
            {
                BackColor = Color.SkyBlue,
                ButtonIsChecked = false
            };

        internal DataProcessingReadyState()
        {
        }

        public bool VetoWindowClose => false;


        public bool IsResultsDisplayVisible => true;

        public bool IsRunTestButtonEnabled => true;

        public bool IsRecomputationButtonEnabled => true;

        public bool IsSnapButtonEnabled => false;

        public bool IsSettingsEnabled => true;

        /// <summary>
        /// Enabled only once the project has a camera set; like every ProjectStorage access here,
        /// reading it with no project open throws.
        /// </summary>
        public bool IsDataComputedAndFramesSavedEnabled =>
            ProjectStorage.CameraSet != null;

        public bool IsMainMenuEnabled => true;

        public bool IsSeekEnabled => true;

        public bool IsBatchSizeEnabled => true;

        public bool IsTimerIntervalEnabled => true;

        //messageText == null  means: OK
        public string IsRunTestExecutingEnabled
        {
            // The checks run in a fixed order and the first failure wins: camera set, stereo
            // calibration, 3D coordinate system, correlation settings, the live run mode against
            // the filter, and then stress parameters.
            get
            {
                StereoSceneStorage[] stereoSceneStorages = ProjectStorage.SceneStorages.OfType<StereoSceneStorage>().ToArray();

                if (ProjectStorage.CameraSet == null)
                {
                    return PresenterBaseStrings.anyActiveCameraWarning;
                }

                // A stereo scene that has reference data but no calibration blocks the run; scenes
                // with an empty reference are ignored even when they have no calibration.
                if (stereoSceneStorages.Any(item => item.CameraCalibration == null
                                                    && !item.ReferenceEmpty))
                {
                    return PresenterBaseStrings.runStereoCameraCalibrationWarning;
                }

                // A coordinate system that is enabled but neither active nor defined by custom
                // points is unusable; IsEnabled true, IsActive false and IsDefinedByCustomPoints
                // false returns the warning, while either of the last two being true passes.
                if (stereoSceneStorages.Any(item => item.CoordinateSystem.Value.IsEnabled
                                                    && !item.CoordinateSystem.Value.IsActive
                                                    && !item.CoordinateSystem.Value.IsDefinedByCustomPoints))
                {
                    return PresenterBaseStrings.run3DCoordinateSystemWarning;
                }
                string settingsValidationResult
                    = SettingsValidator.ValidateCorrelationSettings(ProjectStorage);
                // Any non-empty validator text is appended after a blank line, so the general
                // warning comes first and the specific reason follows it.
                if (!string.IsNullOrEmpty(settingsValidationResult))
                {
                    return PresenterBaseStrings.runTestInvalidProjectSettingsWarning +
                           Environment.NewLine +
                           Environment.NewLine +
                           settingsValidationResult;
                }

                var computationSettings = SettingsLocator.Instance.GetSettings<ComputationSettings>();
                LiveTestRunMode runMode = computationSettings.LiveTestParameters.RunMode;
                // Batch averaging is accepted for a live test only in snap or timer mode; any
                // other run mode combined with the BatchesAveraging filter is refused.
                if (runMode != LiveTestRunMode.RunInSnapMode &&
                    runMode != LiveTestRunMode.RunWithTimer &&
                    computationSettings.PointFilteringParameters.FilterType == FilterType.BatchesAveraging)
                {
                    return PresenterBaseStrings.runWithBatchesAveragingWarning;
                }

                if (!CheckFullfieldStressComputationValidity())
                {
                    return PresenterBaseStrings.runRecomputeStressParametersMissingWarning;
                }

                return null;
            }
        }

        public string IsRecomputeExecutingEnabled
        {
            // Recompute first needs the shared prerequisites, then reference frame files,
            // calibration for non-empty stereo scenes, and valid correlation settings; unlike run
            // test, it does not check the camera set or the live run mode.
            get
            {
                string withPostProcessingExecution = IsRecomputeWithPostProcessingExecutingEnabled;
                if (!string.IsNullOrEmpty(withPostProcessingExecution))
                {
                    return withPostProcessingExecution;
                }

                // Fails when CameraFrameFilesExist reports false for the project's reference frame
                // index, which is passed on unchanged even when negative.
                if (!ProjectStorage.FrameStorage.CameraFrameFilesExist(ProjectStorage.ReferenceFrameIndexOrNegative))
                {
                    return PresenterBaseStrings.recomputeReferenceImagesMissingWarning;
                }

                StereoSceneStorage[] stereoSceneStorages
                    = ProjectStorage.SceneStorages.OfType<StereoSceneStorage>().ToArray();
                if (stereoSceneStorages.Any(item => item.CameraCalibration == null
                                                    && !item.ReferenceEmpty))
                {
                    return PresenterBaseStrings.recomputeStereoCameraCalibrationWarning;
                }

                string validationResult = SettingsValidator.ValidateCorrelationSettings(ProjectStorage);
                if (!string.IsNullOrEmpty(validationResult))
                {
                    return PresenterBaseStrings.recomputeInvalidProjectSettingsWarning +
                           Environment.NewLine +
                           Environment.NewLine +
                           validationResult;
                }

                return null;
            }
        }

        public string IsPostProcessingExecutingEnabled
        {
            // Post-processing needs the shared prerequisites and locked reference data, and it
            // refuses two scene setups: enabled 3D motion removal on any stereo scene, and any
            // stitched mono scene.
            get
            {
                string withPostProcessingExecution = IsRecomputeWithPostProcessingExecutingEnabled;
                if (!string.IsNullOrEmpty(withPostProcessingExecution))
                {
                    return withPostProcessingExecution;
                }

                if (!ProjectStorage.ReferenceDataLocked)
                {
                    return PresenterBaseStrings.postProcessNoDataWarning;
                }

                if (ProjectStorage.SceneStorages.OfType<StereoSceneStorage>().ToArray()
                    .Any(item => item.CoordinateSystem.Value.IsEnabled &&
                                 item.CoordinateSystem.Value.IsMotionRemovalActive))
                {
                    return PresenterBaseStrings.postProcess3DMotionRemovalWarning;
                }

                // A single stitched mono scene is enough to block post-processing for the whole
                // project.
                if (ProjectStorage.SceneStorages.OfType<StitchedMonoSceneStorage>().Any())
                {
                    return PresenterBaseStrings.postProcessStitchingNotSupportedWarning;
                }

                return null;
            }
        }

        /// <summary>
        /// Holds the prerequisites shared by recompute and post-processing, returned as the first
        /// warning found or as null.
        /// </summary>
        private string IsRecomputeWithPostProcessingExecutingEnabled
        {
            get
            {
                if (ProjectStorage.IsEmpty)
                {
                    return PresenterBaseStrings.recomputeEmptyProjectWarning;
                }

                // All returns true for an empty sequence, so a scene list with no entries also
                // gets the no-probes warning, just as one does where every scene has an empty
                // reference.
                if (ProjectStorage.SceneStorages.All(item => item.ReferenceEmpty))
                {
                    return PresenterBaseStrings.recomputeNoProbesWarning;
                }

                if (ProjectStorage.SceneStorages.OfType<StereoSceneStorage>().ToArray()
                    .Any(item => item.CoordinateSystem.Value.IsEnabled &&
                                 !item.CoordinateSystem.Value.IsActive &&
                                 !item.CoordinateSystem.Value.IsDefinedByCustomPoints))
                {
                    return PresenterBaseStrings.recompute3DCoordinateSystemWarning;
                }

                // Batch averaging needs at least two batches: a BatchCount of 0 or 1 returns the
                // warning and 2 passes. The filter type is read from the global settings, not from
                // the project.
                if (SettingsLocator.Instance.GetSettings<ComputationSettings>().PointFilteringParameters.FilterType ==
                    FilterType.BatchesAveraging
                    && ProjectStorage.FrameStorage.BatchCount < 2)
                {
                    return PresenterBaseStrings.recomputeNoBatchesWarning;
                }

                return !CheckFullfieldStressComputationValidity()
                           ? PresenterBaseStrings.runRecomputeStressParametersMissingWarning
                           : null;
            }
        }


        public CheckboxButtonStateProperties RunTestButtonStateProperties
        {
            get { return _runTestButtonStateProperties; }
        }

        public CheckboxButtonStateProperties RecomputeButtonStateProperties
        {
            get { return _recomputeButtonStateProperties; }
        }


        public MainMenuState MainMenuState
        {
            get { return _menuState; }
        }

        /// <summary>
        /// Returns true when every scene is ready for stress output, judged only from the reference
        /// grid area of its first camera. A scene passes when it has no grid area, selects no
        /// stress value type, or has both Young's modulus and Poisson ratio set. Example: stresses
        /// selected with a modulus of 210000 and a ratio of null fails, while a ratio of 0.3
        /// passes. An empty scene list passes.
        /// </summary>
        private bool CheckFullfieldStressComputationValidity()
        {
            return ProjectStorage.SceneStorages
                                 .All(item =>
                                 {
                                     ReferenceGridArea referenceGridArea = item.CameraStorages[0].ReferenceData.GetGridArea();

                                     // Young's modulus and Poisson ratio must be set when any stress is selected
                                     return referenceGridArea == null
                                            || !referenceGridArea.SelectedValueTypes
                                                                 .Intersect(GraphDataValueTypeExtensions.AllStresses)
                                                                 .Any()
                                            || (referenceGridArea.YoungsModulusMPa != null && referenceGridArea.PoissonRatio != null);
                                 });
        }
    }
}
