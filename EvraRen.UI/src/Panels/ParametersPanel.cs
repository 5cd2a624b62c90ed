/*
 * A WinForms user control that shows and edits computation parameters: incremental correlation
 * interval, vector density and multiplier, and a template size, correlation speed and transform
 * type for each of the in-time, left-right and width rows. The presenter pushes values in through
 * the ComputationParameters setter, which runs inside Link.RunBlocking, and user edits flow back
 * out through handlers that set the matching ParametersPanelPresenter property inside
 * Link.RunEventHandler. Reinitialize must run before any user edit, because it is the only place
 * that assigns Presenter, which every handler dereferences. Reinitialize also hides, once, the
 * rows that do not fit the scene type in Id, and the ComputationParameters setter can re-show the
 * left-right template row for stereo scenes.
 */
using System;
using System.ComponentModel;
using EvraRen.Presenter.Base;
using EvraRen.Presenter.Panels;
using EvraRen.Presenter.Panels.Views;
using EvraRen.UI.Controls;
using EvraRen.UI.Properties;
using EvraRen.Domain.DataTypes;
using EvraRen.Domain.DataTypes.Settings;
using DigitalImageCorrelation;
using EvraRen.Utilities;

namespace EvraRen.UI.Panels {
  public partial class ParametersPanel :
    System.Windows.Forms.UserControl, IParametersPanelView {

    public ParametersPanel() {
      InitializeComponent();
      // In the designer, only the generated layout is built; combo box data, tooltips and handlers
      // need runtime types and settings objects.
      if (FormExtensions.IsInDesignMode())
        return;
      InitComboboxes();
      InitTooltips();
      // Handlers are attached after the combo boxes get their data sources, so the selection
      // changes raised by that binding reach no handler while Presenter is still unset.
      RegisterUIEvents();
    }

    #region Properties

    /// <summary>
    /// When false, Reinitialize leaves every row's visibility as the host set it instead of
    /// deriving it from the scene type.
    /// </summary>
    [DefaultValue(true)]
    public bool UiDrivenByScene {
      get { return _uiDrivenByScene; }
      set { _uiDrivenByScene = value; }
    }
    bool _uiDrivenByScene = true;

    /// <summary>
    /// Each visibility property keeps its own backing field, so the getter returns the last
    /// requested value rather than Control.Visible, which reads false while any parent is hidden.
    /// </summary>
    [DefaultValue(true)]
    public bool IncrementalStepVisible {
      get {
        return _incrementalStepVisible;
      }
      set {
        // The chained assignment gives the editor, its label and the backing field the same value.
        _correlationFrameInterval.Visible = _incrementCorrelationLbl.Visible = _incrementalStepVisible = value;
      }
    }
    bool _incrementalStepVisible = true;

    [DefaultValue(true)]
    public bool VectorDensityVisible {
      get { return _vectorDensityVisible; }
      set {
        _vectorDensity.Visible = _vectorDensityLbl.Visible = _vectorDensityVisible = value;
      }
    }
    bool _vectorDensityVisible = true;

    [DefaultValue(true)]
    public bool VectorMultiplierVisible {
      get { return _vectorMultiplierVisible; }
      set {
        _vectorMultiplier.Visible = _vectorMultiplierLbl.Visible = _vectorMultiplierVisible = value;
      }
    }
    bool _vectorMultiplierVisible = true;

    [DefaultValue(true)]
    public bool TemplateSizeInTimeVisible {
      get { return _templateSizeInTimeVisible; }
      set {
        // The in-time template row also owns the automatic template size button, which is hidden
        // with it.
        _singleTemplateSize.Visible = _templateSizeInTimeLbl.Visible = _autoTemplateSize.Visible = _templateSizeInTimeVisible = value;
      }
    }
    bool _templateSizeInTimeVisible = true;

    [DefaultValue(true)]
    public bool TemplateSizeStereoVisible {
      get { return _templateSizeStereoVisible; }
      set {
        _LRTemplateSize.Visible = _templateSizeLRLbl.Visible = _autoTemplateSizeStereo.Visible = _templateSizeStereoVisible = value;
      }
    }
    bool _templateSizeStereoVisible = true;

    [DefaultValue(true)]
    public bool TemplateSizeWidthVisible {
      get { return _templateSizeWidthVisible; }
      set {
        _widthTemplateSize.Visible = _templatSizeWidthLbl.Visible = _templateSizeWidthVisible = value;
      }
    }
    bool _templateSizeWidthVisible = true;

    [DefaultValue(true)]
    public bool CorrelationSpeedInTimeVisible {
      get { return _correlationSpeedInTimeVisible; }
      set {
        _singleCorrelationSpeed.Visible = _correlSpeedInTimeLbl.Visible = _correlationSpeedInTimeVisible = value;
      }
    }
    bool _correlationSpeedInTimeVisible = true;

    [DefaultValue(true)]
    public bool CorrelationSpeedStereoVisible {
      get { return _correlationSpeedStereoVisible; }
      set {
        _LRCorrelationSpeed.Visible = _correlSpeedLRLbl.Visible = _correlationSpeedStereoVisible = value;
      }
    }
    bool _correlationSpeedStereoVisible = true;

    [DefaultValue(true)]
    public bool CorrelationSpeedWidthVisible {
      get { return _correlationSpeedWidthVisible; }
      set {
        _widthCorrelationSpeed.Visible = _correlSpeedWidthLbl.Visible = _correlationSpeedWidthVisible = value;
      }
    }
    bool _correlationSpeedWidthVisible = true;

    [DefaultValue(true)]
    public bool TransformTypeInTimeVislibe {
      get { return _transformTypeInTimeVislibe; }
      set {
        _singleTransformType.Visible = _transformTypeInTimeLbl.Visible = _transformTypeInTimeVislibe = value;
      }
    }
    bool _transformTypeInTimeVislibe = true;

    public bool TransformTypeStereoVisible {
      get { return _transformTypeStereoVisible; }
      set {
        _LRTransformType.Visible = _transformTypeLRLbl.Visible = _transformTypeStereoVisible = value;
      }
    }
    bool _transformTypeStereoVisible = true;

    [DefaultValue(true)]
    public bool TransformTypeWidthVisible {
      get { return _transformTypeWidthVisible; }
      set {
        _widthTransformType.Visible = _transformTypeWidthLbl.Visible = _transformTypeWidthVisible = value;
      }
    }
    bool _transformTypeWidthVisible = true;

    /// <summary>
    /// Write-only; there is no getter, so the current values are read back only through the
    /// presenter properties set by the handlers.
    /// </summary>
    public ComputationParameters ComputationParameters {
      set {
        Link.RunBlocking(() => {
          _correlationFrameInterval.SetValueSafely(value.CorrelationFrameInterval);
          _vectorDensity.SetValueSafely(value.VectorDensity);
          // The multiplier is held as a float in the parameters but a decimal in the editor; the
          // handler converts it back to float.
          _vectorMultiplier.SetValueSafely((decimal)value.VectorMultiplier);

          var singleWidthHeight = new NumericPair(value.Single.TemplateWidth, value.Single.TemplateHeight);
          // The width and height are combined into one pair editor, which shows them with 'x'
          // between them.
          _singleTemplateSize.SetAnyValue(singleWidthHeight);
          // Assigning SelectedItem can raise SelectedIndexChanged, so these assignments may run
          // the handlers from RegisterUIEvents, which go through Link.RunEventHandler.
          _singleCorrelationSpeed.SelectedItem = value.Single.CorrelationSpeed;
          _singleTransformType.SelectedItem = value.Single.TransformType;

          var leftRightWidthHeight = new NumericPair(value.LR.TemplateWidth, value.LR.TemplateHeight);
          _LRTemplateSize.SetAnyValue(leftRightWidthHeight);
          _LRCorrelationSpeed.SelectedItem = value.LR.CorrelationSpeed;
          _LRTransformType.SelectedItem = value.LR.TransformType;

          var widthWidthHeight = new NumericPair(value.Width.TemplateWidth, value.Width.TemplateHeight);
          _widthTemplateSize.SetAnyValue(widthWidthHeight);
          _widthCorrelationSpeed.SelectedItem = value.Width.CorrelationSpeed;
          _widthTransformType.SelectedItem = value.Width.TransformType;

          // In a stereo scene, the left-right template row and the in-time label are shown only
          // when the two sizes differ in width or height. For example, 21x21 against 21x21 hides
          // them, while 21x21 against 31x21 shows them. This overrides what Reinitialize set, and
          // it can show the row again.
          if (Id.SceneType == SceneGroupConfigType.Stereo) {
            // Despite its name, this flag is true when the in-time and left-right sizes differ.
            bool areEqual = singleWidthHeight.FirstValue != leftRightWidthHeight.FirstValue || singleWidthHeight.SecondValue != leftRightWidthHeight.SecondValue;
            _templateSizeInTimeLbl.Visible = areEqual;
            TemplateSizeStereoVisible = areEqual;
          }
        });
      }
    }
    #endregion Properties


    #region Methods

    /// <summary>
    /// While a test runs every editor is disabled; a locked reference disables all but vector
    /// density and multiplier; the two automatic size buttons also need the reference shown. For
    /// example, false, false, false leaves everything enabled except those two buttons.
    /// </summary>
    public void SetControlsEnabled(bool testRunning, bool referenceLocked, bool referenceShown) {
      Link.RunBlocking(() => {
        _correlationFrameInterval.Enabled = !testRunning && !referenceLocked;
        _vectorDensity.Enabled = !testRunning;
        _vectorMultiplier.Enabled = !testRunning;
        _singleTemplateSize.Enabled = !testRunning && !referenceLocked;
        _autoTemplateSize.Enabled = !testRunning && !referenceLocked && referenceShown;
        _singleCorrelationSpeed.Enabled = !testRunning && !referenceLocked;
        _singleTransformType.Enabled = !testRunning && !referenceLocked;
        _LRTemplateSize.Enabled = !testRunning && !referenceLocked;
        _autoTemplateSizeStereo.Enabled = !testRunning && !referenceLocked && referenceShown;
        _LRCorrelationSpeed.Enabled = !testRunning && !referenceLocked;
        _LRTransformType.Enabled = !testRunning && !referenceLocked;
        _widthTemplateSize.Enabled = !testRunning && !referenceLocked;
        _widthCorrelationSpeed.Enabled = !testRunning && !referenceLocked;
        _widthTransformType.Enabled = !testRunning && !referenceLocked;
      });
    }

    /// <summary>
    /// Each handler copies one editor's value into the matching presenter property; the two buttons
    /// ask the presenter to search for a template size.
    /// </summary>
    private void RegisterUIEvents() {
      _singleTemplateSize.ValueChanged += (s, e) => Link.RunEventHandler(() => Presenter.Value.SingleTemplateSize = _singleTemplateSize.Value.ToSize());
      _LRTemplateSize.ValueChanged += (s, e) => Link.RunEventHandler(() => Presenter.Value.LRTemplateSize = _LRTemplateSize.Value.ToSize());
      _widthTemplateSize.ValueChanged += (s, e) => Link.RunEventHandler(() => Presenter.Value.WidthTemplateSize = _widthTemplateSize.Value.ToSize());

      // The interval and density editors have no decimal places, so the int cast drops no
      // fraction.
      _correlationFrameInterval.ValueChanged += (s, e) => Link.RunEventHandler(() => Presenter.Value.CorrelationFrameInterval = (int)_correlationFrameInterval.Value);
      _vectorDensity.ValueChanged += (s, e) => Link.RunEventHandler(() => Presenter.Value.VectorDensity = (int)_vectorDensity.Value);
      _vectorMultiplier.ValueChanged += (s, e) => {
        // The step tracks ten percent of the current value, with a floor of 0.01: at 2.00 the
        // arrows move by 0.20, and at 0.05 the computed 0.005 is raised to 0.01. This runs before
        // and outside RunEventHandler, so it happens even when the presenter call does not.
        _vectorMultiplier.Increment = Math.Max(_vectorMultiplier.Value * 0.1M, 0.01M);
        Link.RunEventHandler(() => Presenter.Value.VectorMultiplier = (float)_vectorMultiplier.Value);
      };

      // SelectedItem holds a boxed value from the browsable values list, so it is unboxed straight
      // to the enum.
      _singleCorrelationSpeed.SelectedIndexChanged += (s, e) => Link.RunEventHandler(() => Presenter.Value.SingleCorrelationSpeed = (CorrelationSpeed)_singleCorrelationSpeed.SelectedItem);
      _singleTransformType.SelectedIndexChanged += (s, e) => Link.RunEventHandler(() => Presenter.Value.SingleTransformType = (CorrelatedParameters)_singleTransformType.SelectedItem);

      _LRCorrelationSpeed.SelectedIndexChanged += (s, e) => Link.RunEventHandler(() => Presenter.Value.LRCorrelationSpeed = (CorrelationSpeed)_LRCorrelationSpeed.SelectedItem);
      _LRTransformType.SelectedIndexChanged += (s, e) => Link.RunEventHandler(() => Presenter.Value.LRTransformType = (CorrelatedParameters)_LRTransformType.SelectedItem);

      _widthCorrelationSpeed.SelectedIndexChanged += (s, e) => Link.RunEventHandler(() => Presenter.Value.WidthCorrelationSpeed = (CorrelationSpeed)_widthCorrelationSpeed.SelectedItem);
      _widthTransformType.SelectedIndexChanged += (s, e) => Link.RunEventHandler(() => Presenter.Value.WidthTransformType = (CorrelatedParameters)_widthTransformType.SelectedItem);

      _autoTemplateSize.Click += (s, e) => Link.RunEventHandler(Presenter.Value.FindOptimalTemplateSize);
      _autoTemplateSizeStereo.Click += (s, e) => Link.RunEventHandler(Presenter.Value.FindOptimalStereoTemplateSize);
    }

    /// <summary>
    /// Each combo box gets its own Clone of the value list; boxes bound to one shared object in the
    /// same BindingContext share a current position and would change selection together.
    /// </summary>
    private void InitComboboxes() {
      var correlationParametersValues = typeof(CorrelatedParameters).GetBrowsableValues();
      _singleTransformType.DataSource = correlationParametersValues.Clone();
      _LRTransformType.DataSource = correlationParametersValues.Clone();
      _widthTransformType.DataSource = correlationParametersValues.Clone();

      var correlationSpeedValues = typeof(CorrelationSpeed).GetBrowsableValues();
      _singleCorrelationSpeed.DataSource = correlationSpeedValues.Clone();
      _LRCorrelationSpeed.DataSource = correlationSpeedValues.Clone();
      _widthCorrelationSpeed.DataSource = correlationSpeedValues.Clone();
    }

    /// <summary>
    /// Tooltip texts are the descriptions declared on the matching settings properties, read from
    /// freshly constructed settings objects, so editing those descriptions changes the tooltips.
    /// </summary>
    private void InitTooltips() {
      var presentationSettings = new PresentationSettings();
      var computationSettings = new ComputationSettings();
      var correlSettings = computationSettings.CorrelationParameters;
      var transformationSettings = computationSettings.WidthMeasurementParameters;

      _toolTip.SetToolTip(_correlationFrameInterval, correlSettings.IncrementalCorrelationParameters.GetPropertyDescription(@"ImagesBetweenReferenceImageResets"));
      _toolTip.SetToolTip(_vectorDensity, presentationSettings.PostProcessingParameters.GetPropertyDescription(@"VectorDensity"));
      _toolTip.SetToolTip(_vectorMultiplier, presentationSettings.PostProcessingParameters.GetPropertyDescription(@"VectorMultiplier"));

      _toolTip.SetToolTip(_singleTemplateSize, correlSettings.GetPropertyDescription(@"SingleCameraCorrelationTemplate"));
      _toolTip.SetToolTip(_LRTemplateSize, correlSettings.GetPropertyDescription(@"LeftToRightCameraCorrelationTemplate"));
      _toolTip.SetToolTip(_widthTemplateSize, transformationSettings.GetPropertyDescription(@"WidthCorrelationTemplate"));

      _toolTip.SetToolTip(_singleCorrelationSpeed, correlSettings.SingleCameraCorrelationParameters.GetPropertyDescription(@"Speed"));
      _toolTip.SetToolTip(_LRCorrelationSpeed, correlSettings.LeftToRightCameraCorrelationParameters.GetPropertyDescription(@"Speed"));
      _toolTip.SetToolTip(_widthCorrelationSpeed, transformationSettings.WidthCorrelationParameters.GetPropertyDescription(@"Speed"));

      _toolTip.SetToolTip(_singleTransformType, correlSettings.SingleCameraCorrelationParameters.GetPropertyDescription(@"Parameters"));
      _toolTip.SetToolTip(_LRTransformType, correlSettings.LeftToRightCameraCorrelationParameters.GetPropertyDescription(@"Parameters"));
      _toolTip.SetToolTip(_widthTransformType, transformationSettings.WidthCorrelationParameters.GetPropertyDescription(@"Parameters"));

      // Both automatic size buttons share one localized text.
      _toolTip.SetToolTip(_autoTemplateSize, UiStrings.autoTemplateSize);
      _toolTip.SetToolTip(_autoTemplateSizeStereo, UiStrings.autoTemplateSize);
    }

    #endregion

    #region IParametersPanelView Members
    public WindowId Id { get; set; }
    public IUserInterfaceLink Link { get; set; }
    /// <summary>
    /// Assigned only by Reinitialize; every handler reads Presenter.Value, so a user edit before
    /// that call would dereference null.
    /// </summary>
    private Lazy<ParametersPanelPresenter> Presenter;
    public bool VetoWindowClose { get; set; }

    /// <summary>
    /// Reads Id.SceneType, so Id is expected to be set before this call.
    /// </summary>
    public void Reinitialize(IPresenterFactory factory) {
      // An existing presenter from the factory is reused, and one is created only when none is
      // returned.
      Presenter = factory.GetPresenter<ParametersPanelPresenter>() ?? factory.CreatePresenter<ParametersPanelPresenter>();
      // The visibility setup runs once per control, however often Reinitialize is called, and only
      // when UiDrivenByScene is true; later calls just refresh Presenter.
      if (!_uiInitialized && UiDrivenByScene) {

        // The width rows belong only to mono scenes, and the stereo rows only to stereo scenes.
        if (Id.SceneType != SceneGroupConfigType.Mono) {
          TemplateSizeWidthVisible = false;
          TransformTypeWidthVisible = false;
          CorrelationSpeedWidthVisible = false;
        }


        // A scene that is neither mono nor stereo also fails the mono test above, so it loses both
        // the width and the stereo rows.
        if (Id.SceneType != SceneGroupConfigType.Stereo) {
          TemplateSizeStereoVisible = false;
          TransformTypeStereoVisible = false;
          CorrelationSpeedStereoVisible = false;
        }
        // The in-time label is hidden when neither other row of its group is visible. For a mono
        // scene the width rows stay visible, so all three in-time labels remain.
        if (!TemplateSizeWidthVisible && !TemplateSizeStereoVisible) {
          _templateSizeInTimeLbl.Visible = false;
        }
        if (!TransformTypeWidthVisible && !TransformTypeStereoVisible) {
          _transformTypeInTimeLbl.Visible = false;
        }
        if (!CorrelationSpeedWidthVisible && !CorrelationSpeedStereoVisible) {
          _correlSpeedInTimeLbl.Visible = false;
        }
        // Set only after the whole setup, so a call with UiDrivenByScene false leaves the setup
        // for a later call once the flag is true.
        _uiInitialized = true;
      }
    }

    public void ReleaseResources() {

    }

    #endregion

    /// <summary>
    /// False until Reinitialize has applied the scene-based visibility once.
    /// </summary>
    bool _uiInitialized = false;
  }
}
