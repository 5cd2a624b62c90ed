using EvraRen.Presenter.Base;
using EvraRen.Presenter.Base.Panels;
using EvraRen.Presenter.Base.Panels.Views;

namespace EvraRen.UI.Base.Panels
{
    partial class IOServicesPanel
    {
        /// <summary> 
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        #region Implementation of IPanelView

        bool IView.Enabled
        {
            get
            {
                return this.Enabled;
            }
            set
            {
                this.Enabled = value;
            }
        }

        #endregion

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
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(IOServicesPanel));
            this.tableLayoutPanel1 = new System.Windows.Forms.TableLayoutPanel();
            this._deleteService = new System.Windows.Forms.Button();
            this._serviceListBox = new System.Windows.Forms.ListBox();
            this._editService = new System.Windows.Forms.Button();
            this._addService = new System.Windows.Forms.Button();
            this._title = new System.Windows.Forms.Label();
            this._startStopService = new System.Windows.Forms.Button();
            this._toolTip = new System.Windows.Forms.ToolTip(this.components);
            this._timer = new System.Windows.Forms.Timer(this.components);
            this._listItemContextMenu = new System.Windows.Forms.ContextMenuStrip(this.components);
            this._outputCalibrationToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.label1 = new System.Windows.Forms.Label();
            this.tableLayoutPanel1.SuspendLayout();
            this._listItemContextMenu.SuspendLayout();
            this.SuspendLayout();
            // 
            // tableLayoutPanel1
            // 
            resources.ApplyResources(this.tableLayoutPanel1, "tableLayoutPanel1");
            this.tableLayoutPanel1.Controls.Add(this._deleteService, 2, 3);
            this.tableLayoutPanel1.Controls.Add(this._serviceListBox, 0, 1);
            this.tableLayoutPanel1.Controls.Add(this._editService, 1, 3);
            this.tableLayoutPanel1.Controls.Add(this._addService, 0, 3);
            this.tableLayoutPanel1.Controls.Add(this._title, 0, 0);
            this.tableLayoutPanel1.Controls.Add(this._startStopService, 0, 2);
            this.tableLayoutPanel1.Name = "tableLayoutPanel1";
            // 
            // _deleteService
            // 
            resources.ApplyResources(this._deleteService, "_deleteService");
            this._deleteService.Name = "_deleteService";
            this._toolTip.SetToolTip(this._deleteService, resources.GetString("_deleteService.ToolTip"));
            this._deleteService.UseVisualStyleBackColor = true;
            // 
            // _serviceListBox
            // 
            this.tableLayoutPanel1.SetColumnSpan(this._serviceListBox, 3);
            resources.ApplyResources(this._serviceListBox, "_serviceListBox");
            this._serviceListBox.DrawMode = System.Windows.Forms.DrawMode.OwnerDrawFixed;
            this._serviceListBox.FormattingEnabled = true;
            this._serviceListBox.Name = "_serviceListBox";
            // 
            // _editService
            // 
            resources.ApplyResources(this._editService, "_editService");
            this._editService.Name = "_editService";
            this._toolTip.SetToolTip(this._editService, resources.GetString("_editService.ToolTip"));
            this._editService.UseVisualStyleBackColor = true;
            // 
            // _addService
            // 
            resources.ApplyResources(this._addService, "_addService");
            this._addService.Name = "_addService";
            this._toolTip.SetToolTip(this._addService, resources.GetString("_addService.ToolTip"));
            this._addService.UseVisualStyleBackColor = true;
            // 
            // _title
            // 
            resources.ApplyResources(this._title, "_title");
            this.tableLayoutPanel1.SetColumnSpan(this._title, 3);
            this._title.Name = "_title";
            // 
            // _startStopService
            // 
            this.tableLayoutPanel1.SetColumnSpan(this._startStopService, 3);
            resources.ApplyResources(this._startStopService, "_startStopService");
            this._startStopService.Name = "_startStopService";
            this._toolTip.SetToolTip(this._startStopService, resources.GetString("_startStopService.ToolTip"));
            this._startStopService.UseVisualStyleBackColor = true;
            // 
            // _toolTip
            // 
            this._toolTip.AutoPopDelay = 5000;
            this._toolTip.InitialDelay = 100;
            this._toolTip.ReshowDelay = 100;
            // 
            // _timer
            // 
            this._timer.Interval = 1000;
            // 
            // _listItemContextMenu
            // 
            this._listItemContextMenu.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this._outputCalibrationToolStripMenuItem});
            this._listItemContextMenu.Name = "_listItemContextMenu";
            this._listItemContextMenu.RenderMode = System.Windows.Forms.ToolStripRenderMode.System;
            this._listItemContextMenu.ShowImageMargin = false;
            resources.ApplyResources(this._listItemContextMenu, "_listItemContextMenu");
            // 
            // _outputCalibrationToolStripMenuItem
            // 
            this._outputCalibrationToolStripMenuItem.Name = "_outputCalibrationToolStripMenuItem";
            resources.ApplyResources(this._outputCalibrationToolStripMenuItem, "_outputCalibrationToolStripMenuItem");
            // 
            // label1
            // 
            resources.ApplyResources(this.label1, "label1");
            this.label1.Name = "label1";
            // 
            // IOServicesPanel
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.tableLayoutPanel1);
            this.Name = "IOServicesPanel";
            this.tableLayoutPanel1.ResumeLayout(false);
            this.tableLayoutPanel1.PerformLayout();
            this._listItemContextMenu.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel1;
        private System.Windows.Forms.Button _deleteService;
        private System.Windows.Forms.Button _editService;
        private System.Windows.Forms.Button _addService;
        private System.Windows.Forms.ListBox _serviceListBox;
        private System.Windows.Forms.Label _title;
        private System.Windows.Forms.Button _startStopService;
        private System.Windows.Forms.ToolTip _toolTip;
        private System.Windows.Forms.Timer _timer;
        private System.Windows.Forms.ContextMenuStrip _listItemContextMenu;
        private System.Windows.Forms.ToolStripMenuItem _outputCalibrationToolStripMenuItem;
        private System.Windows.Forms.Label label1;
    }
}
