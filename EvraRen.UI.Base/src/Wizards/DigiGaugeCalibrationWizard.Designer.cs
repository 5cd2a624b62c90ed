namespace EvraRen.UI.Base.Wizards
{
    partial class DigiGaugeCalibrationWizard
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

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(DigiGaugeCalibrationWizard));
            this.wizardControl1 = new AeroWizard.WizardControl();
            this.wizardPage1 = new AeroWizard.WizardPage();
            this._tableLayoutPanel = new System.Windows.Forms.TableLayoutPanel();
            this.label3 = new System.Windows.Forms.Label();
            this._chnlNumLbl = new System.Windows.Forms.Label();
            this._channelNumber = new EvraRen.UI.Controls.NumericUpDownEx();
            this._valueLbl = new System.Windows.Forms.Label();
            this._analogCalibValue = new EvraRen.UI.Controls.AdjustableComboBox();
            this._sendCalibValue = new System.Windows.Forms.Button();
            ((System.ComponentModel.ISupportInitialize)(this.wizardControl1)).BeginInit();
            this.wizardPage1.SuspendLayout();
            this._tableLayoutPanel.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this._channelNumber)).BeginInit();
            this.SuspendLayout();
            // 
            // wizardControl1
            // 
            this.wizardControl1.BackColor = System.Drawing.Color.White;
            this.wizardControl1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.wizardControl1.Font = new System.Drawing.Font("Segoe UI", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.wizardControl1.Location = new System.Drawing.Point(0, 0);
            this.wizardControl1.Name = "wizardControl1";
            this.wizardControl1.Pages.Add(this.wizardPage1);
            this.wizardControl1.Size = new System.Drawing.Size(580, 410);
            this.wizardControl1.TabIndex = 0;
            this.wizardControl1.Title = "Analog output calibration";
            this.wizardControl1.TitleIcon = ((System.Drawing.Icon)(resources.GetObject("wizardControl1.TitleIcon")));
            // 
            // wizardPage1
            // 
            this.wizardPage1.Controls.Add(this._tableLayoutPanel);
            this.wizardPage1.Name = "wizardPage1";
            this.wizardPage1.Size = new System.Drawing.Size(533, 256);
            this.wizardPage1.TabIndex = 0;
            this.wizardPage1.Text = "DigiGauge calibration";
            // 
            // _tableLayoutPanel
            // 
            this._tableLayoutPanel.ColumnCount = 5;
            this._tableLayoutPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this._tableLayoutPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this._tableLayoutPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this._tableLayoutPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this._tableLayoutPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this._tableLayoutPanel.Controls.Add(this.label3, 0, 0);
            this._tableLayoutPanel.Controls.Add(this._chnlNumLbl, 0, 1);
            this._tableLayoutPanel.Controls.Add(this._channelNumber, 1, 1);
            this._tableLayoutPanel.Controls.Add(this._valueLbl, 2, 1);
            this._tableLayoutPanel.Controls.Add(this._analogCalibValue, 3, 1);
            this._tableLayoutPanel.Controls.Add(this._sendCalibValue, 4, 1);
            this._tableLayoutPanel.Dock = System.Windows.Forms.DockStyle.Fill;
            this._tableLayoutPanel.Location = new System.Drawing.Point(0, 0);
            this._tableLayoutPanel.Name = "_tableLayoutPanel";
            this._tableLayoutPanel.RowCount = 3;
            this._tableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 50F));
            this._tableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this._tableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 50F));
            this._tableLayoutPanel.Size = new System.Drawing.Size(533, 256);
            this._tableLayoutPanel.TabIndex = 1;
            // 
            // label3
            // 
            this.label3.Dock = System.Windows.Forms.DockStyle.Fill;
            this.label3.ImeMode = System.Windows.Forms.ImeMode.NoControl;
            this.label3.Location = new System.Drawing.Point(3, 0);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(527, 113);
            this.label3.TabIndex = 0;
            this.label3.Text = resources.GetString("label3.Text");
            this._tableLayoutPanel.SetColumnSpan(this.label3, 5);
            // 
            // _chnlNumLbl
            // 
            this._chnlNumLbl.Anchor = System.Windows.Forms.AnchorStyles.Left;
            this._chnlNumLbl.AutoSize = true;
            this._chnlNumLbl.ImeMode = System.Windows.Forms.ImeMode.NoControl;
            this._chnlNumLbl.Location = new System.Drawing.Point(3, 120);
            this._chnlNumLbl.Name = "_chnlNumLbl";
            this._chnlNumLbl.Size = new System.Drawing.Size(99, 15);
            this._chnlNumLbl.TabIndex = 1;
            this._chnlNumLbl.Text = "Channel number:";
            // 
            // _channelNumber
            // 
            this._channelNumber.IgnoreMouseWheelWhenNotFocused = false;
            this._channelNumber.Location = new System.Drawing.Point(108, 116);
            this._channelNumber.Maximum = new decimal(new int[] {
            3,
            0,
            0,
            0});
            this._channelNumber.Name = "_channelNumber";
            this._channelNumber.Size = new System.Drawing.Size(56, 23);
            this._channelNumber.TabIndex = 2;
            // 
            // _valueLbl
            // 
            this._valueLbl.Anchor = System.Windows.Forms.AnchorStyles.Left;
            this._valueLbl.AutoSize = true;
            this._valueLbl.ImeMode = System.Windows.Forms.ImeMode.NoControl;
            this._valueLbl.Location = new System.Drawing.Point(170, 120);
            this._valueLbl.Name = "_valueLbl";
            this._valueLbl.Size = new System.Drawing.Size(38, 15);
            this._valueLbl.TabIndex = 3;
            this._valueLbl.Text = "Value:";
            // 
            // _analogCalibValue
            // 
            this._analogCalibValue.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this._analogCalibValue.FormattingEnabled = true;
            this._analogCalibValue.IgnoreMouseWheelWhenNotFocused = false;
            this._analogCalibValue.Location = new System.Drawing.Point(214, 116);
            this._analogCalibValue.Name = "_analogCalibValue";
            this._analogCalibValue.Size = new System.Drawing.Size(121, 23);
            this._analogCalibValue.TabIndex = 4;
            // 
            // _sendCalibValue
            // 
            this._sendCalibValue.Anchor = System.Windows.Forms.AnchorStyles.Right;
            this._sendCalibValue.ImeMode = System.Windows.Forms.ImeMode.NoControl;
            this._sendCalibValue.Location = new System.Drawing.Point(428, 116);
            this._sendCalibValue.Margin = new System.Windows.Forms.Padding(3, 3, 30, 3);
            this._sendCalibValue.Name = "_sendCalibValue";
            this._sendCalibValue.Size = new System.Drawing.Size(75, 23);
            this._sendCalibValue.TabIndex = 5;
            this._sendCalibValue.Text = "Send Value";
            this._sendCalibValue.UseVisualStyleBackColor = true;
            // 
            // DigiGaugeCalibrationWizard
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(580, 410);
            this.Controls.Add(this.wizardControl1);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "DigiGaugeCalibrationWizard";
            this.ShowIcon = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "Analog output calibration wizard";
            ((System.ComponentModel.ISupportInitialize)(this.wizardControl1)).EndInit();
            this.wizardPage1.ResumeLayout(false);
            this._tableLayoutPanel.ResumeLayout(false);
            this._tableLayoutPanel.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this._channelNumber)).EndInit();
            this.ResumeLayout(false);

        }

        #endregion

        private AeroWizard.WizardControl wizardControl1;
        private AeroWizard.WizardPage wizardPage1;
        private System.Windows.Forms.TableLayoutPanel _tableLayoutPanel;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.Label _chnlNumLbl;
        private EvraRen.UI.Controls.NumericUpDownEx _channelNumber;
        private System.Windows.Forms.Label _valueLbl;
        private EvraRen.UI.Controls.AdjustableComboBox _analogCalibValue;
        private System.Windows.Forms.Button _sendCalibValue;
    }
}
