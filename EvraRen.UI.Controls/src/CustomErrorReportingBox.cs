/*
 * A modal error dialog that shows a caption, a message, a severity icon and the tail of a log file
 * from the last session marker onward. Show builds the form, fills the labels and icon, loads the
 * excerpt, shows it modally and disposes it; both private setters run before ShowDialog.
 */
namespace EvraRen.UI.Controls
{
	using System;
	using System.ComponentModel;
	using System.Threading;
	using System.Windows.Forms;
	using EvraRen.UI.Controls.Properties;

	public class CustomErrorReportingBox : Form
	{
		private System.ComponentModel.IContainer components;
		private CustomIconControl _icon;
		private System.Windows.Forms.TableLayoutPanel tableLayoutPanel1;
		private System.Windows.Forms.Label _errorMessageLbl;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.Label _logMessageLbl;
		private System.Windows.Forms.TextBox _logExcerptTxt;
		private System.Windows.Forms.FlowLayoutPanel flowLayoutPanel1;
		private System.Windows.Forms.Button _okBtn;
		private System.Windows.Forms.Button _copyToClipboardBtn;

		public CustomErrorReportingBox()
		{
			this.InitializeComponent();

			this._copyToClipboardBtn.Click += (s, e) =>
			{
				// Clipboard access needs a single-threaded apartment, so the copy runs on a new
				// STA thread and Join blocks the click until it finishes.
				var t = new Thread(() => Clipboard.SetText(this._logExcerptTxt.Text));
				t.SetApartmentState(ApartmentState.STA);
				t.Start();
				t.Join();
			};
		}
		public static void Show(string errorCaption, string errorMessage, string logFilePath, string logSessionStartString, bool isFatalError)
		{
			using (var errorReportingForm = new CustomErrorReportingBox())
			{
				errorReportingForm.SetErrorAndLogMessages(errorCaption, errorMessage, logFilePath, isFatalError);
				errorReportingForm.PasteLogExcerpt(logFilePath, logSessionStartString);
				errorReportingForm.ShowDialog();
			}
		}

		void SetErrorAndLogMessages(string caption, string message, string logFilePath, bool isFatalError)
		{
			this.Text = caption;
			this._errorMessageLbl.Text = message;
			// The label's resource text serves as the format string, with logFilePath as argument
			// 0.
			this._logMessageLbl.Text = string.Format(this._logMessageLbl.Text, logFilePath);
			this._icon.IconType = isFatalError ? CustomIcon.Error : CustomIcon.Warning;
		}

		void PasteLogExcerpt(string filePath, string sessionStartString)
		{
			try
			{
				using (
					var streamreader = new System.IO.StreamReader(
						new System.IO.FileStream(filePath, System.IO.FileMode.Open, System.IO.FileAccess.Read,
							System.IO.FileShare.ReadWrite)))
				{
					string logContents = streamreader.ReadToEnd();
					// The excerpt runs from the last occurrence of the marker to the end; a marker
					// at index 500 in a 2,000-character log gives 1,500 characters.
					int lastIndexOfSessionStart = logContents.LastIndexOf(sessionStartString, StringComparison.Ordinal);
					string logExcerpt = logContents.Substring(lastIndexOfSessionStart,
						logContents.Length - lastIndexOfSessionStart);
					this._logExcerptTxt.Text = logExcerpt;
				}
			}
			catch (Exception)
			{
				// Any failure lands here and shows this message instead, including a missing file
				// or a marker that is not found, since index -1 makes Substring throw.
				this._logExcerptTxt.Text = UiControlsStrings.unableToReadLogFileError;
			}
		}

		#region Dispose

		protected override void Dispose(bool disposing)
		{
			if (disposing && this.components != null)
			{
				this.components.Dispose();
			}
			base.Dispose(disposing);
		}

		#endregion

		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(CustomErrorReportingBox));
			this.tableLayoutPanel1 = new System.Windows.Forms.TableLayoutPanel();
			this._icon = new EvraRen.UI.Controls.CustomIconControl();
			this._errorMessageLbl = new System.Windows.Forms.Label();
			this.label1 = new System.Windows.Forms.Label();
			this._logMessageLbl = new System.Windows.Forms.Label();
			this._logExcerptTxt = new System.Windows.Forms.TextBox();
			this.flowLayoutPanel1 = new System.Windows.Forms.FlowLayoutPanel();
			this._okBtn = new System.Windows.Forms.Button();
			this._copyToClipboardBtn = new System.Windows.Forms.Button();
			this.tableLayoutPanel1.SuspendLayout();
			this.flowLayoutPanel1.SuspendLayout();
			this.SuspendLayout();
			// 
			// tableLayoutPanel1
			// 
			resources.ApplyResources(this.tableLayoutPanel1, "tableLayoutPanel1");
			this.tableLayoutPanel1.Controls.Add(this._icon, 0, 0);
			this.tableLayoutPanel1.Controls.Add(this._errorMessageLbl, 1, 0);
			this.tableLayoutPanel1.Controls.Add(this.label1, 0, 1);
			this.tableLayoutPanel1.Controls.Add(this._logMessageLbl, 0, 2);
			this.tableLayoutPanel1.Controls.Add(this._logExcerptTxt, 0, 3);
			this.tableLayoutPanel1.Controls.Add(this.flowLayoutPanel1, 0, 4);
			this.tableLayoutPanel1.Name = "tableLayoutPanel1";
			// 
			// _icon
			// 
			this._icon.IconType = EvraRen.UI.Controls.CustomIcon.None;
			resources.ApplyResources(this._icon, "_icon");
			this._icon.Name = "_icon";
			// 
			// _errorMessageLbl
			// 
			resources.ApplyResources(this._errorMessageLbl, "_errorMessageLbl");
			this._errorMessageLbl.Name = "_errorMessageLbl";
			// 
			// label1
			// 
			resources.ApplyResources(this.label1, "label1");
			this.label1.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
			this.tableLayoutPanel1.SetColumnSpan(this.label1, 2);
			this.label1.Name = "label1";
			// 
			// _logMessageLbl
			// 
			resources.ApplyResources(this._logMessageLbl, "_logMessageLbl");
			this.tableLayoutPanel1.SetColumnSpan(this._logMessageLbl, 2);
			this._logMessageLbl.Name = "_logMessageLbl";
			// 
			// _logExcerptTxt
			// 
			this.tableLayoutPanel1.SetColumnSpan(this._logExcerptTxt, 2);
			resources.ApplyResources(this._logExcerptTxt, "_logExcerptTxt");
			this._logExcerptTxt.Name = "_logExcerptTxt";
			this._logExcerptTxt.ReadOnly = true;
			// 
			// flowLayoutPanel1
			// 
			resources.ApplyResources(this.flowLayoutPanel1, "flowLayoutPanel1");
			this.flowLayoutPanel1.BackColor = System.Drawing.SystemColors.Control;
			this.tableLayoutPanel1.SetColumnSpan(this.flowLayoutPanel1, 2);
			this.flowLayoutPanel1.Controls.Add(this._okBtn);
			this.flowLayoutPanel1.Controls.Add(this._copyToClipboardBtn);
			this.flowLayoutPanel1.Name = "flowLayoutPanel1";
			// 
			// _okBtn
			// 
			resources.ApplyResources(this._okBtn, "_okBtn");
			this._okBtn.DialogResult = System.Windows.Forms.DialogResult.OK;
			this._okBtn.Name = "_okBtn";
			this._okBtn.UseVisualStyleBackColor = true;
			// 
			// _copyToClipboardBtn
			// 
			resources.ApplyResources(this._copyToClipboardBtn, "_copyToClipboardBtn");
			this._copyToClipboardBtn.Name = "_copyToClipboardBtn";
			this._copyToClipboardBtn.UseVisualStyleBackColor = true;
			// 
			// CustomErrorReportingBox
			// 
			this.AcceptButton = this._okBtn;
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.BackColor = System.Drawing.SystemColors.Window;
			this.Controls.Add(this.tableLayoutPanel1);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.SizableToolWindow;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "CustomErrorReportingBox";
			this.ShowInTaskbar = false;
			this.TopMost = true;
			this.tableLayoutPanel1.ResumeLayout(false);
			this.tableLayoutPanel1.PerformLayout();
			this.flowLayoutPanel1.ResumeLayout(false);
			this.flowLayoutPanel1.PerformLayout();
			this.ResumeLayout(false);
			this.PerformLayout();
		}
    }
}
