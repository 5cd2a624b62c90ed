namespace EvraRen.UI.Dialogs
{
    partial class OutputValueSettingsDialog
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

        #region Windows Form Designer generated code

        private void InitializeComponent()
        {
            this.tableLayoutPanel1 = new System.Windows.Forms.TableLayoutPanel();
            this._serviceListBox = new System.Windows.Forms.ListBox();
            this._propertyGrid = new System.Windows.Forms.PropertyGrid();
            this._close = new System.Windows.Forms.Button();
            this.tableLayoutPanel1.SuspendLayout();
            this.SuspendLayout();
            // 
            // tableLayoutPanel1
            // 
            this.tableLayoutPanel1.ColumnCount = 2;
            this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 25.28363F));
            this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 74.71637F));
            this.tableLayoutPanel1.Controls.Add(this._serviceListBox, 0, 0);
            this.tableLayoutPanel1.Controls.Add(this._propertyGrid, 1, 0);
            this.tableLayoutPanel1.Controls.Add(this._close, 1, 1);
            this.tableLayoutPanel1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tableLayoutPanel1.Location = new System.Drawing.Point(0, 0);
            this.tableLayoutPanel1.Name = "tableLayoutPanel1";
            this.tableLayoutPanel1.RowCount = 2;
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 90.8046F));
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 9.195402F));
            this.tableLayoutPanel1.Size = new System.Drawing.Size(617, 435);
            this.tableLayoutPanel1.TabIndex = 0;
            // 
            // _serviceListBox
            // 
            this._serviceListBox.Dock = System.Windows.Forms.DockStyle.Fill;
            this._serviceListBox.FormattingEnabled = true;
            this._serviceListBox.Location = new System.Drawing.Point(3, 3);
            this._serviceListBox.Name = "_serviceListBox";
            this._serviceListBox.Size = new System.Drawing.Size(149, 388);
            this._serviceListBox.TabIndex = 0;
            // 
            // _propertyGrid
            // 
            this._propertyGrid.Dock = System.Windows.Forms.DockStyle.Fill;
            this._propertyGrid.Location = new System.Drawing.Point(158, 3);
            this._propertyGrid.Name = "_propertyGrid";
            this._propertyGrid.PropertySort = System.Windows.Forms.PropertySort.NoSort;
            this._propertyGrid.Size = new System.Drawing.Size(456, 388);
            this._propertyGrid.TabIndex = 1;
            this._propertyGrid.ToolbarVisible = false;
            // 
            // _close
            // 
            this._close.Anchor = System.Windows.Forms.AnchorStyles.Right;
            this._close.DialogResult = System.Windows.Forms.DialogResult.OK;
            this._close.Location = new System.Drawing.Point(539, 403);
            this._close.Name = "_close";
            this._close.Size = new System.Drawing.Size(75, 23);
            this._close.TabIndex = 2;
            this._close.Text = "Close";
            this._close.UseVisualStyleBackColor = true;
            // 
            // OutputValueSettingsDialog
            // 
            this.AcceptButton = this._close;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this._close;
            this.ClientSize = new System.Drawing.Size(617, 435);
            this.Controls.Add(this.tableLayoutPanel1);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "OutputValueSettingsDialog";
            this.ShowIcon = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "Output Values Settings";
            this.tableLayoutPanel1.ResumeLayout(false);
            this.ResumeLayout(false);
        }

        #endregion

        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel1;
        private System.Windows.Forms.ListBox _serviceListBox;
        private System.Windows.Forms.PropertyGrid _propertyGrid;
        private System.Windows.Forms.Button _close;
    }
}
