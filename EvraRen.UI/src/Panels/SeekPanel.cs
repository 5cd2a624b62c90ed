using System;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using EvraRen.LicenseManager;
using EvraRen.Presenter.Base;
using EvraRen.Presenter.Panels;
using EvraRen.Presenter.Panels.Views;
using EvraRen.UI.Controls;
using EvraRen.UI.Properties;

namespace EvraRen.UI.Panels
{	public class SeekPanel : UserControl, ISeekPanelView, IPanelView, IView, IDisposable
	{
		
		public WindowId Id { get; set; }

		public IUserInterfaceLink Link { get; set; }

		public bool VetoWindowClose { get; set; }

		public void Reinitialize(IPresenterFactory factory)
		{
			Presenter = factory.CreatePresenter<SeekPanelPresenter>();
		}

		public void ReleaseResources()
		{
		}

		public SeekPanel()
		{
			InitializeComponent();
			if (this.IsInDesignMode())
			{
				return;
			}
			_playerLoop.Image = _circleLoop.Image;
			_playerLoop.ToolTipText = _circleLoop.ToolTipText;
			RegisterUIEvents();
			SetGuiBasedOnLicense(RegistrationManager.Instance.CurrentMapper);
		}

		private void RegisterUIEvents()
		{
			this._frameSeeker.ValueChanged += FrameSeeker_ValueChanged;
			_frameSeeker.RangeChanged += delegate(object s, EventArgs e)
			{
				Link.RunEventHandler(delegate
				{
					Presenter.Value.SetAsEndFrame(_frameSeeker.RangeEnd);
				});
			};

			_setAsReference.Click += delegate(object s, EventArgs e)
			{
				Link.RunEventHandler(delegate
				{
					int value = _frameSeeker.Value;
					if (Presenter.Value.SetAsReference(value))
					{
						SetReferenceIndex(value);
						SetFrameSeekerPosition(value, true);
					}
				});
			};
			_setAsEnd.Click += delegate(object s, EventArgs e)
			{
				Link.RunEventHandler
				(delegate { _frameSeeker.RangeEnd = _frameSeeker.Value; });
			};

			_setTimeSliceMark.Click += delegate(object s, EventArgs e)
			{
				Link.RunEventHandler
				(
					delegate
					{
						var value = _frameSeeker.Value;
						int? markValue = (value == _frameSeeker.SliderMark)
							? new int?()
							: _frameSeeker.Value;
						Presenter.Value.SetAsTimeSliceMark(markValue);
						_frameSeeker.SliderMark = markValue;
						UpdateSetMarkButtonText();
					}
				);
			};

			_seekToReference.CheckedChanged += delegate(object s, EventArgs e)
			{
				Link.RunEventHandler(delegate
				{
					if (_seekToReference.Checked)
					{
						Presenter.Value.SeekToReference();
					}
					else if (_lastSeekedNonReference != null && _frameSeeker.Max >= _lastSeekedNonReference.Value)
					{
						Presenter.Value.SeekToFrame(_lastSeekedNonReference.Value, false);
					}
					else
					{
						_seekToReference.Checked = true;
					}
				});
			};

			foreach (var c in Controls.OfType<Control>().Concat(new[] { this }))
			{
				c.MouseEnter += delegate { _frameSeeker.Select(); };
			}
			this._playerNextFrame.Click += PlayerNextFrame_Click;
			this._playerPrevFrame.Click += PlayerPrevFrame_Click;
			this._playerPlay.Click += delegate(object s, EventArgs e) { Link.RunEventHandler(PlayerPlay); };
			this._playerBackplay.Click += delegate(object s, EventArgs e) { Link.RunEventHandler(PlayerBackplay); };
			_playerStop.Click += delegate(object s, EventArgs e) { Link.RunEventHandler(PlayerStop); };

			_playerLoop.ButtonClick += delegate
			{
				Link.RunEventHandler(
				delegate
				{
					Presenter.Value.IsLoopActive = !Presenter.Value.IsLoopActive;
					_playerLoop.Checked = Presenter.Value.IsLoopActive;
				});
			};

			_playerLoop.DropDownItemClicked += delegate(object s, ToolStripItemClickedEventArgs e)
			{
				Link.RunEventHandler(
				delegate
				{
					_playerLoop.Image = e.ClickedItem.Image;
					_playerLoop.ToolTipText = e.ClickedItem.ToolTipText;
					if (e.ClickedItem == _bidirectionalLoop)
					{
						Presenter.Value.IsBidirectionalLoopActive = true;
					}
					else
					{
						Presenter.Value.IsBidirectionalLoopActive = false;
					}
				});
			};
		}

		void SetGuiBasedOnLicense(ILicenseMapper mapper)
		{
			bool isVideoStabilizationEnabled = mapper.GetFeatureBool(LicensedBoolFeature.VideoStabilization);
			_setAsReference.Visible = isVideoStabilizationEnabled;
			_setAsEnd.Visible = isVideoStabilizationEnabled;
			_setTimeSliceMark.Visible = mapper.GetFeatureBool(LicensedBoolFeature.MainForm_SetMark);
		}

		public void EnableRangeManipulation(bool enabledNotDisabled)
		{
			this.Link.RunBlocking
			(delegate
			{
				var currentMapper = RegistrationManager.Instance.CurrentMapper;
				bool videoStabilizationEnabled = currentMapper.GetFeatureBool(LicensedBoolFeature.VideoStabilization);
				_frameSeeker.ShowRangeStart = _frameSeeker.ShowRangeEnd = enabledNotDisabled;
				_frameSeeker.RangeEndFixed = !enabledNotDisabled;
				_setAsReference.Visible = videoStabilizationEnabled & enabledNotDisabled;
				_setAsEnd.Visible = videoStabilizationEnabled & enabledNotDisabled;
				_setTimeSliceMark.Visible = currentMapper.GetFeatureBool(LicensedBoolFeature.MainForm_SetMark) & enabledNotDisabled;
			});
		}

		public void SetReferenceIndex(int referenceFrameIndex)
		{
			if (referenceFrameIndex != -1
				&& referenceFrameIndex != this._frameSeeker.RangeStart)
			{
				Link.RunBlocking
				(delegate
				{
					this._frameSeeker.RangeStart = referenceFrameIndex;
					this._frameSeeker.SubrangeStart = referenceFrameIndex;
				});
			}
		}
		public void SetEndIndex(int endFrameIndex)
		{
			Link.RunBlocking
			(delegate
			{
				_frameSeeker.RangeEnd = (endFrameIndex != -1) ?
					endFrameIndex :
					_frameSeeker.RangeStart;
			});
		}

		public void SetTimeSliceMark(int? mark)
		{
			Link.RunBlocking
			(delegate
			{
				_frameSeeker.SliderMark = mark;
				this.UpdateSetMarkButtonText();
			});
		}

		public void SetFrameSeekerLength(int length)
		{
			Link.RunBlocking
			(delegate
			{
				bool enabled = length > 0;
				if (enabled)
					this._frameSeeker.Max = length - 1;
				else
					this._frameSeeker.Value = 0;
				this._setAsReference.Enabled = enabled;
				this._setAsEnd.Enabled = enabled;
				this._seekToReference.Enabled = enabled;
				this._frameSeeker.Enabled = enabled;
				this._playerTools.Enabled = enabled;
				this._setTimeSliceMark.Enabled = enabled;
			});
		}

		public void SetFrameSeekerPosition(int globalFrameIndex, bool isReference)
		{
			Link.RunBlocking
			(delegate
			{
				this._frameSeeker.Value = globalFrameIndex;
				this._setAsReference.Enabled = !isReference;
				this._seekToReference.Checked = isReference;
				if (!isReference)
					_lastSeekedNonReference = globalFrameIndex;
			});
		}

		public void UncheckPlayButtons()
		{
			this.Link.RunBlocking
			(delegate
			{
				this.PlayerPlayButtonChecked = false;
				this.PlayerBackplayButtonChecked = false;
			});
		}

		public void SetComputedRange(int start, int end, bool allDataComputed)
		{
			Link.RunBlocking
			(delegate
			{
				this._frameSeeker.SubrangeStart = start;
				this._frameSeeker.SubrangeEnd = end;
				this._frameSeeker.SubrangeColor = allDataComputed ? Color.GreenYellow : Color.Yellow;
			});
		}

		public int CurrentValue
		{
			get
			{
				return this._frameSeeker.Value;
			}
		}

		private void PlayerNextFrame_Click(object sender, EventArgs e)
		{
			int nextFrame = (_frameSeeker.Value + 1 >= _frameSeeker.Max) ?
				_frameSeeker.Max :
				_frameSeeker.Value + 1;
			Link.RunEventHandler
			(delegate { Presenter.Value.SeekToFrame(nextFrame, false); });
		}

		private void PlayerPrevFrame_Click(object sender, EventArgs e)
		{
			int prevFrame = (_frameSeeker.Value - 1 <= _frameSeeker.Min) ?
				_frameSeeker.Min :
				_frameSeeker.Value - 1;
			Link.RunEventHandler
			(delegate { Presenter.Value.SeekToFrame(prevFrame, false); });
		}

		void PlayerPlay()
		{
			PlayerPlayButtonChecked = _playerPlay.Checked;
			PlayerBackplayButtonChecked = false;
			Presenter.Value.IsLoopActive = _playerLoop.Checked;
			if (_playerPlay.Checked)
				Presenter.Value.PlayerPlayStart();
			else
				Presenter.Value.PlayerPause();
		}

		void PlayerBackplay()
		{
			PlayerBackplayButtonChecked = _playerBackplay.Checked;
			PlayerPlayButtonChecked = false;
			Presenter.Value.IsLoopActive = _playerLoop.Checked;
			if (_playerBackplay.Checked)
				Presenter.Value.PlayerBackplayStart();
			else
				Presenter.Value.PlayerPause();
		}

		void PlayerStop()
		{
			Presenter.Value.PlayerStopAndSeekToReference();
		}

		private void FrameSeeker_ValueChanged(object sender, EventArgs e)
		{
			Link.RunEventHandler(delegate
			{
				Presenter.Value.SeekToFrame(_frameSeeker.Value, false);
			});
			this.InvokeIfRequired(this.UpdateSetMarkButtonText);
		}

		void UpdateSetMarkButtonText()
		{
			var value = _frameSeeker.Value;
			var isMarkSetHere = (value == _frameSeeker.SliderMark);
			_setTimeSliceMark.Text = isMarkSetHere ? UiStrings.unsetMark : UiStrings.setMark;
		}

		bool PlayerPlayButtonChecked
		{
			set
			{
				Link.RunBlocking
				(delegate
				{
					this._playerPlay.Checked = value;
					this._playerPlay.Image = (value) ? Resources.pauseIcon.ToBitmap() : Base.Properties.UIBaseResources.playIcon.ToBitmap();
				});
			}
		}

		bool PlayerBackplayButtonChecked
		{
			set
			{
				Link.RunBlocking
				(delegate
				{
					this._playerBackplay.Checked = value;
					this._playerBackplay.Image = (value) ? Resources.pauseIcon.ToBitmap() : Resources.backplayIcon.ToBitmap();
				});
			}
		}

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

		protected override void Dispose(bool disposing)
		{
			if (disposing && components != null)
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		[System.CodeDom.Compiler.GeneratedCode("WinFormsDesigner", "1.0.0.0")]
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(SeekPanel));
			this._seekToReference = new System.Windows.Forms.CheckBox();
			this._playerTools = new EvraRen.UI.Controls.ToolStripEx();
			this._playerLoop = new EvraRen.UI.Controls.ToolStripSplitButtonCheckable();
			this._circleLoop = new System.Windows.Forms.ToolStripMenuItem();
			this._bidirectionalLoop = new System.Windows.Forms.ToolStripMenuItem();
			this._playerBackplay = new System.Windows.Forms.ToolStripButton();
			this._playerPlay = new System.Windows.Forms.ToolStripButton();
			this._playerStop = new System.Windows.Forms.ToolStripButton();
			this._playerPrevFrame = new System.Windows.Forms.ToolStripButton();
			this._playerNextFrame = new System.Windows.Forms.ToolStripButton();
			this._setAsReference = new System.Windows.Forms.Button();
			this._toolTip = new System.Windows.Forms.ToolTip(this.components);
			this._setAsEnd = new System.Windows.Forms.Button();
			this.tableLayoutPanel1 = new System.Windows.Forms.TableLayoutPanel();
			this._frameSeeker = new EvraRen.UI.Controls.RangeSlider();
			this._setTimeSliceMark = new System.Windows.Forms.Button();
			this._playerTools.SuspendLayout();
			this.tableLayoutPanel1.SuspendLayout();
			base.SuspendLayout();
			resources.ApplyResources(this._seekToReference, "_seekToReference");
			this._seekToReference.Name = "_seekToReference";
			this._toolTip.SetToolTip(this._seekToReference, resources.GetString("_seekToReference.ToolTip"));
			this._seekToReference.UseVisualStyleBackColor = true;
			resources.ApplyResources(this._playerTools, "_playerTools");
			this._playerTools.ClickThrough = true;
			this._playerTools.GripStyle = System.Windows.Forms.ToolStripGripStyle.Hidden;
			this._playerTools.Items.AddRange(new System.Windows.Forms.ToolStripItem[]
			{
				this._playerLoop,
				this._playerBackplay,
				this._playerPlay,
				this._playerStop,
				this._playerPrevFrame,
				this._playerNextFrame
			});
			this._playerTools.Name = "_playerTools";
			this._playerTools.RenderMode = System.Windows.Forms.ToolStripRenderMode.System;
			this._playerLoop.Checked = true;
			this._playerLoop.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
			this._playerLoop.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[]
			{
				this._circleLoop,
				this._bidirectionalLoop
			});
			resources.ApplyResources(this._playerLoop, "_playerLoop");
			this._playerLoop.Name = "_playerLoop";
			resources.ApplyResources(this._circleLoop, "_circleLoop");
			this._circleLoop.Name = "_circleLoop";
			resources.ApplyResources(this._bidirectionalLoop, "_bidirectionalLoop");
			this._bidirectionalLoop.Name = "_bidirectionalLoop";
			this._playerBackplay.CheckOnClick = true;
			this._playerBackplay.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
			resources.ApplyResources(this._playerBackplay, "_playerBackplay");
			this._playerBackplay.Name = "_playerBackplay";
			this._playerPlay.CheckOnClick = true;
			this._playerPlay.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
			resources.ApplyResources(this._playerPlay, "_playerPlay");
			this._playerPlay.Name = "_playerPlay";
			this._playerStop.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
			resources.ApplyResources(this._playerStop, "_playerStop");
			this._playerStop.Name = "_playerStop";
			this._playerPrevFrame.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
			resources.ApplyResources(this._playerPrevFrame, "_playerPrevFrame");
			this._playerPrevFrame.Name = "_playerPrevFrame";
			this._playerNextFrame.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
			resources.ApplyResources(this._playerNextFrame, "_playerNextFrame");
			this._playerNextFrame.Name = "_playerNextFrame";
			resources.ApplyResources(this._setAsReference, "_setAsReference");
			this._setAsReference.Name = "_setAsReference";
			this._toolTip.SetToolTip(this._setAsReference, resources.GetString("_setAsReference.ToolTip"));
			this._setAsReference.UseVisualStyleBackColor = true;
			resources.ApplyResources(this._setAsEnd, "_setAsEnd");
			this._setAsEnd.Name = "_setAsEnd";
			this._setAsEnd.UseVisualStyleBackColor = true;
			resources.ApplyResources(this.tableLayoutPanel1, "tableLayoutPanel1");
			this.tableLayoutPanel1.Controls.Add(this._seekToReference, 0, 0);
			this.tableLayoutPanel1.Controls.Add(this._setAsEnd, 4, 0);
			this.tableLayoutPanel1.Controls.Add(this._playerTools, 1, 0);
			this.tableLayoutPanel1.Controls.Add(this._setAsReference, 3, 0);
			this.tableLayoutPanel1.Controls.Add(this._frameSeeker, 2, 0);
			this.tableLayoutPanel1.Controls.Add(this._setTimeSliceMark, 5, 0);
			this.tableLayoutPanel1.Name = "tableLayoutPanel1";
			resources.ApplyResources(this._frameSeeker, "_frameSeeker");
			this._frameSeeker.Name = "_frameSeeker";
			this._frameSeeker.RangeCrossingEnabled = true;
			this._frameSeeker.RangeStartFixed = true;
			this._frameSeeker.ShowSubrange = true;
			this._frameSeeker.SliderMark = null;
			this._frameSeeker.Value = 0;
			resources.ApplyResources(this._setTimeSliceMark, "_setTimeSliceMark");
			this._setTimeSliceMark.Name = "_setTimeSliceMark";
			this._setTimeSliceMark.UseVisualStyleBackColor = true;
			resources.ApplyResources(this, "$this");
			base.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			base.Controls.Add(this.tableLayoutPanel1);
			base.Name = "SeekPanel";
			this._playerTools.ResumeLayout(false);
			this._playerTools.PerformLayout();
			this.tableLayoutPanel1.ResumeLayout(false);
			this.tableLayoutPanel1.PerformLayout();
			base.ResumeLayout(false);
		}

		private int? _lastSeekedNonReference;

		private Lazy<SeekPanelPresenter> Presenter;

		private System.ComponentModel.IContainer components;

		private CheckBox _seekToReference;

		private Controls.ToolStripEx _playerTools;

		private ToolStripButton _playerBackplay;

		private ToolStripButton _playerPlay;

		private ToolStripButton _playerStop;

		private Button _setAsReference;

		private ToolStripButton _playerPrevFrame;

		private ToolStripButton _playerNextFrame;

		private ToolTip _toolTip;

		private Controls.RangeSlider _frameSeeker;

		private Controls.ToolStripSplitButtonCheckable _playerLoop;

		private ToolStripMenuItem _circleLoop;

		private ToolStripMenuItem _bidirectionalLoop;

		private Button _setAsEnd;

		private TableLayoutPanel tableLayoutPanel1;

		private Button _setTimeSliceMark;
	}
}
