/*
 * Implements a WinForms toolbar view that forwards probe-grouping, marker-detection and clearing
 * clicks to a presenter. The constructor builds the buttons and sets the license-only visibility.
 * Reinitialize then supplies the presenter and sets the buttons that also depend on the scene
 * type. Each handler runs its presenter call through Link.RunEventHandler. SetPairingActiveInUI
 * lets the presenter push the pairing state back into the toggle button.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using EvraRen.Domain.DataTypes;
using EvraRen.Domain.DataTypes.Primitives;
using EvraRen.LicenseManager;
using EvraRen.Presenter.Base;
using EvraRen.Presenter.Panels;
using EvraRen.Presenter.Panels.Views;
using EvraRen.UI.Base.Properties;
using EvraRen.UI.Controls;
using EvraRen.UI.Properties;

namespace EvraRen.UI.Panels
{
	/// <summary>
	/// Vertical toolbar for probe grouping and marker detection. Which buttons show depends on the
	/// license and on the scene type in Id.
	/// </summary>
	public class GroupOperationsPanel : UserControl, IGroupOperationsPanelView
	{
		/// <summary>
		/// Null until Reinitialize assigns it, and every handler reads Presenter.Value, so
		/// Reinitialize must run before any toolbar click.
		/// </summary>
		private Lazy<GroupOperationsPanelPresenter> Presenter;
		/// <summary>
		/// Cached here so Reinitialize can reuse the point-probe limit for the PIV button. It stays
		/// 0 in the designer, where the license is never read.
		/// </summary>
		private int _pointProbeMax;

		private IContainer components;
		private ToolStripButton _pairProbes;
		private ToolStripButton _groupProbesFullfield;
		private ToolStripButton _detectMarkers;
		private ToolStripButton _detectionSettings;
		private ToolStripSeparator _toolStripSeparator1;
		private ToolStripButton _specifyProbeCoords;
		private ToolStripButton _clearAllPrimitives;
		private ToolStripSeparator _toolStripSeparator2;
		private ToolStripButton _groupProbesAverage;
		private ToolStripButton _groupProbesPiv;

		public GroupOperationsPanel()
		{
			InitializeComponent();
			// The license is not queried in the designer.
			if (FormExtensions.IsInDesignMode())
				return;

			// Read once at construction. Buttons that also depend on Id are set in Reinitialize.
			SetGuiBasedOnLicense(RegistrationManager.Instance.CurrentMapper);
			RegisterUIEvents();
		}
		
		#region IGroupOperationsPanelView

		public void SetPairingActiveInUI(bool value)
		{
			Link.RunBlocking(() =>
			{
				// A changed Checked value raises CheckedChanged, so this assignment also runs the
				// pairing handler below. That handler applies the license check and reports the
				// state to the presenter again.
				_pairProbes.Checked = value;
			});
		}

		#endregion

		private void RegisterUIEvents()
		{
			_pairProbes.CheckedChanged += (s, e) =>
			{
				Link.RunEventHandler(() =>
				{
					// Unchecking inside this handler raises CheckedChanged again with Checked
					// false. The presenter is therefore told false twice.
					if (_pairProbes.Checked && Presenter.Value.LineProbeLicenseLimitExceed())
					{
						Link.RunBlocking(() =>
						{
							_pairProbes.Checked = false;
						});
					}
					// Reads Checked after the possible reset, so the presenter gets the final
					// state rather than the value the click produced.
					Presenter.Value.SetPairingActive(_pairProbes.Checked);
				});
			};
			_groupProbesAverage.Click += (s, e) => Link.RunEventHandler(Presenter.Value.GroupAllPointProbesAsAverage);
			// Full-field and PIV grouping share one presenter call and differ only in the
			// primitive type passed.
			_groupProbesFullfield.Click += (s, e) => Link.RunEventHandler(() => Presenter.Value.GroupAllPointProbesAsArea
				(PrimitiveType.GridArea));
			_groupProbesPiv.Click += (s, e) => Link.RunEventHandler(() => Presenter.Value.GroupAllPointProbesAsArea
				(PrimitiveType.PivField));
			_detectMarkers.Click += (s, e) => Link.RunEventHandler(() =>
			{
				// If the user answers No, existing primitives are kept and detection still runs on
				// top of them.
				if (!Presenter.Value.IsCanvasEmpty && 
					MessageBox.Show(UiStrings.canvasNotEmptyWarningStr, UIBaseResources.warningStr, 
					MessageBoxButtons.YesNo, MessageBoxIcon.Warning) == DialogResult.Yes)
				{
					Presenter.Value.ClearAllPrimitives();
				}
				// Reached whether or not the canvas was cleared, and also when it was already
				// empty.
				Presenter.Value.DetectMarkers();
			});
			_detectionSettings.Click += (s, e) => Link.RunEventHandler(Presenter.Value.ModifyDetectionSettings);
			_specifyProbeCoords.Click += (s, e) => Link.RunEventHandler(Presenter.Value.SpecifyProbeCoordinates);
			_clearAllPrimitives.Click += (s, e) => Link.RunEventHandler(Presenter.Value.ClearAllPrimitives);
		}

		private void SetGuiBasedOnLicense(ILicenseMapper mapper)
		{
			// For example, a point-probe limit of 0 hides the pair, average and full-field buttons
			// whatever their own features allow. Reinitialize then hides the PIV button as well.
			_pointProbeMax = mapper.GetFeatureInt(LicensedIntFeature.SceneForm_PointProbeMaxCount);
			// Every grouping button needs a nonzero point-probe limit as well as its own feature.
			_pairProbes.Visible = _pointProbeMax > 0 && mapper.GetFeatureInt(LicensedIntFeature.PairedProbeMaxNum)>0;
			_groupProbesAverage.Visible = _pointProbeMax > 0 && 
			                                    mapper.GetFeatureInt(LicensedIntFeature.AveragingProbeMaxNum) > 0;
			_groupProbesFullfield.Visible = _pointProbeMax > 0 && mapper.GetFeatureBool(LicensedBoolFeature.FullFieldIppEnable);
		}

		#region IPanelView

		public WindowId Id { get; set; }
		public IUserInterfaceLink Link { get; set; }
		public bool VetoWindowClose { get; set; }

		public void Reinitialize(IPresenterFactory factory)
		{
			Presenter = factory.CreatePresenter<GroupOperationsPanelPresenter>();
			// Depends on Id.SceneType, so Id must be set before Reinitialize is called.
			_groupProbesPiv.Visible = _pointProbeMax > 0 && Id.SceneType == SceneGroupConfigType.Mono &&
				RegistrationManager.Instance.CurrentMapper.GetFeatureBool(LicensedBoolFeature.SceneForm_PivSelection);
			// This button checks no license feature and shows only for stereo scenes.
			_specifyProbeCoords.Visible = Id.SceneType == SceneGroupConfigType.Stereo;
			// Available reflects each item's own setting, whereas Visible reads false while the
			// toolbar itself is not shown. The separator hides when nothing above it can appear.
			_toolStripSeparator1.Visible = _pairProbes.Available || _groupProbesAverage.Available ||
				_groupProbesFullfield.Available || _groupProbesPiv.Available || _specifyProbeCoords.Available;
		}

		public void ReleaseResources()
		{

		}

		#endregion

		protected override void Dispose(bool disposing)
		{
			if (disposing && components != null)
				components.Dispose();
			base.Dispose(disposing);
		}

		/// <summary>
		/// The order in AddRange sets the top-to-bottom order of the vertical stack. Texts and
		/// images come from the resource file keyed by each item's name.
		/// </summary>
		private void InitializeComponent()
		{
			ToolStripEx toolStrip;
			var resources = new ComponentResourceManager(typeof(GroupOperationsPanel));
			_pairProbes = new ToolStripButton();
			_groupProbesAverage = new ToolStripButton();
			_groupProbesFullfield = new ToolStripButton();
			_groupProbesPiv = new ToolStripButton();
			_specifyProbeCoords = new ToolStripButton();
			_toolStripSeparator1 = new ToolStripSeparator();
			_detectMarkers = new ToolStripButton();
			_clearAllPrimitives = new ToolStripButton();
			_detectionSettings = new ToolStripButton();
			_toolStripSeparator2 = new ToolStripSeparator();
			toolStrip = new ToolStripEx();
			toolStrip.SuspendLayout();
			SuspendLayout();
			// 
			// _toolStrip
			// 
			toolStrip.BackColor = SystemColors.ButtonHighlight;
			toolStrip.ClickThrough = true;
			resources.ApplyResources(toolStrip, "_toolStrip");
			toolStrip.GripStyle = ToolStripGripStyle.Hidden;
			toolStrip.Items.AddRange(new ToolStripItem[]
			{
				_pairProbes,
				_groupProbesAverage,
				_groupProbesFullfield,
				_groupProbesPiv,
				_specifyProbeCoords,
				_toolStripSeparator1,
				_detectMarkers,
				_clearAllPrimitives,
				_detectionSettings,
				_toolStripSeparator2
			});
			toolStrip.LayoutStyle = ToolStripLayoutStyle.VerticalStackWithOverflow;
			toolStrip.Name = "_toolStrip";
			toolStrip.RenderMode = ToolStripRenderMode.System;
			// 
			// _pairProbes
			// 
			_pairProbes.AutoToolTip = false;
			_pairProbes.CheckOnClick = true;
			resources.ApplyResources(_pairProbes, "_pairProbes");
			_pairProbes.Name = "_pairProbes";
			// 
			// _groupProbesAverage
			// 
			_groupProbesAverage.AutoToolTip = false;
			resources.ApplyResources(_groupProbesAverage, "_groupProbesAverage");
			_groupProbesAverage.Name = "_groupProbesAverage";
			// 
			// _groupProbesFullfield
			// 
			_groupProbesFullfield.AutoToolTip = false;
			resources.ApplyResources(_groupProbesFullfield, "_groupProbesFullfield");
			_groupProbesFullfield.Name = "_groupProbesFullfield";
			// 
			// _groupProbesPiv
			// 
			_groupProbesPiv.AutoToolTip = false;
			resources.ApplyResources(_groupProbesPiv, "_groupProbesPiv");
			_groupProbesPiv.Name = "_groupProbesPiv";
			// 
			// _specifyProbeCoords
			// 
			resources.ApplyResources(_specifyProbeCoords, "_specifyProbeCoords");
			_specifyProbeCoords.Name = "_specifyProbeCoords";
			// 
			// _toolStripSeparator1
			// 
			_toolStripSeparator1.Name = "_toolStripSeparator1";
			resources.ApplyResources(_toolStripSeparator1, "_toolStripSeparator1");
			// 
			// _detectMarkers
			// 
			_detectMarkers.AutoToolTip = false;
			resources.ApplyResources(_detectMarkers, "_detectMarkers");
			_detectMarkers.Name = "_detectMarkers";
			// 
			// _clearAllPrimitives
			// 
			_clearAllPrimitives.Alignment = ToolStripItemAlignment.Right;
			_clearAllPrimitives.AutoToolTip = false;
			resources.ApplyResources(_clearAllPrimitives, "_clearAllPrimitives");
			_clearAllPrimitives.Name = "_clearAllPrimitives";
			// 
			// _detectionSettings
			// 
			resources.ApplyResources(_detectionSettings, "_detectionSettings");
			_detectionSettings.Name = "_detectionSettings";
			// 
			// _toolStripSeparator2
			// 
			_toolStripSeparator2.Name = "_toolStripSeparator2";
			resources.ApplyResources(_toolStripSeparator2, "_toolStripSeparator2");
			// 
			// GroupOperationsPanel
			// 
			resources.ApplyResources(this, "$this");
			AutoScaleMode = AutoScaleMode.Font;
			Controls.Add(toolStrip);
			Name = "GroupOperationsPanel";
			toolStrip.ResumeLayout(false);
			toolStrip.PerformLayout();
			ResumeLayout(false);
			PerformLayout();
		}
	}
}
