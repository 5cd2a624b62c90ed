/*
 * A Windows Forms wizard that gathers the settings for a new project: the camera layout, which
 * camera units are essential (for live projects), and a timestamp source (for projects built from
 * existing images, videos or projects). Initialize must run before the first page is shown,
 * because that page's Initialize handler throws otherwise. When a camera set is given, camera
 * callbacks store a copy of each new multi-frame under a lock, and UI heartbeats copy it again to
 * refresh the layout selector's previews. Each page's Commit handler validates its input and sets
 * e.Cancel to keep the user on that page, and ReleaseResources unhooks both event sources and
 * disposes what is held.
 */
using EvraRen;
using EvraRen.Domain.Cameras;
using EvraRen.UI.Wizards.Controls;
using EvraRen.UI.Base.Services;
using EvraRen.Utilities;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Windows.Forms;
using AeroWizard;
using EvraRen.Domain.Repository.Import;
using EvraRen.UI.Base.Properties;
using EvraRen.Presenter.Wizards.Views;
using EvraRen.UI.Properties;
using EvraRen.LicenseManager;
using EvraRen.Domain.DataTypes;

namespace EvraRen.UI.Wizards
{
    public partial class NewProjectWizard : Form, INewProjectWizardView
    {
        #region Fields
        /// <summary>
        /// Camera set handed to Initialize. It stays null for projects started without live
        /// cameras, and ReleaseCameraIfAny nulls it again after disposing it.
        /// </summary>
        private OpenedCameraSet _availableCameraSetOrNull;
        /// <summary>
        /// Set only when a camera set was supplied, because previews are refreshed only in that
        /// case.
        /// </summary>
        private IHeartBeatProvider _beatProviderOrNull;
        /// <summary>
        /// Guards _savedCameraFramesOrNull, which the camera callback writes and the heartbeat
        /// handler reads.
        /// </summary>
        private readonly object _thisLock = new object();
        private bool _initialized;
        /// <summary>
        /// Latest copy of camera frames, owned by this form and disposed whenever it is replaced or
        /// released.
        /// </summary>
        private DisposableIList<CountedRef<CameraFrameData>> _savedCameraFramesOrNull;
        private NewProjectType _projectType;
        #endregion

        #region .ctor
        public NewProjectWizard()
            : base()
        {
            // The designer controls must exist before the handlers below can attach to the pages.
            this.InitializeComponent();
            this.RegisterUIEvents();
        }

        private void RegisterUIEvents()
        {
            //first page events
            this._cameraLayoutPage.Initialize += new EventHandler<WizardPageInitEventArgs>(CameraLayoutPage_Initialize);
            // A Commit handler that sets e.Cancel stops the wizard from moving past that page.
            this._cameraLayoutPage.Commit += new EventHandler<WizardPageConfirmEventArgs>(CameraLayoutPage_Commit);

            this._blockingCamerasPage.Initialize += new EventHandler<WizardPageInitEventArgs>(BlockingCamerasPage_Initialize);
            // Going back from the essential-camera page lets the layout selector undo its own
            // state.
            this._blockingCamerasPage.Rollback += new EventHandler<WizardPageConfirmEventArgs>(BlockingCamerasPage_Rollback);
            this._blockingCamerasPage.Commit += new EventHandler<WizardPageConfirmEventArgs>(BlockingCamerasPage_Commit);

            //last page events
            this._timestampPage.Commit += new EventHandler<WizardPageConfirmEventArgs>(TimestampPage_Commit);
        }

        void MultiCamera_NewFrame(object sender, CameraMultiFrameEventArgs e)
        {
            //HACK: Due to the camera architecture,
            //we use copies of cameraframes, because 
            //at that time, the we can't lock callbackcameraprovider
            //lock it, and then, if we lock it in cameralayoutpage_initialize,
            //we get a deadlock.
            //To Fix that, we must create communication mechanism between
            //this and management of camera interfaces must be enugh
            //intelligent!
            lock (_thisLock)
            {
                // Monitor locks are re-entrant, so taking the same lock again inside
                // RemoveSavedCameraFrames is allowed here; the old copy is disposed so only the
                // newest frame set is kept.
                RemoveSavedCameraFrames();
                _savedCameraFramesOrNull = e.MultiData.CopyOrNull().AsDisposableOrNull();
            }
        }

        void CameraLayoutPage_Initialize(object sender, WizardPageInitEventArgs e)
        {
            // _initialized is set at the end of Initialize, so a failed Initialize also leads
            // here.
            if (!this._initialized)
            {
                throw new System.InvalidOperationException("Wizard must be initialized. Call Initialize() method firstly.");
            }

            bool isCalibOrLivePerspStructureProject = this.ProjectType == NewProjectType.FromExistingImages ||
                                                      this.ProjectType == NewProjectType.FromExistingVideos ||
                                                      this.ProjectType == NewProjectType.FromExistingProject;

            // Projects made from images, videos or another project skip the essential-camera page
            // and go to the timestamp page. Live projects go to the essential-camera page.
            this._cameraLayoutPage.NextPage = isCalibOrLivePerspStructureProject ? this._timestampPage : this._blockingCamerasPage;
            // For live projects the layout page starts out as a finish page;
            // CameraLayoutPage_Commit may clear that once it knows whether essential cameras must
            // be chosen.
            this._cameraLayoutPage.IsFinishPage = !isCalibOrLivePerspStructureProject;
        }

        void CameraLayoutPage_Commit(object sender, WizardPageConfirmEventArgs e)
        {
            var camerasUnits = _cameraLayoutSelector.GetSelectedCamerasUnits();
            int selectedUnitsCount = camerasUnits.Length;
            // The checks run in a fixed order, and each runs only if every earlier one passed, so
            // the user sees at most one warning per attempt.
            bool validationsPassed = selectedUnitsCount > 0;
            if (!validationsPassed)
            {
                MessageReporter.ShowWarnMessage(UiStrings.camerasUnitMustBeSelected, UIBaseResources.warningStr);
            }

            if (validationsPassed)
            {
                validationsPassed = this.ValidateHighSpeedCameraCount();
            }

            if (validationsPassed)
            {
                validationsPassed = this.ValidateLicense(selectedUnitsCount);
            }

            if (validationsPassed)
            {
                validationsPassed = this.ValidateSelectedCameras();
            }

            if (validationsPassed)
            {
                if (ProjectType == NewProjectType.RealtimeCalibration || ProjectType == NewProjectType.RealtimeMeasurement)
                {
                    bool hasUnitAsEssential = _cameraLayoutSelector.IsNecessaryToChooseEssentialCameras();
                    // If some unit needs an essential camera, the layout page is no longer a
                    // finish page and the wizard goes on to _blockingCamerasPage.
                    this._cameraLayoutPage.IsFinishPage = !hasUnitAsEssential;
                }
                else
                {
                    // For non-live projects the timestamp page needs the image count chosen on the
                    // layout page.
                    _timestempSelector.ImageCount = _cameraLayoutSelector.GetImageCount();
                }
            }

            e.Cancel = !validationsPassed;
        }

        /// <summary>
        /// If count of highspeed cameras > 0, count of non-highspeed cameras must be 0.
        /// </summary>
        private bool ValidateHighSpeedCameraCount()
        {
            // With no live cameras there is nothing to check, so the test passes.
            if (!this.IsLiveProject || this._availableCameraSetOrNull == null)
            {
                return true;
            }

            int[] cameraIdsOfSelectedCamerasUnits = this._cameraLayoutSelector.GetSelectedCamerasUnits()
                                                                .SelectMany(item => item.GetCameraPreviews().Select(preview => preview.CameraIndex))
                                                                .ToArray();

            // Preview CameraIndex values are used as indexes into the first (and only) camera
            // group, which Initialize enforces.
            IReadOnlyList<IPropertyCamera> allCameras = this._availableCameraSetOrNull.PropertyCameras[0].Cameras;

            int countOfHighSpeedCameras = cameraIdsOfSelectedCamerasUnits.Where(id => allCameras[id] is Domain.Cameras.Devices.HighSpeed.IHighSpeedCamera).Count();
            int countOfNonHighSpeedCameras = cameraIdsOfSelectedCamerasUnits.Where(id => !(allCameras[id] is Domain.Cameras.Devices.HighSpeed.IHighSpeedCamera)).Count();

            // The selection is accepted when it is all high-speed or has no high-speed cameras.
            // For example, ids {0, 2} where 0 is high-speed and 2 is not give 1 and 1, so the
            // check fails.
            bool passed = (countOfHighSpeedCameras >= 1 && countOfNonHighSpeedCameras == 0) || (countOfHighSpeedCameras == 0);
            if (!passed)
            {
                MessageReporter.ShowWarnMessage(UiStrings.highspeedCameraWarrning, UIBaseResources.warningStr);
            }

            return passed;
        }

        private bool ValidateLicense(int selectedCameraCount)
        {
            // Without the multiple-live-cameras feature, at most one is allowed; the caller passes
            // the number of selected units.
            bool passed = RegistrationManager.Instance.CurrentMapper.GetFeatureBool(LicensedBoolFeature.System_MultipleLiveCameras) ? true : selectedCameraCount <= 1;
            if (!passed)
            {
                MessageReporter.ShowWarnMessage(UiStrings.LicenseCameraWarning, UIBaseResources.warningStr);
            }

            return passed;
        }

        private bool ValidateSelectedCameras()
        {
            IReadOnlyList<string> errors = this._cameraLayoutSelector.ValidateCameras();
            bool passed = errors.Count == 0;

            if (!passed)
            {
                // The message is built as the header followed by each error, each separated by
                // blank lines.
                string message = UiStrings.camerasSelectionErrorFound + "\n\n\n";
                errors.ForEach(item => message += item + "\n\n");

                MessageReporter.ShowWarnMessage(message, UIBaseResources.warningStr);
            }

            return passed;
        }

        void BlockingCamerasPage_Initialize(object sender, WizardPageInitEventArgs e)
        {
            // The list is rebuilt each time the page is shown, so coming back to it does not add
            // duplicate entries.
            this._flowCheckableCamerasUnits.Controls.Clear();
            var selectedUnits = this._cameraLayoutSelector.GetSelectedCamerasUnits();
            foreach (var item in selectedUnits)
            {
                _flowCheckableCamerasUnits.Controls.Add(new CheckableCamerasUnit(item));
            }
        }

        void BlockingCamerasPage_Rollback(object sender, WizardPageConfirmEventArgs e)
        {
            this._cameraLayoutSelector.Rollback();
        }

        void BlockingCamerasPage_Commit(object sender, WizardPageConfirmEventArgs e)
        {
            // IsEssential is read from the selector's units, the same objects handed to the
            // CheckableCamerasUnit controls on this page.
            bool atLeastOneSelected = this._cameraLayoutSelector.GetSelectedCamerasUnits().Any(item => item.IsEssential);
            e.Cancel = !atLeastOneSelected;
            if (!atLeastOneSelected)
            {
                MessageReporter.ShowWarnMessage(UiStrings.camerasUnitMustBeChecked, UIBaseResources.warningStr);
            }
        }
        void TimestampPage_Commit(object sender, WizardPageConfirmEventArgs e)
        {
            // A null source means no timestamps were found, so finishing is blocked.
            if (this._timestempSelector.TimestampSource == null)
            {
                MessageReporter.ShowWarnMessage(UiStrings.timestampsNotFound, UIBaseResources.warningStr);
                e.Cancel = true;
            }
        }
        #endregion

        #region Methods
        #region Private
        private void ReleaseCameraIfAny()
        {
            if (_availableCameraSetOrNull != null)
            {
                // The cameras are stopped and the handler removed before disposal, so no frame
                // callback runs on a disposed set; nulling the field makes a second call do
                // nothing.
                this._availableCameraSetOrNull.StopAll();
                this._availableCameraSetOrNull.MultiCamera.NewFrame -= MultiCamera_NewFrame;
                this._availableCameraSetOrNull.Dispose();
                this._availableCameraSetOrNull = null;
            }
        }

        private void RemoveSavedCameraFrames()
        {
            lock (_thisLock)
            {
                if (_savedCameraFramesOrNull != null)
                {
                    _savedCameraFramesOrNull.Dispose();
                    _savedCameraFramesOrNull = null;
                }
            }
        }
        #endregion
        #endregion

        #region INewProjectWizardView Impl
        #region Properties
        public Presenter.Base.WindowId Id { get; set; }

        public Presenter.Base.IUserInterfaceLink Link { get; set; }

        public bool VetoWindowClose { get; set; }

        #endregion

        #region Methods
        public void Reinitialize(Presenter.Base.IPresenterFactory factory)
        {
            // The factory argument is not used; only the link's closing behaviour changes.
            this.Link.ProcessApplicationEventsWhenClosing = false;
        }

        public void ReleaseResources()
        {
            if (this._beatProviderOrNull != null)
            {
                // The heartbeat is unhooked first so no preview refresh runs while the cameras and
                // frames are being released.
                this._beatProviderOrNull.UiHeartBeat -= BeatProvider_UiHeartBeat;
                this._beatProviderOrNull = null;
            }
            ReleaseCameraIfAny();
            RemoveSavedCameraFrames();
        }

        public Presenter.Base.EnhancedDialogResult ShowModal()
        {
            // The WinForms DialogResult is converted numerically to the presenter's result type.
            return (Presenter.Base.EnhancedDialogResult)this.ShowDialog();
        }
        #endregion
        #endregion

        #region INewProjectWizardView Impl
        #region Properties
        public NewProjectType ProjectType
        {
            get { return _projectType; }

            set
            {
                _projectType = value;
                // The selector is told at once, so Initialize can set the type before handing the
                // cameras over.
                this._cameraLayoutSelector.SetProjectType(_projectType);
            }
        }
        #endregion

        #region Methods
        private void UpdateCameraPreviews()
        {
            DisposableIList<CountedRef<CameraFrameData>> localSavedCameraFrames = null;

            try
            {
                lock (_thisLock)
                {
                    // Copying under the lock keeps the lock hold short; the selector update then
                    // runs on the local copy without the lock.
                    localSavedCameraFrames = _savedCameraFramesOrNull.CopyOrNull().AsDisposableOrNull();
                }

                if (localSavedCameraFrames != null)
                {
                    for (int i = 0; i < localSavedCameraFrames.Count; i++)
                    {
                        // Frame i in the copy is shown in preview i of the selector.
                        this._cameraLayoutSelector.UpdateCameraPreview(i, localSavedCameraFrames[i].GetValueOrNull());
                    }
                }
            }
            finally
            {
                if (localSavedCameraFrames != null)
                {
                    // The local copy is disposed even if a preview update throws.
                    localSavedCameraFrames.Dispose();
                }
            }
        }

        void BeatProvider_UiHeartBeat(object sender, HeartBeatEventArgs e)
        {
            UpdateCameraPreviews();
        }

        public void Initialize(OpenedCameraSet cameraSet, NewProjectType projectType, IHeartBeatProvider beatProvider)
        {
            if (this._initialized)
            {
                // do not allow multiple initializations.
                throw new InvalidOperationException("Already initialized.");
            }
            if (beatProvider == null)
            {
                throw new ArgumentNullException("beatProvider");
            }
            // The TestingMachineController type is rejected here even though IsLiveProject treats
            // it as live.
            if (projectType == NewProjectType.TestingMachineController)
            {
                throw new NotSupportedException("NewProjectWizard does not support TestingMachineController project type.");
            }

            // set project type first.
            this.ProjectType = projectType;

            if (cameraSet != null)
            {
                // This check runs after ProjectType was set, so a rejected set leaves the type
                // changed but _initialized false.
                if (cameraSet.PropertyCameras.Count > 1)
                {
                    throw new ArgumentException("Only single camera group is supported.");
                }
                this._beatProviderOrNull = beatProvider;
                // beatProvider is required even when cameraSet is null, but it is only subscribed
                // to here.
                this._beatProviderOrNull.UiHeartBeat += BeatProvider_UiHeartBeat;


                this._availableCameraSetOrNull = cameraSet;
                // Both handlers are attached before StartAll, so frames from the first capture are
                // already saved.
                this._availableCameraSetOrNull.MultiCamera.NewFrame += MultiCamera_NewFrame;


                this._cameraLayoutSelector.SetAvailableCameras(this._availableCameraSetOrNull.PropertyCameras[0]);

                this._availableCameraSetOrNull.StartAll();
            }
            this._initialized = true;
        }

        public ITimestampProvider TimestampSource
        {
            get { return _timestempSelector.TimestampSource; }
        }

        public SceneSetup GetSelectedCameraConfigs()
        {
            return _cameraLayoutSelector.GetSelectedCameraConfigs();
        }

        public bool IsLiveProject
        {
            get
            {
                return this.ProjectType == NewProjectType.RealtimeCalibration ||
                       this.ProjectType == NewProjectType.RealtimeMeasurement ||
                       this.ProjectType == NewProjectType.TestingMachineController;
            }
        }

        public bool IsCalibrationProject
        {
            // Only a live calibration project counts here.
            get { return ProjectType == NewProjectType.RealtimeCalibration; }
        }
        public bool CopyImportedImages
        {
            get { return _cameraLayoutSelector.CopyImageFiles; }
        }

        public bool ImportSensorDataIfAvailable
        {
            get { return _timestempSelector.ImportSensorDataIfAvailable; }
        }
        #endregion

        /// <summary>
        /// An explicit interface member cannot be called through a reference typed as the class, so
        /// this.Close() here calls Form.Close and does not recurse.
        /// </summary>
        void Presenter.Base.IWindowView.Close()
        {
            this.Close();
        }

        void Presenter.Base.IWindowView.Hide()
        {
            this.Hide();
        }

        void Presenter.Base.IWindowView.Activate()
        {
            this.Activate();
        }
        bool Presenter.Base.IView.Enabled
        {
            // Passes through to Control.Enabled, for the same reason as the explicit members
            // above.
            get { return this.Enabled; }
            set { this.Enabled = value; }
        }
        #endregion
    }
}
