using System.ComponentModel;
using System.Windows.Forms;

namespace EvraRen.UI.Panels
{
    partial class ProbesAndMarkers
    {
        /// <summary> 
        /// Required designer variable.
        /// </summary>
        private IContainer components = null;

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


        private ToolStripButton _pointProbe;
        private ToolStripButton _rigidPlaneProbe;
        private ToolStripButton _lineProbe;
        private ToolStripButton _polylineProbe;
        private ToolStripButton _chainProbe;
        private ToolStripButton _forceGauge;
        private ToolStripButton _strainGauge;
        private ToolStripButton _surface;
        private ToolStripButton _neckGauge;
        private ToolStripSeparator _toolStripSeparator1;
        public ToolStripLabel _areaSelectionLabel;
        private ToolStripButton _includeArea;
        private ToolStripButton _excludeArea;
        private ToolStripLabel _mainCameraOnlyLbl;
        private ToolStripSeparator _toolStripSeparator2;
        private ToolStripButton _pivField;
        private ToolStripButton _pointGroup;
        private ToolStripButton _crackProbe;
        private ToolStripSeparator _toolStripSeparator3;
        public ToolStripLabel _crackDetectionLabel;
        public ToolStripLabel _crackConstraintLabel;
        private ToolStripButton _includeConstraint;
        private ToolStripButton _excludeConstraint;

        #region Component Designer generated code

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            EvraRen.UI.Controls.ToolStripEx _toolStrip;
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ProbesAndMarkers));
            this._pointProbe = new System.Windows.Forms.ToolStripButton();
            this._rigidPlaneProbe = new System.Windows.Forms.ToolStripButton();
            this._lineProbe = new System.Windows.Forms.ToolStripButton();
            this._chainProbe = new System.Windows.Forms.ToolStripButton();
            this._polylineProbe = new System.Windows.Forms.ToolStripButton();
            this._forceGauge = new System.Windows.Forms.ToolStripButton();
            this._pointGroup = new System.Windows.Forms.ToolStripButton();
            this._neckGauge = new System.Windows.Forms.ToolStripButton();
            this._strainGauge = new System.Windows.Forms.ToolStripButton();
            this._surface = new System.Windows.Forms.ToolStripButton();
            this._crackProbe = new System.Windows.Forms.ToolStripButton();
            this._toolStripSeparator1 = new System.Windows.Forms.ToolStripSeparator();
            this._areaSelectionLabel = new System.Windows.Forms.ToolStripLabel();
            this._includeArea = new System.Windows.Forms.ToolStripButton();
            this._excludeArea = new System.Windows.Forms.ToolStripButton();
            this._mainCameraOnlyLbl = new System.Windows.Forms.ToolStripLabel();
            this._toolStripSeparator2 = new System.Windows.Forms.ToolStripSeparator();
            this._pivField = new System.Windows.Forms.ToolStripButton();
            this._toolStripSeparator3 = new System.Windows.Forms.ToolStripSeparator();
            this._includeConstraint = new System.Windows.Forms.ToolStripButton();
            this._excludeConstraint = new System.Windows.Forms.ToolStripButton();
            this._crackConstraintLabel = new System.Windows.Forms.ToolStripLabel();
            this._crackDetectionLabel = new System.Windows.Forms.ToolStripLabel();
            _toolStrip = new EvraRen.UI.Controls.ToolStripEx();
            _toolStrip.SuspendLayout();
            this.SuspendLayout();
            // 
            // _toolStrip
            // 
            _toolStrip.BackColor = System.Drawing.SystemColors.ButtonHighlight;
            _toolStrip.ClickThrough = true;
            resources.ApplyResources(_toolStrip, "_toolStrip");
            _toolStrip.GripStyle = System.Windows.Forms.ToolStripGripStyle.Hidden;
            _toolStrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this._pointProbe,
            this._rigidPlaneProbe,
            this._lineProbe,
            this._chainProbe,
            this._polylineProbe,
            this._forceGauge,
            this._pointGroup,
            this._neckGauge,
            this._strainGauge,
            this._surface,
            this._crackProbe,
            this._toolStripSeparator3,
            this._crackDetectionLabel,
            this._crackConstraintLabel,
            this._includeConstraint,
            this._excludeConstraint,
            this._toolStripSeparator1,
            this._areaSelectionLabel,
            this._includeArea,
            this._excludeArea,
            this._mainCameraOnlyLbl,
            this._toolStripSeparator2,
            this._pivField});
            _toolStrip.LayoutStyle = System.Windows.Forms.ToolStripLayoutStyle.VerticalStackWithOverflow;
            _toolStrip.Name = "_toolStrip";
            _toolStrip.RenderMode = System.Windows.Forms.ToolStripRenderMode.System;
            // 
            // _pointProbe
            // 
            this._pointProbe.AutoToolTip = false;
            this._pointProbe.CheckOnClick = true;
            resources.ApplyResources(this._pointProbe, "_pointProbe");
            this._pointProbe.Name = "_pointProbe";
            // 
            // _rigidPlaneProbe
            // 
            this._rigidPlaneProbe.AutoToolTip = false;
            this._rigidPlaneProbe.CheckOnClick = true;
            resources.ApplyResources(this._rigidPlaneProbe, "_rigidPlaneProbe");
            this._rigidPlaneProbe.Name = "_rigidPlaneProbe";
            // 
            // _lineProbe
            // 
            this._lineProbe.AutoToolTip = false;
            this._lineProbe.CheckOnClick = true;
            resources.ApplyResources(this._lineProbe, "_lineProbe");
            this._lineProbe.Name = "_lineProbe";
            // 
            // _chainProbe
            // 
            this._chainProbe.AutoToolTip = false;
            this._chainProbe.CheckOnClick = true;
            resources.ApplyResources(this._chainProbe, "_chainProbe");
            this._chainProbe.Name = "_chainProbe";
            // 
            // _polylineProbe
            // 
            this._polylineProbe.AutoToolTip = false;
            this._polylineProbe.CheckOnClick = true;
            resources.ApplyResources(this._polylineProbe, "_polylineProbe");
            this._polylineProbe.Name = "_polylineProbe";
            // 
            // _forceGauge
            // 
            this._forceGauge.AutoToolTip = false;
            this._forceGauge.CheckOnClick = true;
            resources.ApplyResources(this._forceGauge, "_forceGauge");
            this._forceGauge.Name = "_forceGauge";
            // 
            // _pointGroup
            // 
            this._pointGroup.AutoToolTip = false;
            this._pointGroup.CheckOnClick = true;
            resources.ApplyResources(this._pointGroup, "_pointGroup");
            this._pointGroup.Name = "_pointGroup";
            // 
            // _neckGauge
            // 
            this._neckGauge.AutoToolTip = false;
            this._neckGauge.CheckOnClick = true;
            resources.ApplyResources(this._neckGauge, "_neckGauge");
            this._neckGauge.Name = "_neckGauge";
            // 
            // _strainGauge
            // 
            this._strainGauge.AutoToolTip = false;
            this._strainGauge.CheckOnClick = true;
            resources.ApplyResources(this._strainGauge, "_strainGauge");
            this._strainGauge.Name = "_strainGauge";
            // 
            // _surface
            // 
            this._surface.AutoToolTip = false;
            this._surface.CheckOnClick = true;
            resources.ApplyResources(this._surface, "_surface");
            this._surface.Name = "_surface";
            // 
            // _crackProbe
            // 
            this._crackProbe.AutoToolTip = false;
            this._crackProbe.CheckOnClick = true;
            resources.ApplyResources(this._crackProbe, "_crackProbe");
            this._crackProbe.Name = "_crackProbe";
            // 
            // _toolStripSeparator1
            // 
            this._toolStripSeparator1.Name = "_toolStripSeparator1";
            resources.ApplyResources(this._toolStripSeparator1, "_toolStripSeparator1");
            // 
            // _areaSelectionLabel
            // 
            this._areaSelectionLabel.Name = "_areaSelectionLabel";
            resources.ApplyResources(this._areaSelectionLabel, "_areaSelectionLabel");
            // 
            // _includeArea
            // 
            this._includeArea.AutoToolTip = false;
            this._includeArea.CheckOnClick = true;
            resources.ApplyResources(this._includeArea, "_includeArea");
            this._includeArea.Name = "_includeArea";
            // 
            // _excludeArea
            // 
            this._excludeArea.AutoToolTip = false;
            this._excludeArea.CheckOnClick = true;
            resources.ApplyResources(this._excludeArea, "_excludeArea");
            this._excludeArea.Name = "_excludeArea";
            // 
            // _mainCameraOnlyLbl
            // 
            this._mainCameraOnlyLbl.Name = "_mainCameraOnlyLbl";
            resources.ApplyResources(this._mainCameraOnlyLbl, "_mainCameraOnlyLbl");
            // 
            // _toolStripSeparator2
            // 
            this._toolStripSeparator2.Name = "_toolStripSeparator2";
            resources.ApplyResources(this._toolStripSeparator2, "_toolStripSeparator2");
            // 
            // _pivField
            // 
            this._pivField.AutoToolTip = false;
            this._pivField.CheckOnClick = true;
            resources.ApplyResources(this._pivField, "_pivField");
            this._pivField.Name = "_pivField";
            // 
            // _toolStripSeparator3
            // 
            this._toolStripSeparator3.Name = "_toolStripSeparator3";
            resources.ApplyResources(this._toolStripSeparator3, "_toolStripSeparator3");
            // 
            // _includeConstraint
            // 
            this._includeConstraint.AutoToolTip = false;
            this._includeConstraint.CheckOnClick = true;
            resources.ApplyResources(this._includeConstraint, "_includeConstraint");
            this._includeConstraint.Name = "_includeConstraint";
            // 
            // _excludeConstraint
            // 
            this._excludeConstraint.AutoToolTip = false;
            this._excludeConstraint.CheckOnClick = true;
            resources.ApplyResources(this._excludeConstraint, "_excludeConstraint");
            this._excludeConstraint.Name = "_excludeConstraint";
            // 
            // _crackConstraintLabel
            // 
            this._crackConstraintLabel.Name = "_crackConstraintLabel";
            resources.ApplyResources(this._crackConstraintLabel, "_crackConstraintLabel");
            // 
            // _crackDetectionLabel
            // 
            this._crackDetectionLabel.Name = "_crackDetectionLabel";
            resources.ApplyResources(this._crackDetectionLabel, "_crackDetectionLabel");
            // 
            // ProbesAndMarkers
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(_toolStrip);
            this.Name = "ProbesAndMarkers";
            _toolStrip.ResumeLayout(false);
            _toolStrip.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion
    }
}
