namespace EvraRen.UI.Panels
{
    partial class SelectExportedDataPanel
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
            this.tableLayoutPanel1 = new System.Windows.Forms.TableLayoutPanel();
            this.label1 = new System.Windows.Forms.Label();
            this.label2 = new System.Windows.Forms.Label();
            this._availableValues = new System.Windows.Forms.ListBox();
            this._selectedValues = new System.Windows.Forms.ListBox();
            this._selectButton = new System.Windows.Forms.Button();
            this._unselectButton = new System.Windows.Forms.Button();
            this._addAllAvailable = new System.Windows.Forms.Button();
            this._removeAllSelected = new System.Windows.Forms.Button();
            this.tableLayoutPanel1.SuspendLayout();
            this.SuspendLayout();
            // 
            // tableLayoutPanel1
            // 
            this.tableLayoutPanel1.ColumnCount = 3;
            this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 50F));
            this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 50F));
            this.tableLayoutPanel1.Controls.Add(this.label1, 0, 0);
            this.tableLayoutPanel1.Controls.Add(this.label2, 2, 0);
            this.tableLayoutPanel1.Controls.Add(this._availableValues, 0, 1);
            this.tableLayoutPanel1.Controls.Add(this._selectedValues, 2, 1);
            this.tableLayoutPanel1.Controls.Add(this._selectButton, 1, 1);
            this.tableLayoutPanel1.Controls.Add(this._unselectButton, 1, 2);
            this.tableLayoutPanel1.Controls.Add(this._addAllAvailable, 0, 3);
            this.tableLayoutPanel1.Controls.Add(this._removeAllSelected, 2, 3);
            this.tableLayoutPanel1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tableLayoutPanel1.Location = new System.Drawing.Point(0, 0);
            this.tableLayoutPanel1.Name = "tableLayoutPanel1";
            this.tableLayoutPanel1.RowCount = 4;
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 50F));
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 50F));
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tableLayoutPanel1.Size = new System.Drawing.Size(395, 234);
            this.tableLayoutPanel1.TabIndex = 0;
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(3, 0);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(87, 13);
            this.label1.TabIndex = 0;
            this.label1.Text = "Available values:";
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(219, 0);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(86, 13);
            this.label2.TabIndex = 1;
            this.label2.Text = "Selected values:";
            // 
            // _availableValues
            // 
            this._availableValues.Dock = System.Windows.Forms.DockStyle.Fill;
            this._availableValues.FormattingEnabled = true;
            this._availableValues.HorizontalScrollbar = true;
            this._availableValues.Location = new System.Drawing.Point(3, 16);
            this._availableValues.Name = "_availableValues";
            this.tableLayoutPanel1.SetRowSpan(this._availableValues, 2);
            this._availableValues.Size = new System.Drawing.Size(172, 186);
            this._availableValues.Sorted = true;
            this._availableValues.TabIndex = 2;
            // 
            // _selectedValues
            // 
            this._selectedValues.Dock = System.Windows.Forms.DockStyle.Fill;
            this._selectedValues.FormattingEnabled = true;
            this._selectedValues.HorizontalScrollbar = true;
            this._selectedValues.Location = new System.Drawing.Point(219, 16);
            this._selectedValues.Name = "_selectedValues";
            this.tableLayoutPanel1.SetRowSpan(this._selectedValues, 2);
            this._selectedValues.Size = new System.Drawing.Size(173, 186);
            this._selectedValues.Sorted = true;
            this._selectedValues.TabIndex = 3;
            // 
            // _selectButton
            // 
            this._selectButton.Anchor = System.Windows.Forms.AnchorStyles.Bottom;
            this._selectButton.Location = new System.Drawing.Point(181, 83);
            this._selectButton.Name = "_selectButton";
            this._selectButton.Size = new System.Drawing.Size(32, 23);
            this._selectButton.TabIndex = 4;
            this._selectButton.Text = ">";
            this._selectButton.UseVisualStyleBackColor = true;
            // 
            // _unselectButton
            // 
            this._unselectButton.Location = new System.Drawing.Point(181, 112);
            this._unselectButton.Name = "_unselectButton";
            this._unselectButton.Size = new System.Drawing.Size(32, 23);
            this._unselectButton.TabIndex = 5;
            this._unselectButton.Text = "<";
            this._unselectButton.UseVisualStyleBackColor = true;
            // 
            // _addAllAvailable
            // 
            this._addAllAvailable.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this._addAllAvailable.Location = new System.Drawing.Point(100, 208);
            this._addAllAvailable.Name = "_addAllAvailable";
            this._addAllAvailable.Size = new System.Drawing.Size(75, 23);
            this._addAllAvailable.TabIndex = 6;
            this._addAllAvailable.Text = "Add all";
            this._addAllAvailable.UseVisualStyleBackColor = true;
            // 
            // _removeAllSelected
            // 
            this._removeAllSelected.Location = new System.Drawing.Point(219, 208);
            this._removeAllSelected.Name = "_removeAllSelected";
            this._removeAllSelected.Size = new System.Drawing.Size(75, 23);
            this._removeAllSelected.TabIndex = 7;
            this._removeAllSelected.Text = "Remove all";
            this._removeAllSelected.UseVisualStyleBackColor = true;
            // 
            // SelectExportedDataPanel
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.tableLayoutPanel1);
            this.Name = "SelectExportedDataPanel";
            this.Size = new System.Drawing.Size(395, 234);
            this.tableLayoutPanel1.ResumeLayout(false);
            this.tableLayoutPanel1.PerformLayout();
            this.ResumeLayout(false);
        }

        #endregion

        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel1;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.ListBox _availableValues;
        private System.Windows.Forms.ListBox _selectedValues;
        private System.Windows.Forms.Button _selectButton;
        private System.Windows.Forms.Button _unselectButton;
        private System.Windows.Forms.Button _addAllAvailable;
        private System.Windows.Forms.Button _removeAllSelected;
    }
}
