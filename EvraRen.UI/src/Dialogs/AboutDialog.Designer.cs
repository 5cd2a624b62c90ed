namespace EvraRen.UI.Dialogs
{
    internal partial class AboutDialog
    {
        private System.ComponentModel.IContainer components = null;

        private System.Windows.Forms.Label _version;
        private System.Windows.Forms.Label _revision;
        private EvraRen.UI.Controls.AdjustableComboBox _licenseType;
        private System.Windows.Forms.TextBox _company;
        private System.Windows.Forms.CheckedListBox _modulesLicenses;
        private EvraRen.UI.Controls.AdjustableComboBox _licenseDesignation;
        private System.Windows.Forms.Label _productName;
        private System.Windows.Forms.Label _dicRevision;
        private System.Windows.Forms.PictureBox _pictureBox;
        private System.Windows.Forms.TextBox _projectId;
        private System.Windows.Forms.Button _updateBtn;
        private System.Windows.Forms.Label _copyrightLabel;
        private EvraRen.UI.Controls.AdjustableComboBox _boundHardware;
        private System.Windows.Forms.Button _applyChangesBtn;
        private System.Windows.Forms.Label _pleaseRestartLbl;
        private System.Windows.Forms.Label _companyLbl;
        private System.Windows.Forms.TextBox _serialNumber;
        private System.Windows.Forms.Label _vendorLabel;
        private System.Windows.Forms.LinkLabel _homePage;
        private System.Windows.Forms.Label _oemLabel;
        private System.Windows.Forms.Label _updateAvailableLbl;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(AboutDialog));
            this._serialNumber = new System.Windows.Forms.TextBox();
            this._companyLbl = new System.Windows.Forms.Label();
            this._company = new System.Windows.Forms.TextBox();
            this._licenseType = new EvraRen.UI.Controls.AdjustableComboBox();
            this._modulesLicenses = new System.Windows.Forms.CheckedListBox();
            this._licenseDesignation = new EvraRen.UI.Controls.AdjustableComboBox();
            this._applyChangesBtn = new System.Windows.Forms.Button();
            this._projectId = new System.Windows.Forms.TextBox();
            this._boundHardware = new EvraRen.UI.Controls.AdjustableComboBox();
            this._pleaseRestartLbl = new System.Windows.Forms.Label();
            this._vendorLabel = new System.Windows.Forms.Label();
            this._version = new System.Windows.Forms.Label();
            this._revision = new System.Windows.Forms.Label();
            this._pictureBox = new System.Windows.Forms.PictureBox();
            this._dicRevision = new System.Windows.Forms.Label();
            this._updateBtn = new System.Windows.Forms.Button();
            this._productName = new System.Windows.Forms.Label();
            this._homePage = new System.Windows.Forms.LinkLabel();
            this._copyrightLabel = new System.Windows.Forms.Label();
            this._oemLabel = new System.Windows.Forms.Label();
            this._updateAvailableLbl = new System.Windows.Forms.Label();
            System.Windows.Forms.GroupBox _licenseInfoGroupBox = new System.Windows.Forms.GroupBox();
            System.Windows.Forms.TableLayoutPanel tableLayoutPanel2 = new System.Windows.Forms.TableLayoutPanel();
            System.Windows.Forms.Label _serialLbl = new System.Windows.Forms.Label();
            System.Windows.Forms.Label _boundHwLbl = new System.Windows.Forms.Label();
            System.Windows.Forms.Label _projectIdLbl = new System.Windows.Forms.Label();
            System.Windows.Forms.Label _licenseTypeLbl = new System.Windows.Forms.Label();
            System.Windows.Forms.Label _designationLbl = new System.Windows.Forms.Label();
            System.Windows.Forms.TableLayoutPanel tableLayoutPanel1 = new System.Windows.Forms.TableLayoutPanel();
            _licenseInfoGroupBox.SuspendLayout();
            tableLayoutPanel2.SuspendLayout();
            tableLayoutPanel1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this._pictureBox)).BeginInit();
            this.SuspendLayout();
            // 
            // _licenseInfoGroupBox
            // 
            tableLayoutPanel1.SetColumnSpan(_licenseInfoGroupBox, 2);
            _licenseInfoGroupBox.Controls.Add(tableLayoutPanel2);
            resources.ApplyResources(_licenseInfoGroupBox, "_licenseInfoGroupBox");
            _licenseInfoGroupBox.Name = "_licenseInfoGroupBox";
            _licenseInfoGroupBox.TabStop = false;
            // 
            // tableLayoutPanel2
            // 
            resources.ApplyResources(tableLayoutPanel2, "tableLayoutPanel2");
            tableLayoutPanel2.Controls.Add(this._serialNumber, 1, 1);
            tableLayoutPanel2.Controls.Add(_serialLbl, 0, 1);
            tableLayoutPanel2.Controls.Add(_boundHwLbl, 0, 7);
            tableLayoutPanel2.Controls.Add(_projectIdLbl, 0, 2);
            tableLayoutPanel2.Controls.Add(this._companyLbl, 0, 0);
            tableLayoutPanel2.Controls.Add(this._company, 1, 0);
            tableLayoutPanel2.Controls.Add(_licenseTypeLbl, 0, 3);
            tableLayoutPanel2.Controls.Add(this._licenseType, 1, 3);
            tableLayoutPanel2.Controls.Add(this._modulesLicenses, 1, 4);
            tableLayoutPanel2.Controls.Add(_designationLbl, 0, 6);
            tableLayoutPanel2.Controls.Add(this._licenseDesignation, 1, 6);
            tableLayoutPanel2.Controls.Add(this._applyChangesBtn, 0, 4);
            tableLayoutPanel2.Controls.Add(this._projectId, 1, 2);
            tableLayoutPanel2.Controls.Add(this._boundHardware, 1, 7);
            tableLayoutPanel2.Controls.Add(this._pleaseRestartLbl, 0, 5);
            tableLayoutPanel2.Name = "tableLayoutPanel2";
            // 
            // _serialNumber
            // 
            resources.ApplyResources(this._serialNumber, "_serialNumber");
            this._serialNumber.Name = "_serialNumber";
            this._serialNumber.ReadOnly = true;
            // 
            // _serialLbl
            // 
            resources.ApplyResources(_serialLbl, "_serialLbl");
            _serialLbl.Name = "_serialLbl";
            // 
            // _boundHwLbl
            // 
            resources.ApplyResources(_boundHwLbl, "_boundHwLbl");
            _boundHwLbl.Name = "_boundHwLbl";
            // 
            // _projectIdLbl
            // 
            resources.ApplyResources(_projectIdLbl, "_projectIdLbl");
            _projectIdLbl.Name = "_projectIdLbl";
            // 
            // _companyLbl
            // 
            resources.ApplyResources(this._companyLbl, "_companyLbl");
            this._companyLbl.Name = "_companyLbl";
            // 
            // _company
            // 
            resources.ApplyResources(this._company, "_company");
            this._company.Name = "_company";
            this._company.ReadOnly = true;
            // 
            // _licenseTypeLbl
            // 
            resources.ApplyResources(_licenseTypeLbl, "_licenseTypeLbl");
            _licenseTypeLbl.Name = "_licenseTypeLbl";
            // 
            // _licenseType
            // 
            resources.ApplyResources(this._licenseType, "_licenseType");
            this._licenseType.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this._licenseType.FormattingEnabled = true;
            this._licenseType.IgnoreMouseWheelWhenNotFocused = false;
            this._licenseType.Name = "_licenseType";
            // 
            // _modulesLicenses
            // 
            resources.ApplyResources(this._modulesLicenses, "_modulesLicenses");
            this._modulesLicenses.FormattingEnabled = true;
            this._modulesLicenses.Name = "_modulesLicenses";
            tableLayoutPanel2.SetRowSpan(this._modulesLicenses, 2);
            this._modulesLicenses.SelectionMode = System.Windows.Forms.SelectionMode.None;
            // 
            // _designationLbl
            // 
            resources.ApplyResources(_designationLbl, "_designationLbl");
            _designationLbl.Name = "_designationLbl";
            // 
            // _licenseDesignation
            // 
            resources.ApplyResources(this._licenseDesignation, "_licenseDesignation");
            this._licenseDesignation.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this._licenseDesignation.FormattingEnabled = true;
            this._licenseDesignation.IgnoreMouseWheelWhenNotFocused = false;
            this._licenseDesignation.Name = "_licenseDesignation";
            // 
            // _applyChangesBtn
            // 
            resources.ApplyResources(this._applyChangesBtn, "_applyChangesBtn");
            this._applyChangesBtn.Name = "_applyChangesBtn";
            this._applyChangesBtn.UseVisualStyleBackColor = true;
            // 
            // _projectId
            // 
            resources.ApplyResources(this._projectId, "_projectId");
            this._projectId.Name = "_projectId";
            this._projectId.ReadOnly = true;
            // 
            // _boundHardware
            // 
            resources.ApplyResources(this._boundHardware, "_boundHardware");
            this._boundHardware.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this._boundHardware.FormattingEnabled = true;
            this._boundHardware.IgnoreMouseWheelWhenNotFocused = false;
            this._boundHardware.Name = "_boundHardware";
            // 
            // _pleaseRestartLbl
            // 
            resources.ApplyResources(this._pleaseRestartLbl, "_pleaseRestartLbl");
            this._pleaseRestartLbl.ForeColor = System.Drawing.Color.Red;
            this._pleaseRestartLbl.Name = "_pleaseRestartLbl";
            // 
            // tableLayoutPanel1
            // 
            resources.ApplyResources(tableLayoutPanel1, "tableLayoutPanel1");
            tableLayoutPanel1.Controls.Add(this._vendorLabel, 0, 1);
            tableLayoutPanel1.Controls.Add(this._updateBtn, 2, 6);
            tableLayoutPanel1.Controls.Add(this._version, 2, 0);
            tableLayoutPanel1.Controls.Add(this._revision, 2, 1);
            tableLayoutPanel1.Controls.Add(this._pictureBox, 0, 3);
            tableLayoutPanel1.Controls.Add(_licenseInfoGroupBox, 1, 7);
            tableLayoutPanel1.Controls.Add(this._dicRevision, 2, 2);
            tableLayoutPanel1.Controls.Add(this._productName, 0, 0);
            tableLayoutPanel1.Controls.Add(this._homePage, 0, 2);
            tableLayoutPanel1.Controls.Add(this._copyrightLabel, 1, 5);
            tableLayoutPanel1.Controls.Add(this._oemLabel, 1, 4);
            tableLayoutPanel1.Controls.Add(this._updateAvailableLbl, 1, 6);
            tableLayoutPanel1.Name = "tableLayoutPanel1";
            // 
            // _vendorLabel
            // 
            resources.ApplyResources(this._vendorLabel, "_vendorLabel");
            tableLayoutPanel1.SetColumnSpan(this._vendorLabel, 2);
            this._vendorLabel.Name = "_vendorLabel";
            this._vendorLabel.UseMnemonic = false;
            // 
            // _version
            // 
            resources.ApplyResources(this._version, "_version");
            this._version.Name = "_version";
            // 
            // _revision
            // 
            resources.ApplyResources(this._revision, "_revision");
            this._revision.Name = "_revision";
            // 
            // _pictureBox
            // 
            resources.ApplyResources(this._pictureBox, "_pictureBox");
            this._pictureBox.Name = "_pictureBox";
            tableLayoutPanel1.SetRowSpan(this._pictureBox, 5);
            this._pictureBox.TabStop = false;
            // 
            // _dicRevision
            // 
            resources.ApplyResources(this._dicRevision, "_dicRevision");
            this._dicRevision.Name = "_dicRevision";
            // 
            // _updateBtn
            // 
            resources.ApplyResources(this._updateBtn, "_updateBtn");
            this._updateBtn.Name = "_updateBtn";
            this._updateBtn.UseVisualStyleBackColor = true;
            // 
            // _productName
            // 
            resources.ApplyResources(this._productName, "_productName");
            tableLayoutPanel1.SetColumnSpan(this._productName, 2);
            this._productName.Name = "_productName";
            // 
            // _homePage
            // 
            resources.ApplyResources(this._homePage, "_homePage");
            tableLayoutPanel1.SetColumnSpan(this._homePage, 2);
            this._homePage.Name = "_homePage";
            this._homePage.TabStop = true;
            // 
            // _copyrightLabel
            // 
            resources.ApplyResources(this._copyrightLabel, "_copyrightLabel");
            tableLayoutPanel1.SetColumnSpan(this._copyrightLabel, 2);
            this._copyrightLabel.Name = "_copyrightLabel";
            // 
            // _oemLabel
            // 
            resources.ApplyResources(this._oemLabel, "_oemLabel");
            tableLayoutPanel1.SetColumnSpan(this._oemLabel, 2);
            this._oemLabel.Name = "_oemLabel";
            // 
            // _updateAvailableLbl
            // 
            resources.ApplyResources(this._updateAvailableLbl, "_updateAvailableLbl");
            this._updateAvailableLbl.ForeColor = System.Drawing.Color.Red;
            this._updateAvailableLbl.Name = "_updateAvailableLbl";
            // 
            // AboutDialog
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.SystemColors.Window;
            this.Controls.Add(tableLayoutPanel1);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "AboutDialog";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            _licenseInfoGroupBox.ResumeLayout(false);
            tableLayoutPanel2.ResumeLayout(false);
            tableLayoutPanel2.PerformLayout();
            tableLayoutPanel1.ResumeLayout(false);
            tableLayoutPanel1.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this._pictureBox)).EndInit();
            this.ResumeLayout(false);
        }
    }
}
