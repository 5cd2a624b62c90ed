/*
 * Keeps the stereo scene setup toolbar's enabled and visible states in step with the calibration,
 * coordinate system, custom point and extensometer state that the presenter pushes in, and
 * forwards the user's clicks back to the presenter. StereoCameraCalibrated, SetStateOfControls and
 * SetExtensometerCalibrationActive run on the UI through Link.RunBlocking, store their flags and
 * then call UpdateControlsEnabled, which recomputes every dependent item from those flags. Item
 * events reach the presenter through Link.RunEventHandler. Reinitialize must run before any item
 * event fires, because Presenter is only assigned there and setting Checked in SetStateOfControls
 * already reaches Presenter.Value.
 */
using System;
using System.Windows.Forms;
using EvraRen.LicenseManager;
using EvraRen.Presenter.Base;
using EvraRen.Presenter.Panels;
using EvraRen.Presenter.Panels.Views;
using EvraRen.UI.Controls;

namespace EvraRen.UI.Panels
{
    public partial class StereoSceneSetupPanel : UserControl, IStereoSceneSetupPanelView
    {
        /// <summary>
        /// These flags feed UpdateControlsEnabled. Every setter stores its flag and then recomputes
        /// all enabled states.
        /// </summary>
        private bool _stereoCameraCalibrated;
        /// <summary>
        /// When true, motion removal and coordinate system detection stay disabled. Only
        /// SetStateOfControls sets it.
        /// </summary>
        private bool _customPointsActive;

        /// <summary>
        /// When true, the custom coordinate system, motion removal and detection are all disabled.
        /// It stays false without the license, because SetExtensometerCalibrationActive returns
        /// before setting it.
        /// </summary>
        private bool _extensometerCalibrationActive;
        /// <summary>
        /// Read once from the license in the constructor, before any view method can be called.
        /// </summary>
        private bool _extensometerCalibrationAllowed;

        /// <summary>
        /// Assigned in Reinitialize. The presenter is created on the first access to Value.
        /// </summary>
        private Lazy<StereoSceneSetupPanelPresenter> Presenter;

        public StereoSceneSetupPanel()
        {
            InitializeComponent();

            if (this.IsInDesignMode())
                return;

            RegisterUIEvents();
            SetGuiBasedOnLicense(RegistrationManager.Instance.CurrentMapper);
        }

        /// <summary>
        /// Write-only. The caller blocks until the flag is stored and all enabled states are
        /// recomputed.
        /// </summary>
        public bool StereoCameraCalibrated
        {
            set
            {
                Link.RunBlocking(() =>
                {
                    _stereoCameraCalibrated = value;
                    UpdateControlsEnabled();
                });
            }
        }

        #region IStereoSceneSetupPanelView implementation

        public void SetStateOfControls(
            bool customCoordSystemChecked, 
            bool motionRemovalChecked,
            bool customPointsActive)
        {
            Link.RunBlocking(() =>
            {
                // If a value differs, the item's CheckedChanged handler runs, which informs the
                // presenter and recomputes the enabled states.
                _customCoordSystem.Checked = customCoordSystemChecked;
                _motionRemoval.Checked = motionRemovalChecked;
                // This flag is stored after the Checked values, so a CheckedChanged handler raised
                // above still sees the old flag. The call below recomputes with the new one.
                _customPointsActive = customPointsActive;

                UpdateControlsEnabled();
            });
        }

        public void SetExtensometerCalibrationActive(bool calibrationProject, bool active)
        {
            // Without the license the calls are ignored, and the load and unload items stay hidden
            // by SetGuiBasedOnLicense.
            if(!_extensometerCalibrationAllowed)
                return;

            Link.RunBlocking(() =>
            {
                // An active extensometer calibration counts only for a project that is not itself
                // a calibration project.
                _extensometerCalibrationActive = !calibrationProject & active;

                // Visibility traced from the flags: calibrationProject false and active true shows
                // the separator and unload and hides load. Both false shows the separator and
                // load. calibrationProject true hides all three.
                UpdateControlsEnabled();

                _toolStripSeparator2.Visible = !calibrationProject;
                _loadCalibrationBtn.Visible = !calibrationProject && !active;
                _unloadCalibrationBtn.Visible = !calibrationProject & active;
            });
        }

        #endregion

        private void SetGuiBasedOnLicense(ILicenseMapper mapper)
        {
            // Using &= means the license can only hide items, never show one already hidden.
            _motionRemoval.Available &= mapper.GetFeatureInt(LicensedIntFeature.MotionRemoval) > 0;

            _extensometerCalibrationAllowed = mapper.GetFeatureBool(LicensedBoolFeature.MainForm_ExtensometerCalibration);
            _toolStripSeparator2.Available &= _extensometerCalibrationAllowed;
            _loadCalibrationBtn.Available &= _extensometerCalibrationAllowed;
            _unloadCalibrationBtn.Available &= _extensometerCalibrationAllowed;
        }

        private void RegisterUIEvents()
        {
            _stereoCameraCalibration.Click += _stereoCameraCalibration_Click;
            _stereoCameraCalibrationForLargeObjects.Click += _stereoCameraCalibrationForLargeObjects_Click;
            _customCoordSystem.CheckedChanged += (s, e) =>
            {
                Link.RunEventHandler(() =>
                {
                    // CheckedChanged also fires when SetStateOfControls sets Checked, so the
                    // presenter receives that value too.
                    Presenter.Value.EnableCoordinateSystem = _customCoordSystem.Checked;
                    // These two settings ignore the other flags and are overwritten at once by
                    // UpdateControlsEnabled, which also checks camera calibration, custom points
                    // and extensometer state.
                    _detectCoordSystem.Enabled = _customCoordSystem.Checked;
                    _motionRemoval.Enabled = _customCoordSystem.Checked;
                    UpdateControlsEnabled();
                });
            };

            _motionRemoval.CheckedChanged += (s, e) =>
            {
                Link.RunEventHandler(() =>
                {
                    // Only forwards the new state. Motion removal does not affect any other item's
                    // enabled state.
                    Presenter.Value.MotionRemoval = _motionRemoval.Checked;
                });
            };

            _detectCoordSystem.Click += (s, e) =>
                Link.RunEventHandler(() =>
                {
                    // Unchecking raises the motion removal CheckedChanged handler, which passes
                    // false to the presenter.
                    if (Presenter.Value.DetectCoordSystemFromCalibrationGrid())
                        _motionRemoval.Checked = false;
                });

            _loadCalibrationBtn.Click += (s, e) =>
            {
                Link.RunEventHandler(() =>
                {
                    // The presenter is only called when the user confirms a file.
                    if (_openCalibrationFileDialog.ShowDialog() == DialogResult.OK)
                        Presenter.Value.LoadCalibrationFile(_openCalibrationFileDialog.FileName);
                });
            };

            _unloadCalibrationBtn.Click += (s, e) =>
            {
                Link.RunEventHandler(() =>
                {
                    Presenter.Value.UnloadCalibration();
                });
            };
        }

        private void UpdateControlsEnabled()
        {
            // The custom coordinate system needs a calibrated stereo camera and no active
            // extensometer calibration. Motion removal and detection also need it checked and no
            // custom points.
            _customCoordSystem.Enabled = _stereoCameraCalibrated && !_extensometerCalibrationActive;
            _motionRemoval.Enabled =
                _customCoordSystem.Checked && _stereoCameraCalibrated && !_customPointsActive &&
                !_extensometerCalibrationActive;

            _detectCoordSystem.Enabled = 
                _customCoordSystem.Checked && _stereoCameraCalibrated && !_customPointsActive &&
                !_extensometerCalibrationActive;

            // Load depends only on camera calibration. Whether it shows at all is decided in
            // SetExtensometerCalibrationActive and SetGuiBasedOnLicense.
            _loadCalibrationBtn.Enabled = _stereoCameraCalibrated;
        }

        #region IMvpView Implementation

        public WindowId Id { get; set; }

        public IUserInterfaceLink Link { get; set; }

        public bool VetoWindowClose { get; set; }

        bool IView.Enabled
        {
            get { return Enabled; }
            set { Enabled = value; }
        }

        #endregion

        #region IMvpViewBases

        public void Reinitialize(IPresenterFactory factory)
        {
            Presenter = factory.CreatePresenter<StereoSceneSetupPanelPresenter>();
        }

        public void ReleaseResources()
        { }

        #endregion

        private void _stereoCameraCalibration_Click(object s, EventArgs e)
        {
            // Presenter.Value is read only when the click arrives, so the first click creates the
            // presenter if nothing has yet.
            Link.RunEventHandler(Presenter.Value.CalibrateCamera);
        }

        private void _stereoCameraCalibrationForLargeObjects_Click(object s, EventArgs e)
        {
            Link.RunEventHandler(Presenter.Value.CalibrateCameraForLargeObjects);
        }
    }
}
