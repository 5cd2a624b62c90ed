/*
 * Hosts the live-camera controls and links them to two presenters: the designer code builds the
 * controls, the constructor wires their events, and each handler forwards the new value through
 * Link.RunEventHandler to the camera or scene-AOI presenter. In the other direction, the
 * presenters update the panel through the ICameraPanelView members, which apply their changes
 * through Link.RunBlocking. Reinitialize must run before any handler fires, because the handlers
 * dereference Presenter and AoiPresenter. EnableDisableCameraControls records whether AOI
 * positioning is supported, and the AOI checkbox handler reads that flag when selection is
 * activated.
 */
#region ---------------------------------------- Using Directives ----------------------------------------

using System;
using System.Drawing;
using System.Globalization;
using System.Linq;
using System.Windows.Forms;
using EvraRen.Domain.Cameras;
using EvraRen.Presenter.Base;
using EvraRen.Presenter.Panels;
using EvraRen.Presenter.Panels.Views;
using EvraRen.Presenter.Windows;
using EvraRen.UI.Controls;
using EvraRen.UI.Properties;
using EvraRen.Utilities;

using static EvraRen.Domain.DataTypes.SceneGroupConfigType;

#endregion

namespace EvraRen.UI.Panels
{
    #region ========================================> CameraPanel <=====================================

    /// <summary>
    /// A panel that provides different controls related to the camera.
    /// </summary>
    public partial class CameraPanel : UserControl, ICameraPanelView
    {
        #region < Data Members / Accessors >

        /// <summary>
        /// Set by EnableDisableCameraControls and stays false until that runs. Its negation is
        /// passed to ActivateAoiSelection.
        /// </summary>
        private bool _aoiPositionSupported;

        /// <summary>
        /// Both are assigned in Reinitialize and stay null before that, so an event arriving
        /// earlier would throw. Handlers read .Value, so each presenter is created on first use
        /// rather than at assignment.
        /// </summary>
        private Lazy<SceneAoiPresenter>        AoiPresenter;
        private Lazy<CameraPanelPresenter>     Presenter;

        #endregion

        #region < Constructor >

        public CameraPanel()
        {
            this.InitializeComponent();

            // In the designer there is no Link or factory, so no events are wired.
            if (FormExtensions.IsInDesignMode()) return;

            this.RegisterUIEvents();
            // Starts with the width and height inputs disabled and the AOI button showing its
            // activate text and colour.
            this.EnableAoiValuesAndSetButtonText(false);
        }

        private void RegisterUIEvents()
        {
            // The checked state chooses start or stop. Setting RunCameraButtonChecked to a
            // different value also raises this event, so the presenter is called again.
            this._startStopCamera.CheckedChanged += (s, e) => this.Link.RunEventHandler(() => {
                if (this._startStopCamera.Checked)
                    this.Presenter.Value.StartCamera();
                else
                    this.Presenter.Value.StopCamera();
            });
            this._shutterMs.ValueChanged += (s, e) => {
                // Zero or negative values are not forwarded.
                if (this._shutterMs.Value <= 0)
                    return;

                this.Link.RunEventHandler(() => this.Presenter.Value.ShutterMs = this._shutterMs.Value);
            };
            this._autoShutterChb.CheckedChanged += (s, e) => this.Link.RunEventHandler(() =>
            {
                // The manual shutter input is locked while auto shutter is on, matching the rule
                // EnableDisableCameraControls applies.
                this._shutterMs.Enabled = !this._autoShutterChb.Checked;
                this.Presenter.Value.AutoShutterEnabled = this._autoShutterChb.Checked;
            });
            this._gainISO.ValueChanged += (s, e) => this.Link.RunEventHandler(() => this.Presenter.Value.GainISO = this._gainISO.Value);
            // The items are invariant-culture integer strings written by SetCameraProperties, so
            // int.Parse reads them back directly.
            this._highSNR.SelectedIndexChanged += (s, e) => this.Link.RunEventHandler(() => this.Presenter.Value.HighSNR = int.Parse(this._highSNR.SelectedItem.ToString()));
            this._cameraConfiguration.Click += (s, e) => this.Link.RunEventHandler(() => this.Presenter.Value.ShowConfigDialog());
            this._setFPS.ValueChanged += (s, e) => this.Link.RunEventHandler(() => this.Presenter.Value.FPS = this._setFPS.Value);

            // Both inputs share one handler, which reads width and height together through
            // AoiFrameSize.
            this._frameWidth.ValueChanged += (s, e) => this.Link.RunEventHandler((this.UpdateAoiFrameSize));
            this._frameHeight.ValueChanged += (s, e) => this.Link.RunEventHandler((this.UpdateAoiFrameSize));
            this._aoiSelection.CheckedChanged += (s, e) => this.Link.RunEventHandler(() =>
            {
                // Checking the box starts selection and unchecking it applies the selection, so
                // the button toggles between activate and apply.
                if (this._aoiSelection.Checked)
                    this.AoiPresenter.Value.ActivateAoiSelection(!this._aoiPositionSupported);
                else
                    this.AoiPresenter.Value.ApplyAoiSelection();

                this.EnableAoiValuesAndSetButtonText(this._aoiSelection.Checked);
            });
            this._lightOnOff.Click += this.TurnLights;
        }

        private void TurnLights(object s, EventArgs e)
        {
            // Presenter.Value is read at click time, when the method group is bound.
            this.Link.RunEventHandler(this.Presenter.Value.TurnLightsOnOff);
        }

        private void UpdateAoiFrameSize()
        {
            // The getter truncates each decimal value to an int.
            this.AoiPresenter.Value.UpdateCameraAoiSize(this.AoiFrameSize);
        }

        #endregion

        #region < IUserControl Stuff >

        #region Public Stuff

        public WindowId Id { get; set; }

        public IUserInterfaceLink Link { get; set; }
        public bool VetoWindowClose { get; set; } = false;

        /// <summary>
        /// A new camera presenter is always created. For the AOI presenter, an existing
        /// SceneAoiPresenter from the factory is reused if there is one; otherwise the subclass
        /// matching the scene type is created. Any other scene type throws.
        /// </summary>
        public void Reinitialize(IPresenterFactory factory)
        {
            this.Presenter = factory.CreatePresenter<CameraPanelPresenter>();

            switch (this.Id.SceneType)
            {
                case Mono:
                    this.AoiPresenter = factory.GetPresenter<SceneAoiPresenter>() ?? factory.CreatePresenter<MonoSceneAoiPresenter, SceneAoiPresenter>();
                    break;

                case Stereo:
                    this.AoiPresenter = factory.GetPresenter<SceneAoiPresenter>() ?? factory.CreatePresenter<StereoSceneAoiPresenter, SceneAoiPresenter>();
                    break;

                case StitchedMono:
                    this.AoiPresenter = factory.GetPresenter<SceneAoiPresenter>() ?? factory.CreatePresenter<StitchedMonoSceneAoiPresenter, SceneAoiPresenter>();
                    break;

                default:
                    throw new NotImplementedException($"Specified scene type is not supported by the {nameof(GLCanvasWithToolsPanel)}.");
            }
        }

        public void ReleaseResources()
        {
        }

        #endregion

        #endregion < IUserControl Stuff >

        #region < ICameraPanelView >

        public bool RunCameraButtonChecked
        {
            get => this._startStopCamera.Checked;
            // If Link is null, the assignment is silently skipped.
            set
            {
                (this.Link)?.RunBlocking(() => this._startStopCamera.Checked = value);
            }
        }
        /// <summary>
        /// Explicit implementation that forwards to the control's own Enabled.
        /// </summary>
        bool IView.Enabled
        {
            get
            {
                return base.Enabled;
            }
            set
            {
                base.Enabled = value;
            }
        }
        public Size AoiFrameSize
        {
            get => new Size
            (
                (int) this._frameWidth.Value,
                (int) this._frameHeight.Value
            );
            // Width and height are written in one blocking call; nothing happens if Link is null.
            set
            {
                (this.Link)?.RunBlocking(() =>
                {
                    this._frameWidth.SetValueSafely(value.Width);
                    this._frameHeight.SetValueSafely(value.Height);
                });
            }
        }
        public bool AoiSelectionActiveButtonChecked
        {
            get => this._aoiSelection.Checked;
            set
            {
                // Returning early when the value is unchanged prevents redundant work. A real
                // change raises CheckedChanged, which also calls the AOI presenter.
                if (this._aoiSelection.Checked == value)
                    return;

                (this.Link)?.RunBlocking(() =>
                {
                    this._aoiSelection.Checked = value;
                    this.EnableAoiValuesAndSetButtonText(value);
                });
            }
        }

        /// <summary>
        /// Unlike the properties, this calls Link without a null check. For each numeric input,
        /// Minimum and Maximum are set before the value so that the value lands within the new
        /// range.
        /// </summary>
        public void SetCameraProperties(CameraPropertiesDTO props)
        {
            this.Link.RunBlocking(() =>
            {
                // Only high-speed cameras get extra decimals, derived from the smallest shutter
                // time; other cameras keep the current setting.
                if (props.IsHighSpeed)
                {
                    this._shutterMs.DecimalPlaces = this.GetSuggestedDecimalPlaces(props.ShutterMs.Minimum);
                }

                this._shutterMs.Minimum = props.ShutterMs.Minimum;
                this._shutterMs.Maximum = props.ShutterMs.Maximum;
                this._shutterMs.SetValueSafely(props.ShutterMs.Value);

                this._gainISO.Minimum = props.GainISO.Minimum;
                this._gainISO.Maximum = props.GainISO.Maximum;
                this._gainISO.SetValueSafely(props.GainISO.Value);

                this._setFPS.Minimum = props.FPS.Minimum;
                this._setFPS.Maximum = props.FPS.Maximum;
                this._setFPS.SetValueSafely(props.FPS.Value);

                // The list is always emptied. If RangeItems is null, it stays empty and no item is
                // selected.
                this._highSNR.Items.Clear();
                if (props.HighSNR.RangeItems != null)
                {
                    this._highSNR.Items.AddRange(props.HighSNR.RangeItems.Select(number => number.ToString(CultureInfo.InvariantCulture)).ToArray<object>());
                    this._highSNR.SelectedItem = props.HighSNR.Value.ToString(CultureInfo.InvariantCulture);
                }

                // True when the maximum width times height is positive, e.g. 1920×1080. A zero
                // dimension gives 0, which drops both minimums to 0 so that an empty size is
                // accepted.
                var hasValues = (props.MaxSize.Width * props.MaxSize.Height) > 0;

                this._frameWidth.Minimum = hasValues?1:0;
                this._frameWidth.Maximum = props.MaxSize.Width;
                this._frameWidth.SetValueSafely(props.AOI.Width);

                this._frameHeight.Minimum = hasValues?1:0;
                this._frameHeight.Maximum = props.MaxSize.Height;
                this._frameHeight.SetValueSafely(props.AOI.Height);
            });
        }

        /// <summary>
        /// Applied in one blocking call: the start button's text and colour follow cameraRunning,
        /// and each input is enabled according to its feature flag.
        /// </summary>
        public void EnableDisableCameraControls(CameraSupportedFeature currentFeatures, bool cameraRunning, bool isRecordingRunning, bool autoShutterEnabled, bool aoiSizeSupported, bool aoiPositionSupported)
        {
            this.Link.RunBlocking(() =>
            {
                this._startStopCamera.Text = cameraRunning ? UiStrings.liveCameraStopStr : UiStrings.liveCameraRunStr;
                this._startStopCamera.BackColor = cameraRunning ? System.Drawing.Color.LightCoral : System.Drawing.Color.SkyBlue;

                this._shutterMs.Enabled = currentFeatures.HasFlag(CameraSupportedFeature.ShutterMs) && !autoShutterEnabled;
                this._autoShutterChb.Enabled = currentFeatures.HasFlag(CameraSupportedFeature.ShutterMs);
                this._gainISO.Enabled = currentFeatures.HasFlag(CameraSupportedFeature.GainISO);
                this._setFPS.Enabled = currentFeatures.HasFlag(CameraSupportedFeature.FPS);
                this._highSNR.Enabled = currentFeatures.HasFlag(CameraSupportedFeature.HighSNR);
                this._cameraConfiguration.Enabled = currentFeatures.HasFlag(CameraSupportedFeature.ConfigurationDialog);
                // Changing this raises the checkbox's CheckedChanged, which pushes
                // AutoShutterEnabled back to the presenter.
                this._autoShutterChb.Checked = autoShutterEnabled;

                this._aoiSelection.Enabled = aoiSizeSupported;
                this._aoiPositionSupported = aoiPositionSupported;

                // During recording, both inner tables (exposure, gain, light, SNR, size, AOI) are
                // disabled, while the start button and FPS remain usable.
                this._controlsNotForTest1.Enabled = this._controlsNotForTest2.Enabled = !isRecordingRunning;
            });
        }
        /// <summary>
        /// Sets the button directly without going through Link.
        /// </summary>
        public void EnableTurningLightsOnOff(bool enabled)
        {
            this._lightOnOff.Enabled = enabled;
        }

        #endregion
        /// <summary>
        /// Checked means selection is in progress: the button offers apply in coral, and the size
        /// inputs become editable. Unchecked restores the activate text, blue colour and disabled
        /// inputs.
        /// </summary>
        private void EnableAoiValuesAndSetButtonText(bool buttonChecked)
        {
            if (buttonChecked)
            {
                this._aoiSelection.Text = UiStrings.applyAOISelection;
                this._aoiSelection.BackColor = System.Drawing.Color.LightCoral;
            }
            else
            {
                this._aoiSelection.Text = UiStrings.activateAOISelection;
                this._aoiSelection.BackColor = System.Drawing.Color.SkyBlue;
            }

            this._frameWidth.Enabled = buttonChecked;
            this._frameHeight.Enabled = buttonChecked;
        }
        /// <summary>
        /// Returns at least 3 and adds one for each factor of ten needed to bring minimum × 1000 to
        /// 1 or more. For example, 0.0005 gives 0.5, then 5, so the result is 4; 0.01 gives 10, so
        /// the result is 3.
        /// </summary>
        private int GetSuggestedDecimalPlaces(decimal minimum)
        {
            // Show 3 decimal points at minimum
            var decimalCount = 3;
            // A zero minimum is returned immediately, because zero times ten stays below 1 and the
            // loop would never end.
            if (minimum == 0)
                return decimalCount;

            // Add more decimal points as necessary for the given minimum.
            for (var multiplier = minimum * 1000; multiplier < 1; multiplier *= 10)
                decimalCount++;

            return decimalCount;
        }
    }
    #endregion
}
