using System.Drawing;
using System.Windows.Forms;

namespace EvraRen.UI.Controls
{
    /// <summary>
    /// Small captionless progress window with a title and a progress bar. The bar runs as a marquee until a
    /// percentage is set. It is closed by setting DialogResult.
    /// </summary>
    public class SimpleProgressDialog : Form, IBackgroundModalDialog
    {
        private readonly Label _titleLbl;
        private readonly ProgressBar _progressBar;

        public SimpleProgressDialog()
        {
            _titleLbl = new Label
            {
                AutoEllipsis = true,
                Dock = DockStyle.Top,
                Height = 30,
                TextAlign = ContentAlignment.MiddleLeft
            };
            _progressBar = new ProgressBar
            {
                Dock = DockStyle.Top,
                Height = 23,
                Style = ProgressBarStyle.Marquee,
                MarqueeAnimationSpeed = 30
            };

            SuspendLayout();
            ClientSize = new Size(360, 75);
            Padding = new Padding(12, 6, 12, 12);
            Controls.Add(_progressBar);
            Controls.Add(_titleLbl);
            ControlBox = false;
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            MinimizeBox = false;
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterParent;
            ResumeLayout(false);
        }

        /// <summary>
        /// Shown above the bar.
        /// </summary>
        public string Title
        {
            get { return _titleLbl.Text; }
            set { _titleLbl.Text = value; }
        }

        /// <summary>
        /// Progress from 0 to 100; values outside are clamped.
        /// </summary>
        public int Percentage
        {
            get { return _progressBar.Value; }
            set
            {
                _progressBar.Style = ProgressBarStyle.Continuous;
                _progressBar.Value = System.Math.Max(_progressBar.Minimum, System.Math.Min(_progressBar.Maximum, value));
            }
        }
    }
}
