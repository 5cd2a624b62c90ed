namespace EvraRen.UI.Panels
{
    partial class GLCanvasWithToolsPanel
    {
        private System.ComponentModel.IContainer components;

        #region Component Designer generated code

        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(GLCanvasWithToolsPanel));
            this._openGLCanvas = new OpenGLCanvas2DLib.OpenGLCanvas2D();
            this._toolStrip = new EvraRen.UI.Controls.ToolStripEx();
            this._lockReference = new System.Windows.Forms.ToolStripButton();
            this._showCoordSystem = new System.Windows.Forms.ToolStripButton();
            this._showMetrologyTool = new System.Windows.Forms.ToolStripButton();
            this.toolStripSeparator1 = new System.Windows.Forms.ToolStripSeparator();
            this._fitToWindow = new System.Windows.Forms.ToolStripButton();
            this._zoomOneToOne = new System.Windows.Forms.ToolStripButton();
            this._invertColors = new System.Windows.Forms.ToolStripButton();
            this._clippingsAndHistogram = new System.Windows.Forms.ToolStripButton();
            this._pseudoColors = new System.Windows.Forms.ToolStripButton();
            this._flipHorizontally = new System.Windows.Forms.ToolStripButton();
            this._flipVertically = new System.Windows.Forms.ToolStripButton();
            this._rotateLeft = new System.Windows.Forms.ToolStripButton();
            this._rotateRight = new System.Windows.Forms.ToolStripButton();
            this._hideLabels = new System.Windows.Forms.ToolStripButton();
            this._caliperTool = new System.Windows.Forms.ToolStripButton();
            this._focusTool = new System.Windows.Forms.ToolStripButton();
            this._gridTool = new System.Windows.Forms.ToolStripButton();
            this._copyToClipboard = new System.Windows.Forms.ToolStripButton();
            this._saveImageAs = new System.Windows.Forms.ToolStripButton();
            this._saveVideoSequence = new System.Windows.Forms.ToolStripButton();
            this._stopVideoSequence = new System.Windows.Forms.ToolStripButton();
            this._clipBackground = new System.Windows.Forms.ToolStripButton();
            this._educationLabel = new System.Windows.Forms.Label();
            this._saveAs = new System.Windows.Forms.SaveFileDialog();
            this._pointGroupWarningLabel = new System.Windows.Forms.Label();
            this._toolStrip.SuspendLayout();
            this.SuspendLayout();
            // 
            // _openGLCanvas
            // 
            resources.ApplyResources(this._openGLCanvas, "_openGLCanvas");
            this._openGLCanvas.AutoRefresh = true;
            this._openGLCanvas.BackgroundColor = System.Drawing.Color.DarkGray;
            this._openGLCanvas.BorderRelativeSize = 0.01f;
            this._openGLCanvas.ClipBackground = false;
            this._openGLCanvas.Cursor = System.Windows.Forms.Cursors.Hand;
            this._openGLCanvas.EventHandlingDisabled = false;
            this._openGLCanvas.FlipHorizontally = false;
            this._openGLCanvas.FlipVertically = false;
            this._openGLCanvas.HideLabels = false;
            this._openGLCanvas.MultisamplingEnabled = false;
            this._openGLCanvas.Name = "_openGLCanvas";
            this._openGLCanvas.RotateLeft = false;
            this._openGLCanvas.RotateRight = false;
            this._openGLCanvas.SubpixelModeEnabled = false;
            this._openGLCanvas.TabStop = false;
            this._openGLCanvas.TemplateOrientation = ((System.Drawing.PointF)(resources.GetObject("_openGLCanvas.TemplateOrientation")));
            this._openGLCanvas.VectorMultiplier = 1f;
            // 
            // _toolStrip
            // 
            resources.ApplyResources(this._toolStrip, "_toolStrip");
            this._toolStrip.ClickThrough = true;
            this._toolStrip.GripStyle = System.Windows.Forms.ToolStripGripStyle.Hidden;
            this._toolStrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this._lockReference,
            this._showCoordSystem,
            this._showMetrologyTool,
            this.toolStripSeparator1,
            this._fitToWindow,
            this._zoomOneToOne,
            this._invertColors,
            this._clippingsAndHistogram,
            this._pseudoColors,
            this._flipHorizontally,
            this._flipVertically,
            this._rotateLeft,
            this._rotateRight,
            this._hideLabels,
            this._caliperTool,
            this._focusTool,
            this._gridTool,
            this._copyToClipboard,
            this._saveImageAs,
            this._saveVideoSequence,
            this._stopVideoSequence,
            this._clipBackground});
            this._toolStrip.LayoutStyle = System.Windows.Forms.ToolStripLayoutStyle.VerticalStackWithOverflow;
            this._toolStrip.Name = "_toolStrip";
            this._toolStrip.RenderMode = System.Windows.Forms.ToolStripRenderMode.System;
            // 
            // _lockReference
            // 
            this._lockReference.CheckOnClick = true;
            this._lockReference.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            resources.ApplyResources(this._lockReference, "_lockReference");
            this._lockReference.Name = "_lockReference";
            // 
            // _showCoordSystem
            // 
            this._showCoordSystem.Checked = true;
            this._showCoordSystem.CheckOnClick = true;
            this._showCoordSystem.CheckState = System.Windows.Forms.CheckState.Checked;
            this._showCoordSystem.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            resources.ApplyResources(this._showCoordSystem, "_showCoordSystem");
            this._showCoordSystem.Name = "_showCoordSystem";
            // 
            // _showMetrologyTool
            // 
            this._showMetrologyTool.AutoToolTip = false;
            this._showMetrologyTool.CheckOnClick = true;
            this._showMetrologyTool.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            resources.ApplyResources(this._showMetrologyTool, "_showMetrologyTool");
            this._showMetrologyTool.Name = "_showMetrologyTool";
            // 
            // toolStripSeparator1
            // 
            this.toolStripSeparator1.Name = "toolStripSeparator1";
            resources.ApplyResources(this.toolStripSeparator1, "toolStripSeparator1");
            // 
            // _fitToWindow
            // 
            this._fitToWindow.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            resources.ApplyResources(this._fitToWindow, "_fitToWindow");
            this._fitToWindow.Name = "_fitToWindow";
            // 
            // _zoomOneToOne
            // 
            this._zoomOneToOne.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            resources.ApplyResources(this._zoomOneToOne, "_zoomOneToOne");
            this._zoomOneToOne.Name = "_zoomOneToOne";
            // 
            // _invertColors
            // 
            this._invertColors.CheckOnClick = true;
            this._invertColors.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            resources.ApplyResources(this._invertColors, "_invertColors");
            this._invertColors.Name = "_invertColors";
            // 
            // _clippingsAndHistogram
            // 
            this._clippingsAndHistogram.CheckOnClick = true;
            this._clippingsAndHistogram.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            resources.ApplyResources(this._clippingsAndHistogram, "_clippingsAndHistogram");
            this._clippingsAndHistogram.Name = "_clippingsAndHistogram";
            // 
            // _pseudoColors
            // 
            this._pseudoColors.CheckOnClick = true;
            this._pseudoColors.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            resources.ApplyResources(this._pseudoColors, "_pseudoColors");
            this._pseudoColors.Name = "_pseudoColors";
            // 
            // _flipHorizontally
            // 
            this._flipHorizontally.CheckOnClick = true;
            this._flipHorizontally.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            resources.ApplyResources(this._flipHorizontally, "_flipHorizontally");
            this._flipHorizontally.Name = "_flipHorizontally";
            // 
            // _flipVertically
            // 
            this._flipVertically.CheckOnClick = true;
            this._flipVertically.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            resources.ApplyResources(this._flipVertically, "_flipVertically");
            this._flipVertically.Name = "_flipVertically";
            // 
            // _rotateLeft
            // 
            this._rotateLeft.CheckOnClick = true;
            this._rotateLeft.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            resources.ApplyResources(this._rotateLeft, "_rotateLeft");
            this._rotateLeft.Name = "_rotateLeft";
            // 
            // _rotateRight
            // 
            this._rotateRight.CheckOnClick = true;
            this._rotateRight.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            resources.ApplyResources(this._rotateRight, "_rotateRight");
            this._rotateRight.Name = "_rotateRight";
            // 
            // _hideLabels
            // 
            this._hideLabels.CheckOnClick = true;
            this._hideLabels.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            resources.ApplyResources(this._hideLabels, "_hideLabels");
            this._hideLabels.Name = "_hideLabels";
            // 
            // _caliperTool
            // 
            this._caliperTool.CheckOnClick = true;
            this._caliperTool.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            resources.ApplyResources(this._caliperTool, "_caliperTool");
            this._caliperTool.Name = "_caliperTool";
            // 
            // _focusTool
            // 
            this._focusTool.CheckOnClick = true;
            this._focusTool.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            resources.ApplyResources(this._focusTool, "_focusTool");
            this._focusTool.Name = "_focusTool";
            // 
            // _gridTool
            // 
            this._gridTool.CheckOnClick = true;
            this._gridTool.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            resources.ApplyResources(this._gridTool, "_gridTool");
            this._gridTool.Name = "_gridTool";
            // 
            // _copyToClipboard
            // 
            this._copyToClipboard.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            resources.ApplyResources(this._copyToClipboard, "_copyToClipboard");
            this._copyToClipboard.Name = "_copyToClipboard";
            // 
            // _saveImageAs
            // 
            this._saveImageAs.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            resources.ApplyResources(this._saveImageAs, "_saveImageAs");
            this._saveImageAs.Name = "_saveImageAs";
            // 
            // _saveVideoSequence
            // 
            this._saveVideoSequence.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            resources.ApplyResources(this._saveVideoSequence, "_saveVideoSequence");
            this._saveVideoSequence.Name = "_saveVideoSequence";
            // 
            // _stopVideoSequence
            // 
            this._stopVideoSequence.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            resources.ApplyResources(this._stopVideoSequence, "_stopVideoSequence");
            this._stopVideoSequence.Name = "_stopVideoSequence";
            // 
            // _clipBackground
            // 
            this._clipBackground.CheckOnClick = true;
            this._clipBackground.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            resources.ApplyResources(this._clipBackground, "_clipBackground");
            this._clipBackground.Name = "_clipBackground";
            // 
            // _educationLabel
            // 
            resources.ApplyResources(this._educationLabel, "_educationLabel");
            this._educationLabel.BackColor = System.Drawing.SystemColors.Control;
            this._educationLabel.Name = "_educationLabel";
            // 
            // _saveAs
            // 
            this._saveAs.DefaultExt = "png";
            resources.ApplyResources(this._saveAs, "_saveAs");
            this._saveAs.RestoreDirectory = true;
            // 
            // _pointGroupWarningLabel
            // 
            resources.ApplyResources(this._pointGroupWarningLabel, "_pointGroupWarningLabel");
            this._pointGroupWarningLabel.AutoEllipsis = true;
            this._pointGroupWarningLabel.BackColor = System.Drawing.SystemColors.Control;
            this._pointGroupWarningLabel.ForeColor = System.Drawing.Color.Red;
            this._pointGroupWarningLabel.Name = "_pointGroupWarningLabel";
            // 
            // GLCanvasWithToolsPanel
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this._pointGroupWarningLabel);
            this.Controls.Add(this._educationLabel);
            this.Controls.Add(this._toolStrip);
            this.Controls.Add(this._openGLCanvas);
            this.Name = "GLCanvasWithToolsPanel";
            this._toolStrip.ResumeLayout(false);
            this._toolStrip.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion

        private OpenGLCanvas2DLib.OpenGLCanvas2D _openGLCanvas;
        private EvraRen.UI.Controls.ToolStripEx _toolStrip;
        private System.Windows.Forms.ToolStripButton _fitToWindow;
        private System.Windows.Forms.ToolStripButton _invertColors;
        private System.Windows.Forms.ToolStripButton _clippingsAndHistogram;
        private System.Windows.Forms.ToolStripButton _flipHorizontally;
        private System.Windows.Forms.ToolStripButton _flipVertically;
        private System.Windows.Forms.ToolStripButton _rotateLeft;
        private System.Windows.Forms.ToolStripButton _rotateRight;
        private System.Windows.Forms.ToolStripButton _focusTool;
        private System.Windows.Forms.ToolStripButton _gridTool;
        private System.Windows.Forms.Label _educationLabel;
        private System.Windows.Forms.ToolStripButton _copyToClipboard;
        private System.Windows.Forms.ToolStripButton _zoomOneToOne;
        private System.Windows.Forms.ToolStripButton _saveVideoSequence;
        private System.Windows.Forms.ToolStripButton _hideLabels;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator1;
        private System.Windows.Forms.ToolStripButton _showCoordSystem;
        private System.Windows.Forms.ToolStripButton _lockReference;
        private System.Windows.Forms.ToolStripButton _saveImageAs;
        private System.Windows.Forms.SaveFileDialog _saveAs;
        private System.Windows.Forms.ToolStripButton _showMetrologyTool;
        private System.Windows.Forms.ToolStripButton _pseudoColors;
        private System.Windows.Forms.ToolStripButton _stopVideoSequence;
        private System.Windows.Forms.ToolStripButton _caliperTool;
        private System.Windows.Forms.Label _pointGroupWarningLabel;
        private System.Windows.Forms.ToolStripButton _clipBackground;
    }
}
