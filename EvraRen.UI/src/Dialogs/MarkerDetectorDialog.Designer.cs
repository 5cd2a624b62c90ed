namespace EvraRen.UI.Dialogs
{
	using System.CodeDom.Compiler;
	using System.ComponentModel;
	using System.Windows.Forms;
	using EvraRen.UI.Controls;
	
	[GeneratedCode("WinFormsDesigner", "1.0.0.0")]
	partial class MarkerDetectorDialog
	{
		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		/// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				if (components != null)
					components.Dispose();
			}
			base.Dispose(disposing);
		}
		
		#region Windows Form Designer generated code

		/// <summary>
		/// This method is required for Windows Forms designer support.
		/// Do not change the method contents inside the source code editor. The Forms designer might
		/// not be able to load this method if it was changed manually.
		/// </summary>
		[GeneratedCode("WinFormsDesigner", "1.0.0.0")]
		private void InitializeComponent()
		{
			this.components = new Container();
			ComponentResourceManager resources = new ComponentResourceManager(typeof(MarkerDetectorDialog));
			this._edgeCountAfterLabel = new Label();
			this._edgeAfterCount = new NumericUpDownEx();
			this._edgeCountLabel = new Label();
			this._edgeBeforeCount = new NumericUpDownEx();
			this._typeLabel = new Label();
			this._lineDirectionLabel = new Label();
			this._lineCountLabel = new Label();
			this._edgeDirectionLabel = new Label();
			this._acceptButton = new Button();
			this._cancelButton = new Button();
			this._markerType = new AdjustableComboBox();
			this._lineDirection = new AdjustableComboBox();
			this._lineCount = new NumericUpDownEx();
			this._edgeDirection = new AdjustableComboBox();
			this.tableLayoutPanel1 = new TableLayoutPanel();
			this._autoPair = new AdjustableComboBox();
			this._autoPairLabel = new Label();
			this._edgeCountBeforeLabel = new Label();
			this._toolTip = new ToolTip(this.components);
			((ISupportInitialize)(this._edgeAfterCount)).BeginInit();
			((ISupportInitialize)(this._edgeBeforeCount)).BeginInit();
			((ISupportInitialize)(this._lineCount)).BeginInit();
			this.tableLayoutPanel1.SuspendLayout();
			this.SuspendLayout();
			resources.ApplyResources(this._edgeCountAfterLabel, "_edgeCountAfterLabel");
			this._edgeCountAfterLabel.Name = "_edgeCountAfterLabel";
			resources.ApplyResources(this._edgeAfterCount, "_edgeAfterCount");
			this._edgeAfterCount.IgnoreMouseWheelWhenNotFocused = false;
			this._edgeAfterCount.Name = "_edgeAfterCount";
			resources.ApplyResources(this._edgeCountLabel, "_edgeCountLabel");
			this._edgeCountLabel.Name = "_edgeCountLabel";
			resources.ApplyResources(this._edgeBeforeCount, "_edgeBeforeCount");
			this._edgeBeforeCount.IgnoreMouseWheelWhenNotFocused = false;
			this._edgeBeforeCount.Name = "_edgeBeforeCount";
			resources.ApplyResources(this._typeLabel, "_typeLabel");
			this._typeLabel.Name = "_typeLabel";
			resources.ApplyResources(this._lineDirectionLabel, "_lineDirectionLabel");
			this._lineDirectionLabel.Name = "_lineDirectionLabel";
			resources.ApplyResources(this._lineCountLabel, "_lineCountLabel");
			this._lineCountLabel.Name = "_lineCountLabel";
			resources.ApplyResources(this._edgeDirectionLabel, "_edgeDirectionLabel");
			this._edgeDirectionLabel.Name = "_edgeDirectionLabel";
			resources.ApplyResources(this._acceptButton, "_acceptButton");
			this._acceptButton.DialogResult = DialogResult.OK;
			this._acceptButton.Name = "_acceptButton";
			this._acceptButton.UseVisualStyleBackColor = true;
			resources.ApplyResources(this._cancelButton, "_cancelButton");
			this._cancelButton.DialogResult = DialogResult.Cancel;
			this._cancelButton.Name = "_cancelButton";
			this._cancelButton.UseVisualStyleBackColor = true;
			resources.ApplyResources(this._markerType, "_markerType");
			this._markerType.DropDownStyle = ComboBoxStyle.DropDownList;
			this._markerType.FormattingEnabled = true;
			this._markerType.IgnoreMouseWheelWhenNotFocused = false;
			this._markerType.Name = "_markerType";
			resources.ApplyResources(this._lineDirection, "_lineDirection");
			this._lineDirection.DropDownStyle = ComboBoxStyle.DropDownList;
			this._lineDirection.FormattingEnabled = true;
			this._lineDirection.IgnoreMouseWheelWhenNotFocused = false;
			this._lineDirection.Name = "_lineDirection";
			resources.ApplyResources(this._lineCount, "_lineCount");
			this._lineCount.IgnoreMouseWheelWhenNotFocused = false;
			this._lineCount.Name = "_lineCount";
			resources.ApplyResources(this._edgeDirection, "_edgeDirection");
			this._edgeDirection.DropDownStyle = ComboBoxStyle.DropDownList;
			this._edgeDirection.FormattingEnabled = true;
			this._edgeDirection.IgnoreMouseWheelWhenNotFocused = false;
			this._edgeDirection.Name = "_edgeDirection";
			resources.ApplyResources(this.tableLayoutPanel1, "tableLayoutPanel1");
			this.tableLayoutPanel1.Controls.Add(this._autoPair, 1, 1);
			this.tableLayoutPanel1.Controls.Add(this._autoPairLabel, 0, 1);
			this.tableLayoutPanel1.Controls.Add(this._edgeAfterCount, 1, 7);
			this.tableLayoutPanel1.Controls.Add(this._edgeCountAfterLabel, 0, 7);
			this.tableLayoutPanel1.Controls.Add(this._edgeCountBeforeLabel, 0, 6);
			this.tableLayoutPanel1.Controls.Add(this._typeLabel, 0, 0);
			this.tableLayoutPanel1.Controls.Add(this._edgeBeforeCount, 1, 6);
			this.tableLayoutPanel1.Controls.Add(this._markerType, 1, 0);
			this.tableLayoutPanel1.Controls.Add(this._lineDirection, 1, 2);
			this.tableLayoutPanel1.Controls.Add(this._edgeCountLabel, 0, 5);
			this.tableLayoutPanel1.Controls.Add(this._lineDirectionLabel, 0, 2);
			this.tableLayoutPanel1.Controls.Add(this._edgeDirection, 1, 4);
			this.tableLayoutPanel1.Controls.Add(this._edgeDirectionLabel, 0, 4);
			this.tableLayoutPanel1.Controls.Add(this._lineCount, 1, 3);
			this.tableLayoutPanel1.Controls.Add(this._lineCountLabel, 0, 3);
			this.tableLayoutPanel1.Name = "tableLayoutPanel1";
			resources.ApplyResources(this._autoPair, "_autoPair");
			this._autoPair.DropDownStyle = ComboBoxStyle.DropDownList;
			this._autoPair.FormattingEnabled = true;
			this._autoPair.IgnoreMouseWheelWhenNotFocused = false;
			this._autoPair.Name = "_autoPair";
			resources.ApplyResources(this._autoPairLabel, "_autoPairLabel");
			this._autoPairLabel.Name = "_autoPairLabel";
			resources.ApplyResources(this._edgeCountBeforeLabel, "_edgeCountBeforeLabel");
			this._edgeCountBeforeLabel.Name = "_edgeCountBeforeLabel";
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = AutoScaleMode.Font;
			this.Controls.Add(this.tableLayoutPanel1);
			this.Controls.Add(this._cancelButton);
			this.Controls.Add(this._acceptButton);
			this.FormBorderStyle = FormBorderStyle.FixedToolWindow;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "MarkerDetectorDialog";
			((ISupportInitialize)(this._edgeAfterCount)).EndInit();
			((ISupportInitialize)(this._edgeBeforeCount)).EndInit();
			((ISupportInitialize)(this._lineCount)).EndInit();
			this.tableLayoutPanel1.ResumeLayout(false);
			this.ResumeLayout(false);
			this.PerformLayout();
		}

		#endregion

		private IContainer components;
		private Button _acceptButton;
		private Button _cancelButton;
		private AdjustableComboBox _markerType;
		private AdjustableComboBox _lineDirection;
		private NumericUpDownEx _lineCount;
		private AdjustableComboBox _edgeDirection;
		private NumericUpDownEx _edgeBeforeCount;
		private NumericUpDownEx _edgeAfterCount;
		private Label _typeLabel;
		private Label _lineDirectionLabel;
		private Label _lineCountLabel;
		private Label _edgeDirectionLabel;
		private Label _edgeCountLabel;
		private Label _edgeCountAfterLabel;
		private TableLayoutPanel tableLayoutPanel1;
		private Label _edgeCountBeforeLabel;
		private AdjustableComboBox _autoPair;
		private Label _autoPairLabel;
		private ToolTip _toolTip;
	}
}
