/*
 * Builds a stereo calibration from two loaded mono camera calibrations, the markers placed on the
 * left and right canvases, and 3D marker positions entered by the user. The constructor wires
 * every toolbar and button event once. The handlers then call two lazily resolved presenters: a
 * shared canvas presenter that edits and detects markers, and the form's own presenter that loads
 * files, collects 3D positions and computes the calibration. Reinitialize must run before any
 * handler fires, because both Lazy fields are assigned only there. Apply pairs the three point
 * sets by marker name and closes the dialog with OK only when a calibration comes back.
 */
using EvraRen.Domain.Calibrations;
using EvraRen.Domain.DataTypes.Geometry;
using EvraRen.LicenseManager;
using EvraRen.Presenter.Base;
using EvraRen.Presenter.Dialogs.Views;
using EvraRen.Presenter.Panels;
using EvraRen.Presenter.Windows;
using EvraRen.Presenter.Windows.Views;
using EvraRen.UI.Base.Properties;
using EvraRen.UI.Base.Services;
using EvraRen.UI.Controls;
using EvraRen.UI.Panels;
using EvraRen.Utilities;
using SharedCvTypes;
using System;
using System.Linq;
using System.Collections.Generic;
using System.Drawing;

using System.Windows.Forms;
using EvraRen.UI.Properties;

namespace EvraRen.UI.Windows
{
    public partial class StereoCalibrationForLargeObjectForm : Form, IStereoCalibrationForLargeObjectView
    {

        #region Private members
        /// <summary>
        /// Holds left then right, so emptiness checks and mouse-up wiring treat both canvases
        /// alike.
        /// </summary>
        readonly IReadOnlyList<CalibrationGLCanvasPanel> _canvasPanels;
        /// <summary>
        /// Groups the add-point button so Escape and a right click can cancel marker-adding mode
        /// through one object.
        /// </summary>
        readonly MutualGroupProbeButtons _pointButtons;
        MonoCameraCalibration _leftCameraCalibration;
        /// <summary>
        /// Stays null until the 3D positions are specified; Apply refuses to run while it is null.
        /// </summary>
        IReadOnlyList<NameCoordinatesPair> _nameCoordinatesMmPair;
        MonoCameraCalibration _rightCameraCalibration;
        /// <summary>
        /// Reinitialize reuses a canvas presenter the factory already holds, and creates one only
        /// when none exists.
        /// </summary>
        Lazy<CalibrationGLCanvasPanelPresenter> CanvasSharedPresenter;
        Lazy<StereoCalibrationForLargeObjectPresenter> Presenter;
        #endregion
        #region CTOR
        public StereoCalibrationForLargeObjectForm()
        {
            InitializeComponent();
            // In the designer only the layout is built; license, events and the button group are
            // skipped.
            if (FormExtensions.IsInDesignMode())
            {
                return;
            }
            _pointButtons = new MutualGroupProbeButtons(new[] { _addPointBtn });
            _canvasPanels = new[] { _leftCanvasPanel, _rightCanvasPanel };
            SetGuiBasedOnLicense(RegistrationManager.Instance.CurrentMapper);
            RegisterUIEvents();
            // Correlation parameters stay hidden until the checkbox is checked.
            _splitContainer.Panel2Collapsed = true;
        }
        #endregion
        #region IStereoCalibrationForLargeObjectView Members
        public WindowId Id { get; set; }
        public IUserInterfaceLink Link { get; set; }
        public bool VetoWindowClose { get; set; }
        public void Reinitialize(IPresenterFactory factory)
        {
            Presenter = factory.CreatePresenter<StereoCalibrationForLargeObjectPresenter>();
            CanvasSharedPresenter = factory.GetPresenter<CalibrationGLCanvasPanelPresenter
                >() ?? factory.CreatePresenter<CalibrationGLCanvasPanelPresenter>();
        }
        public void ReleaseResources()
        {
        }
        public EnhancedDialogResult ShowModal()
        {
            return (EnhancedDialogResult)ShowDialog();
        }
        #endregion
        private void SetGuiBasedOnLicense(ILicenseMapper mapper)
        {
            Icon = mapper.CameraCalibrationWinIcon;
        }
        private void RegisterUIEvents()
        {
            // Goes through Link, so Link must be set before the first click.
            _refereshFramesBtn.Click += (s, e)
                => Link.RunEventHandler(CanvasSharedPresenter.Value.RefreshFrames);
            _addPointBtn.CheckedChanged += AddPointBtn_CheckedChanged;
            _clearAllBtn.Click += (sender, e) => ClearAllMarkers();
            _loadLeftCalibrationBtn.Click += LoadCalibrationBtn_Click;
            _loadRigthCalibrationBtn.Click += LoadCalibrationBtn_Click;
            _detectBtn.Click += DetectBtn_Click;
            _detectionSettings.Click += DetectionSettings_Click;
            _applyBtn.Click += ApplyBtn_Click;
            _canvasPanels.ForEach(item => item.CanvasMouseUp +=
                                  new MouseEventHandler(Canvas_MouseUp));
            _correlationSettings.CheckedChanged += CorrelationSettings_CheckedChanged;
            _specifyProbe3dPositions.Click += SpecifyProbe3dPositions_Click;
            KeyDown += Form_KeyDown;
        }
        private void ClearAllMarkers()
        {
            // Clears only when at least one canvas has markers and the user answers Yes; with all
            // canvases empty nothing is called.
            if (!(_canvasPanels.All(item => item.Empty) || MessageBox.Show(UiStrings.clearAllWarningStr,
                UIBaseResources.warningStr, MessageBoxButtons.YesNo,
                MessageBoxIcon.Warning) != DialogResult.Yes))
                CanvasSharedPresenter.Value.ClearAllMarkers();
        }
        private void AddPointBtn_CheckedChanged(object sender, EventArgs e)
        {
            CanvasSharedPresenter.Value.ActivateAddingMarkerByClick(_addPointBtn.Checked);
        }

        private void DetectBtn_Click(object sender, EventArgs e)
        {
            // Same Yes/No check as ClearAllMarkers, but detection below runs either way, so
            // answering No detects on top of the existing markers.
            if (!(_canvasPanels.All(item => item.Empty) || MessageBox.Show(
                UiStrings.canvasNotEmptyWarningStr, UIBaseResources.warningStr,
                MessageBoxButtons.YesNo, MessageBoxIcon.Warning) != DialogResult.Yes))
                CanvasSharedPresenter.Value.ClearAllMarkers();
            CanvasSharedPresenter.Value.DetectMarkers();
        }
        private void Form_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Escape)
            {
                // The first Escape leaves add-point mode; an Escape with nothing checked clicks
                // the close button, whose DialogResult is Cancel.
                if (_pointButtons.SelectedItem != null)
                    _pointButtons.UncheckAll();
                else
                    _closeBtn.PerformClick();
            }
        }
        private void Canvas_MouseUp(object sender, MouseEventArgs e)
        {
            if (e.Button == MouseButtons.Right)
                _pointButtons.UncheckAll();
        }
        private void CorrelationSettings_CheckedChanged(object sender, EventArgs e)
        {
            _splitContainer.Panel2Collapsed = !_correlationSettings.Checked;
        }
        private void DetectionSettings_Click(object sender, EventArgs e)
        {
            Presenter.Value.ModifyDetectionSettings();
        }
        private void LoadCalibrationBtn_Click(object sender, EventArgs e)
        {
            // Cancelling the file dialog keeps the current calibration and colour.
            if (_openFileDialog.ShowDialog() == DialogResult.OK)
            {
                var calib = Presenter.Value.LoadMonoCalibration(_openFileDialog.FileName);
                // Both load buttons share this handler, and sender picks the side; a null load
                // result also clears a calibration loaded earlier and turns the canvas back to
                // coral.
                if (sender == _loadLeftCalibrationBtn)
                {
                    _leftCameraCalibration = calib;
                    _leftCanvasPanel.BackColor = calib == null ? Color.LightCoral : Color.YellowGreen;
                }
                else
                {
                    _rightCameraCalibration = calib;
                    _rightCanvasPanel.BackColor = calib == null ? Color.LightCoral : Color.YellowGreen;
                }
            }
        }
        private void SpecifyProbe3dPositions_Click(object sender, EventArgs e)
        {
            var names = CanvasSharedPresenter.Value.GetMarkerNames();
            // Each call replaces the whole list, so earlier entries are not merged.
            _nameCoordinatesMmPair = Presenter.Value.SpecifiyProbe3dPositions(names);
        }
        private void ApplyBtn_Click(object sender, System.EventArgs e)
        {
            if (_nameCoordinatesMmPair == null)
            {
                MessageReporter.ShowWarnMessage(UiStrings.specify3dPointPositions,
                                                UIBaseResources.warningStr);
                return;
            }
            //get the specified points in corresponded order
            var points3D = _nameCoordinatesMmPair.OrderBy(item => item.Name)
                .Select(item => item.Coordinates).ToArrayOfPointD3D();
            // Markers that have no 3D entry are dropped before sorting, so they never reach the
            // calibration.
            var firstImagePoints = _leftCanvasPanel.GetMarkerNameCoordinatePairs()
                .Where(item => _nameCoordinatesMmPair.Any(data => data.Name == item.Name))
                .OrderBy(item => item.Name)
                .Select(item => item.Coordinates).ToArrayOfPointD();
            var secondImagePoints = _rightCanvasPanel.GetMarkerNameCoordinatePairs()
                .Where(item => _nameCoordinatesMmPair.Any(data => data.Name == item.Name))
                .OrderBy(item => item.Name)
                .Select(item => item.Coordinates).ToArrayOfPointD();
            // The mono calibrations are passed as they stand, including null when a side was never
            // loaded.
            var stereo = Presenter.Value.GetStereoCalib(_leftCameraCalibration, _rightCameraCalibration,
                firstImagePoints, secondImagePoints, points3D);
            // A null result leaves the dialog open without applying anything.
            if (stereo != null)
            {
                Presenter.Value.ApplyStereoCalib(stereo);
                DialogResult = DialogResult.OK;
            }
        }

        /// <summary>
        /// These explicit interface members forward to the Form's own methods and property, so the
        /// view contract maps straight onto the window.
        /// </summary>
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
    }
}
