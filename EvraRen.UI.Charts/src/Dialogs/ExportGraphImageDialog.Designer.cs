namespace EvraRen.UI.Charts.Dialogs
{
	partial class ExportGraphImageDialog
	{
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components = null;
      private System.Windows.Forms.TableLayoutPanel tableLayoutPanel1;
      private System.Windows.Forms.PropertyGrid _propertyGrid;
      private System.Windows.Forms.Button button1;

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
         System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ExportGraphImageDialog));
         this.tableLayoutPanel1 = new System.Windows.Forms.TableLayoutPanel();
         this._propertyGrid = new System.Windows.Forms.PropertyGrid();
         this.button1 = new System.Windows.Forms.Button();
         this.tableLayoutPanel1.SuspendLayout();
         this.SuspendLayout();
         // 
         // tableLayoutPanel1
         // 
         resources.ApplyResources(this.tableLayoutPanel1, "tableLayoutPanel1");
         this.tableLayoutPanel1.Controls.Add(this._propertyGrid, 0, 0);
         this.tableLayoutPanel1.Controls.Add(this.button1, 0, 1);
         this.tableLayoutPanel1.Name = "tableLayoutPanel1";
         // 
         // _propertyGrid
         // 
         resources.ApplyResources(this._propertyGrid, "_propertyGrid");
         this._propertyGrid.Name = "_propertyGrid";
         this._propertyGrid.PropertySort = System.Windows.Forms.PropertySort.NoSort;
         this._propertyGrid.ToolbarVisible = false;
         // 
         // button1
         // 
         resources.ApplyResources(this.button1, "button1");
         this.button1.DialogResult = System.Windows.Forms.DialogResult.OK;
         this.button1.Name = "button1";
         this.button1.UseVisualStyleBackColor = true;
         // 
         // ExportGraphImageDialog
         // 
         this.AcceptButton = this.button1;
         resources.ApplyResources(this, "$this");
         this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
         this.Controls.Add(this.tableLayoutPanel1);
         this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
         this.MaximizeBox = false;
         this.MinimizeBox = false;
         this.Name = "ExportGraphImageDialog";
         this.ShowIcon = false;
         this.ShowInTaskbar = false;
         this.tableLayoutPanel1.ResumeLayout(false);
         this.ResumeLayout(false);

		}

		#endregion
	}
}
