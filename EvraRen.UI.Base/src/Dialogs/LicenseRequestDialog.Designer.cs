namespace EvraRen.UI.Base.Dialogs
{
	partial class LicenseRequestDialog
	{
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components = null;

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		/// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		#region Windows Form Designer generated code

		[System.CodeDom.Compiler.GeneratedCode("WinFormsDesigner", "1.0.0.0")]
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(LicenseRequestDialog));
			this._customerName = new System.Windows.Forms.TextBox();
			this._licenseDesignation = new EvraRen.UI.Controls.AdjustableComboBox();
			this._companyName = new System.Windows.Forms.TextBox();
			this._mail = new System.Windows.Forms.TextBox();
			this._agreeCheckBox = new System.Windows.Forms.CheckBox();
			this._requestByMail = new System.Windows.Forms.Button();
			this._requestToFile = new System.Windows.Forms.Button();
			this._notes = new System.Windows.Forms.TextBox();
			this._trialLabel = new System.Windows.Forms.Label();
			this._contactEmail = new System.Windows.Forms.TextBox();
			this._phoneCode = new System.Windows.Forms.TextBox();
			this._phoneNumber = new System.Windows.Forms.TextBox();
			this._projectIdLbl = new System.Windows.Forms.Label();
			this._projectId = new System.Windows.Forms.TextBox();
			this._errorProvider = new System.Windows.Forms.ErrorProvider(this.components);
			this._saveFileDialog = new System.Windows.Forms.SaveFileDialog();
			System.Windows.Forms.TableLayoutPanel tableLayoutPanel1 = new System.Windows.Forms.TableLayoutPanel();
			System.Windows.Forms.Label label1 = new System.Windows.Forms.Label();
			System.Windows.Forms.Label label2 = new System.Windows.Forms.Label();
			System.Windows.Forms.Label label3 = new System.Windows.Forms.Label();
			System.Windows.Forms.Label label7 = new System.Windows.Forms.Label();
			System.Windows.Forms.Label label5 = new System.Windows.Forms.Label();
			System.Windows.Forms.Label label6 = new System.Windows.Forms.Label();
			System.Windows.Forms.FlowLayoutPanel flowLayoutPanel1 = new System.Windows.Forms.FlowLayoutPanel();
			System.Windows.Forms.Label label8 = new System.Windows.Forms.Label();
			System.Windows.Forms.Label label9 = new System.Windows.Forms.Label();
			System.Windows.Forms.FlowLayoutPanel flowLayoutPanel2 = new System.Windows.Forms.FlowLayoutPanel();
			tableLayoutPanel1.SuspendLayout();
			flowLayoutPanel1.SuspendLayout();
			flowLayoutPanel2.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this._errorProvider)).BeginInit();
			this.SuspendLayout();
			// 
			// tableLayoutPanel1
			// 
			resources.ApplyResources(tableLayoutPanel1, "tableLayoutPanel1");
			tableLayoutPanel1.Controls.Add(label1, 1, 0);
			tableLayoutPanel1.Controls.Add(label2, 1, 1);
			tableLayoutPanel1.Controls.Add(this._customerName, 2, 1);
			tableLayoutPanel1.Controls.Add(label3, 1, 2);
			tableLayoutPanel1.Controls.Add(label7, 1, 5);
			tableLayoutPanel1.Controls.Add(this._licenseDesignation, 2, 5);
			tableLayoutPanel1.Controls.Add(label5, 1, 3);
			tableLayoutPanel1.Controls.Add(label6, 1, 4);
			tableLayoutPanel1.Controls.Add(this._companyName, 2, 2);
			tableLayoutPanel1.Controls.Add(this._mail, 2, 4);
			tableLayoutPanel1.Controls.Add(this._agreeCheckBox, 1, 9);
			tableLayoutPanel1.Controls.Add(flowLayoutPanel1, 1, 11);
			tableLayoutPanel1.Controls.Add(this._notes, 2, 8);
			tableLayoutPanel1.Controls.Add(label8, 1, 8);
			tableLayoutPanel1.Controls.Add(label9, 1, 10);
			tableLayoutPanel1.Controls.Add(this._trialLabel, 2, 6);
			tableLayoutPanel1.Controls.Add(this._contactEmail, 2, 10);
			tableLayoutPanel1.Controls.Add(flowLayoutPanel2, 2, 3);
			tableLayoutPanel1.Controls.Add(this._projectIdLbl, 1, 7);
			tableLayoutPanel1.Controls.Add(this._projectId, 2, 7);
			tableLayoutPanel1.Name = "tableLayoutPanel1";
			// 
			// label1
			// 
			resources.ApplyResources(label1, "label1");
			tableLayoutPanel1.SetColumnSpan(label1, 2);
			label1.Name = "label1";
			// 
			// label2
			// 
			resources.ApplyResources(label2, "label2");
			label2.Name = "label2";
			// 
			// _customerName
			// 
			resources.ApplyResources(this._customerName, "_customerName");
			this._customerName.Name = "_customerName";
			// 
			// label3
			// 
			resources.ApplyResources(label3, "label3");
			label3.Name = "label3";
			// 
			// label7
			// 
			resources.ApplyResources(label7, "label7");
			label7.Name = "label7";
			// 
			// _licenseDesignation
			// 
			resources.ApplyResources(this._licenseDesignation, "_licenseDesignation");
			this._licenseDesignation.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this._licenseDesignation.FormattingEnabled = true;
			this._licenseDesignation.IgnoreMouseWheelWhenNotFocused = false;
			this._licenseDesignation.Name = "_licenseDesignation";
			// 
			// label5
			// 
			resources.ApplyResources(label5, "label5");
			label5.Name = "label5";
			// 
			// label6
			// 
			resources.ApplyResources(label6, "label6");
			label6.Name = "label6";
			// 
			// _companyName
			// 
			resources.ApplyResources(this._companyName, "_companyName");
			this._companyName.Name = "_companyName";
			// 
			// _mail
			// 
			resources.ApplyResources(this._mail, "_mail");
			this._mail.Name = "_mail";
			// 
			// _agreeCheckBox
			// 
			tableLayoutPanel1.SetColumnSpan(this._agreeCheckBox, 2);
			resources.ApplyResources(this._agreeCheckBox, "_agreeCheckBox");
			this._agreeCheckBox.Name = "_agreeCheckBox";
			this._agreeCheckBox.UseVisualStyleBackColor = true;
			// 
			// flowLayoutPanel1
			// 
			resources.ApplyResources(flowLayoutPanel1, "flowLayoutPanel1");
			tableLayoutPanel1.SetColumnSpan(flowLayoutPanel1, 2);
			flowLayoutPanel1.Controls.Add(this._requestByMail);
			flowLayoutPanel1.Controls.Add(this._requestToFile);
			flowLayoutPanel1.Name = "flowLayoutPanel1";
			// 
			// _requestByMail
			// 
			resources.ApplyResources(this._requestByMail, "_requestByMail");
			this._requestByMail.Name = "_requestByMail";
			this._requestByMail.UseVisualStyleBackColor = true;
			// 
			// _requestToFile
			// 
			resources.ApplyResources(this._requestToFile, "_requestToFile");
			this._requestToFile.Name = "_requestToFile";
			this._requestToFile.UseVisualStyleBackColor = true;
			// 
			// _notes
			// 
			resources.ApplyResources(this._notes, "_notes");
			this._notes.Name = "_notes";
			// 
			// label8
			// 
			resources.ApplyResources(label8, "label8");
			label8.Name = "label8";
			// 
			// label9
			// 
			resources.ApplyResources(label9, "label9");
			label9.Name = "label9";
			// 
			// _trialLabel
			// 
			resources.ApplyResources(this._trialLabel, "_trialLabel");
			this._trialLabel.ForeColor = System.Drawing.Color.DarkGreen;
			this._trialLabel.Name = "_trialLabel";
			// 
			// _contactEmail
			// 
			resources.ApplyResources(this._contactEmail, "_contactEmail");
			this._contactEmail.Name = "_contactEmail";
			this._contactEmail.ReadOnly = true;
			// 
			// flowLayoutPanel2
			// 
			resources.ApplyResources(flowLayoutPanel2, "flowLayoutPanel2");
			flowLayoutPanel2.Controls.Add(this._phoneCode);
			flowLayoutPanel2.Controls.Add(this._phoneNumber);
			flowLayoutPanel2.Name = "flowLayoutPanel2";
			// 
			// _phoneCode
			// 
			resources.ApplyResources(this._phoneCode, "_phoneCode");
			this._phoneCode.Name = "_phoneCode";
			// 
			// _phoneNumber
			// 
			resources.ApplyResources(this._phoneNumber, "_phoneNumber");
			this._phoneNumber.Name = "_phoneNumber";
			// 
			// _projectIdLbl
			// 
			resources.ApplyResources(this._projectIdLbl, "_projectIdLbl");
			this._projectIdLbl.Name = "_projectIdLbl";
			// 
			// _projectId
			// 
			resources.ApplyResources(this._projectId, "_projectId");
			this._projectId.Name = "_projectId";
			// 
			// _errorProvider
			// 
			this._errorProvider.BlinkStyle = System.Windows.Forms.ErrorBlinkStyle.NeverBlink;
			this._errorProvider.ContainerControl = this;
			// 
			// LicenseRequestDialog
			// 
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Controls.Add(tableLayoutPanel1);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "LicenseRequestDialog";
			tableLayoutPanel1.ResumeLayout(false);
			tableLayoutPanel1.PerformLayout();
			flowLayoutPanel1.ResumeLayout(false);
			flowLayoutPanel1.PerformLayout();
			flowLayoutPanel2.ResumeLayout(false);
			flowLayoutPanel2.PerformLayout();
			((System.ComponentModel.ISupportInitialize)(this._errorProvider)).EndInit();
			this.ResumeLayout(false);
			this.PerformLayout();
		}

		#endregion

		private System.Windows.Forms.TextBox _customerName;
		private System.Windows.Forms.TextBox _companyName;
		private System.Windows.Forms.TextBox _phoneNumber;
		private System.Windows.Forms.TextBox _mail;
		private EvraRen.UI.Controls.AdjustableComboBox _licenseDesignation;
		private System.Windows.Forms.CheckBox _agreeCheckBox;
		private System.Windows.Forms.ErrorProvider _errorProvider;
		private System.Windows.Forms.SaveFileDialog _saveFileDialog;
		private System.Windows.Forms.Button _requestByMail;
		private System.Windows.Forms.Button _requestToFile;
		private System.Windows.Forms.TextBox _notes;
		private System.Windows.Forms.Label _trialLabel;
		private System.Windows.Forms.TextBox _contactEmail;
		private System.Windows.Forms.TextBox _phoneCode;
		private System.Windows.Forms.Label _projectIdLbl;
		private System.Windows.Forms.TextBox _projectId;
	}
}
