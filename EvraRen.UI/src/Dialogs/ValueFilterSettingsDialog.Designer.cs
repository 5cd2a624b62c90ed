namespace EvraRen.UI.Dialogs
{
    partial class ValueFilterSettingsDialog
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
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ValueFilterSettingsDialog));
            System.Windows.Forms.Label _nameLbl;
            System.Windows.Forms.Label _windowSizeLbl;
            this.tableLayoutPanel1 = new System.Windows.Forms.TableLayoutPanel();
            this._nameTxt = new System.Windows.Forms.TextBox();
            this._functionLbl = new System.Windows.Forms.Label();
            this._windowSizeNum = new EvraRen.UI.Controls.NumericUpDownEx();
            this._functionCmb = new System.Windows.Forms.ComboBox();
            this._cancelBtn = new System.Windows.Forms.Button();
            this._acceptBtn = new System.Windows.Forms.Button();
            this.tableLayoutPanel2 = new System.Windows.Forms.TableLayoutPanel();
            this._availableValuesLbl = new System.Windows.Forms.Label();
            this._selectedValuesLbl = new System.Windows.Forms.Label();
            this._selectBtn = new System.Windows.Forms.Button();
            this._deselectBtn = new System.Windows.Forms.Button();
            this._availableValuesList = new System.Windows.Forms.ListBox();
            this._selectedValuesList = new System.Windows.Forms.ListBox();
            this._removeAllBtn = new System.Windows.Forms.Button();
            this._addAllBtn = new System.Windows.Forms.Button();
            this._errorProvider = new System.Windows.Forms.ErrorProvider(this.components);
            _nameLbl = new System.Windows.Forms.Label();
            _windowSizeLbl = new System.Windows.Forms.Label();
            this.tableLayoutPanel1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this._windowSizeNum)).BeginInit();
            this.tableLayoutPanel2.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this._errorProvider)).BeginInit();
            this.SuspendLayout();
            // 
            // _nameLbl
            // 
            resources.ApplyResources(_nameLbl, "_nameLbl");
            _nameLbl.Name = "_nameLbl";
            // 
            // _windowSizeLbl
            // 
            resources.ApplyResources(_windowSizeLbl, "_windowSizeLbl");
            _windowSizeLbl.Name = "_windowSizeLbl";
            // 
            // tableLayoutPanel1
            // 
            resources.ApplyResources(this.tableLayoutPanel1, "tableLayoutPanel1");
            this.tableLayoutPanel1.Controls.Add(_windowSizeLbl, 0, 2);
            this.tableLayoutPanel1.Controls.Add(_nameLbl, 0, 0);
            this.tableLayoutPanel1.Controls.Add(this._nameTxt, 1, 0);
			this.tableLayoutPanel1.Controls.Add(this._functionLbl, 0, 1);
            this.tableLayoutPanel1.Controls.Add(this._windowSizeNum, 1, 2);
            this.tableLayoutPanel1.Controls.Add(this._functionCmb, 1, 1);
            this.tableLayoutPanel1.Controls.Add(this._cancelBtn, 2, 4);
            this.tableLayoutPanel1.Controls.Add(this._acceptBtn, 0, 4);
            this.tableLayoutPanel1.Controls.Add(this.tableLayoutPanel2, 0, 3);
            this.tableLayoutPanel1.Name = "tableLayoutPanel1";
            // 
            // _nameTxt
            // 
            resources.ApplyResources(this._nameTxt, "_nameTxt");
            this.tableLayoutPanel1.SetColumnSpan(this._nameTxt, 2);
            this._nameTxt.Name = "_nameTxt";
			// 
			// _functionLbl
			// 
			resources.ApplyResources(this._functionLbl, "_functionLbl");
			this._functionLbl.Name = "_functionLbl";
            // 
            // _windowSizeNum
            // 
            resources.ApplyResources(this._windowSizeNum, "_windowSizeNum");
            this.tableLayoutPanel1.SetColumnSpan(this._windowSizeNum, 2);
            this._windowSizeNum.DecimalPlaces = 6;
            this._windowSizeNum.IgnoreMouseWheelWhenNotFocused = true;
            this._windowSizeNum.Maximum = new decimal(new int[] {
            10000,
            0,
            0,
            0});
            this._windowSizeNum.Minimum = new decimal(new int[] {
            1,
            0,
            0,
            393216});
            this._windowSizeNum.Name = "_windowSizeNum";
            this._windowSizeNum.Value = new decimal(new int[] {
            2,
            0,
            0,
            0});
            // 
            // _functionCmb
            // 
            this.tableLayoutPanel1.SetColumnSpan(this._functionCmb, 2);
            this._functionCmb.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this._functionCmb.FormattingEnabled = true;
            resources.ApplyResources(this._functionCmb, "_functionCmb");
            this._functionCmb.Name = "_functionCmb";
            // 
            // _cancelBtn
            // 
            resources.ApplyResources(this._cancelBtn, "_cancelBtn");
            this._cancelBtn.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this._cancelBtn.Name = "_cancelBtn";
            this._cancelBtn.UseVisualStyleBackColor = true;
            // 
            // _acceptBtn
            // 
            resources.ApplyResources(this._acceptBtn, "_acceptBtn");
            this.tableLayoutPanel1.SetColumnSpan(this._acceptBtn, 2);
            this._acceptBtn.Name = "_acceptBtn";
            this._acceptBtn.UseVisualStyleBackColor = true;
            // 
            // tableLayoutPanel2
            // 
            resources.ApplyResources(this.tableLayoutPanel2, "tableLayoutPanel2");
            this.tableLayoutPanel1.SetColumnSpan(this.tableLayoutPanel2, 3);
            this.tableLayoutPanel2.Controls.Add(this._availableValuesLbl, 0, 0);
            this.tableLayoutPanel2.Controls.Add(this._selectedValuesLbl, 2, 0);
            this.tableLayoutPanel2.Controls.Add(this._selectBtn, 1, 1);
            this.tableLayoutPanel2.Controls.Add(this._deselectBtn, 1, 2);
            this.tableLayoutPanel2.Controls.Add(this._availableValuesList, 0, 1);
            this.tableLayoutPanel2.Controls.Add(this._selectedValuesList, 2, 1);
            this.tableLayoutPanel2.Controls.Add(this._removeAllBtn, 2, 3);
            this.tableLayoutPanel2.Controls.Add(this._addAllBtn, 0, 3);
            this.tableLayoutPanel2.Name = "tableLayoutPanel2";
            // 
            // _availableValuesLbl
            // 
            resources.ApplyResources(this._availableValuesLbl, "_availableValuesLbl");
            this._availableValuesLbl.Name = "_availableValuesLbl";
            // 
            // _selectedValuesLbl
            // 
            resources.ApplyResources(this._selectedValuesLbl, "_selectedValuesLbl");
            this._selectedValuesLbl.Name = "_selectedValuesLbl";
            // 
            // _selectBtn
            // 
            resources.ApplyResources(this._selectBtn, "_selectBtn");
            this._selectBtn.Name = "_selectBtn";
            this._selectBtn.UseVisualStyleBackColor = true;
            // 
            // _deselectBtn
            // 
            resources.ApplyResources(this._deselectBtn, "_deselectBtn");
            this._deselectBtn.Name = "_deselectBtn";
            this._deselectBtn.UseVisualStyleBackColor = true;
            // 
            // _availableValuesList
            // 
            resources.ApplyResources(this._availableValuesList, "_availableValuesList");
            this._availableValuesList.FormattingEnabled = true;
            this._availableValuesList.Name = "_availableValuesList";
            this.tableLayoutPanel2.SetRowSpan(this._availableValuesList, 2);
            this._availableValuesList.SelectionMode = System.Windows.Forms.SelectionMode.MultiSimple;
            this._availableValuesList.Sorted = true;
            // 
            // _selectedValuesList
            // 
            resources.ApplyResources(this._selectedValuesList, "_selectedValuesList");
            this._selectedValuesList.FormattingEnabled = true;
            this._selectedValuesList.Name = "_selectedValuesList";
            this.tableLayoutPanel2.SetRowSpan(this._selectedValuesList, 2);
            this._selectedValuesList.SelectionMode = System.Windows.Forms.SelectionMode.MultiSimple;
            this._selectedValuesList.Sorted = true;
            // 
            // _removeAllBtn
            // 
            resources.ApplyResources(this._removeAllBtn, "_removeAllBtn");
            this._removeAllBtn.Name = "_removeAllBtn";
            this._removeAllBtn.UseVisualStyleBackColor = true;
            // 
            // _addAllBtn
            // 
            resources.ApplyResources(this._addAllBtn, "_addAllBtn");
            this._addAllBtn.Name = "_addAllBtn";
            this._addAllBtn.UseVisualStyleBackColor = true;
            // 
            // _errorProvider
            // 
            this._errorProvider.BlinkStyle = System.Windows.Forms.ErrorBlinkStyle.AlwaysBlink;
            this._errorProvider.ContainerControl = this;
            // 
            // ValueFilterSettingsDialog
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this._cancelBtn;
            this.Controls.Add(this.tableLayoutPanel1);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.SizableToolWindow;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "ValueFilterSettingsDialog";
            this.tableLayoutPanel1.ResumeLayout(false);
            this.tableLayoutPanel1.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this._windowSizeNum)).EndInit();
            this.tableLayoutPanel2.ResumeLayout(false);
            this.tableLayoutPanel2.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this._errorProvider)).EndInit();
            this.ResumeLayout(false);

        }

        #endregion

        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel1;
        private System.Windows.Forms.TextBox _nameTxt;
        private Controls.NumericUpDownEx _windowSizeNum;
		private System.Windows.Forms.Label _functionLbl;
        private System.Windows.Forms.ComboBox _functionCmb;
        private System.Windows.Forms.Button _cancelBtn;
        private System.Windows.Forms.Button _acceptBtn;
        private System.Windows.Forms.ErrorProvider _errorProvider;
        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel2;
        private System.Windows.Forms.Label _availableValuesLbl;
        private System.Windows.Forms.Label _selectedValuesLbl;
        private System.Windows.Forms.Button _selectBtn;
        private System.Windows.Forms.Button _deselectBtn;
        private System.Windows.Forms.ListBox _availableValuesList;
        private System.Windows.Forms.ListBox _selectedValuesList;
        private System.Windows.Forms.Button _removeAllBtn;
        private System.Windows.Forms.Button _addAllBtn;
    }
}
