/*
 * Binds the parameters panel to the global computation and presentation settings. It builds one
 * combined parameter set for the view from template sizes, correlation speeds, transform types,
 * vector display values and the reference reset interval. It writes each edit from the view back
 * into those settings and commits them. Settings are fetched and their change events subscribed on
 * window open, and changes to correlation, width measurement or post-processing parameters rebuild
 * the view data. Test state, data clearing and seeking decide which controls are enabled. The
 * panel can also search for an optimal square template size for single or left-to-right
 * correlation.
 */
using System;
using System.Drawing;
using DigitalImageCorrelation;
using EvraRen.Domain.Cameras;
using EvraRen.Domain.DataTypes.Settings;
using EvraRen.Domain.DataTypes.TrackedData;
using EvraRen.Domain.Misc;
using EvraRen.Domain.Workflow;
using EvraRen.Presenter.Base;
using EvraRen.Presenter.Base.Services;
using EvraRen.Presenter.Panels.Views;
using EvraRen.Presenter.Properties;
using EvraRen.Utilities;
using EvraRen.Utilities.DomainTools;

namespace EvraRen.Presenter.Panels
{
    public class ParametersPanelPresenter : CameraSingleViewSceneProjectPresenter<IParametersPanelView>
    {
        private ComputationSettings _computationSettings;
        private PresentationSettings _presentationSettings;
        /// <summary>
        /// True when the single and left-to-right template sizes matched at the last refresh. While
        /// it is true, editing either template size writes the same size into the other. Example:
        /// both are 31x31 and single is set to 41x41, so left-to-right also becomes 41x41.
        /// </summary>
        public bool _syncSingleAndLRTemplate;

        protected ParametersPanelPresenter(ApplicationUiServices appServices, IParametersPanelView view)
            : base(appServices, view)
        { }

        // PROTECTED

        protected override void OnWindowOpen()
        {
            base.OnWindowOpen();

            // Settings must be fetched before the subscriptions below. OnWindowClose unsubscribes
            // from these same instances.
            _presentationSettings = SettingsLocator.Instance.GetSettings<PresentationSettings>();
            _computationSettings = SettingsLocator.Instance.GetSettings<ComputationSettings>();

            ProjectStorage.DataCleared += ProjectStorage_DataCleared;
            _presentationSettings.PropertyChanged += PresentationSettings_PropertyChanged;
            _computationSettings.PropertyChanged += ComputationSettings_PropertyChanged;
            ShownFramesManager.ShownFrames += ShownFramesManager_ShownFrames;

            RefreshComputationParametersInUi();
            // Controls start disabled, with the current reference lock and reference-shown state
            // passed along.
            View.SetControlsEnabled(false, ProjectStorage.ReferenceDataLocked, ReferenceShown);
        }

        protected override void OnWindowClose()
        {
            ProjectStorage.DataCleared -= ProjectStorage_DataCleared;
            _presentationSettings.PropertyChanged -= PresentationSettings_PropertyChanged;
            _computationSettings.PropertyChanged -= ComputationSettings_PropertyChanged;
            ShownFramesManager.ShownFrames -= ShownFramesManager_ShownFrames;

            base.OnWindowClose();
        }

        protected override void OnTestStateChanged(object sender, TestStateEventArgs e)
        {
            base.OnTestStateChanged(sender, e);

            // A test or recompute start disables the controls but passes the current reference
            // state. A stop enables them with fixed arguments true and false for the last two.
            switch (e.TestState)
            {
            case Domain.Workflow.DomainTestState.TestStarting:
            case Domain.Workflow.DomainTestState.RecomputeStarting:
                View.SetControlsEnabled(false, ProjectStorage.ReferenceDataLocked, ReferenceShown);
                break;

            case Domain.Workflow.DomainTestState.TestStopped:
            case Domain.Workflow.DomainTestState.RecomputeStopped:
                View.SetControlsEnabled(true, true, false);
                break;
            }
        }

        // PRIVATE

        private bool ReferenceShown
        {
            // True when the frame index currently shown equals the project's reference frame
            // index.
            get { return ShownFramesManager.FrameIndexOrNegative == ProjectStorage.ReferenceFrameIndexOrNegative; }
        }

        /// <summary>
        /// Gathers vector density, vector multiplier and the reference reset interval, then the
        /// three correlation option groups, into one object set on the view.
        /// </summary>
        private void RefreshComputationParametersInUi()
        {
            var cp = new ComputationParameters
            {
                VectorDensity = _presentationSettings.PostProcessingParameters.VectorDensity,
                VectorMultiplier = _presentationSettings.PostProcessingParameters.VectorMultiplier,
                CorrelationFrameInterval = _computationSettings.CorrelationParameters.IncrementalCorrelationParameters.ImagesBetweenReferenceImageResets,
            };

            // Maps one correlation option set to the view's basic parameters. It is used for the
            // single camera, left-to-right and width settings.
            Func<CorrelationOptions, BasicComputationParameters> convert = opt =>
                new BasicComputationParameters
                {
                    TemplateHeight = opt.TemplateSizeHeight,
                    TemplateWidth = opt.TemplateSizeWidth,
                    CorrelationSpeed = opt.Speed,
                    TransformType = opt.Parameters
                };

            cp.Single = convert(_computationSettings.CorrelationParameters.SingleCameraCorrelationParameters);
            cp.LR = convert(_computationSettings.CorrelationParameters.LeftToRightCameraCorrelationParameters);
            cp.Width = convert(_computationSettings.WidthMeasurementParameters.WidthCorrelationParameters);

            // Recomputed on every refresh. Sizes made unequal elsewhere end the mirroring, and
            // making them equal turns it back on.
            _syncSingleAndLRTemplate = cp.Single.TemplateWidth == cp.LR.TemplateWidth && cp.Single.TemplateHeight == cp.LR.TemplateHeight;
            View.ComputationParameters = cp;
        }

        /// <summary>
        /// Like the setters below, writes into the shared settings object and then commits it. No
        /// view refresh is called here directly.
        /// </summary>
        public Size SingleTemplateSize
        {
            set
            {
                _computationSettings.CorrelationParameters.SingleCameraCorrelationParameters.TemplateSizeWidth = value.Width;
                _computationSettings.CorrelationParameters.SingleCameraCorrelationParameters.TemplateSizeHeight = value.Height;

                if (_syncSingleAndLRTemplate)
                {
                    _computationSettings.CorrelationParameters.LeftToRightCameraCorrelationParameters.TemplateSizeWidth = value.Width;
                    _computationSettings.CorrelationParameters.LeftToRightCameraCorrelationParameters.TemplateSizeHeight = value.Height;
                }

                SettingsLocator.Instance.CommitChangesInSettings<ComputationSettings>();
            }
        }

        public Size LRTemplateSize
        {
            set
            {
                _computationSettings.CorrelationParameters.LeftToRightCameraCorrelationParameters.TemplateSizeWidth = value.Width;
                _computationSettings.CorrelationParameters.LeftToRightCameraCorrelationParameters.TemplateSizeHeight = value.Height;

                if (_syncSingleAndLRTemplate)
                {
                    _computationSettings.CorrelationParameters.SingleCameraCorrelationParameters.TemplateSizeWidth = value.Width;
                    _computationSettings.CorrelationParameters.SingleCameraCorrelationParameters.TemplateSizeHeight = value.Height;
                }

                SettingsLocator.Instance.CommitChangesInSettings<ComputationSettings>();
            }
        }

        /// <summary>
        /// The width template is not mirrored to either of the other templates.
        /// </summary>
        public Size WidthTemplateSize
        {
            set
            {
                _computationSettings.WidthMeasurementParameters.WidthCorrelationParameters.TemplateSizeWidth = value.Width;
                _computationSettings.WidthMeasurementParameters.WidthCorrelationParameters.TemplateSizeHeight = value.Height;
                SettingsLocator.Instance.CommitChangesInSettings<ComputationSettings>();
            }
        }

        /// <summary>
        /// Vector settings belong to the presentation settings, so they commit that group instead
        /// of the computation settings.
        /// </summary>
        public int VectorDensity
        {
            set
            {
                _presentationSettings.PostProcessingParameters.VectorDensity = value;
                SettingsLocator.Instance.CommitChangesInSettings<PresentationSettings>();
            }
        }

        public float VectorMultiplier
        {
            set
            {
                _presentationSettings.PostProcessingParameters.VectorMultiplier = value;
                SettingsLocator.Instance.CommitChangesInSettings<PresentationSettings>();
            }
        }

        public int CorrelationFrameInterval
        {
            set
            {
                // Stored as the number of images between reference image resets in the incremental
                // correlation parameters.
                _computationSettings.CorrelationParameters.IncrementalCorrelationParameters.ImagesBetweenReferenceImageResets = value;
                SettingsLocator.Instance.CommitChangesInSettings<ComputationSettings>();
            }
        }

        public CorrelationSpeed SingleCorrelationSpeed
        {
            set
            {
                _computationSettings.CorrelationParameters.SingleCameraCorrelationParameters.Speed = value;
                SettingsLocator.Instance.CommitChangesInSettings<ComputationSettings>();
            }
        }

        public CorrelationSpeed LRCorrelationSpeed
        {
            set
            {
                _computationSettings.CorrelationParameters.LeftToRightCameraCorrelationParameters.Speed = value;
                SettingsLocator.Instance.CommitChangesInSettings<ComputationSettings>();
            }
        }

        public CorrelationSpeed WidthCorrelationSpeed
        {
            set
            {
                _computationSettings.WidthMeasurementParameters.WidthCorrelationParameters.Speed = value;
                SettingsLocator.Instance.CommitChangesInSettings<ComputationSettings>();
            }
        }

        public CorrelatedParameters SingleTransformType
        {
            set
            {
                _computationSettings.CorrelationParameters.SingleCameraCorrelationParameters.Parameters = value;
                SettingsLocator.Instance.CommitChangesInSettings<ComputationSettings>();
            }
        }

        public CorrelatedParameters LRTransformType
        {
            set
            {
                _computationSettings.CorrelationParameters.LeftToRightCameraCorrelationParameters.Parameters = value;
                SettingsLocator.Instance.CommitChangesInSettings<ComputationSettings>();
            }
        }

        public CorrelatedParameters WidthTransformType
        {
            set
            {
                _computationSettings.WidthMeasurementParameters.WidthCorrelationParameters.Parameters = value;
                SettingsLocator.Instance.CommitChangesInSettings<ComputationSettings>();
            }
        }

        public void FindOptimalTemplateSize()
        {
            // Searches for the single camera correlation template. The stereo variant below does
            // the same for left-to-right.
            FindOptimalTemplateSize(_computationSettings.CorrelationParameters.SingleCameraCorrelationParameters);
        }

        public void FindOptimalStereoTemplateSize()
        {
            FindOptimalTemplateSize(_computationSettings.CorrelationParameters.LeftToRightCameraCorrelationParameters);
        }

        private void FindOptimalTemplateSize(CorrelationOptions correlationOptions)
        {
            // Both the reference data and the shown frame come from camera index 0 of this scene.
            ReferenceTrackedData referenceData = _sceneStorage.CameraStorages[0].ReferenceData;

            // The shown frame is disposed after use. If no frame is shown, the method returns
            // without a message.
            using (var shownFrame = ShownFramesManager.GetShownFrame(_sceneIndex, 0))
            {
                if (shownFrame == null)
                    return;

                int? result = EvraRen.Domain.Misc.CorrelationTools.FindOptimalTemplateSide(referenceData, shownFrame.Value, correlationOptions);

                if (result.HasValue)
                {
                    // One side length sets both dimensions, giving a square template. The options
                    // object lives inside the settings, so the commit stores it.
                    // Single/left-to-right mirroring is not applied here.
                    correlationOptions.TemplateSizeHeight = correlationOptions.TemplateSizeWidth = result.Value;
                    SettingsLocator.Instance.CommitChangesInSettings<ComputationSettings>();
                }
                else
                {
                    MessageReporter.ReportInfo(PresenterStrings.failedToFindOptimalTemplateSize, false);
                }
            }
        }

        // EVENTS

        private void ProjectStorage_DataCleared(object sender, EventArgs e)
        {
            // Ignored during a live test or recompute. Otherwise the controls are disabled and the
            // reference lock is passed as false.
            if (TestManager.LiveTestRunning || TestManager.RecomputationRunning)
                return;

            View.SetControlsEnabled(false, false, ReferenceShown);
        }

        private void PresentationSettings_PropertyChanged(object sender, PresentationSettingPropertyName args)
        {
            // Only post-processing changes affect the vector values shown by the view.
            if (args == PresentationSettingPropertyName.PostProcessingParameters)
                RefreshComputationParametersInUi();
        }

        private void ComputationSettings_PropertyChanged(object sender, ComputationSettingPropertyName args)
        {
            switch (args)
            {
            case ComputationSettingPropertyName.CorrelationParameters:
            case ComputationSettingPropertyName.WidthMeasurementParameters:
                RefreshComputationParametersInUi();
                break;
            }
        }

        private void ShownFramesManager_ShownFrames(object sender, ShownFramesEventArgs e)
        {
            // After a seek the reference frame may or may not be shown, so the controls are
            // re-evaluated with the current lock and shown state.
            if (e.EventType == ShownFramesEventType.SeekPerformed)
            {
                View.SetControlsEnabled(false, ProjectStorage.ReferenceDataLocked, ReferenceShown);
            }
        }
    }
}
