/*
 * Collects a name, a destination folder and a frame-reuse choice for copying a project, then asks
 * a lazily created presenter to build the copy description that is returned as ModalData. Changing
 * any reuse radio button recalculates which controls are enabled. OK validates the name and target
 * file before building the result and closing the form. The copy-images checkbox is forced on and
 * locked when ForceCopyImages is set or the chosen folder differs from the presenter's project
 * folder. Reinitialize must run before any radio change or OK click, because those paths read
 * Presenter.Value.
 */
using System;
using System.IO;
using System.Windows.Forms;
using EvraRen.Domain.DataTypes.ProjectInfo;
using EvraRen.LicenseManager;
using EvraRen.Presenter.Base;
using EvraRen.Presenter.Dialogs;
using EvraRen.Presenter.Dialogs.Views;
using EvraRen.UI.Base.Properties;
using EvraRen.UI.Controls;
using EvraRen.UI.Controls.Properties;
using EvraRen.Utilities;

namespace EvraRen.UI.Dialogs
{
    public partial class CopyProjectDialog : Form, ICopyProjectDialogView
    {
        private Lazy<CopyProjectDialogPresenter> Presenter;

        /// <summary>
        /// Backing field for ForceCopyImages; ForceCopyImagesIfNecessary and UpdateControlsEnabled
        /// also read it through the property.
        /// </summary>
        private bool _forceCopyImages;

        public CopyProjectDialog()
        {
            InitializeComponent();

            // When the form is hosted by the designer, event wiring and the license lookup are
            // skipped.
            if (FormExtensions.IsInDesignMode())
            {
                return;
            }
            RegisterUIEvents();
            // The license controls only whether the calibration variant of the empty copy is
            // visible.
            SetGuiBasedOnLicense(RegistrationManager.Instance.CurrentMapper);
        }

        private void RegisterUIEvents()
        {
            _reuseNoneBtn.CheckedChanged += (s, e) =>
            {
                UpdateControlsEnabled();
            };

            _reuseNoneCalibrationBtn.CheckedChanged += (s, e) =>
            {
                UpdateControlsEnabled();
            };

            _reuseAllBtn.CheckedChanged += (s, e) =>
            {
                UpdateControlsEnabled();
            };

            _reuseEveryNth.CheckedChanged += (s, e) =>
            {
                UpdateControlsEnabled();
            };

            _reuseFirstN.CheckedChanged += (s, e) =>
            {
                UpdateControlsEnabled();
            };

            _chooseProjectFolder.Click += SaveProjectAs;

            // The OK button has no DialogResult in the designer, so the form stays open unless
            // validation passes and DialogResult is set below.
            _okBtn.Click += (s, e) =>
                Link.RunEventHandler(() =>
                {
                    // Validates against the browser dialog's SelectedPath rather than the text
                    // box; SetFileNameAndDir seeds both so they agree until the user picks another
                    // folder.
                    if (IsProjectPathValidAndNotify(ProjectName, _folderBrowserDialog.SelectedPath))
                    {
                        // ModalData is assigned before DialogResult, so it is ready when
                        // ShowDialog returns to the caller.
                        ModalData = GetNewProjectInfo();
                        DialogResult = DialogResult.OK;
                    }
                });
        }

        private void SetGuiBasedOnLicense(ILicenseMapper mapper)
        {
            _reuseNoneCalibrationBtn.Visible = mapper.GetFeatureBool(LicensedBoolFeature.MainForm_ExtensometerCalibration);
        }

        #region ICopyProjectDialogView Members

        /// <summary>
        /// The cast converts by numeric value, so the members of EnhancedDialogResult are read as
        /// the matching DialogResult values.
        /// </summary>
        public EnhancedDialogResult ShowModal()
        {
            // do not provide dialog owner so that the dialog can be moved to other monitor if need be
            // it is never resized from its design size thus does not matter it is MDI child or not
            return (EnhancedDialogResult)this.ShowDialog();
        }

        public WindowId Id { get; set; }

        public IUserInterfaceLink Link { get; set; }

        public bool VetoWindowClose { get; set; }

        public void Reinitialize(IPresenterFactory factory)
        {
            // The presenter is wrapped in a Lazy, so it is not created until the first
            // Presenter.Value access.
            Presenter = factory.CreatePresenter<CopyProjectDialogPresenter>();
        }

        public void ReleaseResources()
        {
        }

        /// <summary>
        /// Builds the target file path, then dispatches on SelectedMethod to the matching presenter
        /// copy call. For example, folder "runs" and name "test" give "runs\test.mpr".
        /// </summary>
        private ICopyProjectInfo GetNewProjectInfo()
        {
            ICopyProjectInfo newProjectInfo;
            string filePath = GetNewProjectFilePath(ProjectName, _folderBrowserDialog.SelectedPath);
            switch (SelectedMethod)
            {
                // An empty copy ignores the copy-images checkbox and passes the calibration flag
                // instead.
                case CopyProjectFrames.None:
                    newProjectInfo = Presenter.Value.CopyProjectAsEmpty(filePath, IsCalibrationProject, CopyNotes);
                    break;
                case CopyProjectFrames.All:
                    newProjectInfo = Presenter.Value.CopyProjectFromSelected(filePath, CopyImages, CopyNotes);
                    break;
                case CopyProjectFrames.EveryNth:
                    newProjectInfo = Presenter.Value.CopyProjectFromEveryNth(filePath, SelectedN, CopyImages, CopyNotes);
                    break;
                case CopyProjectFrames.FirstNOfEachBatch:
                    newProjectInfo = Presenter.Value.CopyProjectFromFirstNOfEachBatch(filePath, SelectedN, CopyImages, CopyNotes);
                    break;
                default:
                    // SelectedMethod already throws when no radio button is checked.
                    throw new InvalidOperationException();
            }
            return newProjectInfo;
        }

        private void UpdateControlsEnabled()
        {
            // The N spinner is used only by the EveryNth and FirstNOfEachBatch modes.
            _nNum.Enabled = SelectedMethod == CopyProjectFrames.EveryNth || SelectedMethod == CopyProjectFrames.FirstNOfEachBatch;

            // This is an ordinal string comparison, so a difference in letter case or a trailing
            // separator counts as a different folder.
            var copiedProjectHasDifferentPath = !_projectFolderTxt.Text.Equals(Presenter.Value.ProjectDirPath);

            // Same rule as ForceCopyImagesIfNecessary, but it leaves Checked alone, so switching
            // the reuse mode keeps the user's current tick.
            _copyImagesChb.Enabled = !ForceCopyImages && !copiedProjectHasDifferentPath && SelectedMethod != CopyProjectFrames.None;
        }


        /// <summary>
        /// The folder text changes only when the browser dialog returns OK; cancelling keeps the
        /// previous folder.
        /// </summary>
        private void SaveProjectAs(object sender, EventArgs e)
        {
            if (_folderBrowserDialog.ShowDialog() == DialogResult.OK)
            {
                _projectFolderTxt.Text = _folderBrowserDialog.SelectedPath;

                ForceCopyImagesIfNecessary();
            }
        }

        private void ForceCopyImagesIfNecessary()
        {
            var copiedProjectHasDifferentPath = !_projectFolderTxt.Text.Equals(Presenter.Value.ProjectDirPath);
            // Choosing the original folder again clears the tick unless ForceCopyImages is set.
            _copyImagesChb.Checked = ForceCopyImages | copiedProjectHasDifferentPath;

            _copyImagesChb.Enabled = !ForceCopyImages && !copiedProjectHasDifferentPath && SelectedMethod != CopyProjectFrames.None;
        }

        private static string GetNewProjectFilePath(string projectName, string destinationPath)
        {
            // Both checks throw an ArgumentException rather than returning, so callers must pass
            // non-empty values.
            if (string.IsNullOrEmpty(projectName))
            {
                throw new ArgumentException("Value cannot be null or empty.", "projectName");
            }

            if (string.IsNullOrEmpty(destinationPath))
            {
                throw new ArgumentException("Value cannot be null or empty.", "destinationPath");
            }

            var newProjectPath = Path.Combine(destinationPath, projectName);
            // Only the trailing letters are checked, without the dot, so any name already ending
            // in mpr is left unchanged.
            if (!newProjectPath.EndsWith("mpr"))
            {
                newProjectPath += ".mpr";
            }

            return newProjectPath;
        }

        /// <summary>
        /// A null argument throws. An invalid name or an existing target file shows an error box
        /// and returns false. An empty folder passes the null check but throws in
        /// GetNewProjectFilePath.
        /// </summary>
        public static bool IsProjectPathValidAndNotify(string projectName,
            string destinationFolderPath)
        {
            if (projectName == null)
            {
                throw new ArgumentNullException("projectName");
            }

            if (destinationFolderPath == null)
            {
                throw new ArgumentNullException("destinationFolderPath");
            }

            if (!projectName.IsFileSystemValidName())
            {
                MessageBox.Show(String.Format(UiControlsStrings.nameChangedErrorStr, projectName),
                    UIBaseResources.errorStr, MessageBoxButtons.OK, MessageBoxIcon.Error);
                return false;
            }

            var newProjectFilePath = GetNewProjectFilePath(projectName, destinationFolderPath);

            if (File.Exists(newProjectFilePath))
            {
                MessageBox.Show(Properties.UiStrings.projectStr + " " +
                                newProjectFilePath + " " + Properties.UiStrings.alreadyExistsStr,
                                UIBaseResources.errorStr, MessageBoxButtons.OK, MessageBoxIcon.Error);
                return false;
            }

            return true;
        }

        #endregion

        #region other properties

        public bool ForceCopyImages
        {
            get
            {
                return _forceCopyImages;
            }
            set
            {
                // Setting true ticks and locks the checkbox. Setting false unlocks and unticks it
                // until the folder check runs again.
                _forceCopyImages = value;

                _copyImagesChb.Enabled = !value;
                _copyImagesChb.Checked = value;
            }
        }

        public void SetFileNameAndDir(string fullFilePath)
        {
            _nameTxt.Text = Path.GetFileNameWithoutExtension(fullFilePath);
            _projectFolderTxt.Text = Path.GetDirectoryName(fullFilePath);

            // Seeds the browser's SelectedPath, which the OK handler reads, so an unchanged folder
            // still validates.
            _folderBrowserDialog.SelectedPath = _projectFolderTxt.Text;
        }

        public void DisableReuseNone()
        {
            // Disables both the plain and the calibration variants of the empty copy.
            _reuseNoneBtn.Enabled = _reuseNoneCalibrationBtn.Enabled = false;
        }

        public void DisableCalibration()
        {
            _reuseNoneCalibrationBtn.Enabled = false;
        }

        public void DisableReuseFrames()
        {
            _reuseEveryNth.Enabled = _reuseFirstN.Enabled = _reuseAllBtn.Enabled = false;
            // Checking None raises CheckedChanged, which reaches UpdateControlsEnabled and
            // therefore Presenter.Value.
            _reuseNoneBtn.Checked = true;
        }

        public void DisableCopyNotes()
        {
            _copyNotesChb.Enabled = false;
        }

        public string ProjectName
        {
            get
            {
                return _nameTxt.Text;
            }
        }

        public ICopyProjectInfo ModalData { get; set; }

        public CopyProjectFrames SelectedMethod
        {
            get
            {
                // Both empty-copy buttons map to None; IsCalibrationProject tells them apart.
                if (_reuseNoneBtn.Checked || _reuseNoneCalibrationBtn.Checked)
                    return CopyProjectFrames.None;
                if (_reuseAllBtn.Checked)
                    return CopyProjectFrames.All;
                if(_reuseEveryNth.Checked)
                    return CopyProjectFrames.EveryNth;
                if (_reuseFirstN.Checked)
                    return CopyProjectFrames.FirstNOfEachBatch;

                throw new InvalidOperationException("");
            }
        }
        
        private int SelectedN
        {
            get
            {
                // The designer limits the spinner to whole numbers from 1 to 10000, so the cast
                // does not lose a fraction.
                return (int)_nNum.Value;
            }
        }

        private bool CopyImages
        {
            get
            {
                return _copyImagesChb.Checked;
            }
        }

        private bool CopyNotes
        {
            get
            {
                return _copyNotesChb.Checked;
            }
        }

        private bool IsCalibrationProject
        {
            get { return _reuseNoneCalibrationBtn.Checked; }
        }
        #endregion
    }
}
