// Stand-in for the AeroWizard library's wizard control, which no registry serves; only the members
// 011 and 030 call. It is a page container with a frame of its own: the title with its icon and the
// selected page's text at the top, the pages in the middle and its own Back, Next/Finish and Cancel
// buttons at the bottom. Each time its form is shown it starts on the first page that is not
// suppressed; finishing sets the form's result to OK, Cancel to Cancel.
using System;
using System.Drawing;
using System.Windows.Forms;

namespace AeroWizard
{
	public class WizardControl : WizardPageContainer
	{
		private readonly Panel _pageArea;
		private readonly Label _titleLabel;
		private readonly PictureBox _titleIconBox;
		private readonly Label _pageTextLabel;
		private Icon _titleIcon;

		public WizardControl()
		{
			_pageArea = new Panel { Dock = DockStyle.Fill };
			_titleLabel = new Label { Dock = DockStyle.Fill, TextAlign = ContentAlignment.MiddleLeft };
			_titleIconBox = new PictureBox { Dock = DockStyle.Left, Width = 0, SizeMode = PictureBoxSizeMode.CenterImage };
			var titleBar = new Panel { Dock = DockStyle.Top, Height = 28, Padding = new Padding(4, 0, 0, 0) };
			titleBar.Controls.Add(_titleLabel);
			titleBar.Controls.Add(_titleIconBox);
			_pageTextLabel = new Label { Dock = DockStyle.Top, Height = 30, TextAlign = ContentAlignment.MiddleLeft, Padding = new Padding(12, 0, 0, 0) };
			_pageTextLabel.Font = new Font(_pageTextLabel.Font.FontFamily, 12f);
			var commands = new FlowLayoutPanel { Dock = DockStyle.Bottom, Height = 40, FlowDirection = FlowDirection.RightToLeft, Padding = new Padding(6), BackColor = SystemColors.Control };
			var cancel = new Button { Name = "cancelButton" };
			var next = new Button { Name = "nextButton" };
			var back = new Button { Name = "backButton" };
			commands.Controls.AddRange(new Control[] { cancel, next, back });
			Controls.Add(_pageArea);
			Controls.Add(_pageTextLabel);
			Controls.Add(titleBar);
			Controls.Add(commands);
			BackButton = back;
			NextButton = next;
			CancelButton = cancel;
		}

		public string Title
		{
			get { return _titleLabel.Text; }
			set { _titleLabel.Text = value; }
		}

		public Icon TitleIcon
		{
			get { return _titleIcon; }
			set
			{
				_titleIcon = value;
				_titleIconBox.Image = value == null ? null : new Bitmap(value.ToBitmap(), 16, 16);
				_titleIconBox.Width = value == null ? 0 : 24;
			}
		}

		protected override Control PageArea => _pageArea;

		protected override void OnVisibleChanged(EventArgs e)
		{
			if (Visible)
				RestartPages();
			base.OnVisibleChanged(e);
		}

		protected override void OnFinished()
		{
			base.OnFinished();
			CloseForm(DialogResult.OK);
		}

		protected internal override void UpdateButtons()
		{
			base.UpdateButtons();
			if (_pageTextLabel != null)
				_pageTextLabel.Text = SelectedPage?.Text;
		}
	}
}
