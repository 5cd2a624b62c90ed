using EvraRen;
using System.CodeDom.Compiler;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
namespace EvraRen.UI.Wizards
{
    partial class NewProjectWizard : global::System.Windows.Forms.Form, global::EvraRen.Presenter.Wizards.Views.INewProjectWizardView, global::EvraRen.Presenter.Base.IModalDialog, global::EvraRen.Presenter.Base.IWindowView, global::EvraRen.Presenter.Base.IView
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private global::System.ComponentModel.IContainer components = null;
        private global::AeroWizard.WizardPage _timestampPage;
        private global::EvraRen.UI.Wizards.Controls.TimestampFileSelector _timestempSelector;
        private global::AeroWizard.WizardPage _blockingCamerasPage;
        private global::System.Windows.Forms.TableLayoutPanel tableLayoutPanel3;
        private global::System.Windows.Forms.FlowLayoutPanel _flowCheckableCamerasUnits;
        private global::AeroWizard.WizardPage _cameraLayoutPage;
        private global::System.Windows.Forms.TableLayoutPanel tableLayoutPanel2;
        private global::EvraRen.UI.Wizards.Controls.CameraLayoutSelector _cameraLayoutSelector;
        private global::System.Windows.Forms.Label label2;
        private global::AeroWizard.WizardControl wizardControl1;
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
        [GeneratedCode("WinFormsDesigner", "1.0.0.0")]
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(NewProjectWizard));
            _timestampPage = new AeroWizard.WizardPage();
            _blockingCamerasPage = new AeroWizard.WizardPage();
            tableLayoutPanel3 = new System.Windows.Forms.TableLayoutPanel();
            _flowCheckableCamerasUnits = new System.Windows.Forms.FlowLayoutPanel();
            _cameraLayoutPage = new AeroWizard.WizardPage();
            tableLayoutPanel2 = new System.Windows.Forms.TableLayoutPanel();
            label2 = new System.Windows.Forms.Label();
            wizardControl1 = new AeroWizard.WizardControl();
            _cameraLayoutSelector = new EvraRen.UI.Wizards.Controls.CameraLayoutSelector();
            _timestempSelector = new EvraRen.UI.Wizards.Controls.TimestampFileSelector();
            System.Windows.Forms.Label label4 = new System.Windows.Forms.Label();
            _timestampPage.SuspendLayout();
            _blockingCamerasPage.SuspendLayout();
            tableLayoutPanel3.SuspendLayout();
            _cameraLayoutPage.SuspendLayout();
            tableLayoutPanel2.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(wizardControl1)).BeginInit();
            SuspendLayout();
            // 
            // label4
            // 
            resources.ApplyResources(label4, "label4");
            label4.Name = "label4";
            // 
            // _timestampPage
            //             
            _timestampPage.Controls.Add(_timestempSelector);
            _timestampPage.IsFinishPage = true;
            _timestampPage.Name = "_timestampPage";
            resources.ApplyResources(_timestampPage, "_timestampPage");
            // 
            // _blockingCamerasPage
            //             
            _blockingCamerasPage.Controls.Add(tableLayoutPanel3);
            _blockingCamerasPage.IsFinishPage = true;
            _blockingCamerasPage.Name = "_blockingCamerasPage";
            resources.ApplyResources(_blockingCamerasPage, "_blockingCamerasPage");
            // 
            // tableLayoutPanel3
            // 
            resources.ApplyResources(tableLayoutPanel3, "tableLayoutPanel3");
            tableLayoutPanel3.Controls.Add(label4, 0, 0);
            tableLayoutPanel3.Controls.Add(_flowCheckableCamerasUnits, 0, 1);
            tableLayoutPanel3.Name = "tableLayoutPanel3";
            // 
            // _flowCheckableCamerasUnits
            // 
            resources.ApplyResources(_flowCheckableCamerasUnits, "_flowCheckableCamerasUnits");
            _flowCheckableCamerasUnits.Name = "_flowCheckableCamerasUnits";
            // 
            // _cameraLayoutPage
            //             
            _cameraLayoutPage.Controls.Add(tableLayoutPanel2);
            _cameraLayoutPage.Name = "_cameraLayoutPage";
            _cameraLayoutPage.NextPage = _blockingCamerasPage;
            resources.ApplyResources(_cameraLayoutPage, "_cameraLayoutPage");
            resources.ApplyResources(tableLayoutPanel2, "tableLayoutPanel2");
            tableLayoutPanel2.Controls.Add(label2, 0, 0);
            tableLayoutPanel2.Controls.Add(_cameraLayoutSelector, 0, 1);
            tableLayoutPanel2.Name = "tableLayoutPanel2";
            // 
            // label2
            // 
            resources.ApplyResources(label2, "label2");
            label2.Name = "label2";
            // 
            // wizardControl1
            // 
            wizardControl1.BackColor = System.Drawing.Color.White;            
            resources.ApplyResources(wizardControl1, "wizardControl1");
            wizardControl1.Name = "wizardControl1";
            wizardControl1.Pages.Add(_cameraLayoutPage);
            wizardControl1.Pages.Add(_blockingCamerasPage);
            wizardControl1.Pages.Add(_timestampPage);
            // 
            // _cameraLayoutSelector
            // 
            _cameraLayoutSelector.BackColor = System.Drawing.Color.White;
            resources.ApplyResources(_cameraLayoutSelector, "_cameraLayoutSelector");
            _cameraLayoutSelector.Name = "_cameraLayoutSelector";
            // 
            // _timestempSelector
            // 
            resources.ApplyResources(_timestempSelector, "_timestempSelector");
            _timestempSelector.ImageCount = 0;
            _timestempSelector.Name = "_timestempSelector";
            // 
            // NewProjectWizard
            // 
            this.AllowDrop = true;
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(wizardControl1);            
            this.MinimizeBox = false;
            this.Name = "NewProjectWizard";
            _timestampPage.ResumeLayout(false);
            _blockingCamerasPage.ResumeLayout(false);
            tableLayoutPanel3.ResumeLayout(false);
            tableLayoutPanel3.PerformLayout();
            _cameraLayoutPage.ResumeLayout(false);
            tableLayoutPanel2.ResumeLayout(false);
            tableLayoutPanel2.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(wizardControl1)).EndInit();
            ResumeLayout(false);

        }
        #endregion

    }
}
