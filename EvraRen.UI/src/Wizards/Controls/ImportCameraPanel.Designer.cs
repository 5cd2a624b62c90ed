namespace EvraRen.UI.Wizards.Controls
{
    using System.CodeDom.Compiler;

    partial class ImportCameraPanel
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

        #region Component Designer generated code

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        [GeneratedCode("WinFormsDesigner", "1.0.0.0")]
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ImportCameraPanel));
            this._inputVideoFileDialog = new System.Windows.Forms.OpenFileDialog();
            this._inputImageFilesDialog = new System.Windows.Forms.OpenFileDialog();
            this._inputMercuryProject = new System.Windows.Forms.OpenFileDialog();
            this._inputTimestampFile = new System.Windows.Forms.OpenFileDialog();
            this.tableLayoutPanel1 = new System.Windows.Forms.TableLayoutPanel();
            this._copyImagesChb = new System.Windows.Forms.CheckBox();
            this._browseImportedData = new System.Windows.Forms.Button();
            this.tableLayoutPanel1.SuspendLayout();
            this.SuspendLayout();
            // 
            // _inputVideoFileDialog
            // 
            this._inputVideoFileDialog.DefaultExt = "avi";
            resources.ApplyResources(this._inputVideoFileDialog, "_inputVideoFileDialog");
            // 
            // _inputImageFilesDialog
            // 
            resources.ApplyResources(this._inputImageFilesDialog, "_inputImageFilesDialog");
            this._inputImageFilesDialog.Multiselect = true;
            // 
            // _inputMercuryProject
            // 
            resources.ApplyResources(this._inputMercuryProject, "_inputMercuryProject");
            // 
            // _inputTimestampFile
            // 
            resources.ApplyResources(this._inputTimestampFile, "_inputTimestampFile");
            // 
            // tableLayoutPanel1
            // 
            resources.ApplyResources(this.tableLayoutPanel1, "tableLayoutPanel1");
            this.tableLayoutPanel1.Controls.Add(this._copyImagesChb, 0, 1);
            this.tableLayoutPanel1.Controls.Add(this._browseImportedData, 0, 0);
            this.tableLayoutPanel1.Name = "tableLayoutPanel1";
            // 
            // _copyImagesChb
            // 
            resources.ApplyResources(this._copyImagesChb, "_copyImagesChb");
            this._copyImagesChb.Name = "_copyImagesChb";
            this._copyImagesChb.UseVisualStyleBackColor = true;
            // 
            // _browseImportedData
            // 
            resources.ApplyResources(this._browseImportedData, "_browseImportedData");
            this._browseImportedData.Name = "_browseImportedData";
            this._browseImportedData.UseVisualStyleBackColor = true;
            // 
            // ImportCameraPanel
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.tableLayoutPanel1);
            this.Name = "ImportCameraPanel";
            this.tableLayoutPanel1.ResumeLayout(false);
            this.tableLayoutPanel1.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.OpenFileDialog _inputVideoFileDialog;
        private System.Windows.Forms.OpenFileDialog _inputImageFilesDialog;
        private System.Windows.Forms.OpenFileDialog _inputMercuryProject;
        private System.Windows.Forms.OpenFileDialog _inputTimestampFile;
        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel1;
        private System.Windows.Forms.CheckBox _copyImagesChb;
        private System.Windows.Forms.Button _browseImportedData;
    }
}
