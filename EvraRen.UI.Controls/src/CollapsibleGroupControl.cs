/*
 * Shows a flat button-style check box as a header above a group box that holds a docked panel for
 * child controls. Collapsed is the inverse of the check box's Checked state, and the
 * CheckedChanged handler hides the group box when it is unchecked, so with AutoSize on the control
 * shrinks to the header. The designer classes expose the inner panel as a design surface and hide
 * layout properties that the code sets itself.
 */
namespace EvraRen.UI.Controls
{
	using System.Collections;
	using System.ComponentModel;
	using System.Drawing;
	using System.Windows.Forms;
	using System.Windows.Forms.Design;
	using EvraRen.UI.Controls.Properties;
	using EvraRen.Utilities;

	[Designer(typeof(CollapsibleGroupControlDesigner))]
	public sealed class CollapsibleGroupControl : UserControl
	{
		private System.ComponentModel.IContainer components;
		private System.Windows.Forms.GroupBox _groupBox;
		private CustomCheckBox _checkBox;
		private CustomPanel _panel;

		public CollapsibleGroupControl()
		{
			this.InitializeComponent();

			// In the designer the constructor stops here, so the group box stays visible and the
			// auto-size settings are not forced.
			if (FormExtensions.IsInDesignMode())
			{
				return;
			}

			this._groupBox.AutoSize = this._panel.AutoSize = this.AutoSize = true;
			this._groupBox.Visible = !this.Collapsed;

			// The handler reads Collapsed after the change, so unchecking hides the body and
			// checking shows it again.
			this._checkBox.CheckedChanged += (s, e) => { this._groupBox.Visible = !this.Collapsed; };
		}

		[Category("Appearance")]
		[Localizable(true)]
		public string Caption
		{
			get { return this._checkBox.Text; }
			set { this._checkBox.Text = value; }
		}

		[Category("Appearance")]
		public bool Collapsed
		{
			get { return !this._checkBox.Checked; }
			set { this._checkBox.Checked = !value; }
		}

		[Category("Appearance")]
		public Image Image
		{
			get { return this._checkBox.Image; }
			set { this._checkBox.Image = value; }
		}

		[Category("Appearance")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		public Panel WorkingArea
		{
			get
			{
				return this._panel;
			}
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing && this.components != null)
			{
				this.components.Dispose();
			}
			base.Dispose(disposing);
		}

		private void InitializeComponent()
		{
			this._groupBox = new System.Windows.Forms.GroupBox();
			this._panel = new CustomPanel();
			this._checkBox = new CustomCheckBox();
			this._groupBox.SuspendLayout();
			this.SuspendLayout();
			// 
			// _groupBox
			// 
			this._groupBox.BackColor = System.Drawing.SystemColors.ButtonHighlight;
			this._groupBox.Controls.Add(this._panel);
			this._groupBox.Dock = System.Windows.Forms.DockStyle.Fill;
			this._groupBox.Location = new System.Drawing.Point(0, 0);
			this._groupBox.Name = "_groupBox";
			this._groupBox.Padding = new System.Windows.Forms.Padding(3, 12, 3, 3);
			this._groupBox.Size = new System.Drawing.Size(200, 150);
			this._groupBox.TabIndex = 0;
			this._groupBox.TabStop = false;
			// 
			// _panel
			// 
			this._panel.BackColor = System.Drawing.Color.Transparent;
			this._panel.Location = new System.Drawing.Point(3, 25);
			this._panel.Name = "_panel";
			this._panel.Padding = new System.Windows.Forms.Padding(0, 5, 0, 0);
			this._panel.Size = new System.Drawing.Size(194, 122);
			this._panel.TabIndex = 0;
			// 
			// _checkBox
			// 
			this._checkBox.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
			| System.Windows.Forms.AnchorStyles.Right)));
			this._checkBox.Appearance = System.Windows.Forms.Appearance.Button;
			this._checkBox.AutoEllipsis = true;
			this._checkBox.BackColor = System.Drawing.SystemColors.Control;
			this._checkBox.Checked = true;
			this._checkBox.CheckState = System.Windows.Forms.CheckState.Checked;
			this._checkBox.FlatAppearance.BorderColor = System.Drawing.Color.Black;
			this._checkBox.FlatAppearance.CheckedBackColor = System.Drawing.SystemColors.Control;
			this._checkBox.FlatAppearance.MouseDownBackColor = System.Drawing.SystemColors.ControlDark;
			this._checkBox.FlatAppearance.MouseOverBackColor = System.Drawing.SystemColors.ControlDark;
			this._checkBox.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
			this._checkBox.Font = new System.Drawing.Font("Microsoft Sans Serif", 10F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(238)));
			this._checkBox.ImageAlign = System.Drawing.ContentAlignment.TopLeft;
			this._checkBox.Location = new System.Drawing.Point(3, 0);
			this._checkBox.Name = "_checkBox";
			this._checkBox.Padding = new System.Windows.Forms.Padding(0, 0, 12, 0);
			this._checkBox.Size = new System.Drawing.Size(194, 27);
			this._checkBox.TabIndex = 0;
			this._checkBox.Text = "CollapsibleGroupControl";
			this._checkBox.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
			this._checkBox.TextImageRelation = System.Windows.Forms.TextImageRelation.ImageBeforeText;
			this._checkBox.UseMnemonic = false;
			this._checkBox.UseVisualStyleBackColor = false;
			// 
			// CollapsibleGroupControl
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
			this.Controls.Add(this._checkBox);
			this.Controls.Add(this._groupBox);
			this.Name = "CollapsibleGroupControl";
			this.Size = new System.Drawing.Size(200, 150);
			this._groupBox.ResumeLayout(false);
			this.ResumeLayout(false);
		}

		private sealed class CustomCheckBox : CheckBox
		{
			public CustomCheckBox()
			{
				this.AutoSize = false;
				this.Appearance = Appearance.Button;
				this.FlatStyle = FlatStyle.Flat;
				this.Checked = true;
				this.ImageAlign = ContentAlignment.MiddleLeft;
				this.TextAlign = ContentAlignment.MiddleCenter;
			}

			protected override void OnPaint(PaintEventArgs e)
			{
				base.OnPaint(e);

				// Checked shows the minus glyph and unchecked the plus; a disabled box uses its
				// own glyph whatever the checked state.
				Icon image = this.Enabled ? this.Checked ? Icons.Minus : Icons.Plus : Icons.Disabled;

				// The icon sits 6 pixels in from the right edge, centred vertically; for the 194
				// by 27 header and a 16-pixel icon, x is 194 - 16 - 6 = 172 and y is 13 - 8 = 5.
				var imageX = this.Size.Width - image.Width - 6;
				var imageY = this.Size.Height / 2 - image.Height / 2;

				if (this.Enabled)
				{
					e.Graphics.DrawIcon(image, imageX, imageY);
				}
				else
				{
					using (Bitmap bmp = image.ToBitmap())
					{
						ControlPaint.DrawImageDisabled(e.Graphics, bmp, imageX, imageY, Color.Empty);
					}
				}
			}
		}

		private class CustomPanelDesigner : ScrollableControlDesigner
		{
			protected override void PreFilterProperties(IDictionary properties)
			{
				properties.Remove("AutoSize");
				properties.Remove("AutoSizeMode");
				properties.Remove("Anchor");
				properties.Remove("Dock");

				base.PreFilterProperties(properties);
			}
		}

		[Designer(typeof(CustomPanelDesigner))]
		private sealed class CustomPanel : Panel
		{
			public CustomPanel()
			{
				this.Dock = DockStyle.Fill;
			}
		}
	}

	public class CollapsibleGroupControlDesigner : ParentControlDesigner
	{
		public override void Initialize(IComponent component)
		{
			base.Initialize(component);

			var cic = this.Control as CollapsibleGroupControl;
			if (cic != null)
			{
				// Makes the panel a design-time drop target, so controls dropped on it in the
				// designer land inside the group.
				this.EnableDesignMode(cic.WorkingArea, "WorkingArea");
			}
		}

		protected override void PreFilterProperties(IDictionary properties)
		{
			properties.Remove("AutoSize");
			properties.Remove("AutoSizeMode");

			base.PreFilterProperties(properties);
		}
	}
}
