using EvraRen.SSG;

namespace EvraRen.SSG.Sw {
	partial class SwSelectionControl {
		static readonly IDecisionTreeNode RootNode = ModuleConfigurator.Build();


		/// <summary> 
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components = null;

		/// <summary> 
		/// Clean up any resources being used.
		/// </summary>
		/// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
		protected override void Dispose(bool disposing) {
			if (disposing && (components != null)) {
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		#region Component Designer generated code

		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		void InitializeComponent() {
			this._flowLayoutForSelection = new EvraRen.SSG.Controls.StretchFlowLayoutPanel();
			System.Windows.Forms.Label _pageTitleLabel = new System.Windows.Forms.Label();
			this.SuspendLayout();
			// 
			// _pageTitleLabel
			// 
			_pageTitleLabel.AutoSize = true;
			_pageTitleLabel.Font = new System.Drawing.Font("Microsoft Sans Serif", 15.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(238)));
			_pageTitleLabel.ForeColor = System.Drawing.SystemColors.HotTrack;
			_pageTitleLabel.Location = new System.Drawing.Point(7, 12);
			_pageTitleLabel.Name = "_pageTitleLabel";
			_pageTitleLabel.Size = new System.Drawing.Size(210, 25);
			_pageTitleLabel.TabIndex = 4;
			_pageTitleLabel.Text = "Test Requirements";
			// 
			// _flowLayoutForSelection
			// 
			this._flowLayoutForSelection.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
			this._flowLayoutForSelection.FlowDirection = System.Windows.Forms.FlowDirection.TopDown;
			this._flowLayoutForSelection.Location = new System.Drawing.Point(12, 40);
			this._flowLayoutForSelection.Name = "_flowLayoutForSelection";
			this._flowLayoutForSelection.Padding = new System.Windows.Forms.Padding(10);
			this._flowLayoutForSelection.Size = new System.Drawing.Size(425, 274);
			this._flowLayoutForSelection.TabIndex = 2;
			this._flowLayoutForSelection.WrapContents = false;
			// 
			// SwSelectionControl
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.BackColor = System.Drawing.SystemColors.Window;
			this.Controls.Add(this._flowLayoutForSelection);
			this.Controls.Add(_pageTitleLabel);
			this.Name = "SwSelectionControl";
			this.Size = new System.Drawing.Size(449, 326);
			this.ResumeLayout(false);
			this.PerformLayout();
		}
		#endregion

		EvraRen.SSG.Controls.StretchFlowLayoutPanel _flowLayoutForSelection;
	}
}
