using System;
using System.CodeDom.Compiler;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using EvraRen.Presenter.Base;
using EvraRen.Presenter.Windows;
using EvraRen.Presenter.Windows.Views;
using EvraRen.UI.Base;
using EvraRen.UI.Base.Properties;
using EvraRen.UI.Controls;
using EvraRen.UI.Properties;
using EvraRen.Domain.Cameras;
using EvraRen.Domain.DataTypes.Settings;
using EvraRen.LicenseManager;
using EvraRen.Utilities;
using EvraRen.Utilities.DomainTools;
using OpenGLCanvas2DLib;
using OpenGLCanvas2DProps.Overlays;
using OpenGLCanvasBase;

namespace EvraRen.UI.Windows
{
    public class HighSpeedCaptureTool : Form, IHighSpeedCaptureToolView
    {
        #region constants

        private readonly ImageOverlay _imageOverlay;

        #endregion constants

        #region data members

        private RangeI[] _frameRanges;
        private bool _framesDownloaded;
        private bool _framesExposed;
        private Lazy<HighSpeedCaptureToolPresenter> Presenter;

        #endregion data members

        #region fields

        private int _maxRecordedFrames;
        private int _cameraCount;

        #endregion fields

        #region controls

        private IContainer components;
        private Label label2;
        private NumericUpDownEx _fpsNum;
        private Label label3;
        private NumericUpDownEx _sequenceLengthNum;
        private Label label4;
        private RangeSlider _rangeSlider;
        private Button _downloadBtn;
        private Button _closeBtn;
        private AdjustableComboBox _preTriggerLengthCmb;
        private AdjustableComboBox _sequenceLengthUnitCmb;
        private CheckBox _readyChb;
        private Button _setAsBeginBtn;
        private Button _seekToBeginBtn;
        private AdjustableComboBox _stepSizeCmb;
        private Button _stepBackwardsBtn;
        private Button _stepForwardsBtn;
        private Button _seekToEndBtn;
        private Button _setAsEndBtn;
        private ToolTip _toolTip;
        private CheckBox _triggerChb;
        private TableLayoutPanel tableLayoutPanel1;
        private TableLayoutPanel tableLayoutPanel2;
        private TableLayoutPanel tableLayoutPanel3;
        private FlowLayoutPanel _seekNavigatorFlowLayout;
        private OpenGLCanvas2D _glCanvas;
        private FlowLayoutPanel _cameraSelectorFlowLayout;
        private Label label1;
        private AdjustableComboBox _cameraCmbbox;
        private Label _subsetNote;

        #endregion controls

        #region constructors

        public HighSpeedCaptureTool()
        {
            InitializeComponent();

            if (FormExtensions.IsInDesignMode())
            {
                return;
            }

            Icon = RegistrationManager.Instance.CurrentMapper.MainWindowIcon;

            _stepSizeCmb.SelectedIndex = 0;

            _preTriggerLengthCmb.DataSource = Enum.GetValues(typeof(PretriggerLengthPercentage));
            _sequenceLengthUnitCmb.DataSource = Enum.GetValues(typeof(SequenceLengthUnit));

            var systemSettings = SettingsLocator.Instance.GetSettings<SystemSettings>();
            _glCanvas.InitGL(systemSettings.DebuggingParameters.UseOpenGlDebugContext);
            _glCanvas.AutoRefresh = false;

            var imageOverlay = new ImageOverlay(_glCanvas, false)
            {
                PseudoColorsTexture = OpenGLCanvasHelper.GetPseudoColorsTexture()
            };
            _imageOverlay = imageOverlay;
            _glCanvas.RegisterOverlay(_imageOverlay);

            RegisterUIEvents();
        }

        #endregion constructors

        #region methods

        public new EnhancedDialogResult ShowModal()
        {
            return (EnhancedDialogResult)base.ShowDialog();
        }

        public bool CanClose()
        {
             return _framesDownloaded || !_framesExposed ||
                MessageBox.Show(
                    UiStrings.framesExposedWarningStr,
                    UIBaseResources.warningStr,
                    MessageBoxButtons.YesNo,
                    MessageBoxIcon.Warning) == DialogResult.Yes;
        }

        #endregion methods

        #region event methods

        private void RegisterUIEvents()
        {
            FormClosing += (s, e) =>
            {
                Link.RunEventHandler(() =>
                {
                    if (_framesDownloaded)
                    {
                        DialogResult = DialogResult.OK;
                    }
                });
            };

            _fpsNum.ValueChanged += (s, e) =>
            {
                Link.RunEventHandler(() =>
                {
                    Presenter.Value.FPS = _fpsNum.Value;
                    if (IsSequenceLengthInMs)
                    {
                        UpdateSequenceLengthMs((double) _fpsNum.Value);
                    }
                });
            };

            _sequenceLengthUnitCmb.SelectedIndexChanged += (s, e) =>
            {
                Link.RunEventHandler(() =>
                {
                    decimal value = IsSequenceLengthInMs ? (decimal) ConvertFramesToMs((int) _sequenceLengthNum.Value) : (decimal) ConvertMsToFrames((double) _sequenceLengthNum.Value);
                    decimal max = IsSequenceLengthInMs ? (decimal) ConvertFramesToMs(MaxRecordedFrames) : MaxRecordedFrames;

                    _sequenceLengthNum.DecimalPlaces = IsSequenceLengthInMs ? 2 : 0;
                    _sequenceLengthNum.Maximum = max;
                    _sequenceLengthNum.Value = Math.Max(Math.Min(value, max), 1);
                });
            };
            
            _readyChb.CheckedChanged += (s, e) =>
            {
                Link.RunEventHandler(() =>
                {
                    if (_readyChb.Checked)
                    {
                        if(!_framesExposed || (
                            _framesExposed && 
                            MessageBox.Show(
                                    UiStrings.framesExposedWarningStr, 
                                    UIBaseResources.warningStr,
                                    MessageBoxButtons.YesNo,
                                    MessageBoxIcon.Warning) == DialogResult.Yes))
                        {
                            _framesExposed = false;
                            SetSettingsControlsEnabled(false);
                            SetDownloadControlsEnabled(false);
                            _triggerChb.Enabled = true;
                            VetoWindowClose = true;
                            _imageOverlay.ImageTexture = null;
                            _glCanvas.RefreshWindow();
                            var percentage = (PretriggerLengthPercentage) _preTriggerLengthCmb.SelectedItem;
                            int frameCountPretrigger = (SequenceLengthInFrames * (int)percentage) / 100;
                            Presenter.Value.ReadyRecording(SequenceLengthInFrames, frameCountPretrigger);
                        } else
                        {
                            Link.RunBlocking(() => _readyChb.Checked = false);
                        }
                    }
                    else
                    {
                        SetSettingsControlsEnabled(true);
                        _triggerChb.Enabled = false;
                        VetoWindowClose = false;
                        Presenter.Value.CancelRecording();
                    }
                    _readyChb.Text = _readyChb.Checked ? UiStrings.stopButtonText : UiStrings.readyButtonText;
                });
            };

            _triggerChb.CheckedChanged += (s, e) =>
            {
                Link.RunEventHandler(() =>
                {
                    if (_triggerChb.Checked)
                    {
                        _triggerChb.AutoCheck = false;
                        Presenter.Value.TriggerRecording();
                    }
                    else
                    {
                        _triggerChb.AutoCheck = true;
                    }
                });
            };

            _rangeSlider.ValueChangedOnMouseUp += (s, e) =>
            {
                Link.RunEventHandler(() => { Presenter.Value.RetrieveFrame(_rangeSlider.Value, SelectedCameraIndex); });
            };
            _rangeSlider.ValueChangedOnKeyPressed += (s, e) =>
            {
                Link.RunEventHandler(() => { Presenter.Value.RetrieveFrame(_rangeSlider.Value, SelectedCameraIndex); });
            };
            _rangeSlider.RangeChanged += RangeSlider_RangeChanged;
            _rangeSlider.MouseEnter += (s, e) => Link.RunEventHandler(_rangeSlider.Select);
            _setAsBeginBtn.Click += (s, e) =>
            {
                Link.RunEventHandler(() =>
                {
                    _rangeSlider.RangeStart = _rangeSlider.Value;
                });
            };
            _setAsEndBtn.Click += (s, e) =>
            {
                Link.RunEventHandler(() =>
                {
                    _rangeSlider.RangeEnd = _rangeSlider.Value;
                });
            };
            _seekToBeginBtn.Click += (s, e) =>
            {
                Link.RunEventHandler(() =>
                {
                    if (_rangeSlider.Value != _rangeSlider.RangeStart)
                    {
                        _rangeSlider.Value = _rangeSlider.RangeStart;
                        Presenter.Value.RetrieveFrame(_rangeSlider.Value, SelectedCameraIndex);
                    }
                });
            };
            _seekToEndBtn.Click += (s, e) =>
            {
                Link.RunEventHandler(() =>
                {
                    if (_rangeSlider.Value != _rangeSlider.RangeEnd)
                    {
                        _rangeSlider.Value = _rangeSlider.RangeEnd;
                        Presenter.Value.RetrieveFrame(_rangeSlider.Value, SelectedCameraIndex);
                    }
                });
            };

            _stepBackwardsBtn.Click += (s, e) =>
            {
                Link.RunEventHandler(() =>
                {
                    if (_rangeSlider.Value > _rangeSlider.Min)
                    {
                        _rangeSlider.Value = Math.Max(_rangeSlider.Value - StepSize, _rangeSlider.Min);
                        Presenter.Value.RetrieveFrame(_rangeSlider.Value, SelectedCameraIndex);
                    }
                });
            };
            _stepForwardsBtn.Click += (s, e) =>
            {
                Link.RunEventHandler(() =>
                {
                    if (_rangeSlider.Value < _rangeSlider.Max)
                    {
                        _rangeSlider.Value = Math.Min(_rangeSlider.Value + StepSize, _rangeSlider.Max);
                        Presenter.Value.RetrieveFrame(_rangeSlider.Value, SelectedCameraIndex);
                    }
                });
            };

            _stepSizeCmb.SelectedIndexChanged += (s, e) =>
            {
                Link.RunEventHandler(() =>
                {
                    _rangeSlider.StepSize = StepSize;
                });
            };

            _downloadBtn.Click += (s, e) =>
            {
                Link.RunEventHandler(() =>
                {
                    if (!Presenter.Value.IsProjectStorageEmpty)
                    {
                        var messageBoxResult = MessageBox.Show(
                            UiStrings.highSpeedErasesDataWarningStr,
                            UIBaseResources.warningStr,
                            MessageBoxButtons.YesNo,
                            MessageBoxIcon.Warning);
                        if (messageBoxResult == DialogResult.No)
                        {
                            return;
                        }
                    }

                    var publicDialogResult = Presenter.Value.DownloadFrames(_frameRanges);
                    _framesDownloaded |= (EnhancedDialogResult.OK == publicDialogResult) || (EnhancedDialogResult.OkDownloadRename == publicDialogResult);

                    if (EnhancedDialogResult.OK == publicDialogResult)
                    {
                        Close();
                    }
                });
            };

            _cameraCmbbox.SelectedIndexChanged += (s, e) =>
            {
                Link.RunEventHandler(() =>
                {
                    Presenter.Value.RetrieveFrame(_rangeSlider.Value, SelectedCameraIndex);
                    Link.RunBlocking(() =>
                    {
                        var initialCrossRangeState = _rangeSlider.RangeCrossingEnabled;
                        _rangeSlider.RangeCrossingEnabled = true;
                        _rangeSlider.RangeStart = _frameRanges[SelectedCameraIndex].Min;
                        _rangeSlider.RangeEnd = _frameRanges[SelectedCameraIndex].Max;
                        _rangeSlider.RangeCrossingEnabled = initialCrossRangeState;

                        _subsetNote.Visible = (SelectedCameraIndex != 0);
                    });
                });
            };

        }

        private void RangeSlider_RangeChanged(object sender, EventArgs e)
        {
            Link.RunEventHandler(() =>
            {
                AdujstSliderRange();
                StoreRange(SelectedCameraIndex);
                UpdateRangeSliderTooltip();
            });
        }
        #endregion event methods

        #region private methods

        private int StepSize
        {
            get
            {
                var value = (string) _stepSizeCmb.SelectedItem;
                return StringConversions.ConvertTo<int>(value.Substring(0, value.IndexOf('x')));
            }
        }

        private int SelectedCameraIndex
        {
            get
            {
                return _cameraCmbbox.SelectedIndex;
            }
        }

        private int ReferenceCameraRangeSize
        {
            get
            {
                return _frameRanges[0].RangeSize;
            }
        }

        private void UpdateRange(int sequenceLength)
        {
            int valueRangeEnd = sequenceLength - 1;

            _rangeSlider.Value = _rangeSlider.RangeStart = 0;
            _rangeSlider.RangeEnd = _rangeSlider.Max = valueRangeEnd;

            for (int i = 0; i < _frameRanges.Length; ++i)
            {
                StoreRange(i);
            }
        }

        private bool IsSequenceLengthInMs
        {
            get { return (SequenceLengthUnit) _sequenceLengthUnitCmb.SelectedItem == SequenceLengthUnit.Milliseconds; }
        }

        #endregion private methods

        #region IUserInterface Members

        public WindowId Id { get; set; }

        public IUserInterfaceLink Link { get; set; }

        public bool VetoWindowClose
        {
            get { return !_closeBtn.Enabled; }
            set { _closeBtn.Enabled = !value; }
        }

        #endregion IUserInterface Members

        #region IHighSpeedCaptureToolView

        public void Reinitialize(IPresenterFactory factory)
        {
            Presenter = factory.CreatePresenter<HighSpeedCaptureToolPresenter>();
        }

        public void ReleaseResources()
        {
            _glCanvas.Dispose();
        }

        public DecimalValueAndRange Fps
        {
            get
            {
                return new DecimalValueAndRange
                {
                    Maximum = _fpsNum.Maximum, 
                    Minimum = _fpsNum.Minimum, 
                    Value = _fpsNum.Value
                };
            }
            set
            {
                _fpsNum.Minimum = value.Minimum;
                _fpsNum.Maximum = value.Maximum;
                _fpsNum.SetValueSafely(value.Value);
            }
        }

        public int MaxRecordedFrames
        {
            get { return _maxRecordedFrames; }
            set
            {
                _maxRecordedFrames = value;
                _sequenceLengthNum.Maximum = IsSequenceLengthInMs ? (decimal) ConvertFramesToMs(value) : value;
            }
        }

        public int SequenceLengthInFrames
        {
            get
            {
                return (int)Math.Min(Math.Max(IsSequenceLengthInMs ? (decimal) ConvertMsToFrames((double) _sequenceLengthNum.Value) : _sequenceLengthNum.Value, 1), MaxRecordedFrames);
            }
            set { _sequenceLengthNum.Value = IsSequenceLengthInMs ? (decimal) ConvertFramesToMs(value) : value; }
        }

        public int CameraCount{
            get { return _cameraCount; }
            set
            {
                _cameraCount = value;
                PrepareFrameRanges(_cameraCount);
                InitCameraCombobox(_cameraCount);
            }
        }

        public SequenceLengthUnit SequenceLengthUnit
        {
            get { return (SequenceLengthUnit) _sequenceLengthUnitCmb.SelectedItem; }
            set { _sequenceLengthUnitCmb.SelectedItem = value; }
        }

        public PretriggerLengthPercentage PretriggerLengthPercentage
        {
            get { return (PretriggerLengthPercentage) _preTriggerLengthCmb.SelectedItem; }
            set { _preTriggerLengthCmb.SelectedItem = value; }
        }

        public void NotifyRecordingFinished(int recordedFrameCount)
        {
            Link.RunBlocking(() =>
                    {
                        _framesExposed = true;
                        UpdateRange(recordedFrameCount);
                        UpdateRangeSliderTooltip();
                        SetSettingsControlsEnabled(true);
                        SetDownloadControlsEnabled(true);
                        _readyChb.Checked = _triggerChb.Checked = _triggerChb.Enabled = false;
                        VetoWindowClose = false;
                        _readyChb.Text = UiStrings.readyButtonText;
                    });
            this.InvokeIfRequired(() => Presenter.Value.RetrieveFrame(0, _cameraCmbbox.SelectedIndex), true);
        }

        public void DisplayFrame(CameraFrameData frame)
        {
            Link.RunBlocking(() =>
                {
                    bool startingState = !_imageOverlay.Active;
                    var imageTexture = OpenGLCanvasHelper.GetOrUpdateTexture(frame, _imageOverlay.ImageTexture);
                    _imageOverlay.ImageTexture = imageTexture;
                    _imageOverlay.Visible = (imageTexture != null);
                    if (startingState && _imageOverlay.Active)
                    {
                        _glCanvas.FitToWindow();
                    }
                    _glCanvas.RefreshWindow();
                });
        }

        #endregion IHighSpeedCaptureToolView

        #region helper methods

        private void SetSettingsControlsEnabled(bool value)
        {
            _fpsNum.Enabled = _sequenceLengthNum.Enabled = _sequenceLengthUnitCmb.Enabled = _preTriggerLengthCmb.Enabled = value;
        }

        private void SetDownloadControlsEnabled(bool value)
        {
            _downloadBtn.Enabled = _cameraCmbbox.Enabled = _seekNavigatorFlowLayout.Enabled = _rangeSlider.Enabled = value;
        }

        private void PrepareFrameRanges(int cameraCount)
        {
            _frameRanges = new RangeI[cameraCount];
        }

        private void InitCameraCombobox(int cameraCount)
        {
            Link.RunBlocking(
                () =>
                {
                    for (int i = 0; i < cameraCount; ++i)
                    {
                        _cameraCmbbox.Items.Add(i);
                    }
                    _cameraCmbbox.SelectedIndex = 0;
                    _cameraSelectorFlowLayout.Visible = (cameraCount > 1);
                });
        }

        private void UpdateRangeSliderTooltip()
        {
            var framesSelected = (_rangeSlider.RangeEnd - _rangeSlider.RangeStart + 1);
            _toolTip.SetToolTip(_rangeSlider, framesSelected + " " + UiStrings.framesSelectedStr);
        }

        private void StoreRange(int cameraIndex)
        {
            _frameRanges[cameraIndex] = new RangeI(_rangeSlider.RangeStart, _rangeSlider.RangeEnd);
        }

        private void AdujstSliderRange()
        {
            int newStart = _rangeSlider.RangeStart;
            int newEnd = _rangeSlider.RangeEnd;

            int currentCameraPreviousStart = _frameRanges[SelectedCameraIndex].Min;
            int currentCameraPreviousEnd = _frameRanges[SelectedCameraIndex].Max;

            if (SelectedCameraIndex == 0)
            {
                for (int i = 1; i < _frameRanges.Length; ++i)
                {
                    StoreRange(i);
                }
                return;
            }
            if (newStart == currentCameraPreviousStart)
            {
                newStart -= currentCameraPreviousEnd - newEnd;
            }
            else
            {
                newEnd -= currentCameraPreviousStart - newStart;
            }

            if (newStart < _rangeSlider.Min)
            {
                newStart = _rangeSlider.Min;
            }
            else if (newStart > _rangeSlider.Max - ReferenceCameraRangeSize)
            {
                newStart = _rangeSlider.Max - ReferenceCameraRangeSize;
            }
            if (newEnd < _rangeSlider.Min + ReferenceCameraRangeSize)
            {
                newEnd = _rangeSlider.Min + ReferenceCameraRangeSize;
            }
            else if (newEnd > _rangeSlider.Max)
            {
                newEnd = _rangeSlider.Max;
            }

            Link.RunBlocking(() =>
                {
                    _rangeSlider.RangeStart = newStart;
                    _rangeSlider.RangeEnd = newEnd;
                });
        }

        private double ConvertFramesToMs(int frames)
        {
            return ConvertFramesToMs(frames, (double) _fpsNum.Value);
        }

        private double ConvertFramesToMs(int frames, double fps)
        {
            return frames * 1.0 / fps * 1000;
        }

        private int ConvertMsToFrames(double ms)
        {
            return ConvertMsToFrames(ms, (double) _fpsNum.Value);
        }

        private int ConvertMsToFrames(double ms, double fps)
        {
            return (int) Math.Round(ms * 1.0 / 1000 * fps);
        }

        private void UpdateSequenceLengthMs(double newFps)
        {
            _sequenceLengthNum.Maximum = (decimal) ConvertFramesToMs(MaxRecordedFrames, newFps);
        }

        #endregion helper methods

        #region overridden methods

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #endregion overridden methods

        #region code that needs to be regenerated after GUI modifications

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        [GeneratedCode("WinFormsDesigner", "1.0.0.0")]
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(HighSpeedCaptureTool));
            this.label2 = new System.Windows.Forms.Label();
            this.label3 = new System.Windows.Forms.Label();
            this.label4 = new System.Windows.Forms.Label();
            this._downloadBtn = new System.Windows.Forms.Button();
            this._closeBtn = new System.Windows.Forms.Button();
            this._readyChb = new System.Windows.Forms.CheckBox();
            this._setAsBeginBtn = new System.Windows.Forms.Button();
            this._seekToBeginBtn = new System.Windows.Forms.Button();
            this._stepBackwardsBtn = new System.Windows.Forms.Button();
            this._stepForwardsBtn = new System.Windows.Forms.Button();
            this._seekToEndBtn = new System.Windows.Forms.Button();
            this._setAsEndBtn = new System.Windows.Forms.Button();
            this._toolTip = new System.Windows.Forms.ToolTip(this.components);
            this._triggerChb = new System.Windows.Forms.CheckBox();
            this.tableLayoutPanel1 = new System.Windows.Forms.TableLayoutPanel();
            this.tableLayoutPanel2 = new System.Windows.Forms.TableLayoutPanel();
            this.tableLayoutPanel3 = new System.Windows.Forms.TableLayoutPanel();
            this._seekNavigatorFlowLayout = new System.Windows.Forms.FlowLayoutPanel();
            this._glCanvas = new OpenGLCanvas2DLib.OpenGLCanvas2D();
            this._subsetNote = new System.Windows.Forms.Label();
            this._cameraSelectorFlowLayout = new System.Windows.Forms.FlowLayoutPanel();
            this.label1 = new System.Windows.Forms.Label();
            this._cameraCmbbox = new EvraRen.UI.Controls.AdjustableComboBox();
            this._fpsNum = new EvraRen.UI.Controls.NumericUpDownEx();
            this._sequenceLengthNum = new EvraRen.UI.Controls.NumericUpDownEx();
            this._sequenceLengthUnitCmb = new EvraRen.UI.Controls.AdjustableComboBox();
            this._preTriggerLengthCmb = new EvraRen.UI.Controls.AdjustableComboBox();
            this._rangeSlider = new EvraRen.UI.Controls.RangeSlider();
            this._stepSizeCmb = new EvraRen.UI.Controls.AdjustableComboBox();
            this.tableLayoutPanel1.SuspendLayout();
            this.tableLayoutPanel2.SuspendLayout();
            this.tableLayoutPanel3.SuspendLayout();
            this._seekNavigatorFlowLayout.SuspendLayout();
            this._cameraSelectorFlowLayout.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this._fpsNum)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this._sequenceLengthNum)).BeginInit();
            this.SuspendLayout();
            // 
            // label2
            // 
            resources.ApplyResources(this.label2, "label2");
            this.label2.Name = "label2";
            // 
            // label3
            // 
            resources.ApplyResources(this.label3, "label3");
            this.label3.Name = "label3";
            // 
            // label4
            // 
            resources.ApplyResources(this.label4, "label4");
            this.label4.Name = "label4";
            // 
            // _downloadBtn
            // 
            resources.ApplyResources(this._downloadBtn, "_downloadBtn");
            this._downloadBtn.Name = "_downloadBtn";
            this._downloadBtn.UseVisualStyleBackColor = true;
            // 
            // _closeBtn
            // 
            resources.ApplyResources(this._closeBtn, "_closeBtn");
            this._closeBtn.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this._closeBtn.Name = "_closeBtn";
            this._closeBtn.UseVisualStyleBackColor = true;
            // 
            // _readyChb
            // 
            resources.ApplyResources(this._readyChb, "_readyChb");
            this._readyChb.Name = "_readyChb";
            this._readyChb.UseVisualStyleBackColor = true;
            // 
            // _setAsBeginBtn
            // 
            resources.ApplyResources(this._setAsBeginBtn, "_setAsBeginBtn");
            this._setAsBeginBtn.Name = "_setAsBeginBtn";
            this._setAsBeginBtn.UseVisualStyleBackColor = true;
            // 
            // _seekToBeginBtn
            // 
            resources.ApplyResources(this._seekToBeginBtn, "_seekToBeginBtn");
            this._seekToBeginBtn.Name = "_seekToBeginBtn";
            this._seekToBeginBtn.UseVisualStyleBackColor = true;
            // 
            // _stepBackwardsBtn
            // 
            resources.ApplyResources(this._stepBackwardsBtn, "_stepBackwardsBtn");
            this._stepBackwardsBtn.Name = "_stepBackwardsBtn";
            this._stepBackwardsBtn.UseVisualStyleBackColor = true;
            // 
            // _stepForwardsBtn
            // 
            resources.ApplyResources(this._stepForwardsBtn, "_stepForwardsBtn");
            this._stepForwardsBtn.Name = "_stepForwardsBtn";
            this._stepForwardsBtn.UseVisualStyleBackColor = true;
            // 
            // _seekToEndBtn
            // 
            resources.ApplyResources(this._seekToEndBtn, "_seekToEndBtn");
            this._seekToEndBtn.Name = "_seekToEndBtn";
            this._seekToEndBtn.UseVisualStyleBackColor = true;
            // 
            // _setAsEndBtn
            // 
            resources.ApplyResources(this._setAsEndBtn, "_setAsEndBtn");
            this._setAsEndBtn.Name = "_setAsEndBtn";
            this._setAsEndBtn.UseVisualStyleBackColor = true;
            // 
            // _triggerChb
            // 
            resources.ApplyResources(this._triggerChb, "_triggerChb");
            this._triggerChb.ForeColor = System.Drawing.Color.Red;
            this._triggerChb.Name = "_triggerChb";
            this._toolTip.SetToolTip(this._triggerChb, resources.GetString("_triggerChb.ToolTip"));
            this._triggerChb.UseVisualStyleBackColor = true;
            // 
            // tableLayoutPanel1
            // 
            resources.ApplyResources(this.tableLayoutPanel1, "tableLayoutPanel1");
            this.tableLayoutPanel1.Controls.Add(this.label2, 0, 0);
            this.tableLayoutPanel1.Controls.Add(this._fpsNum, 1, 0);
            this.tableLayoutPanel1.Controls.Add(this.label3, 3, 0);
            this.tableLayoutPanel1.Controls.Add(this._sequenceLengthNum, 4, 0);
            this.tableLayoutPanel1.Controls.Add(this._sequenceLengthUnitCmb, 5, 0);
            this.tableLayoutPanel1.Controls.Add(this.label4, 6, 0);
            this.tableLayoutPanel1.Controls.Add(this._preTriggerLengthCmb, 7, 0);
            this.tableLayoutPanel1.Name = "tableLayoutPanel1";
            // 
            // tableLayoutPanel2
            // 
            resources.ApplyResources(this.tableLayoutPanel2, "tableLayoutPanel2");
            this.tableLayoutPanel2.Controls.Add(this.tableLayoutPanel1, 0, 0);
            this.tableLayoutPanel2.Controls.Add(this._rangeSlider, 0, 3);
            this.tableLayoutPanel2.Controls.Add(this.tableLayoutPanel3, 0, 4);
            this.tableLayoutPanel2.Controls.Add(this._glCanvas, 0, 1);
            this.tableLayoutPanel2.Controls.Add(this._subsetNote, 0, 2);
            this.tableLayoutPanel2.Name = "tableLayoutPanel2";
            // 
            // tableLayoutPanel3
            // 
            resources.ApplyResources(this.tableLayoutPanel3, "tableLayoutPanel3");
            this.tableLayoutPanel3.Controls.Add(this._closeBtn, 5, 0);
            this.tableLayoutPanel3.Controls.Add(this._downloadBtn, 4, 0);
            this.tableLayoutPanel3.Controls.Add(this._triggerChb, 1, 0);
            this.tableLayoutPanel3.Controls.Add(this._readyChb, 0, 0);
            this.tableLayoutPanel3.Controls.Add(this._seekNavigatorFlowLayout, 2, 0);
            this.tableLayoutPanel3.Name = "tableLayoutPanel3";
            // 
            // _seekNavigatorFlowLayout
            // 
            resources.ApplyResources(this._seekNavigatorFlowLayout, "_seekNavigatorFlowLayout");
            this.tableLayoutPanel3.SetColumnSpan(this._seekNavigatorFlowLayout, 2);
            this._seekNavigatorFlowLayout.Controls.Add(this._setAsBeginBtn);
            this._seekNavigatorFlowLayout.Controls.Add(this._seekToBeginBtn);
            this._seekNavigatorFlowLayout.Controls.Add(this._stepBackwardsBtn);
            this._seekNavigatorFlowLayout.Controls.Add(this._stepSizeCmb);
            this._seekNavigatorFlowLayout.Controls.Add(this._stepForwardsBtn);
            this._seekNavigatorFlowLayout.Controls.Add(this._seekToEndBtn);
            this._seekNavigatorFlowLayout.Controls.Add(this._setAsEndBtn);
            this._seekNavigatorFlowLayout.Name = "_seekNavigatorFlowLayout";
            // 
            // _glCanvas
            // 
            this._glCanvas.AutoRefresh = false;
            this._glCanvas.BackColor = System.Drawing.Color.Silver;
            this._glCanvas.BackgroundColor = System.Drawing.Color.DarkGray;
            this._glCanvas.BorderRelativeSize = 0F;
            this._glCanvas.ClipBackground = false;
            resources.ApplyResources(this._glCanvas, "_glCanvas");
            this._glCanvas.EventHandlingDisabled = false;
            this._glCanvas.FlipHorizontally = false;
            this._glCanvas.FlipVertically = false;
            this._glCanvas.HideLabels = false;
            this._glCanvas.MultisamplingEnabled = false;
            this._glCanvas.Name = "_glCanvas";
            this._glCanvas.RotateLeft = false;
            this._glCanvas.RotateRight = false;
            this._glCanvas.SubpixelModeEnabled = false;
            this._glCanvas.TemplateOrientation = ((System.Drawing.PointF)(resources.GetObject("_glCanvas.TemplateOrientation")));
            this._glCanvas.VectorMultiplier = 1F;
            // 
            // _subsetNote
            // 
            resources.ApplyResources(this._subsetNote, "_subsetNote");
            this._subsetNote.Name = "_subsetNote";
            // 
            // _cameraSelectorFlowLayout
            // 
            resources.ApplyResources(this._cameraSelectorFlowLayout, "_cameraSelectorFlowLayout");
            this._cameraSelectorFlowLayout.Controls.Add(this.label1);
            this._cameraSelectorFlowLayout.Controls.Add(this._cameraCmbbox);
            this._cameraSelectorFlowLayout.Name = "_cameraSelectorFlowLayout";
            // 
            // label1
            // 
            resources.ApplyResources(this.label1, "label1");
            this.label1.Name = "label1";
            // 
            // _cameraCmbbox
            // 
            this._cameraCmbbox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            resources.ApplyResources(this._cameraCmbbox, "_cameraCmbbox");
            this._cameraCmbbox.FormattingEnabled = true;
            this._cameraCmbbox.IgnoreMouseWheelWhenNotFocused = false;
            this._cameraCmbbox.Name = "_cameraCmbbox";
            // 
            // _fpsNum
            // 
            this._fpsNum.IgnoreMouseWheelWhenNotFocused = false;
            resources.ApplyResources(this._fpsNum, "_fpsNum");
            this._fpsNum.Minimum = new decimal(new int[] {
            1,
            0,
            0,
            0});
            this._fpsNum.Name = "_fpsNum";
            this._fpsNum.Value = new decimal(new int[] {
            1,
            0,
            0,
            0});
            // 
            // _sequenceLengthNum
            // 
            resources.ApplyResources(this._sequenceLengthNum, "_sequenceLengthNum");
            this._sequenceLengthNum.IgnoreMouseWheelWhenNotFocused = false;
            this._sequenceLengthNum.Minimum = new decimal(new int[] {
            1,
            0,
            0,
            0});
            this._sequenceLengthNum.Name = "_sequenceLengthNum";
            this._sequenceLengthNum.Value = new decimal(new int[] {
            1,
            0,
            0,
            0});
            // 
            // _sequenceLengthUnitCmb
            // 
            resources.ApplyResources(this._sequenceLengthUnitCmb, "_sequenceLengthUnitCmb");
            this._sequenceLengthUnitCmb.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this._sequenceLengthUnitCmb.FormattingEnabled = true;
            this._sequenceLengthUnitCmb.IgnoreMouseWheelWhenNotFocused = false;
            this._sequenceLengthUnitCmb.Name = "_sequenceLengthUnitCmb";
            // 
            // _preTriggerLengthCmb
            // 
            resources.ApplyResources(this._preTriggerLengthCmb, "_preTriggerLengthCmb");
            this._preTriggerLengthCmb.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this._preTriggerLengthCmb.FormattingEnabled = true;
            this._preTriggerLengthCmb.IgnoreMouseWheelWhenNotFocused = false;
            this._preTriggerLengthCmb.Name = "_preTriggerLengthCmb";
            // 
            // _rangeSlider
            // 
            resources.ApplyResources(this._rangeSlider, "_rangeSlider");
            this._rangeSlider.Name = "_rangeSlider";
            this._rangeSlider.RangeBoundariesConnection = EvraRen.UI.Controls.RangeBoundariesConnection.Inner;
            this._rangeSlider.SliderMark = null;
            // 
            // _stepSizeCmb
            // 
            resources.ApplyResources(this._stepSizeCmb, "_stepSizeCmb");
            this._stepSizeCmb.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this._stepSizeCmb.FormattingEnabled = true;
            this._stepSizeCmb.IgnoreMouseWheelWhenNotFocused = false;
            this._stepSizeCmb.Items.AddRange(new object[] {
            resources.GetString("_stepSizeCmb.Items"),
            resources.GetString("_stepSizeCmb.Items1"),
            resources.GetString("_stepSizeCmb.Items2"),
            resources.GetString("_stepSizeCmb.Items3")});
            this._stepSizeCmb.Name = "_stepSizeCmb";
            // 
            // HighSpeedCaptureTool
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this._closeBtn;
            this.Controls.Add(this._cameraSelectorFlowLayout);
            this.Controls.Add(this.tableLayoutPanel2);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.SizableToolWindow;
            this.MinimizeBox = false;
            this.Name = "HighSpeedCaptureTool";
            this.tableLayoutPanel1.ResumeLayout(false);
            this.tableLayoutPanel1.PerformLayout();
            this.tableLayoutPanel2.ResumeLayout(false);
            this.tableLayoutPanel2.PerformLayout();
            this.tableLayoutPanel3.ResumeLayout(false);
            this.tableLayoutPanel3.PerformLayout();
            this._seekNavigatorFlowLayout.ResumeLayout(false);
            this._cameraSelectorFlowLayout.ResumeLayout(false);
            this._cameraSelectorFlowLayout.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this._fpsNum)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this._sequenceLengthNum)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion code that needs to be regenerated after GUI modifications


        #region IWindowView

        void IWindowView.Close()
        {
            Close();
        }

        void IWindowView.Hide()
        {
            Hide();
        }

        void IWindowView.Activate()
        {
            Activate();
        }

        #endregion

        #region IView

        bool IView.Enabled
        {
            get
            {
                return Enabled;
            }
            set
            {
                Enabled = value;
            }
        }

        #endregion
    }
}
