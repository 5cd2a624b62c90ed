namespace EvraRen.UI.Base.Panels
{
    partial class MergedGLCanvasPanel
    {
        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(MergedGLCanvasPanel));
            this._toolStrip = new EvraRen.UI.Controls.ToolStripEx();
            this._lockReference = new System.Windows.Forms.ToolStripButton();
            this._showCoordSystem = new System.Windows.Forms.ToolStripButton();
            this._showMetrologyTool = new System.Windows.Forms.ToolStripButton();
            this.toolStripSeparator1 = new System.Windows.Forms.ToolStripSeparator();
            this._fitToWindow = new System.Windows.Forms.ToolStripButton();
            this._zoomOneToOne = new System.Windows.Forms.ToolStripButton();
            this._invertColors = new System.Windows.Forms.ToolStripButton();
            this._showClippings = new System.Windows.Forms.ToolStripButton();
            this._flipHorizontally = new System.Windows.Forms.ToolStripButton();
            this._flipVertically = new System.Windows.Forms.ToolStripButton();
            this._rotateLeft = new System.Windows.Forms.ToolStripButton();
            this._rotateRight = new System.Windows.Forms.ToolStripButton();
            this._hideLabels = new System.Windows.Forms.ToolStripButton();
            this._caliperTool = new System.Windows.Forms.ToolStripButton();
            this._copyToClipboard = new System.Windows.Forms.ToolStripButton();
            this._saveImageAs = new System.Windows.Forms.ToolStripButton();
            this._saveVideoSequence = new System.Windows.Forms.ToolStripButton();
            this._stopVideoSequence = new System.Windows.Forms.ToolStripButton();
            this._clipBackground = new System.Windows.Forms.ToolStripButton();
            this._saveAs = new System.Windows.Forms.SaveFileDialog();
            this._openGLCanvas = new OpenGLCanvas2DLib.OpenGLCanvas2D();
            this.tableLayoutPanel1 = new System.Windows.Forms.TableLayoutPanel();
            this._coordinateSystemWarningLabel = new System.Windows.Forms.Label();
            this._toolStrip.SuspendLayout();
            this.tableLayoutPanel1.SuspendLayout();
            this.SuspendLayout();
            // 
            // _toolStrip
            // 
            this._toolStrip.AutoSize = false;
            this._toolStrip.ClickThrough = true;
            this._toolStrip.Dock = System.Windows.Forms.DockStyle.None;
            this._toolStrip.GripStyle = System.Windows.Forms.ToolStripGripStyle.Hidden;
            this._toolStrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this._lockReference,
            this._showCoordSystem,
            this._showMetrologyTool,
            this.toolStripSeparator1,
            this._fitToWindow,
            this._zoomOneToOne,
            this._invertColors,
            this._showClippings,
            this._flipHorizontally,
            this._flipVertically,
            this._rotateLeft,
            this._rotateRight,
            this._hideLabels,
            this._caliperTool,
            this._copyToClipboard,
            this._saveImageAs,
            this._saveVideoSequence,
            this._stopVideoSequence,
            this._clipBackground});
            this._toolStrip.LayoutStyle = System.Windows.Forms.ToolStripLayoutStyle.VerticalStackWithOverflow;
            this._toolStrip.Location = new System.Drawing.Point(0, 0);
            this._toolStrip.Name = "_toolStrip";
            this._toolStrip.RenderMode = System.Windows.Forms.ToolStripRenderMode.System;
            this._toolStrip.Size = new System.Drawing.Size(26, 542);
            this._toolStrip.TabIndex = 6;
            // 
            // _lockReference
            // 
            this._lockReference.CheckOnClick = true;
            this._lockReference.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this._lockReference.Image = ((System.Drawing.Image)(resources.GetObject("_lockReference.Image")));
            this._lockReference.Name = "_lockReference";
            this._lockReference.Size = new System.Drawing.Size(24, 20);
            // 
            // _showCoordSystem
            // 
            this._showCoordSystem.Checked = true;
            this._showCoordSystem.CheckOnClick = true;
            this._showCoordSystem.CheckState = System.Windows.Forms.CheckState.Checked;
            this._showCoordSystem.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this._showCoordSystem.Image = ((System.Drawing.Image)(resources.GetObject("_showCoordSystem.Image")));
            this._showCoordSystem.Name = "_showCoordSystem";
            this._showCoordSystem.Size = new System.Drawing.Size(24, 20);
            this._showCoordSystem.ToolTipText = "Show or hide coordinate system.";
            // 
            // _showMetrologyTool
            // 
            this._showMetrologyTool.AutoToolTip = false;
            this._showMetrologyTool.CheckOnClick = true;
            this._showMetrologyTool.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this._showMetrologyTool.Image = ((System.Drawing.Image)(resources.GetObject("_showMetrologyTool.Image")));
            this._showMetrologyTool.Name = "_showMetrologyTool";
            this._showMetrologyTool.Size = new System.Drawing.Size(24, 20);
            this._showMetrologyTool.ToolTipText = "Show or hide metrology tool.";
            // 
            // toolStripSeparator1
            // 
            this.toolStripSeparator1.Name = "toolStripSeparator1";
            this.toolStripSeparator1.Size = new System.Drawing.Size(24, 6);
            // 
            // _fitToWindow
            // 
            this._fitToWindow.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this._fitToWindow.Image = ((System.Drawing.Image)(resources.GetObject("_fitToWindow.Image")));
            this._fitToWindow.Name = "_fitToWindow";
            this._fitToWindow.Size = new System.Drawing.Size(24, 20);
            this._fitToWindow.ToolTipText = "Fit to Window";
            // 
            // _zoomOneToOne
            // 
            this._zoomOneToOne.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this._zoomOneToOne.Image = ((System.Drawing.Image)(resources.GetObject("_zoomOneToOne.Image")));
            this._zoomOneToOne.Name = "_zoomOneToOne";
            this._zoomOneToOne.Size = new System.Drawing.Size(24, 20);
            this._zoomOneToOne.ToolTipText = "Set Zoom to 1:1";
            // 
            // _invertColors
            // 
            this._invertColors.CheckOnClick = true;
            this._invertColors.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this._invertColors.Image = ((System.Drawing.Image)(resources.GetObject("_invertColors.Image")));
            this._invertColors.Name = "_invertColors";
            this._invertColors.Size = new System.Drawing.Size(24, 20);
            this._invertColors.ToolTipText = "Invert Colors (I)";
            // 
            // _showClippings
            // 
            this._showClippings.CheckOnClick = true;
            this._showClippings.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this._showClippings.Image = ((System.Drawing.Image)(resources.GetObject("_showClippings.Image")));
            this._showClippings.Name = "_showClippings";
            this._showClippings.Size = new System.Drawing.Size(24, 20);
            this._showClippings.ToolTipText = "Show Clippings (C)";
            // 
            // _flipHorizontally
            // 
            this._flipHorizontally.CheckOnClick = true;
            this._flipHorizontally.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this._flipHorizontally.Image = ((System.Drawing.Image)(resources.GetObject("_flipHorizontally.Image")));
            this._flipHorizontally.Name = "_flipHorizontally";
            this._flipHorizontally.Size = new System.Drawing.Size(24, 20);
            this._flipHorizontally.ToolTipText = "Flip Image Horizontally (CTRL + H)";
            // 
            // _flipVertically
            // 
            this._flipVertically.CheckOnClick = true;
            this._flipVertically.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this._flipVertically.Image = ((System.Drawing.Image)(resources.GetObject("_flipVertically.Image")));
            this._flipVertically.Name = "_flipVertically";
            this._flipVertically.Size = new System.Drawing.Size(24, 20);
            this._flipVertically.ToolTipText = "Flip Image Vertically (CTRL + V)";
            // 
            // _rotateLeft
            // 
            this._rotateLeft.CheckOnClick = true;
            this._rotateLeft.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this._rotateLeft.Image = ((System.Drawing.Image)(resources.GetObject("_rotateLeft.Image")));
            this._rotateLeft.Name = "_rotateLeft";
            this._rotateLeft.Size = new System.Drawing.Size(24, 20);
            this._rotateLeft.ToolTipText = "Rotate Image Left (CTRL + L)";
            // 
            // _rotateRight
            // 
            this._rotateRight.CheckOnClick = true;
            this._rotateRight.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this._rotateRight.Image = ((System.Drawing.Image)(resources.GetObject("_rotateRight.Image")));
            this._rotateRight.Name = "_rotateRight";
            this._rotateRight.Size = new System.Drawing.Size(24, 20);
            this._rotateRight.ToolTipText = "Rotate Image Right (CTRL + R)";
            // 
            // _hideLabels
            // 
            this._hideLabels.CheckOnClick = true;
            this._hideLabels.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this._hideLabels.Image = ((System.Drawing.Image)(resources.GetObject("_hideLabels.Image")));
            this._hideLabels.Name = "_hideLabels";
            this._hideLabels.Size = new System.Drawing.Size(24, 20);
            this._hideLabels.ToolTipText = "Hide labels from the camera view. (CTRL + I) Useful if they overlap too much or cause lag.";
            // 
            // _caliperTool
            // 
            this._caliperTool.CheckOnClick = true;
            this._caliperTool.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this._caliperTool.Font = new System.Drawing.Font("Segoe UI", 9F, System.Drawing.FontStyle.Bold);
            this._caliperTool.Image = ((System.Drawing.Image)(resources.GetObject("_caliperTool.Image")));
            this._caliperTool.ImageTransparentColor = System.Drawing.Color.Magenta;
            this._caliperTool.Name = "_caliperTool";
            this._caliperTool.Size = new System.Drawing.Size(24, 20);
            this._caliperTool.ToolTipText = "Caliper Tool";
            // 
            // _copyToClipboard
            // 
            this._copyToClipboard.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this._copyToClipboard.Image = ((System.Drawing.Image)(resources.GetObject("_copyToClipboard.Image")));
            this._copyToClipboard.Name = "_copyToClipboard";
            this._copyToClipboard.Size = new System.Drawing.Size(24, 20);
            this._copyToClipboard.ToolTipText = "Copy Camera View to Clipboard (Ctrl + C)";
            // 
            // _saveImageAs
            // 
            this._saveImageAs.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this._saveImageAs.Image = ((System.Drawing.Image)(resources.GetObject("_saveImageAs.Image")));
            this._saveImageAs.Name = "_saveImageAs";
            this._saveImageAs.Size = new System.Drawing.Size(24, 20);
            this._saveImageAs.ToolTipText = "Save Image as...";
            // 
            // _saveVideoSequence
            // 
            this._saveVideoSequence.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this._saveVideoSequence.Image = ((System.Drawing.Image)(resources.GetObject("_saveVideoSequence.Image")));
            this._saveVideoSequence.Name = "_saveVideoSequence";
            this._saveVideoSequence.Size = new System.Drawing.Size(24, 20);
            this._saveVideoSequence.ToolTipText = "Save Video Sequence...";
            // 
            // _stopVideoSequence
            // 
            this._stopVideoSequence.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this._stopVideoSequence.Image = ((System.Drawing.Image)(resources.GetObject("_stopVideoSequence.Image")));
            this._stopVideoSequence.ImageTransparentColor = System.Drawing.Color.Magenta;
            this._stopVideoSequence.Name = "_stopVideoSequence";
            this._stopVideoSequence.Size = new System.Drawing.Size(24, 20);
            this._stopVideoSequence.ToolTipText = "Stop Recording";
            this._stopVideoSequence.Visible = false;
            // 
            // _clipBackground
            // 
            this._clipBackground.CheckOnClick = true;
            this._clipBackground.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this._clipBackground.Font = new System.Drawing.Font("Segoe UI", 9F, System.Drawing.FontStyle.Bold);
            this._clipBackground.Image = ((System.Drawing.Image)(resources.GetObject("_clipBackground.Image")));
            this._clipBackground.ImageTransparentColor = System.Drawing.Color.Magenta;
            this._clipBackground.Name = "_clipBackground";
            this._clipBackground.Size = new System.Drawing.Size(24, 20);
            this._clipBackground.ToolTipText = "Clip background in saved images. Beware, as it might clip parts of texts and/or color scale as well.";
            // 
            // _saveAs
            // 
            this._saveAs.DefaultExt = "png";
            this._saveAs.Filter = "Portable Network Graphics File|*.png|All Files|*.*";
            this._saveAs.RestoreDirectory = true;
            // 
            // _openGLCanvas
            // 
            this._openGLCanvas.AutoRefresh = true;
            this._openGLCanvas.BackgroundColor = System.Drawing.Color.DarkGray;
            this._openGLCanvas.BorderRelativeSize = 0.01F;
            this._openGLCanvas.ClipBackground = false;
            this._openGLCanvas.Cursor = System.Windows.Forms.Cursors.Hand;
            this._openGLCanvas.Dock = System.Windows.Forms.DockStyle.Fill;
            this._openGLCanvas.EventHandlingDisabled = false;
            this._openGLCanvas.FlipHorizontally = false;
            this._openGLCanvas.FlipVertically = false;
            this._openGLCanvas.HideLabels = false;
            this._openGLCanvas.Location = new System.Drawing.Point(29, 3);
            this._openGLCanvas.MultisamplingEnabled = false;
            this._openGLCanvas.Name = "_openGLCanvas";
            this._openGLCanvas.RotateLeft = false;
            this._openGLCanvas.RotateRight = false;
            this._openGLCanvas.Size = new System.Drawing.Size(619, 536);
            this._openGLCanvas.SubpixelModeEnabled = false;
            this._openGLCanvas.TabIndex = 3;
            this._openGLCanvas.TabStop = false;
            this._openGLCanvas.TemplateOrientation = ((System.Drawing.PointF)(resources.GetObject("_openGLCanvas.TemplateOrientation")));
            this._openGLCanvas.VectorMultiplier = 1F;
            // 
            // tableLayoutPanel1
            // 
            this.tableLayoutPanel1.ColumnCount = 2;
            this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tableLayoutPanel1.Controls.Add(this._openGLCanvas, 1, 0);
            this.tableLayoutPanel1.Controls.Add(this._toolStrip, 0, 0);
            this.tableLayoutPanel1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tableLayoutPanel1.Location = new System.Drawing.Point(0, 0);
            this.tableLayoutPanel1.Name = "tableLayoutPanel1";
            this.tableLayoutPanel1.RowCount = 1;
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 542F));
            this.tableLayoutPanel1.Size = new System.Drawing.Size(651, 542);
            this.tableLayoutPanel1.TabIndex = 7;
            // 
            // _coordinateSystemWarningLabel
            // 
            this._coordinateSystemWarningLabel.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this._coordinateSystemWarningLabel.AutoEllipsis = true;
            this._coordinateSystemWarningLabel.BackColor = System.Drawing.SystemColors.Control;
            this._coordinateSystemWarningLabel.ForeColor = System.Drawing.Color.Red;
            this._coordinateSystemWarningLabel.ImeMode = System.Windows.Forms.ImeMode.NoControl;
            this._coordinateSystemWarningLabel.Location = new System.Drawing.Point(21, 523);
            this._coordinateSystemWarningLabel.Margin = new System.Windows.Forms.Padding(3);
            this._coordinateSystemWarningLabel.Name = "_coordinateSystemWarningLabel";
            this._coordinateSystemWarningLabel.Padding = new System.Windows.Forms.Padding(3);
            this._coordinateSystemWarningLabel.Size = new System.Drawing.Size(630, 19);
            this._coordinateSystemWarningLabel.TabIndex = 36;
            this._coordinateSystemWarningLabel.Text = "Warning! Unless the coordinate system is set, the displayed layout of the cameras may not match their actual layout in the scene.";
            this._coordinateSystemWarningLabel.Visible = false;
            // 
            // MergedGLCanvasPanel
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this._coordinateSystemWarningLabel);
            this.Controls.Add(this.tableLayoutPanel1);
            this.Name = "MergedGLCanvasPanel";
            this.Size = new System.Drawing.Size(651, 542);
            this._toolStrip.ResumeLayout(false);
            this._toolStrip.PerformLayout();
            this.tableLayoutPanel1.ResumeLayout(false);
            this.ResumeLayout(false);

        }

        #endregion

        private EvraRen.UI.Controls.ToolStripEx _toolStrip;
        private System.Windows.Forms.ToolStripButton _lockReference;
        private System.Windows.Forms.ToolStripButton _showCoordSystem;
        private System.Windows.Forms.ToolStripButton _showMetrologyTool;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator1;
        private System.Windows.Forms.ToolStripButton _fitToWindow;
        private System.Windows.Forms.ToolStripButton _zoomOneToOne;
        private System.Windows.Forms.ToolStripButton _invertColors;
        private System.Windows.Forms.ToolStripButton _showClippings;
        private System.Windows.Forms.ToolStripButton _flipHorizontally;
        private System.Windows.Forms.ToolStripButton _flipVertically;
        private System.Windows.Forms.ToolStripButton _rotateLeft;
        private System.Windows.Forms.ToolStripButton _rotateRight;
        private System.Windows.Forms.ToolStripButton _hideLabels;
        private System.Windows.Forms.ToolStripButton _copyToClipboard;
        private System.Windows.Forms.ToolStripButton _saveImageAs;
        private System.Windows.Forms.ToolStripButton _saveVideoSequence;
        private System.Windows.Forms.SaveFileDialog _saveAs;
        private OpenGLCanvas2DLib.OpenGLCanvas2D _openGLCanvas;
        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel1;
        private System.Windows.Forms.ToolStripButton _stopVideoSequence;
        private System.Windows.Forms.ToolStripButton _caliperTool;
        private System.Windows.Forms.Label _coordinateSystemWarningLabel;
        private System.Windows.Forms.ToolStripButton _clipBackground;
    }
}
