/*
 * Shows a startup dialog for trial or limited licenses, where the user can import a license file,
 * open a license request dialog, launch the system selection guide, or continue. The constructor
 * wires the handlers and then calls UpdateUiControls. That method reads the registration manager's
 * current license and mapper to set the title, the days-left box, whether Continue is enabled and
 * whether the guide link is visible. A successful import refreshes the same state and closes the
 * dialog with OK. Continue is only enabled while the current license is valid.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.Reflection;
using System.Windows.Forms;
using log4net;
using EvraRen.Domain.DataTypes;
using EvraRen.LicenseManager;
using EvraRen.UI.Base.Properties;
using EvraRen.UI.Controls;

namespace EvraRen.UI.Base.Dialogs {
    public class SplashScreenTrialDialog : Form {
        /// <summary>
        /// The logger is only written to when a license import throws.
        /// </summary>
        private static readonly ILog _log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
        private readonly RegistrationManager _registrationManager;
        private IContainer components;
        private Button _insertLicenseFile;
        private Label _label;
        private TextBox _textboxDaysLeft;
        private OpenFileDialog _openFileDialog;
        private PictureBox _pictureBox;
        private Button _licenseRequestBtn;
        private Button _continue;
        private LinkLabel _systemSelectionLink;

        /// <summary>
        /// InitializeComponent must run first because every later line uses the controls it
        /// creates, and the field must be set before UpdateUiControls reads it.
        /// </summary>
        public SplashScreenTrialDialog(RegistrationManager registrationManager) {
            InitializeComponent();
            WindowLayoutEngine.PlaceWindowToCenter(this);
            Icon = registrationManager.CurrentMapper.MainWindowIcon;
            _registrationManager = registrationManager;
            _pictureBox.Image = registrationManager.CurrentMapper.LargeLogo;
            _licenseRequestBtn.Click += LicenseRequestBtn_Click;
            _insertLicenseFile.Click += InsertLicenseFile_Click;
            _continue.Click += Continue_Click;
            // The lambda reads the field when the link is clicked, and builds the guide path next
            // to the running executable.
            _systemSelectionLink.LinkClicked += (s, e) => {
                                                    Process.Start(new AppFilePaths(_registrationManager.CurrentMapper)
                                                                        .GetSystemSelectionGuideExecutableFilePath(
                                                                            Application.ExecutablePath));
                                                };
            // This may show a warning box owned by the form before the form itself is visible.
            UpdateUiControls();
        }

        private void UpdateUiControls() {
            // With no license at all, this is false, so Continue stays disabled.
            bool licenseFileValid = _registrationManager.CurrentLicense != null &&
                                    _registrationManager.CurrentLicense.IsLicenseValid(null);

            // The title is rebuilt from the product name on every call, so repeated calls after an
            // import do not stack the license suffix.
            Text = _registrationManager.CurrentMapper.ProductName;

            _continue.Enabled = licenseFileValid;

            _systemSelectionLink.Visible = _registrationManager.CurrentMapper.SsgAvailable;

            // When there is no license, the days box keeps its previous text and no warning is
            // shown.
            if (_registrationManager.CurrentLicense != null) {
                string trialVersionStr = _registrationManager.CurrentLicense.LicenseDesignation == LicenseDesignation.Trial
                                             ? UIBaseResources.trialVersionStr
                                             : UIBaseResources.limitedLicenseStr;
                Text = Text + @" - " + trialVersionStr;

                // update days left
                int remainingDays = _registrationManager.CurrentLicense.RemainingDays;
                _textboxDaysLeft.Text = remainingDays.ToString();

                // handle expiration
                if (!licenseFileValid) {
                    // For example, 0 remaining days gives the expired text, while 5 days on an
                    // invalid license gives the invalid text.
                    string msg = remainingDays == 0 ? UIBaseResources.licenseExpired : UIBaseResources.licenseInvalid;
                    MessageBox.Show(this, msg, UIBaseResources.warningStr, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                }
            }
        }

        private void InsertLicenseFile_Click(object sender, EventArgs e) {
            if (_openFileDialog.ShowDialog() != DialogResult.OK)
                return;

            try {
                bool res = _registrationManager.ImportLicenseFile(_openFileDialog.FileName);
                // The controls are refreshed before the result boxes below, so an imported license
                // that is not valid can also trigger UpdateUiControls' own warning.
                UpdateUiControls();

                // An import that succeeds with 0 days left only warns, and the dialog stays open.
                if (res && _registrationManager.CurrentLicense.RemainingDays == 0) {
                    MessageBox.Show(this,
                                    UIBaseResources.licenseExpired,
                                    UIBaseResources.warningStr,
                                    MessageBoxButtons.OK,
                                    MessageBoxIcon.Warning);
                } else if (res) {
                    MessageBox.Show(this,
                                    UIBaseResources.licenseRegistrationStr + @" " + UIBaseResources.succeededStr + @".",
                                    UIBaseResources.licenseStr + @" " + UIBaseResources.successStr,
                                    MessageBoxButtons.OK,
                                    MessageBoxIcon.Information);
                    // Setting DialogResult on the modal form closes it and returns OK to the
                    // caller.
                    DialogResult = DialogResult.OK;
                } else {
                    MessageBox.Show(this,
                                    UIBaseResources.licenseRegistrationStr + @" " + UIBaseResources.failedStr + @".",
                                    UIBaseResources.licenseStr + @" " + UIBaseResources.errorStr,
                                    MessageBoxButtons.OK,
                                    MessageBoxIcon.Error);
                }
            } catch (Exception ex) {
                // Any exception from the import or the refresh ends here and is reported as a
                // corrupted file.
                _log.Error(@"Failed to import license file.", ex);

                MessageBox.Show(this,
                                UIBaseResources.curruptedLicenseFile,
                                UIBaseResources.warningStr,
                                MessageBoxButtons.OK,
                                MessageBoxIcon.Warning);
            }
        }

        private void LicenseRequestBtn_Click(object sender, EventArgs e) {
            // The request dialog is modal, its result is ignored, and it is disposed on return.
            using (LicenseRequestDialog dlg = new LicenseRequestDialog(_registrationManager)) {
                dlg.ShowDialog();
            }
        }

        private void Continue_Click(object sender, EventArgs e) {
            // The designer gives this button a Cancel result, which it applies before raising
            // Click, so this handler replaces it with OK.
            DialogResult = DialogResult.OK;
        }

        /// <summary>
        ///     Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing) {
            if (disposing && components != null) {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        ///     Required method for Designer support - do not modify
        ///     the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent() {
            ComponentResourceManager resources = new ComponentResourceManager(typeof (SplashScreenTrialDialog));
            this._systemSelectionLink = new System.Windows.Forms.LinkLabel();
            this._label = new System.Windows.Forms.Label();
            this._pictureBox = new System.Windows.Forms.PictureBox();
            this._insertLicenseFile = new System.Windows.Forms.Button();
            this._licenseRequestBtn = new System.Windows.Forms.Button();
            this._textboxDaysLeft = new System.Windows.Forms.TextBox();
            this._continue = new System.Windows.Forms.Button();
            this._openFileDialog = new System.Windows.Forms.OpenFileDialog();
            System.Windows.Forms.TableLayoutPanel tableLayoutPanel2 = new System.Windows.Forms.TableLayoutPanel();
            tableLayoutPanel2.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this._pictureBox)).BeginInit();
            this.SuspendLayout();
            // 
            // tableLayoutPanel2
            // 
            resources.ApplyResources(tableLayoutPanel2, "tableLayoutPanel2");
            tableLayoutPanel2.Controls.Add(this._systemSelectionLink, 0, 3);
            tableLayoutPanel2.Controls.Add(this._label, 1, 0);
            tableLayoutPanel2.Controls.Add(this._pictureBox, 0, 0);
            tableLayoutPanel2.Controls.Add(this._insertLicenseFile, 1, 2);
            tableLayoutPanel2.Controls.Add(this._licenseRequestBtn, 1, 1);
            tableLayoutPanel2.Controls.Add(this._textboxDaysLeft, 2, 0);
            tableLayoutPanel2.Controls.Add(this._continue, 1, 3);
            tableLayoutPanel2.Name = "tableLayoutPanel2";
            // 
            // _systemSelectionLink
            // 
            resources.ApplyResources(this._systemSelectionLink, "_systemSelectionLink");
            this._systemSelectionLink.Name = "_systemSelectionLink";
            this._systemSelectionLink.TabStop = true;
            // 
            // _label
            // 
            resources.ApplyResources(this._label, "_label");
            this._label.Name = "_label";
            // 
            // _pictureBox
            // 
            resources.ApplyResources(this._pictureBox, "_pictureBox");
            this._pictureBox.Name = "_pictureBox";
            tableLayoutPanel2.SetRowSpan(this._pictureBox, 3);
            this._pictureBox.TabStop = false;
            // 
            // _insertLicenseFile
            // 
            resources.ApplyResources(this._insertLicenseFile, "_insertLicenseFile");
            tableLayoutPanel2.SetColumnSpan(this._insertLicenseFile, 2);
            this._insertLicenseFile.Name = "_insertLicenseFile";
            this._insertLicenseFile.UseVisualStyleBackColor = true;
            // 
            // _licenseRequestBtn
            // 
            resources.ApplyResources(this._licenseRequestBtn, "_licenseRequestBtn");
            tableLayoutPanel2.SetColumnSpan(this._licenseRequestBtn, 2);
            this._licenseRequestBtn.Name = "_licenseRequestBtn";
            this._licenseRequestBtn.UseVisualStyleBackColor = true;
            // 
            // _textboxDaysLeft
            // 
            resources.ApplyResources(this._textboxDaysLeft, "_textboxDaysLeft");
            this._textboxDaysLeft.Name = "_textboxDaysLeft";
            this._textboxDaysLeft.ReadOnly = true;
            // 
            // _continue
            // 
            resources.ApplyResources(this._continue, "_continue");
            tableLayoutPanel2.SetColumnSpan(this._continue, 2);
            this._continue.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this._continue.Name = "_continue";
            this._continue.UseVisualStyleBackColor = true;
            // 
            // _openFileDialog
            // 
            this._openFileDialog.DefaultExt = "lic";
            resources.ApplyResources(this._openFileDialog, "_openFileDialog");
            // 
            // SplashScreenTrialDialog
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.SystemColors.Window;
            this.Controls.Add(tableLayoutPanel2);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "SplashScreenTrialDialog";
            tableLayoutPanel2.ResumeLayout(false);
            tableLayoutPanel2.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this._pictureBox)).EndInit();
            this.ResumeLayout(false);

        }

        #endregion
    }
}
