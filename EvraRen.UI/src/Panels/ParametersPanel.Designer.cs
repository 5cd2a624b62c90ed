namespace EvraRen.UI.Panels {
  partial class ParametersPanel {
    private System.ComponentModel.IContainer components = null;

    protected override void Dispose(bool disposing) {
      if (disposing && (components != null)) {
        components.Dispose();
      }
      base.Dispose(disposing);
    }

    #region Component Designer generated code

    private void InitializeComponent() {
      this.components = new System.ComponentModel.Container();
      System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ParametersPanel));
      this._incrementCorrelationLbl = new System.Windows.Forms.Label();
      this._vectorMultiplierLbl = new System.Windows.Forms.Label();
      this.tableLayoutPanel6 = new System.Windows.Forms.TableLayoutPanel();
      this._vectorDensity = new EvraRen.UI.Controls.NumericUpDownEx();
      this._vectorDensityLbl = new System.Windows.Forms.Label();
      this._transformTypeWidthLbl = new System.Windows.Forms.Label();
      this._correlSpeedWidthLbl = new System.Windows.Forms.Label();
      this._singleCorrelationSpeed = new EvraRen.UI.Controls.AdjustableComboBox();
      this._correlSpeedInTimeLbl = new System.Windows.Forms.Label();
      this._correlationSpeedLbl = new System.Windows.Forms.Label();
      this.label2 = new System.Windows.Forms.Label();
      this._widthTemplateSize = new EvraRen.UI.Controls.NumericPairUpDown();
      this._templatSizeWidthLbl = new System.Windows.Forms.Label();
      this._LRTemplateSize = new EvraRen.UI.Controls.NumericPairUpDown();
      this._templateSizeLRLbl = new System.Windows.Forms.Label();
      this._singleTemplateSize = new EvraRen.UI.Controls.NumericPairUpDown();
      this._templateSizeInTimeLbl = new System.Windows.Forms.Label();
      this._templateSizeLbl = new System.Windows.Forms.Label();
      this._vectorMultiplier = new EvraRen.UI.Controls.NumericUpDownEx();
      this._correlationFrameInterval = new EvraRen.UI.Controls.NumericUpDownEx();
      this.label1 = new System.Windows.Forms.Label();
      this._correlSpeedLRLbl = new System.Windows.Forms.Label();
      this._LRCorrelationSpeed = new EvraRen.UI.Controls.AdjustableComboBox();
      this._widthCorrelationSpeed = new EvraRen.UI.Controls.AdjustableComboBox();
      this.label3 = new System.Windows.Forms.Label();
      this._transformTypeInTimeLbl = new System.Windows.Forms.Label();
      this._transformationTypeLbl = new System.Windows.Forms.Label();
      this._singleTransformType = new EvraRen.UI.Controls.AdjustableComboBox();
      this._transformTypeLRLbl = new System.Windows.Forms.Label();
      this._LRTransformType = new EvraRen.UI.Controls.AdjustableComboBox();
      this._widthTransformType = new EvraRen.UI.Controls.AdjustableComboBox();
      this._autoTemplateSize = new System.Windows.Forms.Button();
      this._autoTemplateSizeStereo = new System.Windows.Forms.Button();
      this._toolTip = new System.Windows.Forms.ToolTip(this.components);
      this.tableLayoutPanel6.SuspendLayout();
      ((System.ComponentModel.ISupportInitialize)(this._vectorDensity)).BeginInit();
      ((System.ComponentModel.ISupportInitialize)(this._widthTemplateSize)).BeginInit();
      ((System.ComponentModel.ISupportInitialize)(this._LRTemplateSize)).BeginInit();
      ((System.ComponentModel.ISupportInitialize)(this._singleTemplateSize)).BeginInit();
      ((System.ComponentModel.ISupportInitialize)(this._vectorMultiplier)).BeginInit();
      ((System.ComponentModel.ISupportInitialize)(this._correlationFrameInterval)).BeginInit();
      this.SuspendLayout();
      // 
      // _incrementCorrelationLbl
      // 
      resources.ApplyResources(this._incrementCorrelationLbl, "_incrementCorrelationLbl");
      this.tableLayoutPanel6.SetColumnSpan(this._incrementCorrelationLbl, 2);
      this._incrementCorrelationLbl.Name = "_incrementCorrelationLbl";
      // 
      // _vectorMultiplierLbl
      // 
      resources.ApplyResources(this._vectorMultiplierLbl, "_vectorMultiplierLbl");
      this.tableLayoutPanel6.SetColumnSpan(this._vectorMultiplierLbl, 2);
      this._vectorMultiplierLbl.Name = "_vectorMultiplierLbl";
      // 
      // tableLayoutPanel6
      // 
      resources.ApplyResources(this.tableLayoutPanel6, "tableLayoutPanel6");
      this.tableLayoutPanel6.Controls.Add(this._vectorDensity, 2, 1);
      this.tableLayoutPanel6.Controls.Add(this._vectorDensityLbl, 0, 1);
      this.tableLayoutPanel6.Controls.Add(this._transformTypeWidthLbl, 0, 17);
      this.tableLayoutPanel6.Controls.Add(this._correlSpeedWidthLbl, 0, 12);
      this.tableLayoutPanel6.Controls.Add(this._singleCorrelationSpeed, 1, 10);
      this.tableLayoutPanel6.Controls.Add(this._correlSpeedInTimeLbl, 0, 10);
      this.tableLayoutPanel6.Controls.Add(this._correlationSpeedLbl, 0, 9);
      this.tableLayoutPanel6.Controls.Add(this.label2, 0, 8);
      this.tableLayoutPanel6.Controls.Add(this._widthTemplateSize, 1, 7);
      this.tableLayoutPanel6.Controls.Add(this._templatSizeWidthLbl, 0, 7);
      this.tableLayoutPanel6.Controls.Add(this._LRTemplateSize, 1, 6);
      this.tableLayoutPanel6.Controls.Add(this._templateSizeLRLbl, 0, 6);
      this.tableLayoutPanel6.Controls.Add(this._singleTemplateSize, 1, 5);
      this.tableLayoutPanel6.Controls.Add(this._templateSizeInTimeLbl, 0, 5);
      this.tableLayoutPanel6.Controls.Add(this._templateSizeLbl, 0, 4);
      this.tableLayoutPanel6.Controls.Add(this._vectorMultiplier, 2, 2);
      this.tableLayoutPanel6.Controls.Add(this._incrementCorrelationLbl, 0, 0);
      this.tableLayoutPanel6.Controls.Add(this._vectorMultiplierLbl, 0, 2);
      this.tableLayoutPanel6.Controls.Add(this._correlationFrameInterval, 2, 0);
      this.tableLayoutPanel6.Controls.Add(this.label1, 0, 3);
      this.tableLayoutPanel6.Controls.Add(this._correlSpeedLRLbl, 0, 11);
      this.tableLayoutPanel6.Controls.Add(this._LRCorrelationSpeed, 1, 11);
      this.tableLayoutPanel6.Controls.Add(this._widthCorrelationSpeed, 1, 12);
      this.tableLayoutPanel6.Controls.Add(this.label3, 0, 13);
      this.tableLayoutPanel6.Controls.Add(this._transformTypeInTimeLbl, 0, 15);
      this.tableLayoutPanel6.Controls.Add(this._transformationTypeLbl, 0, 14);
      this.tableLayoutPanel6.Controls.Add(this._singleTransformType, 1, 15);
      this.tableLayoutPanel6.Controls.Add(this._transformTypeLRLbl, 0, 16);
      this.tableLayoutPanel6.Controls.Add(this._LRTransformType, 1, 16);
      this.tableLayoutPanel6.Controls.Add(this._widthTransformType, 1, 17);
      this.tableLayoutPanel6.Controls.Add(this._autoTemplateSize, 3, 5);
      this.tableLayoutPanel6.Controls.Add(this._autoTemplateSizeStereo, 3, 6);
      this.tableLayoutPanel6.Name = "tableLayoutPanel6";
      // 
      // _vectorDensity
      // 
      resources.ApplyResources(this._vectorDensity, "_vectorDensity");
      this.tableLayoutPanel6.SetColumnSpan(this._vectorDensity, 2);
      this._vectorDensity.IgnoreMouseWheelWhenNotFocused = true;
      this._vectorDensity.Maximum = new decimal(new int[] {
            999999,
            0,
            0,
            0});
      this._vectorDensity.Minimum = new decimal(new int[] {
            1,
            0,
            0,
            0});
      this._vectorDensity.Name = "_vectorDensity";
      this._vectorDensity.Value = new decimal(new int[] {
            1,
            0,
            0,
            0});
      // 
      // _vectorDensityLbl
      // 
      resources.ApplyResources(this._vectorDensityLbl, "_vectorDensityLbl");
      this.tableLayoutPanel6.SetColumnSpan(this._vectorDensityLbl, 2);
      this._vectorDensityLbl.Name = "_vectorDensityLbl";
      // 
      // _transformTypeWidthLbl
      // 
      resources.ApplyResources(this._transformTypeWidthLbl, "_transformTypeWidthLbl");
      this._transformTypeWidthLbl.Name = "_transformTypeWidthLbl";
      // 
      // _correlSpeedWidthLbl
      // 
      resources.ApplyResources(this._correlSpeedWidthLbl, "_correlSpeedWidthLbl");
      this._correlSpeedWidthLbl.Name = "_correlSpeedWidthLbl";
      // 
      // _singleCorrelationSpeed
      // 
      resources.ApplyResources(this._singleCorrelationSpeed, "_singleCorrelationSpeed");
      this.tableLayoutPanel6.SetColumnSpan(this._singleCorrelationSpeed, 3);
      this._singleCorrelationSpeed.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
      this._singleCorrelationSpeed.FormattingEnabled = true;
      this._singleCorrelationSpeed.IgnoreMouseWheelWhenNotFocused = true;
      this._singleCorrelationSpeed.Name = "_singleCorrelationSpeed";
      // 
      // _correlSpeedInTimeLbl
      // 
      resources.ApplyResources(this._correlSpeedInTimeLbl, "_correlSpeedInTimeLbl");
      this._correlSpeedInTimeLbl.Name = "_correlSpeedInTimeLbl";
      // 
      // _correlationSpeedLbl
      // 
      resources.ApplyResources(this._correlationSpeedLbl, "_correlationSpeedLbl");
      this.tableLayoutPanel6.SetColumnSpan(this._correlationSpeedLbl, 3);
      this._correlationSpeedLbl.Name = "_correlationSpeedLbl";
      // 
      // label2
      // 
      resources.ApplyResources(this.label2, "label2");
      this.label2.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
      this.tableLayoutPanel6.SetColumnSpan(this.label2, 4);
      this.label2.Name = "label2";
      // 
      // _widthTemplateSize
      // 
      this._widthTemplateSize.AllowSingleValue = true;
      resources.ApplyResources(this._widthTemplateSize, "_widthTemplateSize");
      this.tableLayoutPanel6.SetColumnSpan(this._widthTemplateSize, 2);
      this._widthTemplateSize.Delimeter = 'x';
      this._widthTemplateSize.IgnoreMouseWheelWhenNotFocused = true;
      this._widthTemplateSize.Increment = 1;
      this._widthTemplateSize.Maximum = 1000;
      this._widthTemplateSize.MaximumOfSmallerValue = 1000;
      this._widthTemplateSize.Minimum = 1;
      this._widthTemplateSize.MinimumOfBiggerValue = 3;
      this._widthTemplateSize.Mode = EvraRen.UI.Controls.NumericPairUpDownMode.ModifyBoth;
      this._widthTemplateSize.Name = "_widthTemplateSize";
      this._widthTemplateSize.ShowSingleWhenEqual = false;
      // 
      // _templatSizeWidthLbl
      // 
      resources.ApplyResources(this._templatSizeWidthLbl, "_templatSizeWidthLbl");
      this._templatSizeWidthLbl.Name = "_templatSizeWidthLbl";
      // 
      // _LRTemplateSize
      // 
      this._LRTemplateSize.AllowSingleValue = true;
      resources.ApplyResources(this._LRTemplateSize, "_LRTemplateSize");
      this.tableLayoutPanel6.SetColumnSpan(this._LRTemplateSize, 2);
      this._LRTemplateSize.Delimeter = 'x';
      this._LRTemplateSize.IgnoreMouseWheelWhenNotFocused = true;
      this._LRTemplateSize.Increment = 1;
      this._LRTemplateSize.Maximum = 1000;
      this._LRTemplateSize.MaximumOfSmallerValue = 1000;
      this._LRTemplateSize.Minimum = 1;
      this._LRTemplateSize.MinimumOfBiggerValue = 3;
      this._LRTemplateSize.Mode = EvraRen.UI.Controls.NumericPairUpDownMode.ModifyBoth;
      this._LRTemplateSize.Name = "_LRTemplateSize";
      this._LRTemplateSize.ShowSingleWhenEqual = false;
      // 
      // _templateSizeLRLbl
      // 
      resources.ApplyResources(this._templateSizeLRLbl, "_templateSizeLRLbl");
      this._templateSizeLRLbl.Name = "_templateSizeLRLbl";
      // 
      // _singleTemplateSize
      // 
      this._singleTemplateSize.AllowSingleValue = true;
      resources.ApplyResources(this._singleTemplateSize, "_singleTemplateSize");
      this.tableLayoutPanel6.SetColumnSpan(this._singleTemplateSize, 2);
      this._singleTemplateSize.Delimeter = 'x';
      this._singleTemplateSize.IgnoreMouseWheelWhenNotFocused = true;
      this._singleTemplateSize.Increment = 1;
      this._singleTemplateSize.Maximum = 1000;
      this._singleTemplateSize.MaximumOfSmallerValue = 1000;
      this._singleTemplateSize.Minimum = 1;
      this._singleTemplateSize.MinimumOfBiggerValue = 3;
      this._singleTemplateSize.Mode = EvraRen.UI.Controls.NumericPairUpDownMode.ModifyBoth;
      this._singleTemplateSize.Name = "_singleTemplateSize";
      this._singleTemplateSize.ShowSingleWhenEqual = false;
      // 
      // _templateSizeInTimeLbl
      // 
      resources.ApplyResources(this._templateSizeInTimeLbl, "_templateSizeInTimeLbl");
      this._templateSizeInTimeLbl.Name = "_templateSizeInTimeLbl";
      // 
      // _templateSizeLbl
      // 
      resources.ApplyResources(this._templateSizeLbl, "_templateSizeLbl");
      this.tableLayoutPanel6.SetColumnSpan(this._templateSizeLbl, 3);
      this._templateSizeLbl.Name = "_templateSizeLbl";
      // 
      // _vectorMultiplier
      // 
      resources.ApplyResources(this._vectorMultiplier, "_vectorMultiplier");
      this.tableLayoutPanel6.SetColumnSpan(this._vectorMultiplier, 2);
      this._vectorMultiplier.DecimalPlaces = 2;
      this._vectorMultiplier.IgnoreMouseWheelWhenNotFocused = true;
      this._vectorMultiplier.Increment = new decimal(new int[] {
            5,
            0,
            0,
            65536});
      this._vectorMultiplier.Maximum = new decimal(new int[] {
            100000,
            0,
            0,
            0});
      this._vectorMultiplier.Name = "_vectorMultiplier";
      this._vectorMultiplier.Value = new decimal(new int[] {
            1,
            0,
            0,
            0});
      // 
      // _correlationFrameInterval
      // 
      resources.ApplyResources(this._correlationFrameInterval, "_correlationFrameInterval");
      this.tableLayoutPanel6.SetColumnSpan(this._correlationFrameInterval, 2);
      this._correlationFrameInterval.IgnoreMouseWheelWhenNotFocused = true;
      this._correlationFrameInterval.Maximum = new decimal(new int[] {
            999999,
            0,
            0,
            0});
      this._correlationFrameInterval.Minimum = new decimal(new int[] {
            1,
            0,
            0,
            -2147483648});
      this._correlationFrameInterval.Name = "_correlationFrameInterval";
      // 
      // label1
      // 
      resources.ApplyResources(this.label1, "label1");
      this.label1.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
      this.tableLayoutPanel6.SetColumnSpan(this.label1, 4);
      this.label1.Name = "label1";
      // 
      // _correlSpeedLRLbl
      // 
      resources.ApplyResources(this._correlSpeedLRLbl, "_correlSpeedLRLbl");
      this._correlSpeedLRLbl.Name = "_correlSpeedLRLbl";
      // 
      // _LRCorrelationSpeed
      // 
      resources.ApplyResources(this._LRCorrelationSpeed, "_LRCorrelationSpeed");
      this.tableLayoutPanel6.SetColumnSpan(this._LRCorrelationSpeed, 3);
      this._LRCorrelationSpeed.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
      this._LRCorrelationSpeed.FormattingEnabled = true;
      this._LRCorrelationSpeed.IgnoreMouseWheelWhenNotFocused = true;
      this._LRCorrelationSpeed.Name = "_LRCorrelationSpeed";
      // 
      // _widthCorrelationSpeed
      // 
      resources.ApplyResources(this._widthCorrelationSpeed, "_widthCorrelationSpeed");
      this.tableLayoutPanel6.SetColumnSpan(this._widthCorrelationSpeed, 3);
      this._widthCorrelationSpeed.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
      this._widthCorrelationSpeed.FormattingEnabled = true;
      this._widthCorrelationSpeed.IgnoreMouseWheelWhenNotFocused = true;
      this._widthCorrelationSpeed.Name = "_widthCorrelationSpeed";
      // 
      // label3
      // 
      resources.ApplyResources(this.label3, "label3");
      this.label3.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
      this.tableLayoutPanel6.SetColumnSpan(this.label3, 4);
      this.label3.Name = "label3";
      // 
      // _transformTypeInTimeLbl
      // 
      resources.ApplyResources(this._transformTypeInTimeLbl, "_transformTypeInTimeLbl");
      this._transformTypeInTimeLbl.Name = "_transformTypeInTimeLbl";
      // 
      // _transformationTypeLbl
      // 
      resources.ApplyResources(this._transformationTypeLbl, "_transformationTypeLbl");
      this.tableLayoutPanel6.SetColumnSpan(this._transformationTypeLbl, 3);
      this._transformationTypeLbl.Name = "_transformationTypeLbl";
      // 
      // _singleTransformType
      // 
      resources.ApplyResources(this._singleTransformType, "_singleTransformType");
      this.tableLayoutPanel6.SetColumnSpan(this._singleTransformType, 3);
      this._singleTransformType.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
      this._singleTransformType.FormattingEnabled = true;
      this._singleTransformType.IgnoreMouseWheelWhenNotFocused = true;
      this._singleTransformType.Name = "_singleTransformType";
      // 
      // _transformTypeLRLbl
      // 
      resources.ApplyResources(this._transformTypeLRLbl, "_transformTypeLRLbl");
      this._transformTypeLRLbl.Name = "_transformTypeLRLbl";
      // 
      // _LRTransformType
      // 
      resources.ApplyResources(this._LRTransformType, "_LRTransformType");
      this.tableLayoutPanel6.SetColumnSpan(this._LRTransformType, 3);
      this._LRTransformType.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
      this._LRTransformType.FormattingEnabled = true;
      this._LRTransformType.IgnoreMouseWheelWhenNotFocused = true;
      this._LRTransformType.Name = "_LRTransformType";
      // 
      // _widthTransformType
      // 
      resources.ApplyResources(this._widthTransformType, "_widthTransformType");
      this.tableLayoutPanel6.SetColumnSpan(this._widthTransformType, 3);
      this._widthTransformType.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
      this._widthTransformType.FormattingEnabled = true;
      this._widthTransformType.IgnoreMouseWheelWhenNotFocused = true;
      this._widthTransformType.Name = "_widthTransformType";
      // 
      // _autoTemplateSize
      // 
      resources.ApplyResources(this._autoTemplateSize, "_autoTemplateSize");
      this._autoTemplateSize.Name = "_autoTemplateSize";
      this._autoTemplateSize.UseVisualStyleBackColor = true;
      // 
      // _autoTemplateSizeStereo
      // 
      resources.ApplyResources(this._autoTemplateSizeStereo, "_autoTemplateSizeStereo");
      this._autoTemplateSizeStereo.Name = "_autoTemplateSizeStereo";
      this._autoTemplateSizeStereo.UseVisualStyleBackColor = true;
      // 
      // ParametersPanel
      // 
      resources.ApplyResources(this, "$this");
      this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
      this.BackColor = System.Drawing.SystemColors.ButtonHighlight;
      this.Controls.Add(this.tableLayoutPanel6);
      this.Name = "ParametersPanel";
      this.tableLayoutPanel6.ResumeLayout(false);
      this.tableLayoutPanel6.PerformLayout();
      ((System.ComponentModel.ISupportInitialize)(this._vectorDensity)).EndInit();
      ((System.ComponentModel.ISupportInitialize)(this._widthTemplateSize)).EndInit();
      ((System.ComponentModel.ISupportInitialize)(this._LRTemplateSize)).EndInit();
      ((System.ComponentModel.ISupportInitialize)(this._singleTemplateSize)).EndInit();
      ((System.ComponentModel.ISupportInitialize)(this._vectorMultiplier)).EndInit();
      ((System.ComponentModel.ISupportInitialize)(this._correlationFrameInterval)).EndInit();
      this.ResumeLayout(false);
      this.PerformLayout();

    }

    #endregion

    private EvraRen.UI.Controls.NumericUpDownEx _vectorMultiplier;
    private System.Windows.Forms.Label _incrementCorrelationLbl;
    private EvraRen.UI.Controls.NumericUpDownEx _correlationFrameInterval;
    private System.Windows.Forms.Label _vectorMultiplierLbl;
    private System.Windows.Forms.TableLayoutPanel tableLayoutPanel6;
    private System.Windows.Forms.Label _transformTypeWidthLbl;
    private System.Windows.Forms.Label _correlSpeedWidthLbl;
    private EvraRen.UI.Controls.AdjustableComboBox _singleCorrelationSpeed;
    private System.Windows.Forms.Label _correlSpeedInTimeLbl;
    private System.Windows.Forms.Label _correlationSpeedLbl;
    private System.Windows.Forms.Label label2;
    private EvraRen.UI.Controls.NumericPairUpDown _widthTemplateSize;
    private System.Windows.Forms.Label _templatSizeWidthLbl;
    private EvraRen.UI.Controls.NumericPairUpDown _LRTemplateSize;
    private System.Windows.Forms.Label _templateSizeLRLbl;
    private EvraRen.UI.Controls.NumericPairUpDown _singleTemplateSize;
    private System.Windows.Forms.Label _templateSizeInTimeLbl;
    private System.Windows.Forms.Label _templateSizeLbl;
    private System.Windows.Forms.Label label1;
    private System.Windows.Forms.Label _correlSpeedLRLbl;
    private EvraRen.UI.Controls.AdjustableComboBox _LRCorrelationSpeed;
    private EvraRen.UI.Controls.AdjustableComboBox _widthCorrelationSpeed;
    private System.Windows.Forms.Label label3;
    private System.Windows.Forms.Label _transformTypeInTimeLbl;
    private System.Windows.Forms.Label _transformationTypeLbl;
    private EvraRen.UI.Controls.AdjustableComboBox _singleTransformType;
    private System.Windows.Forms.Label _transformTypeLRLbl;
    private EvraRen.UI.Controls.AdjustableComboBox _LRTransformType;
    private EvraRen.UI.Controls.AdjustableComboBox _widthTransformType;
    private System.Windows.Forms.ToolTip _toolTip;
    private System.Windows.Forms.Button _autoTemplateSize;
    private System.Windows.Forms.Button _autoTemplateSizeStereo;
    private EvraRen.UI.Controls.NumericUpDownEx _vectorDensity;
    private System.Windows.Forms.Label _vectorDensityLbl;
  }
}
