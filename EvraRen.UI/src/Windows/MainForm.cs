/*
 * Main application window. It turns menu clicks, keyboard shortcuts, side-panel buttons and file
 * drops into calls on a lazily created MainPresenter. In the other direction, it exposes view
 * methods that the presenter calls to enable, collapse or reveal the side-panel groups and menu
 * items. Presenter is null until Reinitialize assigns it, so any handler or view method that reads
 * Presenter.Value fails if it runs before Reinitialize. License features decide which items are
 * visible at construction. UpdateUIState later decides which of them are enabled, and the keyboard
 * shortcuts test the same Enabled flags. Dialogs that pick project files share one remembered
 * directory, which is also written back into the settings.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Reflection;
using System.Windows.Forms;

using log4net;

using EvraRen.Domain.Cameras;
using EvraRen.Domain.DataTypes;
using EvraRen.Domain.DataTypes.Export;
using EvraRen.Domain.DataTypes.Projects;
using EvraRen.Domain.DataTypes.Settings;
using EvraRen.Domain.Repository.Export;
using EvraRen.Domain.Testers;
using EvraRen.LicenseManager;
using EvraRen.Presenter.Base;
using EvraRen.Presenter.Base.Services.UiStates;
using EvraRen.Presenter.Windows;
using EvraRen.Presenter.Windows.Views;
using EvraRen.Presenter.Wizards.Views;
using EvraRen.UI.Base.Dialogs;
using EvraRen.UI.Base.Panels;
using EvraRen.UI.Base.Services;
using EvraRen.UI.Controls;
using EvraRen.UI.Dialogs;
using EvraRen.UI.Panels;
using EvraRen.UI.Properties;
using EvraRen.UI.Wizards;
using EvraRen.Utilities;

using UIBaseResources = EvraRen.UI.Base.Properties.UIBaseResources;
using UIBaseSettings = EvraRen.UI.Base.Properties.Settings;

namespace EvraRen.UI.Windows
{
    public partial class MainForm : Form, IApplicationMainWindowView
    {
        #region Constants

        /// <summary>
        /// Logger named after the declaring type, which is found through reflection on the running
        /// method. It is used only for construction and shortcut failures.
        /// </summary>
        private static readonly ILog _log = LogManager.GetLogger(MethodInfo.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// Shared settings instance. It supplies the last project directory, the test rig type and
        /// the default presentation and computation settings, and SetInitialDirectoryForDialogs
        /// writes it.
        /// </summary>
        private static readonly UIBaseSettings _settings = UIBaseSettings.Default;

        #endregion


        #region Members

        /// <summary>
        /// Stays null if construction fails in the constructor. The Ctrl+Shift+R handler and
        /// ReleaseResources both test for null before using it.
        /// </summary>
        private readonly SystemResourcesDialog _systemResourcesDialog;

        /// <summary>
        /// Assigned only by Reinitialize; the constructor leaves it null. Because it is Lazy, the
        /// presenter itself is created on the first Presenter.Value access, not when the factory
        /// hands back the wrapper.
        /// </summary>
        private Lazy<MainPresenter> Presenter;

        /// <summary>
        /// Saved collapsed states of the five minor groups, written by CollapseAllMinorGroups and
        /// read back by RestoreCollapsedMinorGroups. They start true to match the designer, which
        /// creates every group with Collapsed = true.
        /// </summary>
        private bool _cameraSyncGroupCollapsed = true;
        private bool _digitalSyncBoxGroupCollapsed = true;
        private bool _extensometerCalibrationGroupCollapsed = true;
        private bool _pointFilteringGroupCollapsed = true;
        private bool _valueFilteringGroupCollapsed = true;

        //Custom flc analysis tool
        private Process _flcAnalysisProcess;
        /// <summary>
        /// Holds the started FLC process's handle through AddProcess. It is disposed together with
        /// the process in ReleaseFlcProcess, both before each new launch and on ReleaseResources.
        /// </summary>
        private Job _flcAnalysisProcessJob;

        #endregion


        #region Construction & Destruction

        /// <summary>
        /// Builds the controls, sizes and places the window, prepares the dialog directories, then
        /// wires events and applies license-based visibility. No presenter exists yet; handlers
        /// only reach it when they fire.
        /// </summary>
        public MainForm()
        {
            InitializeComponent();

            // The designer creates the form to render it. Stopping here keeps settings, license
            // and layout code out of design time.
            if (FormExtensions.IsInDesignMode())
            {
                return;
            }

            // Run once now because OnSizeChanged only runs on later resizes.
            ResetMinScrollSize();
            WindowLayoutEngine.PlaceMainWindow(this);

            // A failure here is only logged. The window still opens, without the Ctrl+Shift+R
            // resources dialog.
            try
            {
                _systemResourcesDialog = new SystemResourcesDialog();
            }
            catch (Exception ex)
            {
                _log.Error("Failed to create SystemResourcesDialog.", ex);
            }

            // On the first run, or after the setting was cleared, the Personal (Documents) folder
            // is used. Because SetInitialDirectoryForDialogs writes the directory back to the
            // setting, that folder becomes the remembered one from then on.
            if (string.IsNullOrEmpty(_settings.LastProjectDirectory))
            {
                string documentsDir = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
                SetInitialDirectoryForDialogs(documentsDir);
            }
            else
            {
                SetInitialDirectoryForDialogs(_settings.LastProjectDirectory);
            }

            RegisterUIEvents();
            SetGuiBasedOnLicense();
        }

        /// <summary>
        /// Asks the presenter whether the application may really close. The open project is closed
        /// only when the answer is true. The same answer is returned, so a refusal leaves both the
        /// project and the window open.
        /// </summary>
        public bool CanClose()
        {
            bool result = Presenter.Value.ReallyCloseApp();
            if (result)
            {
                Presenter.Value.CloseProjectIfAny();
            }

            return result;
        }

        /// <summary>
        /// Keeps the side panel's minimum scroll size one pixel taller than the outer split
        /// container, with a width of 1. For example, a container height of 600 gives (1, 601), so
        /// the scroll area always exceeds the visible height. It must be recomputed whenever the
        /// form size changes.
        /// </summary>
        private void ResetMinScrollSize()
        {
            _splitContainer1.Panel2.AutoScrollMinSize = new Size(1, _splitContainer1.Height + 1);
        }

        protected override void OnSizeChanged(EventArgs e)
        {
            base.OnSizeChanged(e);
            ResetMinScrollSize();
        }

        #endregion


        #region Private Methods

        /// <summary>
        /// Reads feature flags from the current license mapper and sets Visible only. UpdateUIState
        /// works through Enabled, so an item hidden here stays hidden whatever the UI state says.
        /// Save and Save As share one feature flag, and so do the STL and VTK exports. The test rig
        /// group depends on the configured rig type, not on the license.
        /// </summary>
        private void SetGuiBasedOnLicense()
        {
            ILicenseMapper mapper = RegistrationManager.Instance.CurrentMapper;

            // Read once and used twice: for the calibration menu entry and for the extensometer
            // calibration side group.
            bool isCalibrationLicence = mapper.GetFeatureBool(LicensedBoolFeature.MainForm_ExtensometerCalibration);

            Icon = mapper.MainWindowIcon;

            _newProjectMenuItem.Visible = mapper.GetFeatureBool(LicensedBoolFeature.MainForm_NewProject);
            _newExtensometerCalibMenuItem.Visible = isCalibrationLicence;

            _saveMenuItem.Visible = mapper.GetFeatureBool(LicensedBoolFeature.MainForm_SaveProject);
            _saveAsMenuItem.Visible = mapper.GetFeatureBool(LicensedBoolFeature.MainForm_SaveProject);
            _importMainMenuItem.Visible = mapper.GetFeatureBool(LicensedBoolFeature.MainForm_ImportData);
            _vibrographyMenuItem.Visible = mapper.GetFeatureBool(LicensedBoolFeature.MainForm_Vibrography);
            // Visible whenever any test rig other than None is configured in the system
            // parameters.
            _testRigGroup.Visible = _settings.SystemParameters.TestRigParameters.ActiveTestRig != TestRigType.None;
            _ioServicesGroup.Visible = mapper.GetFeatureBool(LicensedBoolFeature.MainForm_IOPanel);
            _extensometerCalibrationGroup.Visible = isCalibrationLicence;
            _flcFldMenuItem.Visible = mapper.GetFeatureBool(LicensedBoolFeature.MainForm_RunFlcTool);
            _cadFeaMenuItem.Visible = mapper.GetFeatureBool(LicensedBoolFeature.MainForm_CadFea);
            _exportStlModelMenuItem.Visible = mapper.GetFeatureBool(LicensedBoolFeature.MainForm_ExportStl);
            _exportVtkModelMenuItem.Visible = mapper.GetFeatureBool(LicensedBoolFeature.MainForm_ExportStl);
            _ssgMenuItem.Visible = mapper.SsgAvailable;
            _viewHelpMenuItem.Visible = mapper.HelpAvailable;

            // The chained assignment gives the separator and the menu item the same value. Both
            // are hidden when the mapper's version page is null, empty or whitespace.
            _checkForUpdatesSeparator.Visible = _checkForUpdatesMenuItem.Visible = !string.IsNullOrWhiteSpace(mapper.ProductVersionPage);
        }

        /// <summary>
        /// Sets the load and new-project dialogs to the same starting folder and records it in the
        /// settings. The next dialog of either kind therefore opens where the last accepted one
        /// pointed.
        /// </summary>
        private void SetInitialDirectoryForDialogs(string directory)
        {
            _loadProjectDialog.InitialDirectory = directory;
            _newProjectDialog.InitialDirectory = directory;

            _settings.LastProjectDirectory = directory;
        }

        /// <summary>
        /// Internal and static, so callers need no form instance. CreateNewProject calls both
        /// getters on every new project, so each project receives its own object rather than the
        /// stored default itself.
        /// </summary>
        internal static PresentationSettings GetDefaultPresentationSettings()
        {
            //Note: returns a clone of the default PresentationParameters
            return (PresentationSettings)_settings.DefaultPresentationParameters.Clone();
        }

        internal static ComputationSettings GetDefaultComputationSettings()
        {
            //Note: returns a clone of the default ComputationParameters
            return (ComputationSettings)_settings.DefaultComputationParameters.Clone();
        }

        #endregion

        #region UI EVENT HANDLERS

        /// <summary>
        /// Each menu item gets exactly one handler here. Most handlers are wrapped in
        /// Link.RunEventHandler. Load, save, the exports, the report, the tool items, the settings
        /// dialogs and About call their methods directly instead. Presenter.Value is read inside
        /// each lambda, so the presenter only has to exist by the time an item is clicked, not
        /// while handlers are attached.
        /// </summary>
        private void RegisterUIEvents()
        {
            // Each new-project entry uses the same two-stage flow and differs only in the
            // NewProjectType passed in.
            _newRealtimeProjectMenuItem.Click += (s, e) => Link.RunEventHandler(() => CreateNewProject(NewProjectType.RealtimeMeasurement));
            _newExtensometerCalibMenuItem.Click += (s, e) => Link.RunEventHandler(() => CreateNewProject(NewProjectType.RealtimeCalibration));
            _newFromExistingImagesMenuItem.Click += (s, e) => Link.RunEventHandler(() => CreateNewProject(NewProjectType.FromExistingImages));
            _newFromVideoMenuItem.Click += (s, e) => Link.RunEventHandler(() => CreateNewProject(NewProjectType.FromExistingVideos));
            _newFromExistingProjectMenuItem.Click += (s, e) => Link.RunEventHandler(() => CreateNewProject(NewProjectType.FromExistingProject));
            _newTestingMachineMenuItem.Click += (s, e) => Link.RunEventHandler(() => CreateNewProject(NewProjectType.TestingMachineController));

            _loadProjectMenuItem.Click += (s, e) => LoadExistingProject();
            _saveMenuItem.Click += (s, e) => SaveCurrentTest();
            _saveAsMenuItem.Click += (s, e) => SaveCurrentTestAs();
            _createLiteViewMenuItem.Click += (s, e) => Link.RunEventHandler(CreateLiteViewShortcut);
            // The method group is taken from Presenter.Value when the lambda runs, not when it is
            // attached. This is why attaching it before Reinitialize is harmless.
            _closeMenuItem.Click += (s, e) => Link.RunEventHandler(Presenter.Value.CloseProjectIfAny);

            _importMeasuredDataMenuItem.Click += (s, e) => Link.RunEventHandler(ImportData);
            _importProbesMenuItem.Click += (s, e) => Link.RunEventHandler(ImportProbes);
            _importProjectSettingsMenuItem.Click += (s, e) => Link.RunEventHandler(ImportProjectSettings);

            _exportGraphDataMenuItem.Click += (s, e) => ExportGraphDataToCsv();
            _exportAreaDataMenuItem.Click += (s, e) => ExportAreaToCsv();
            _exportStlModelMenuItem.Click += (s, e) => ExportAreaToStl();
            _exportVtkModelMenuItem.Click += (s, e) => ExportAreaToVtk();
            _exportExampleMenuItem.Click += (s, e) => ExportProjectData();
            _generateReportMenuItem.Click += (s, e) => GenerateReport();

            _vibrographyMenuItem.Click += Vibrography_Click;
            _cadFeaMenuItem.Click += FeaAnalysis_Click;
            _flcFldMenuItem.Click += FlcFldMenuItem_Click;

            // CommitChangesInSettings runs whatever the dialog result is. Changes are committed
            // without regard to how the dialog was closed.
            _systemSettingsMenuItem.Click += (s, e) =>
            {
                using (var d = new SettingsDialog(Presenter.Value.SystemSettings))
                {
                    d.ShowDialog(this);

                    Presenter.Value.CommitChangesInSettings();
                }
            };

            // Presentation settings can be null, which the warning text ties to the state of the
            // project. In that case a warning replaces the dialog and nothing is committed.
            _presentationSettingsMenuItem.Click += (s, e) =>
            {
                PresentationSettings set = Presenter.Value.PresentationSettings;
                if (set == null)
                {
                    MessageReporter.ShowWarnMessage(UiStrings.presentationSettingsWarning, UIBaseResources.warningStr);
                    return;
                }

                using (var d = new SettingsDialog(set))
                {
                    d.ShowDialog(this);

                    Presenter.Value.CommitChangesInSettings();
                }
            };

            // Same guard as the presentation handler. Here ComputationSettings is read twice, once
            // for the null test and once for the dialog.
            _computationSettingsMenuItem.Click += (s, e) =>
            {
                if (Presenter.Value.ComputationSettings == null)
                {
                    MessageReporter.ShowWarnMessage(UiStrings.computationSettingsWarning, UIBaseResources.warningStr);
                    return;
                }

                using (var d = new SettingsDialog(Presenter.Value.ComputationSettings))
                {
                    d.ShowDialog(this);

                    Presenter.Value.CommitChangesInSettings();
                }
            };

            _changePasswordMenuItem.Click += (s, e) => Link.RunEventHandler(Presenter.Value.ChangePassword);

            _examplesMenuItem.Click += Examples_Click;
            _aboutMenuItem.Click += (s, e) =>
            {
                using (var d = new AboutDialog(RegistrationManager.Instance))
                {
                    d.ShowDialog(this);
                }
            };

            // Starts the selection-guide executable, whose path is resolved from the running
            // executable's path. Any start failure, such as a missing file, becomes a warning box
            // rather than an exception.
            _ssgMenuItem.Click += (s, e) => Link.RunEventHandler(() =>
            {
                try
                {
                    Process.Start(Presenter.Value.AppFilePaths.GetSystemSelectionGuideExecutableFilePath(Application.ExecutablePath));
                }
                catch (Exception)
                {
                    MessageBox.Show(UiStrings.ssgStartFailed, UIBaseResources.warningStr, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                }
            });

            // notifyVersionUpToDate is true for a user-requested check, so a message appears even
            // when no newer version exists.
            _checkForUpdatesMenuItem.Click += (s, e) => Link.RunEventHandler(() => Presenter.Value.PreformAppVersionCheck(notifyVersionUpToDate: true));

            _viewHelpMenuItem.Click += (s, e) => Link.RunEventHandler(() =>
            {
                try
                {
                    Process.Start(Presenter.Value.AppFilePaths.PdfManualFilePath);
                }
                catch (Exception)
                {
                    MessageBox.Show(UiStrings.helpFileOpenError, UIBaseResources.warningStr, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                }
            });

            // The license file is imported only when the user confirms the dialog; cancelling does
            // nothing.
            _upgradeLicenseMenuItem.Click += (s, e) => Link.RunEventHandler(() =>
            {
                if (_openLicenseFileDialog.ShowDialog() == DialogResult.OK)
                {
                    Presenter.Value.ImportLicense(_openLicenseFileDialog.FileName);
                }
            });

            _requestLicenseMenuItem.Click += (s, e) => Link.RunEventHandler(() =>
            {
                using (var d = new LicenseRequestDialog(RegistrationManager.Instance))
                {
                    d.ShowDialog();
                }
            });

            // Toggles the right-hand side panel and stores the new state in one expression. The
            // arrow image follows that state: left when the panel is collapsed, right when it is
            // shown.
            _showSidePanel.Click += (s, e) => Link.RunEventHandler(() =>
            {
                bool collapsed = _splitContainer1.Panel2Collapsed = !_splitContainer1.Panel2Collapsed;
                _showSidePanel.Image =
                    (collapsed ? Resources.double_arrow_left.ToBitmap() : Resources.double_arrow_right.ToBitmap());
            });

            // The run and stop requests come from the measurement panel's toggle, not from a menu
            // item.
            _measurementPanel.RunRequested += (s, e) => RunTest();
            _measurementPanel.StopRequested += (s, e) => StopTest();

            _exitMenuItem.Click += (s, e) => ExitProgram();

            // The designer sets KeyPreview, so this handler sees keys before the focused control
            // does. The shortcuts test the same Enabled flags that UpdateUIState sets, so a
            // shortcut does nothing when its menu item is disabled.
            KeyDown += (s, e) =>
            {
                if (e.Control)
                {
                    switch (e.KeyCode)
                    {
                        case Keys.R:
                            if (e.Shift && _systemResourcesDialog != null)
                            {
                                _systemResourcesDialog.Show();
                            }
                            break;

                        case Keys.T:
                            if (e.Shift)
                            {
                                Presenter.Value.ShowTestRigCommunicationDialog();
                            }
                            break;

                        // Ctrl+N always starts a realtime measurement project, which is the first
                        // entry of the New submenu.
                        case Keys.N:
                            if (_newProjectMenuItem.Enabled)
                            {
                                CreateNewProject(NewProjectType.RealtimeMeasurement);
                            }
                            break;

                        case Keys.O:
                            if (_loadProjectMenuItem.Enabled)
                            {
                                LoadExistingProject();
                            }
                            break;

                        // The Shift state chooses between Save As and Save. Each path tests its
                        // own menu item's Enabled flag.
                        case Keys.S:
                            if (e.Shift)
                            {
                                if (_saveAsMenuItem.Enabled)
                                {
                                    SaveCurrentTestAs();
                                }
                            }
                            else
                            {
                                if (_saveMenuItem.Enabled)
                                {
                                    SaveCurrentTest();
                                }
                            }
                            break;
                    }
                }
                else if (e.Alt)
                {
                    switch (e.KeyCode)
                    {
                        // Alt+F4 goes through ExitProgram, so it respects VetoWindowClose like the
                        // Exit menu item.
                        case Keys.F4:
                            ExitProgram();
                            break;
                    }
                }

                // Runs for every key press, after any shortcut above has been handled. The
                // WinForms key code is cast directly to the presenter's key enumeration.
                Presenter.Value.ImageRetrievalButtonPossiblyClicked((PresenterKeyCode)e.KeyCode);
            };
        }

        /// <summary>
        /// Returns null when the user cancels. On OK it also remembers the chosen folder for the
        /// next load or new-project dialog.
        /// </summary>
        private string GetNewProjectFilePath()
        {
            string filePath = null;

            if (_newProjectDialog.ShowDialog() == DialogResult.OK)
            {
                filePath = _newProjectDialog.FileName;
                SetInitialDirectoryForDialogs(Path.GetDirectoryName(filePath));
            }

            return filePath;
        }

        /// <summary>
        /// Passes the rig panel's auto-start choice to the presenter. If the start is refused, the
        /// run toggle is unchecked so it no longer shows a running test.
        /// </summary>
        private void RunTest()
        {
            bool autoStart = _testRigControlPanel.TestRigAutoStart;
            bool passed = Presenter.Value.StartLiveTest(autoStart);

            if (!passed)
            {
                _measurementPanel.UncheckRunTest();
            }
        }

        /// <summary>
        /// Uses the same auto-start flag as RunTest, read again at stop time.
        /// </summary>
        private void StopTest()
        {
            bool autoStart = _testRigControlPanel.TestRigAutoStart;

            Presenter.Value.StopLiveTest(autoStart);
        }

        /// <summary>
        /// Forwards the wizard's file, column, measured type and separator choices in one call. The
        /// wizard must still be undisposed when this runs.
        /// </summary>
        private void ImportExternallyMeasuredData(ImportWizard wizard)
        {
            Presenter.Value.RunMeasuredDataImportTool(
                wizard.MeasuredDataCSVFile,
                wizard.CsvMeasuredValuesColumn,
                wizard.SelectedMeasuredType,
                wizard.CsvFieldSeparator);
        }

        #endregion


        #region IApplicationMainWindowView Members

        public WindowId Id { get; set; }

        public IUserInterfaceLink Link { get; set; }

        public bool VetoWindowClose { get; set; }

        /// <summary>
        /// The explicit interface members below only forward to the Form's own Close, Hide,
        /// Activate and Enabled.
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
            get { return Enabled; }
            set { Enabled = value; }
        }

        /// <summary>
        /// The only place Presenter is assigned. It must run before any handler or view method that
        /// reads Presenter.Value. Calling it again replaces the Lazy wrapper, so the next access
        /// goes to a newly created presenter.
        /// </summary>
        public void Reinitialize(IPresenterFactory factory)
        {
            Presenter = factory.CreatePresenter<MainPresenter>();
        }

        /// <summary>
        /// Disposes the resources dialog, if it was created, and releases the FLC tool's process
        /// and job objects.
        /// </summary>
        public void ReleaseResources()
        {
            if (_systemResourcesDialog != null)
            {
                _systemResourcesDialog.Dispose();
            }

            ReleaseFlcProcess();
        }

        /// <summary>
        /// The setter goes through InvokeIfRequired rather than writing base.Text directly. The
        /// getter reads the value as it is.
        /// </summary>
        public override string Text
        {
            get
            {
                return base.Text;
            }
            set
            {
                this.InvokeIfRequired(() => base.Text = value);
            }
        }

        /// <summary>
        /// Layout of the disk space control is suspended while DiskInfo changes and resumed
        /// afterwards.
        /// </summary>
        public void SetDiskSpaceInfo(DiskSpaceInfo spaceInfo)
        {
            DiskSpaceStatusViewer c = _diskSpaceStatusViewer.DiskSpaceStatusViewerControl;
            c.SuspendLayout();
            c.DiskInfo = spaceInfo;
            c.ResumeLayout();
        }

        /// <summary>
        /// The management group and the notes group are enabled, disabled and collapsed together.
        /// The notes group opens only when the groups are available and notesRolledUp is true. For
        /// example, available=true with notesRolledUp=false collapses the notes group but expands
        /// the management group.
        /// </summary>
        public void SetProjectGroupsAvailable(bool available, bool notesRolledUp)
        {
            Link.RunBlocking(() =>
            {
                _projectManagementGroup.Enabled = available;
                _projectNotesGroup.Enabled = available;

                _projectManagementGroup.Collapsed = !available;
                _projectNotesGroup.Collapsed = !available || !notesRolledUp;
            });
        }

        /// <summary>
        /// Available expands and enables the test rig group; unavailable collapses and disables it.
        /// </summary>
        public void SetTestRigGroupAvailable(bool available)
        {
            Link.RunBlocking(() =>
            {
                _testRigGroup.Collapsed = !available;
                _testRigGroup.Enabled = available;
            });
        }

        /// <summary>
        /// Unlike most setters here, it does nothing while Link is still null. Disabling also
        /// collapses the group, but enabling does not expand it again.
        /// </summary>
        public void SetCameraSyncPanelEnabled(bool enabled)
        {
            if (Link != null)
            {
                Link.RunBlocking(() =>
                {
                    _cameraSyncGroup.Enabled = enabled;
                    if (!enabled)
                    {
                        _cameraSyncGroup.Collapsed = true;
                    }
                });
            }
        }

        /// <summary>
        /// Same rule as the camera sync setter, applied to the digital synchronization box group.
        /// </summary>
        public void SetDigitalBoxPanelEnabled(bool enabled)
        {
            if (Link != null)
            {
                Link.RunBlocking(() =>
                {
                    _digitalSyncGroup.Enabled = enabled;
                    if (!enabled)
                    {
                        _digitalSyncGroup.Collapsed = true;
                    }
                });
            }
        }

        /// <summary>
        /// Point and value filtering always share one Enabled state. Both are collapsed when
        /// disabled.
        /// </summary>
        public void SetFilteringGroupsEnabled(bool enabled)
        {
            Link.RunBlocking(() =>
            {
                _pointFilteringGroup.Enabled = _valueFilteringGroup.Enabled = enabled;
                if (!enabled)
                {
                    _pointFilteringGroup.Collapsed = _valueFilteringGroup.Collapsed = true;
                }
            });
        }

        /// <summary>
        /// Disabling collapses the calibration group; enabling leaves its collapsed state as it is.
        /// </summary>
        public void SetExtensometerCalibrationGroupEnabled(bool enabled)
        {
            Link.RunBlocking(() =>
            {
                _extensometerCalibrationGroup.Enabled = enabled;
                if (!enabled)
                {
                    _extensometerCalibrationGroup.Collapsed = true;
                }
            });
        }

        /// <summary>
        /// Expands the group and then scrolls the side panel so the group is in view. The side
        /// panel may be taller than the window.
        /// </summary>
        public void ShowExtensometerCalibrationPanel()
        {
            Link.RunBlocking(() =>
            {
                _extensometerCalibrationGroup.Collapsed = false;
                _splitContainer1.Panel2.ScrollControlIntoView(_extensometerCalibrationGroup);
            });
        }

        /// <summary>
        /// Restores the states saved by CollapseAllMinorGroups. A disabled group stays collapsed
        /// even if it was open when saved. For example, camera sync saved open (false) but disabled
        /// meanwhile gives false || true, so it stays collapsed. Called without a prior
        /// CollapseAllMinorGroups, it uses the initial true values and leaves everything collapsed.
        /// </summary>
        public void RestoreCollapsedMinorGroups()
        {
            Link.RunBlocking(() =>
            {
                _cameraSyncGroup.Collapsed = _cameraSyncGroupCollapsed || !_cameraSyncGroup.Enabled;
                _digitalSyncGroup.Collapsed = _digitalSyncBoxGroupCollapsed || !_digitalSyncGroup.Enabled;
                _pointFilteringGroup.Collapsed = _pointFilteringGroupCollapsed || !_pointFilteringGroup.Enabled;
                _valueFilteringGroup.Collapsed = _valueFilteringGroupCollapsed || !_valueFilteringGroup.Enabled;
                _extensometerCalibrationGroup.Collapsed = _extensometerCalibrationGroupCollapsed || !_extensometerCalibrationGroup.Enabled;
            });
        }

        /// <summary>
        /// Saves every minor group's collapsed state first, then collapses all of them. Calling it
        /// twice in a row overwrites the saved states with all true, so the original layout cannot
        /// then be restored.
        /// </summary>
        public void CollapseAllMinorGroups()
        {
            Link.RunBlocking(() =>
            {
                _cameraSyncGroupCollapsed = _cameraSyncGroup.Collapsed;
                _digitalSyncBoxGroupCollapsed = _digitalSyncGroup.Collapsed;
                _pointFilteringGroupCollapsed = _pointFilteringGroup.Collapsed;
                _valueFilteringGroupCollapsed = _valueFilteringGroup.Collapsed;
                _extensometerCalibrationGroupCollapsed = _extensometerCalibrationGroup.Collapsed;
                _cameraSyncGroup.Collapsed = _digitalSyncGroup.Collapsed = _pointFilteringGroup.Collapsed =
                    _valueFilteringGroup.Collapsed = _extensometerCalibrationGroup.Collapsed =
                        true;
            });
        }

        /// <summary>
        /// Turns off vibrography, FEA, Import and Export while calibration mode is on.
        /// UpdateUIState also sets the vibrography and FEA items, from ToolsEnabled, so a later
        /// call to it overrides this for those two. The Import and Export top-level menus are set
        /// only here.
        /// </summary>
        public void SetUiToCalibrationMode(bool calibrationModeOn)
        {
            Link.RunBlocking(() =>
            {
                _vibrographyMenuItem.Enabled = _cadFeaMenuItem.Enabled = _exportMainMenuItem.Enabled = _importMainMenuItem.Enabled = !calibrationModeOn;
            });
        }

        /// <summary>
        /// The UI state is read from the presenter before the blocking UI update. The scene window
        /// counter is reset only when the state is ProjectClosedState.
        /// </summary>
        public void UpdateUIState()
        {
            IUiState uiState = Presenter.Value.UiState;

            if (uiState is ProjectClosedState)
            {
                WindowLayoutEngine.ResetSceneWindowCounter();
            }

            Link.RunBlocking(() =>
            {
                // Taken from the state so that ExitProgram and Alt+F4 can refuse to close while
                // the state forbids it.
                VetoWindowClose = uiState.VetoWindowClose;

                _settingsMainMenuItem.Enabled = uiState.IsSettingsEnabled;

                // Disabling the menu strip blocks all menus at once, whatever the per-item flags
                // below say.
                _menuStrip.Enabled = uiState.IsMainMenuEnabled;
                _seekPanel.Enabled = uiState.IsSeekEnabled;

                _newProjectMenuItem.Enabled = uiState.MainMenuState.CreateNewProjectEnabled;
                _loadProjectMenuItem.Enabled = uiState.MainMenuState.LoadProjectEnabled;
                _closeMenuItem.Enabled = uiState.MainMenuState.CloseProjectEnabled;
                // Save and Save As always share one Enabled flag. The import and export items
                // below also each share a flag within their group.
                _saveMenuItem.Enabled = _saveAsMenuItem.Enabled = uiState.MainMenuState.SaveProjectEnabled;
                _importMeasuredDataMenuItem.Enabled = _importProbesMenuItem.Enabled =
                    _importProjectSettingsMenuItem.Enabled = uiState.MainMenuState.ImportEnabled;
                _exportGraphDataMenuItem.Enabled = _exportAreaDataMenuItem.Enabled = _exportStlModelMenuItem.Enabled = _exportVtkModelMenuItem.Enabled =
                    _exportExampleMenuItem.Enabled = _generateReportMenuItem.Enabled = uiState.MainMenuState.ExportEnabled;
                _computationSettingsMenuItem.Enabled = uiState.MainMenuState.CommputationSettingsEnabled;
                _presentationSettingsMenuItem.Enabled = uiState.MainMenuState.PresentationSettingsEnabled;
                _vibrographyMenuItem.Enabled = _flcFldMenuItem.Enabled = _cadFeaMenuItem.Enabled = _createLiteViewMenuItem.Enabled =
                    uiState.MainMenuState.ToolsEnabled;

                // Hides the results display by collapsing the inner split container's first panel
                // instead of removing the control.
                _splitContainer2.Panel1Collapsed = !uiState.IsResultsDisplayVisible;
            });
        }

        /// <summary>
        /// Two stages: the presenter first decides whether a project of this type can be created,
        /// and only then is the user asked for a file path. A refusal or a cancelled dialog ends
        /// the flow without side effects, apart from the remembered directory after a confirmed
        /// path.
        /// </summary>
        private void CreateNewProject(NewProjectType projectType)
        {
            //Evaluate conditions
            if (!Presenter.Value.CanCreateNewProject(projectType))
            {
                return;
            }

            //Get new project data
            string filePath = GetNewProjectFilePath();
            if (string.IsNullOrEmpty(filePath))
            {
                return;
            }

            CreateNewProject(filePath, projectType);
        }

        /// <summary>
        /// A null argument set from the presenter ends the flow after the path was chosen, and
        /// nothing is created.
        /// </summary>
        private void CreateNewProject(string filePath, NewProjectType projectType)
        {
            NewProjectArgs newProjectArgs = Presenter.Value.GetNewProjectArgs(projectType);

            if (newProjectArgs == null)
            {
                return;
            }

            // Without the multiple-live-cameras license feature, any choice with more than one
            // camera group is refused. For example, two group configs lead to the warning, while
            // one passes.
            if (!RegistrationManager.Instance.CurrentMapper.GetFeatureBool(LicensedBoolFeature.System_MultipleLiveCameras) &&
                newProjectArgs.SelectedCameraConfigs.GroupConfigs.Length > 1)
            {
                MessageReporter.ShowWarnMessage(UiStrings.LicenseCameraWarning, UIBaseResources.warningStr);
                return;
            }

            // Projects built from existing images or video go through the import path. Live
            // projects are created directly with the camera configs and the calibration flag.
            if (!newProjectArgs.IsLiveProject)
            {
                //Proceed with import
                Presenter.Value.ImportFilesOrVideo(filePath,
                                                   GetDefaultPresentationSettings(),
                                                   GetDefaultComputationSettings(),
                                                   newProjectArgs.SelectedCameraConfigs,
                                                   newProjectArgs.TimestampSource,
                                                   newProjectArgs.CopyImportedImages,
                                                   newProjectArgs.ImportSensorDataIfAvailable);
            }
            else
            {
                Presenter.Value.CreateNewProject(filePath,
                                                 GetDefaultPresentationSettings(),
                                                 GetDefaultComputationSettings(),
                                                 newProjectArgs.SelectedCameraConfigs,
                                                 newProjectArgs.IsCalibrationProject);
            }
        }

        /// <summary>
        /// On OK the chosen folder becomes the shared starting folder. The file is then loaded with
        /// existence validation, unlike the examples path.
        /// </summary>
        private void LoadExistingProject()
        {
            if (_loadProjectDialog.ShowDialog(this) != DialogResult.OK)
            {
                return;
            }

            string directory = Path.GetDirectoryName(_loadProjectDialog.FileName);
            SetInitialDirectoryForDialogs(directory);

            Presenter.Value.LoadExistingProject(_loadProjectDialog.FileName, validateFileExistence: true);
        }

        /// <summary>
        /// Plain Save requires a non-trial license, checked by the presenter. The presenter then
        /// saves only if a project is open.
        /// </summary>
        private void SaveCurrentTest()
        {
            if (!Presenter.Value.CheckNonTrialLicense())
            {
                return;
            }

            Presenter.Value.SaveCurrentTestIfOpen();
        }

        /// <summary>
        /// Save As is gated only on an open project, not on the license check used by plain Save.
        /// </summary>
        private void SaveCurrentTestAs()
        {
            if (!Presenter.Value.CheckProjectOpen())
            {
                return;
            }

            Presenter.Value.SaveCurrentTestAs();
        }

        /// <summary>
        /// Refused when the presenter reports no recorded data. The wizard is hidden before the
        /// import runs and disposed when the using block ends.
        /// </summary>
        private void ImportData()
        {
            if (!Presenter.Value.CheckPresenceOfRecordedData())
            {
                return;
            }

            using (var importWizard = new ImportWizard())
            {
                if (importWizard.ShowDialog(this) == DialogResult.OK)
                {
                    importWizard.Hide();
                    ImportExternallyMeasuredData(importWizard);
                }
            }
        }

        /// <summary>
        /// Reuses the project load dialog to pick the source project. Unlike LoadExistingProject,
        /// it does not update the remembered directory.
        /// </summary>
        private void ImportProbes()
        {
            if (_loadProjectDialog.ShowDialog(this) == DialogResult.OK)
            {
                Presenter.Value.ImportProbes(_loadProjectDialog.FileName);
            }
        }

        /// <summary>
        /// Same dialog reuse as ImportProbes. The chosen project's settings go to the presenter.
        /// </summary>
        private void ImportProjectSettings()
        {
            if (_loadProjectDialog.ShowDialog(this) == DialogResult.OK)
            {
                Presenter.Value.ImportProjectSettings(_loadProjectDialog.FileName);
            }
        }

        /// <summary>
        /// Checks run in a fixed order: open project, non-trial license, then at least one graph
        /// series. The first failure returns, and each check leaves its own message to the
        /// presenter or shows a warning.
        /// </summary>
        private void ExportGraphDataToCsv()
        {
            if (!Presenter.Value.CheckProjectOpen())
            {
                return;
            }

            if (!Presenter.Value.CheckNonTrialLicense())
            {
                return;
            }

            var availableSeries = Presenter.Value.GetAvailableGraphSeries();
            if (availableSeries.Count == 0)
            {
                MessageReporter.ShowWarnMessage(UiStrings.noRecordedDataToExport, UIBaseResources.warningStr);
                return;
            }

            // The wizard fills in this parameters object, which is then passed on unchanged to the
            // presenter together with the selected series.
            var parameters = new GraphDataCsvExportParameters();

            using (var exportWizard = new ExportWizard(availableSeries, parameters))
            {
                if (exportWizard.ShowDialog() == DialogResult.OK)
                {
                    Presenter.Value.ExportGraphDataToCsv(exportWizard.OutputFileName, exportWizard.GetSelectedValues(), parameters);
                }
            }
        }

        /// <summary>
        /// Only the first computed area name is given to the wizard, and only the first selected
        /// value is exported.
        /// </summary>
        private void ExportAreaToCsv()
        {
            if (!Presenter.Value.CheckProjectOpen())
            {
                return;
            }

            if (!Presenter.Value.CheckNonTrialLicense())
            {
                return;
            }

            IReadOnlyList<string> availableAreaNames = Presenter.Value.GetAvailableComputedAreaNames();
            if (availableAreaNames.Count == 0)
            {
                MessageReporter.ShowWarnMessage(UiStrings.noFullfieldDataToExport, UIBaseResources.warningStr);
                return;
            }

            var parameters = new AreaDataCsvExportParameters();

            using (var exportWizard = new ExportWizard(availableAreaNames[0], parameters))
            {
                if (exportWizard.ShowDialog() == DialogResult.OK)
                {
                    // The marked-slice source is checked after the wizard closes, because the
                    // source type is known only then. Without a time slice mark the export stops
                    // after the user has already finished the wizard.
                    if (parameters.SourceType == AreaExportSourceType.MarkedSlice && !Presenter.Value.TimeSliceMarkSet)
                    {
                        MessageReporter.ShowWarnMessage(UiStrings.noTimeSliceMarkSet, UIBaseResources.warningStr);
                        return;
                    }

                    Presenter.Value.ExportAreaToCsv(exportWizard.OutputFileName, exportWizard.GetSelectedValues()[0], parameters);
                }
            }
        }

        /// <summary>
        /// Unlike the CSV area export, the time slice mark is required up front, before any wizard
        /// appears. Only the first selected area is exported.
        /// </summary>
        private void ExportAreaToStl()
        {
            if (!Presenter.Value.CheckProjectOpen())
            {
                return;
            }

            if (!Presenter.Value.CheckNonTrialLicense())
            {
                return;
            }

            // this export is allowed only after the time slice mark is set
            if (!Presenter.Value.TimeSliceMarkSet)
            {
                MessageReporter.ShowWarnMessage(UiStrings.noTimeSliceMarkSet, UIBaseResources.warningStr);
                return;
            }

            IReadOnlyList<string> availableAreaNames = Presenter.Value.GetAvailableComputedAreaNames();
            if (availableAreaNames.Count == 0)
            {
                MessageReporter.ShowWarnMessage(UiStrings.noFullfieldDataToExport, UIBaseResources.warningStr);
                return;
            }

            var parameters = new AreaDataStlExportParameters();

            using (var exportWizard = new ExportWizard(availableAreaNames, parameters))
            {
                if (exportWizard.ShowDialog() == DialogResult.OK)
                {
                    Presenter.Value.ExportAreaToStl(exportWizard.OutputFileName, exportWizard.GetSelectedValues()[0], parameters);
                }
            }
        }

        /// <summary>
        /// Same gates as the STL export, but the wizard is built without a parameters object and
        /// the presenter gets only a file name and an area name.
        /// </summary>
        private void ExportAreaToVtk()
        {
            if (!Presenter.Value.CheckProjectOpen())
            {
                return;
            }

            if (!Presenter.Value.CheckNonTrialLicense())
            {
                return;
            }

            // this export is allowed only after the time slice mark is set
            if (!Presenter.Value.TimeSliceMarkSet)
            {
                MessageReporter.ShowWarnMessage(UiStrings.noTimeSliceMarkSet, UIBaseResources.warningStr);
                return;
            }

            IReadOnlyList<string> availableAreaNames = Presenter.Value.GetAvailableComputedAreaNames();
            if (availableAreaNames.Count == 0)
            {
                MessageReporter.ShowWarnMessage(UiStrings.noFullfieldDataToExport, UIBaseResources.warningStr);
                return;
            }

            using (var exportWizard = new ExportWizard(availableAreaNames))
            {
                if (exportWizard.ShowDialog() == DialogResult.OK)
                {
                    Presenter.Value.ExportAreaToVtk(exportWizard.OutputFileName, exportWizard.GetSelectedValues()[0]);
                }
            }
        }

        /// <summary>
        /// Gathers the project file name, reference frames, frame count and offline flag for the
        /// wizard. The wizard's copy-frames and conversion choices are then passed on to the
        /// presenter.
        /// </summary>
        private void ExportProjectData()
        {
            if (!Presenter.Value.CheckProjectOpen())
            {
                return;
            }

            if (!Presenter.Value.CheckNonTrialLicense())
            {
                return;
            }

            // Everything the wizard needs is read from the presenter once, before the wizard
            // opens.
            ProjectFilePaths filePaths = Presenter.Value.FilePaths;
            string[] referenceFrameFilePaths = Presenter.Value.ReferenceFrameFilePaths;
            int frameCount = Presenter.Value.FrameCount;
            bool isOfflineProject = Presenter.Value.IsProjectOffline;

            using (var exportWizard = new ExportWizard(
                       filePaths.ProjectFileName,
                       referenceFrameFilePaths,
                       frameCount,
                       isOfflineProject))
            {
                if (exportWizard.ShowDialog() == DialogResult.OK)
                {
                    Presenter.Value.ExportProjectData(exportWizard.OutputFileName, exportWizard.CopyProjectFrames, exportWizard.SelectedConversionExtension);
                }
            }
        }

        /// <summary>
        /// Requires at least one graph series, the same test as the CSV graph export, even though
        /// only a file name is asked for. The default name and the pdf extension come from the
        /// designer settings of the dialog.
        /// </summary>
        private void GenerateReport()
        {
            if (!Presenter.Value.CheckProjectOpen())
            {
                return;
            }

            if (!Presenter.Value.CheckNonTrialLicense())
            {
                return;
            }

            var availableSeries = Presenter.Value.GetAvailableGraphSeries();
            if (availableSeries.Count == 0)
            {
                MessageReporter.ShowWarnMessage(UiStrings.noRecordedDataToExport, UIBaseResources.warningStr);
                return;
            }

            if (_generateReportDialog.ShowDialog() == DialogResult.OK)
            {
                Presenter.Value.GenerateReport(_generateReportDialog.FileName);
            }
        }

        #endregion

        #region Export / Import Event Handlers

        /// <summary>
        /// Creates a Windows shortcut that starts this same executable in LiteView mode on the
        /// current project. For example, project directory D:\Data\Run1 gives the arguments
        /// /A:LiteView /I:"D:\Data\Run1".
        /// </summary>
        private void CreateLiteViewShortcut()
        {
            // Short-circuit order matters: the save dialog appears only when a project is open.
            if (!Presenter.Value.CheckProjectOpen() || _saveLiteViewShortcut.ShowDialog() != DialogResult.OK)
            {
                return;
            }

            string shortcutFilePath = _saveLiteViewShortcut.FileName;
            if (string.IsNullOrEmpty(shortcutFilePath))
            {
                MessageReporter.ShowWarnMessage(UiStrings.noOutputFile, UIBaseResources.warningStr);
                return;
            }

            ProjectFilePaths filePaths = Presenter.Value.FilePaths;
            AppFilePaths appFilePath = Presenter.Value.AppFilePaths;

            // The shortcut target is the entry assembly's own location. The icon file is looked up
            // next to it by the file name from AppFilePaths.
            string destPath = Assembly.GetEntryAssembly().Location;
            string destDir = Path.GetDirectoryName(destPath);
            string args = "/A:LiteView /I:\"" + filePaths.ProjectDirPath + "\"";
            string iconLocation = Path.Combine(destDir, appFilePath.AppIconFileName);

            // A failure is shown to the user as a warning and logged with the exception text. The
            // shortcut file may then be missing.
            try
            {
                FileManager.CreateShortcut(destPath, shortcutFilePath, iconLocation, args);
                MessageReporter.ShowInfoMessage(UiStrings.liteViewShortcutCreated, UIBaseResources.info);
            }
            catch (Exception ex)
            {
                MessageReporter.ShowWarnMessage(UiStrings.liteViewShortcutCreationFailed, UIBaseResources.warningStr);
                _log.Warn("Failed to create LiteView shortcut!\n" + ex);
            }
        }

        #endregion

        #region Tools Event handlers

        /// <summary>
        /// The tool runs only if recorded data exists and the presenter's gap check also passes.
        /// Short-circuiting skips the gap check when there is no data.
        /// </summary>
        private void Vibrography_Click(object sender, EventArgs e)
        {
            if (Presenter.Value.CheckPresenceOfRecordedData() &&
                Presenter.Value.CheckGapsInRecordedData())
            {
                Presenter.Value.RunVibrographyTool();
            }
        }

        private void FeaAnalysis_Click(object sender, EventArgs e)
        {
            if (Presenter.Value.CheckPresenceOfDataForFeaAnalysis())
            {
                Presenter.Value.RunFeaAnalysisTool();
            }
        }

        /// <summary>
        /// Any earlier FLC process and job are released first, then the same executable is started
        /// in FLC analysis mode. Without an open project the /I argument gets an empty directory,
        /// giving /I:"".
        /// </summary>
        private void FlcFldMenuItem_Click(object sender, EventArgs e)
        {
            ReleaseFlcProcess();

            ProjectFilePaths projectPaths = Presenter.Value.FilePaths;
            string projectDirectory = projectPaths != null ? projectPaths.ProjectDirPath : string.Empty;

            try
            {
                _flcAnalysisProcess = new Process();
                _flcAnalysisProcessJob = new Job();

                string destPath = Assembly.GetEntryAssembly().Location;
                _flcAnalysisProcess.StartInfo.FileName = destPath;
                _flcAnalysisProcess.StartInfo.Arguments = "/A:FlcAnalysis /I:\"" + projectDirectory + "\"";
                _flcAnalysisProcess.Start();
                // The handle is added only after Start succeeds. If Start throws, the new Job
                // holds no process and the exception text is shown in the warning.
                _flcAnalysisProcessJob.AddProcess(_flcAnalysisProcess.Handle);
            }
            catch (Exception ex)
            {
                MessageReporter.ShowWarnMessage(ex.ToString(), UiStrings.flcAnalysisToolStartFailed);
            }
        }

        /// <summary>
        /// Disposes the .NET objects for the job and process. Both fields keep their references
        /// afterwards.
        /// </summary>
        private void ReleaseFlcProcess()
        {
            if (_flcAnalysisProcessJob != null)
            {
                _flcAnalysisProcessJob.Dispose();
            }

            if (_flcAnalysisProcess != null)
            {
                _flcAnalysisProcess.Dispose();
            }
        }

        /// <summary>
        /// Opens the examples browser with the example settings, license mapper and application
        /// paths. A confirmed choice with a non-null local path is loaded without file-existence
        /// validation; a null path loads nothing.
        /// </summary>
        private void Examples_Click(object sender, EventArgs e)
        {
            ILicenseMapper mapper = RegistrationManager.Instance.CurrentMapper;
            ExamplesSettings examplesSettings = Presenter.Value.SystemSettings.ExamplesSettings;
            AppFilePaths appFilePaths = Presenter.Value.AppFilePaths;

            using (var browser = new ExamplesBrowser(examplesSettings, mapper, appFilePaths))
            {
                if (browser.ShowDialog() == DialogResult.OK)
                {
                    string newProjectPath = browser.SelectedExampleLocalPath;
                    if (newProjectPath != null)
                    {
                        Presenter.Value.LoadExistingProject(newProjectPath, validateFileExistence: false);
                    }
                }
            }
        }

        #endregion

        #region Drag and Drop Functionality

        /// <summary>
        /// Only file drops are accepted, shown as a copy; anything else shows no drop effect. The
        /// designer enables AllowDrop on the form.
        /// </summary>
        protected override void OnDragEnter(DragEventArgs drgevent)
        {
            base.OnDragEnter(drgevent);
            drgevent.Effect = drgevent.Data.GetDataPresent(DataFormats.FileDrop) ? DragDropEffects.Copy : DragDropEffects.None;
        }

        /// <summary>
        /// Only the first dropped file is used, loaded as a project with existence validation. An
        /// empty list does nothing.
        /// </summary>
        protected override void OnDragDrop(DragEventArgs drgevent)
        {
            base.OnDragDrop(drgevent);
            var files = (string[])drgevent.Data.GetData(DataFormats.FileDrop, false);

            if (files.Length == 0)
                return;

            Presenter.Value.LoadExistingProject(files[0], validateFileExistence: true);
        }

        #endregion

        #region Auxiliary private methods

        // Application exits if nothing is holding it back
        private void ExitProgram()
        {
            // VetoWindowClose comes from the last UpdateUIState call. While it is set, Exit and
            // Alt+F4 are silently ignored.
            if (!VetoWindowClose)
            {
                Close();
            }
        }

        #endregion

        /// <summary>
        /// The components container owns the designer's ToolTip, so disposing it releases the
        /// tooltip with the form.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }

            base.Dispose(disposing);
        }
    }
}
