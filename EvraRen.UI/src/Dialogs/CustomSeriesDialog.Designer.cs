namespace EvraRen.UI.Dialogs
{
    partial class CustomSeriesDialog 
    {
        /// <summary>
        /// Erforderliche Designervariable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Verwendete Ressourcen bereinigen.
        /// </summary>
        /// <param name="disposing">True, wenn verwaltete Ressourcen gelöscht werden sollen; andernfalls False.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Vom Windows Form-Designer generierter Code

        /// <summary>
        /// Erforderliche Methode für die Designerunterstützung.
        /// Der Inhalt der Methode darf nicht mit dem Code-Editor geändert werden.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.Windows.Forms.TableLayoutPanel tableLayoutPanel1;
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(CustomSeriesDialog));
            System.Windows.Forms.Label _outputAsLbl;
            System.Windows.Forms.Label _designationLbl;
            System.Windows.Forms.Label _unitLbl;
            System.Windows.Forms.Label _graphDataLbl;
            System.Windows.Forms.Label _expressionLbl;
            System.Windows.Forms.Label _nameLbl;
            System.Windows.Forms.Label _variablesLbl;
            this._variableList = new System.Windows.Forms.ListBox();
            this.tableLayoutPanel2 = new System.Windows.Forms.TableLayoutPanel();
            this._validCheckMark = new System.Windows.Forms.PictureBox();
            this._validateAndSaveBtn = new System.Windows.Forms.Button();
            this._graphDataList = new System.Windows.Forms.ListBox();
            this._expressionTxt = new System.Windows.Forms.TextBox();
            this._nameTxt = new System.Windows.Forms.TextBox();
            this._unitCmb = new EvraRen.UI.Controls.AdjustableComboBox();
            this._isReferenceBtn = new System.Windows.Forms.RadioButton();
            this._categoryLbl = new System.Windows.Forms.Label();
            this._categoryCmb = new EvraRen.UI.Controls.AdjustableComboBox();
            this._isDeformedBtn = new System.Windows.Forms.RadioButton();
            this._isPreviousBtn = new System.Windows.Forms.RadioButton();
            this._initValueLbl = new System.Windows.Forms.Label();
            this._initValueNum = new System.Windows.Forms.NumericUpDown();
            this.flowLayoutPanel1 = new System.Windows.Forms.FlowLayoutPanel();
            this._graphDataSeriesBtn = new System.Windows.Forms.RadioButton();
            this._variableBtn = new System.Windows.Forms.RadioButton();
            this._importBtn = new System.Windows.Forms.Button();
            this._deleteBtn = new System.Windows.Forms.Button();
            this._createBtn = new System.Windows.Forms.Button();
            this._activeSeriesList = new System.Windows.Forms.CheckedListBox();
            this._closeBtn = new System.Windows.Forms.Button();
            this._activeSeriesGrp = new System.Windows.Forms.GroupBox();
            this._openFileDialog = new System.Windows.Forms.OpenFileDialog();
            this._errorProvider = new System.Windows.Forms.ErrorProvider(this.components);
            this._calculatorPanel = new EvraRen.UI.Panels.SeriesCalculatorPanel();
            tableLayoutPanel1 = new System.Windows.Forms.TableLayoutPanel();
            _outputAsLbl = new System.Windows.Forms.Label();
            _designationLbl = new System.Windows.Forms.Label();
            _unitLbl = new System.Windows.Forms.Label();
            _graphDataLbl = new System.Windows.Forms.Label();
            _expressionLbl = new System.Windows.Forms.Label();
            _nameLbl = new System.Windows.Forms.Label();
            _variablesLbl = new System.Windows.Forms.Label();
            tableLayoutPanel1.SuspendLayout();
            this.tableLayoutPanel2.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this._validCheckMark)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this._initValueNum)).BeginInit();
            this.flowLayoutPanel1.SuspendLayout();
            this._activeSeriesGrp.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this._errorProvider)).BeginInit();
            this.SuspendLayout();
            // 
            // tableLayoutPanel1
            // 
            resources.ApplyResources(tableLayoutPanel1, "tableLayoutPanel1");
            tableLayoutPanel1.Controls.Add(_outputAsLbl, 2, 7);
            tableLayoutPanel1.Controls.Add(this._variableList, 4, 2);
            tableLayoutPanel1.Controls.Add(this.tableLayoutPanel2, 3, 9);
            tableLayoutPanel1.Controls.Add(_designationLbl, 0, 1);
            tableLayoutPanel1.Controls.Add(this._graphDataList, 1, 2);
            tableLayoutPanel1.Controls.Add(this._expressionTxt, 1, 7);
            tableLayoutPanel1.Controls.Add(this._nameTxt, 1, 0);
            tableLayoutPanel1.Controls.Add(_unitLbl, 0, 9);
            tableLayoutPanel1.Controls.Add(this._unitCmb, 1, 9);
            tableLayoutPanel1.Controls.Add(_graphDataLbl, 1, 1);
            tableLayoutPanel1.Controls.Add(_expressionLbl, 0, 7);
            tableLayoutPanel1.Controls.Add(_nameLbl, 0, 0);
            tableLayoutPanel1.Controls.Add(this._isReferenceBtn, 0, 2);
            tableLayoutPanel1.Controls.Add(this._categoryLbl, 0, 10);
            tableLayoutPanel1.Controls.Add(this._categoryCmb, 1, 10);
            tableLayoutPanel1.Controls.Add(this._isDeformedBtn, 0, 3);
            tableLayoutPanel1.Controls.Add(this._isPreviousBtn, 0, 4);
            tableLayoutPanel1.Controls.Add(this._initValueLbl, 0, 5);
            tableLayoutPanel1.Controls.Add(this._initValueNum, 0, 6);
            tableLayoutPanel1.Controls.Add(_variablesLbl, 3, 1);
            tableLayoutPanel1.Controls.Add(this.flowLayoutPanel1, 1, 8);
            tableLayoutPanel1.Name = "tableLayoutPanel1";
            // 
            // _outputAsLbl
            // 
            resources.ApplyResources(_outputAsLbl, "_outputAsLbl");
            _outputAsLbl.Name = "_outputAsLbl";
            // 
            // _variableList
            // 
            resources.ApplyResources(this._variableList, "_variableList");
            this._variableList.FormattingEnabled = true;
            this._variableList.Name = "_variableList";
            tableLayoutPanel1.SetRowSpan(this._variableList, 5);
            // 
            // tableLayoutPanel2
            // 
            resources.ApplyResources(this.tableLayoutPanel2, "tableLayoutPanel2");
            this.tableLayoutPanel2.Controls.Add(this._validCheckMark, 0, 0);
            this.tableLayoutPanel2.Controls.Add(this._validateAndSaveBtn, 1, 0);
            this.tableLayoutPanel2.Name = "tableLayoutPanel2";
            tableLayoutPanel1.SetRowSpan(this.tableLayoutPanel2, 2);
            // 
            // _validCheckMark
            // 
            resources.ApplyResources(this._validCheckMark, "_validCheckMark");
            this._validCheckMark.Name = "_validCheckMark";
            this._validCheckMark.TabStop = false;
            // 
            // _validateAndSaveBtn
            // 
            resources.ApplyResources(this._validateAndSaveBtn, "_validateAndSaveBtn");
            this._validateAndSaveBtn.Name = "_validateAndSaveBtn";
            this._validateAndSaveBtn.UseVisualStyleBackColor = true;
            // 
            // _designationLbl
            // 
            resources.ApplyResources(_designationLbl, "_designationLbl");
            _designationLbl.Name = "_designationLbl";
            // 
            // _graphDataList
            // 
            resources.ApplyResources(this._graphDataList, "_graphDataList");
            this._graphDataList.FormattingEnabled = true;
            this._graphDataList.Name = "_graphDataList";
            tableLayoutPanel1.SetRowSpan(this._graphDataList, 5);
            // 
            // _expressionTxt
            // 
            tableLayoutPanel1.SetColumnSpan(this._expressionTxt, 3);
            resources.ApplyResources(this._expressionTxt, "_expressionTxt");
            this._expressionTxt.Name = "_expressionTxt";
            // 
            // _nameTxt
            // 
            resources.ApplyResources(this._nameTxt, "_nameTxt");
            tableLayoutPanel1.SetColumnSpan(this._nameTxt, 3);
            this._nameTxt.Name = "_nameTxt";
            // 
            // _unitLbl
            // 
            resources.ApplyResources(_unitLbl, "_unitLbl");
            _unitLbl.Name = "_unitLbl";
            // 
            // _unitCmb
            // 
            resources.ApplyResources(this._unitCmb, "_unitCmb");
            this._unitCmb.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this._unitCmb.FormattingEnabled = true;
            this._unitCmb.IgnoreMouseWheelWhenNotFocused = false;
            this._unitCmb.Name = "_unitCmb";
            // 
            // _graphDataLbl
            // 
            resources.ApplyResources(_graphDataLbl, "_graphDataLbl");
            _graphDataLbl.Name = "_graphDataLbl";
            // 
            // _expressionLbl
            // 
            resources.ApplyResources(_expressionLbl, "_expressionLbl");
            _expressionLbl.Name = "_expressionLbl";
            // 
            // _nameLbl
            // 
            resources.ApplyResources(_nameLbl, "_nameLbl");
            _nameLbl.Name = "_nameLbl";
            // 
            // _isReferenceBtn
            // 
            resources.ApplyResources(this._isReferenceBtn, "_isReferenceBtn");
            this._isReferenceBtn.Name = "_isReferenceBtn";
            this._isReferenceBtn.UseVisualStyleBackColor = true;
            // 
            // _categoryLbl
            // 
            resources.ApplyResources(this._categoryLbl, "_categoryLbl");
            this._categoryLbl.Name = "_categoryLbl";
            // 
            // _categoryCmb
            // 
            resources.ApplyResources(this._categoryCmb, "_categoryCmb");
            this._categoryCmb.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this._categoryCmb.FormattingEnabled = true;
            this._categoryCmb.IgnoreMouseWheelWhenNotFocused = false;
            this._categoryCmb.Name = "_categoryCmb";
            // 
            // _isDeformedBtn
            // 
            resources.ApplyResources(this._isDeformedBtn, "_isDeformedBtn");
            this._isDeformedBtn.Checked = true;
            this._isDeformedBtn.Name = "_isDeformedBtn";
            this._isDeformedBtn.TabStop = true;
            this._isDeformedBtn.UseVisualStyleBackColor = true;
            // 
            // _isPreviousBtn
            // 
            resources.ApplyResources(this._isPreviousBtn, "_isPreviousBtn");
            this._isPreviousBtn.Name = "_isPreviousBtn";
            this._isPreviousBtn.UseMnemonic = false;
            this._isPreviousBtn.UseVisualStyleBackColor = true;
            // 
            // _initValueLbl
            // 
            resources.ApplyResources(this._initValueLbl, "_initValueLbl");
            this._initValueLbl.Name = "_initValueLbl";
            // 
            // _initValueNum
            // 
            resources.ApplyResources(this._initValueNum, "_initValueNum");
            this._initValueNum.DecimalPlaces = 3;
            this._initValueNum.Maximum = new decimal(new int[] { 10000, 0, 0, 0});
            this._initValueNum.Minimum = new decimal(new int[] { 10000, 0, 0, -2147483648});
            this._initValueNum.Name = "_initValueNum";
            // 
            // _variablesLbl
            // 
            resources.ApplyResources(_variablesLbl, "_variablesLbl");
            _variablesLbl.Name = "_variablesLbl";
            // 
            // flowLayoutPanel1
            // 
            resources.ApplyResources(this.flowLayoutPanel1, "flowLayoutPanel1");
            tableLayoutPanel1.SetColumnSpan(this.flowLayoutPanel1, 3);
            this.flowLayoutPanel1.Controls.Add(this._graphDataSeriesBtn);
            this.flowLayoutPanel1.Controls.Add(this._variableBtn);
            this.flowLayoutPanel1.Name = "flowLayoutPanel1";
            // 
            // _graphDataSeriesBtn
            // 
            resources.ApplyResources(this._graphDataSeriesBtn, "_graphDataSeriesBtn");
            this._graphDataSeriesBtn.Checked = true;
            this._graphDataSeriesBtn.Name = "_graphDataSeriesBtn";
            this._graphDataSeriesBtn.TabStop = true;
            this._graphDataSeriesBtn.UseVisualStyleBackColor = true;
            // 
            // _variableBtn
            // 
            resources.ApplyResources(this._variableBtn, "_variableBtn");
            this._variableBtn.Name = "_variableBtn";
            this._variableBtn.UseVisualStyleBackColor = true;
            // 
            // _importBtn
            // 
            resources.ApplyResources(this._importBtn, "_importBtn");
            this._importBtn.Name = "_importBtn";
            this._importBtn.UseVisualStyleBackColor = true;
            // 
            // _deleteBtn
            // 
            resources.ApplyResources(this._deleteBtn, "_deleteBtn");
            this._deleteBtn.Name = "_deleteBtn";
            this._deleteBtn.UseVisualStyleBackColor = true;
            // 
            // _createBtn
            // 
            resources.ApplyResources(this._createBtn, "_createBtn");
            this._createBtn.Name = "_createBtn";
            this._createBtn.UseVisualStyleBackColor = true;
            // 
            // _activeSeriesList
            // 
            resources.ApplyResources(this._activeSeriesList, "_activeSeriesList");
            this._activeSeriesList.FormattingEnabled = true;
            this._activeSeriesList.Name = "_activeSeriesList";
            // 
            // _closeBtn
            // 
            resources.ApplyResources(this._closeBtn, "_closeBtn");
            this._closeBtn.DialogResult = System.Windows.Forms.DialogResult.OK;
            this._closeBtn.Name = "_closeBtn";
            this._closeBtn.UseVisualStyleBackColor = true;
            // 
            // _activeSeriesGrp
            // 
            resources.ApplyResources(this._activeSeriesGrp, "_activeSeriesGrp");
            this._activeSeriesGrp.Controls.Add(this._activeSeriesList);
            this._activeSeriesGrp.Name = "_activeSeriesGrp";
            this._activeSeriesGrp.TabStop = false;
            // 
            // _errorProvider
            // 
            this._errorProvider.BlinkStyle = System.Windows.Forms.ErrorBlinkStyle.AlwaysBlink;
            this._errorProvider.ContainerControl = this;
            // 
            // _calculatorPanel
            // 
            resources.ApplyResources(this._calculatorPanel, "_calculatorPanel");
            this._calculatorPanel.Name = "_calculatorPanel";
            // 
            // CustomSeriesDialog
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this._calculatorPanel);
            this.Controls.Add(this._activeSeriesGrp);
            this.Controls.Add(tableLayoutPanel1);
            this.Controls.Add(this._importBtn);
            this.Controls.Add(this._deleteBtn);
            this.Controls.Add(this._createBtn);
            this.Controls.Add(this._closeBtn);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.SizableToolWindow;
            this.KeyPreview = true;
            this.MinimizeBox = false;
            this.Name = "CustomSeriesDialog";
            tableLayoutPanel1.ResumeLayout(false);
            tableLayoutPanel1.PerformLayout();
            this.tableLayoutPanel2.ResumeLayout(false);
            this.tableLayoutPanel2.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this._validCheckMark)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this._initValueNum)).EndInit();
            this.flowLayoutPanel1.ResumeLayout(false);
            this.flowLayoutPanel1.PerformLayout();
            this._activeSeriesGrp.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this._errorProvider)).EndInit();
            this.ResumeLayout(false);

        }

        #endregion

        private System.Windows.Forms.Button _importBtn;
        private System.Windows.Forms.Button _deleteBtn;
        private System.Windows.Forms.Button _createBtn;
        private System.Windows.Forms.CheckedListBox _activeSeriesList;
        private System.Windows.Forms.ListBox _graphDataList;
        private System.Windows.Forms.TextBox _expressionTxt;
        private System.Windows.Forms.TextBox _nameTxt;
        private EvraRen.UI.Controls.AdjustableComboBox _unitCmb;
        private System.Windows.Forms.Button _closeBtn;
        private System.Windows.Forms.GroupBox _activeSeriesGrp;
        private System.Windows.Forms.OpenFileDialog _openFileDialog;
        private EvraRen.UI.Panels.SeriesCalculatorPanel _calculatorPanel;
        private System.Windows.Forms.RadioButton _isDeformedBtn;
        private System.Windows.Forms.RadioButton _isReferenceBtn;
        private System.Windows.Forms.Button _validateAndSaveBtn;
        private System.Windows.Forms.ErrorProvider _errorProvider;
        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel2;
        private System.Windows.Forms.PictureBox _validCheckMark;
        private System.Windows.Forms.Label _categoryLbl;
        private EvraRen.UI.Controls.AdjustableComboBox _categoryCmb;
        private System.Windows.Forms.RadioButton _isPreviousBtn;
        private System.Windows.Forms.Label _initValueLbl;
        private System.Windows.Forms.NumericUpDown _initValueNum;
        private System.Windows.Forms.ListBox _variableList;
        private System.Windows.Forms.FlowLayoutPanel flowLayoutPanel1;
        private System.Windows.Forms.RadioButton _graphDataSeriesBtn;
        private System.Windows.Forms.RadioButton _variableBtn;
    }
}
