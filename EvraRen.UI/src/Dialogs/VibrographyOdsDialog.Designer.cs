namespace EvraRen.UI.Dialogs
{
    partial class VibrographyOdsDialog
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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(VibrographyOdsDialog));
            this._openGLCanvas3D = new OpenGLCanvas3DLib.OpenGLCanvas3D();
            this._closeBtn = new System.Windows.Forms.Button();
            this._saveToFileBtn = new System.Windows.Forms.Button();
            this.tableLayoutPanel1 = new System.Windows.Forms.TableLayoutPanel();
            this.label1 = new System.Windows.Forms.Label();
            this._multiplierNum = new EvraRen.UI.Controls.NumericUpDownEx();
            this.label2 = new System.Windows.Forms.Label();
            this._loopSecondsNum = new EvraRen.UI.Controls.NumericUpDownEx();
            this._saveVideoDialog = new System.Windows.Forms.SaveFileDialog();
            this.tableLayoutPanel1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this._multiplierNum)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this._loopSecondsNum)).BeginInit();
            this.SuspendLayout();
            // 
            // _openGLCanvas3D
            // 
            resources.ApplyResources(this._openGLCanvas3D, "_openGLCanvas3D");
            this._openGLCanvas3D.AutoRefresh = true;
            this._openGLCanvas3D.Cursor = System.Windows.Forms.Cursors.Hand;
            this._openGLCanvas3D.HideLabels = false;
            this._openGLCanvas3D.LockRotation = false;
            this._openGLCanvas3D.Name = "_openGLCanvas3D";
            // 
            // _closeBtn
            // 
            resources.ApplyResources(this._closeBtn, "_closeBtn");
            this._closeBtn.DialogResult = System.Windows.Forms.DialogResult.OK;
            this._closeBtn.Name = "_closeBtn";
            this._closeBtn.UseVisualStyleBackColor = true;
            // 
            // _saveToFileBtn
            // 
            resources.ApplyResources(this._saveToFileBtn, "_saveToFileBtn");
            this._saveToFileBtn.Name = "_saveToFileBtn";
            this._saveToFileBtn.UseVisualStyleBackColor = true;
            // 
            // tableLayoutPanel1
            // 
            resources.ApplyResources(this.tableLayoutPanel1, "tableLayoutPanel1");
            this.tableLayoutPanel1.Controls.Add(this.label1, 0, 0);
            this.tableLayoutPanel1.Controls.Add(this._closeBtn, 6, 0);
            this.tableLayoutPanel1.Controls.Add(this._saveToFileBtn, 5, 0);
            this.tableLayoutPanel1.Controls.Add(this._multiplierNum, 1, 0);
            this.tableLayoutPanel1.Controls.Add(this.label2, 2, 0);
            this.tableLayoutPanel1.Controls.Add(this._loopSecondsNum, 3, 0);
            this.tableLayoutPanel1.Name = "tableLayoutPanel1";
            // 
            // label1
            // 
            resources.ApplyResources(this.label1, "label1");
            this.label1.Name = "label1";
            // 
            // _multiplierNum
            // 
            resources.ApplyResources(this._multiplierNum, "_multiplierNum");
            this._multiplierNum.DecimalPlaces = 2;
            this._multiplierNum.Maximum = new decimal(new int[] {
            1000,
            0,
            0,
            0});
            this._multiplierNum.Name = "_multiplierNum";
            this._multiplierNum.Value = new decimal(new int[] {
            10,
            0,
            0,
            0});
            // 
            // label2
            // 
            resources.ApplyResources(this.label2, "label2");
            this.label2.Name = "label2";
            // 
            // _loopSecondsNum
            // 
            resources.ApplyResources(this._loopSecondsNum, "_loopSecondsNum");
            this._loopSecondsNum.DecimalPlaces = 2;
            this._loopSecondsNum.Maximum = new decimal(new int[] {
            1000,
            0,
            0,
            0});
            this._loopSecondsNum.Name = "_loopSecondsNum";
            this._loopSecondsNum.Value = new decimal(new int[] {
            10,
            0,
            0,
            0});
            // 
            // _saveVideoDialog
            // 
            this._saveVideoDialog.DefaultExt = "avi";
            resources.ApplyResources(this._saveVideoDialog, "_saveVideoDialog");
            // 
            // VibrographyOdsDialog
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.tableLayoutPanel1);
            this.Controls.Add(this._openGLCanvas3D);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.SizableToolWindow;
            this.Name = "VibrographyOdsDialog";
            this.tableLayoutPanel1.ResumeLayout(false);
            this.tableLayoutPanel1.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this._multiplierNum)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this._loopSecondsNum)).EndInit();
            this.ResumeLayout(false);

        }

        #endregion

        private OpenGLCanvas3DLib.OpenGLCanvas3D _openGLCanvas3D;
        private System.Windows.Forms.Button _closeBtn;
        private System.Windows.Forms.Button _saveToFileBtn;
        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel1;
        private System.Windows.Forms.Label label1;
        private EvraRen.UI.Controls.NumericUpDownEx _multiplierNum;
        private System.Windows.Forms.Label label2;
        private EvraRen.UI.Controls.NumericUpDownEx _loopSecondsNum;
        private System.Windows.Forms.SaveFileDialog _saveVideoDialog;

    }
}
