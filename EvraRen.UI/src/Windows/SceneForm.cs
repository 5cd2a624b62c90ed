/*
 * Serves as the abstract base for scene windows: the designer layout puts a dock container beside
 * a scrollable column of collapsible panel groups, above a status strip, and this code wires that
 * layout to a lazily created MainScenePresenter. The constructor must call InitializeComponent
 * first, because every later step touches those controls; in design mode it stops there. Most view
 * members change controls inside Link.RunBlocking. The calibration-mode and extensometer-validity
 * flags are shared by the status updates and by drag-and-drop, which only accepts dropped files
 * when a calibration can be loaded.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using EvraRen.Domain.Computation.Computers;
using EvraRen.Presenter.Base;
using EvraRen.Presenter.Windows.Views;
using EvraRen.Presenter.Windows;
using EvraRen.LicenseManager;
using System.Drawing;
using EvraRen.UI.Controls;
using EvraRen.UI.Properties;

namespace EvraRen.UI.Windows
{
    /// <summary>
    /// Abstract base class for SceneWindows
    /// </summary>
    public abstract partial class SceneForm : Form, IMainSceneView
    {
        /// <summary>
        /// Stays null when the form is built in design mode, because the constructor returns before
        /// creating it.
        /// </summary>
        private readonly FormResizeDisabler _formResizeDisabler;
        /// <summary>
        /// Set only by SetUiToCalibrationMode; while true, UpdateExtensometerCalibrationStatus
        /// ignores calls and OnDragEnter offers a copy for dropped files.
        /// </summary>
        private bool _calibrationModeOn;
        /// <summary>
        /// Written by UpdateExtensometerCalibrationStatus; while false, OnDragEnter offers a copy
        /// for dropped files even outside calibration mode.
        /// </summary>
        private bool _extensometerCalibrationValid;
        /// <summary>
        /// Not assigned in this class; it must hold a value before the calibration button,
        /// ReferenceDataEntryEnabled or a file drop reads Presenter.Value.
        /// </summary>
        protected Lazy<MainScenePresenter> Presenter;

        public abstract void Reinitialize(IPresenterFactory factory);

        protected SceneForm()
        {
            InitializeComponent();

            // Skips the runtime setup, including license lookup, window placement and event
            // wiring, when the designer creates the form.
            if (FormExtensions.IsInDesignMode())
            {
                return;
            }

            _formResizeDisabler = new FormResizeDisabler(this);

            ResetMinScrollSize();

            WindowLayoutEngine.PlaceSceneWindow(this);

            SizeGripStyle = SizeGripStyle.Show;
            
            RegisterUIEvents();

            SetGuiBasedOnLicense(RegistrationManager.Instance.CurrentMapper);
        }

        #region Form Event Handlers
        protected override CreateParams CreateParams
        {
            get
            {
                return base.CreateParams.WithoutCloseButton();
            }
        }
        
        /// <summary>
        /// While Link is null an assigned title is dropped and base.Text keeps its previous value.
        /// </summary>
        public override string Text
        {
            set
            {
                if (Link != null)
                {
                    Link.RunBlocking(() => base.Text = value);
                }
            }

            get
            {
                return base.Text;
            }
        }

        private void ResetMinScrollSize()
        {
            // One pixel taller than the split container, so Panel2 always has a vertical scroll
            // range; a 600-pixel container gives a minimum of 601. The width of 1 asks for no
            // horizontal scroll range.
            _splitContainer.Panel2.AutoScrollMinSize = new Size(1, _splitContainer.Height + 1);
        }

        protected override void OnSizeChanged(EventArgs e)
        {
            base.OnSizeChanged(e);
            ResetMinScrollSize();
        }

        protected override void OnShown(EventArgs e)
        {
            base.OnShown(e);
            // Activates the first docked document after the form first appears, but only when it
            // is a DockableForm.
            DockableForm doc = _dockContainer.Documents.FirstOrDefault() as DockableForm;
            if (doc != null)
            {
                doc.Activate();
            }
        }

        private void SetGuiBasedOnLicense(ILicenseMapper mapper)
        {
            Icon = mapper.SceneWindowIcon;
            // One license flag hides all three setup and probe panels inside their groups, while
            // the parameters flag hides the whole group.
            bool probesLicensed = mapper.GetFeatureBool(LicensedBoolFeature.SceneForm_CoordSystemAndProbesPanel);
            _monoSceneSetupPanel.Visible = probesLicensed;
            _stereoSceneSetupPanel.Visible = probesLicensed;
            _probesAndMarkersPanel.Visible = probesLicensed;
            _cameraCalibrationStatus.Visible = mapper.GetFeatureBool(LicensedBoolFeature.SceneForm_CameraCalibrationForm);
            _extensometerCalibrationStatus.Visible = mapper.GetFeatureBool(LicensedBoolFeature.MainForm_ExtensometerCalibration);
            _parametersGroup.Visible = mapper.GetFeatureBool(LicensedBoolFeature.SceneForm_ParametersPanel);
        }

        private void RegisterUIEvents()
        {
            _cameraCalibrationStatus.Click += (s, e) => Presenter.Value.ToggleCalibration();
            // Each click flips Panel2 between collapsed and shown; a left arrow is shown while it
            // is collapsed and a right arrow while it is open.
            _showSidePanel.Click += (s, e) => Link.RunEventHandler(() =>
            {
                _splitContainer.Panel2Collapsed = !_splitContainer.Panel2Collapsed;
                _showSidePanel.Image = _splitContainer.Panel2Collapsed ? Resources.double_arrow_left.ToBitmap() : Resources.double_arrow_right.ToBitmap();
            });
             // These three handlers take over splitter dragging; see SplitContainer_MouseMove.
             _splitContainer.MouseDown += new System.Windows.Forms.MouseEventHandler(this.SplitContainer_MouseDown);
                    _splitContainer.MouseUp += new System.Windows.Forms.MouseEventHandler(this.SplitContainer_MouseUp);
                    _splitContainer.MouseMove += new System.Windows.Forms.MouseEventHandler(this.SplitContainer_MouseMove);
        }
        #endregion

        #region Properties

        public WindowId Id { get; set; }
        public IUserInterfaceLink Link { get; set; }
        public bool VetoWindowClose { get; set; }
        #endregion

        /// <summary>
        /// Helps with the scene window persistence.
        /// </summary>
        public void ReleaseResources()
        {
            // Stores the current location so the layout engine can place a later scene window
            // there.
            WindowLayoutEngine.ReuseSceneWindowPosition(Location);
        }
        #region Scene Pane Methods
        public object DockContainer
        {
            get { return _dockContainer; }
        }

        public bool CameraPanelAvailable
        {
            get { return _liveCameraGroup.Enabled; }

            set
            {
                Link.RunBlocking(() =>
                {
                    // True expands and enables the camera group; false collapses and disables it,
                    // so getter and setter stay in step.
                    _liveCameraGroup.Collapsed = !value; // hide group if unavailable
                    _liveCameraGroup.Enabled = value;
                });
            }
        }

        public bool SeekPanelAvailable
        {
            get { return _seekGroup.Enabled; }

            set
            {
                Link.RunBlocking(() =>
                {
                    // Unlike the camera group, making the seek group available does not expand it;
                    // only unavailability collapses it.
                    _seekGroup.Enabled = value;
                    if(!value)
                    {
                        _seekGroup.Collapsed = true; // hide group if unavailable
                    }
                });
            }
        }

        private bool _referenceDataEntryEnabled = true;
        public bool ReferenceDataEntryEnabled
        {
            get { return _referenceDataEntryEnabled; }
            set
            {
                // Returns before reaching the UI thread when nothing changes, so the presenter's
                // modifiers are not unchecked on repeated equal assignments.
                if (_referenceDataEntryEnabled == value) return;

                Link.RunBlocking(() =>
                {
                    // Unchecks the reference-data modifiers before the panels are enabled or
                    // disabled.
                    Presenter.Value.UncheckRefDataModifiers();
                    if (!_monoSceneSetupPanel.IsDisposed)
                        _monoSceneSetupPanel.Enabled = value;
                    if (!_stereoSceneSetupPanel.IsDisposed)
                        _stereoSceneSetupPanel.Enabled = value;
                    _probesAndMarkersPanel.Enabled = value;
                    _groupOperationsPanel.Enabled = value;

                    // The field is updated inside the blocking call, after the panels, so readers
                    // see the new value only once the controls match it.
                    _referenceDataEntryEnabled = value;
                });
            }
        }

        public void SetUiToCalibrationMode(bool calibrationModeOn)
        {
            if (_calibrationModeOn == calibrationModeOn) return;

            Link.RunBlocking(() =>
            {
                // Entering calibration mode hides the extensometer status; leaving it shows the
                // status again only if the license allows it.
                _extensometerCalibrationStatus.Visible =
                    !calibrationModeOn && RegistrationManager.Instance.CurrentMapper.GetFeatureBool(LicensedBoolFeature.MainForm_ExtensometerCalibration);

                _probesGroup.Enabled = !calibrationModeOn;
                _groupOperationsGroup.Enabled = !calibrationModeOn;
                _calibrationModeOn = calibrationModeOn;
            });
        }

        public void SetResizeEnabledIncludingDockWindow(bool value)
        {
            Link.RunBlocking(() =>
            {
                _formResizeDisabler.SetResizeEnabled(value);
                _dockContainer.SetResizeEnabled(value);
            });
        }

        public void UpdateExtensometerCalibrationStatus(bool calibrationValid,
                                                        MeasurementCalibrationAxis calibrationAxis)
        {
            // Calls made during calibration mode are dropped, so the status colour and text keep
            // their last values until a call arrives after the mode ends.
            if (_calibrationModeOn) return;

            Link.RunBlocking(() =>
            {
                _extensometerCalibrationValid = calibrationValid;
                _extensometerCalibrationStatus.BackColor = calibrationValid ? Color.DarkSeaGreen : SystemColors.Window;
                _extensometerCalibrationStatus.Text = (calibrationValid
                    ? string.Format(UiStrings.extensometerCalibrationIsActive, calibrationAxis)
                    : UiStrings.extensometerCalibrationNotAvailable);
            });
        }

        public void SetInfraCameraPanelEnabled(bool enabled)
        {
            // With no Link yet, the call does nothing and the group keeps its designer state,
            // which starts expanded.
            if (Link != null)
            {
                Link.RunBlocking(() =>
                {
                    _infraCameraGroup.Enabled = enabled;
                    if (!enabled)
                    {
                        _infraCameraGroup.Collapsed = true; // hide group if unavailable
                    }
                });
            }
        }
        #endregion

        #region Drag and Drop
        protected override void OnDragEnter(DragEventArgs drgevent)
        {
            base.OnDragEnter(drgevent);
            // Effect is set only while reference data entry is enabled and either calibration mode
            // is on or no extensometer calibration is valid; in other cases it is left as the base
            // handler leaves it.
            if (ReferenceDataEntryEnabled)
            {
                if(_calibrationModeOn || !_extensometerCalibrationValid)
                    drgevent.Effect = drgevent.Data.GetDataPresent(DataFormats.FileDrop) ? DragDropEffects.Copy : DragDropEffects.None;
            }
        }

        protected override void OnDragDrop(DragEventArgs drgevent)
        {
            base.OnDragDrop(drgevent);
            Array arr = (Array)(drgevent.Data.GetData(DataFormats.FileDrop, false));
            // Only the first dropped path goes to the presenter; further files are ignored.
            if (arr.Length != 0)
                Presenter.Value.LoadCalibration(arr.GetValue(0) as String);
        }
        #endregion

        /// <summary>
        /// Fixing the splitter stops the built-in drag, so MouseMove moves it by hand while the
        /// button is held.
        /// </summary>
        private void SplitContainer_MouseDown(object sender, MouseEventArgs e)
        {
            (sender as SplitContainer).IsSplitterFixed = true;
        }

        private void SplitContainer_MouseUp(object sender, MouseEventArgs e)
        {
            (sender as SplitContainer).IsSplitterFixed = false;
        }

        private void SplitContainer_MouseMove(object sender, MouseEventArgs e)
        {
            // Moves the splitter only while the flag set on MouseDown is still on; a move with any
            // other button than the left one clears the flag, ending the drag.
            if ((sender as SplitContainer).IsSplitterFixed == true)
            {
                if (e.Button.Equals(MouseButtons.Left))
                {
                    if ((sender as SplitContainer).Orientation.Equals(Orientation.Vertical))
                    {
                        // Positions at either edge are rejected: with a width of 800, X from 1 to
                        // 799 moves the splitter, and 0 or 800 does not.
                        if (e.X > 0 && e.X < (sender as SplitContainer).Width)
                        {
                            (sender as SplitContainer).SplitterDistance = e.X;
                            (sender as SplitContainer).Refresh();
                        }
                    }
                    else
                    {
                        if (e.Y > 0 && e.Y < (sender as SplitContainer).Height)
                        {
                            (sender as SplitContainer).SplitterDistance = e.Y;
                            (sender as SplitContainer).Refresh();
                        }
                    }
                }
                else
                {
                    (sender as SplitContainer).IsSplitterFixed = false;
                }
            }
        }
    }
}
