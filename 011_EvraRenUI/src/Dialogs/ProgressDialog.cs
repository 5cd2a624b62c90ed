using System.Drawing;
using System.Windows.Forms;

namespace EvraRen.UI.Dialogs
{
    /// <summary>
    /// Shows the progress of a download: a heading, the current file with its progress bar and the
    /// files downloaded so far with theirs. Cancel closes it with <see cref="DialogResult.Cancel"/>;
    /// the caller closes it with OK when the work is done.
    /// </summary>
    public class ProgressDialog : Form
    {
        public ProgressDialog()
        {
            var table = new TableLayoutPanel { Dock = DockStyle.Fill, ColumnCount = 1, RowCount = 6, Padding = new Padding(8) };
            MainLabel = new Label { AutoSize = true, Font = new Font(Font, FontStyle.Bold), Margin = new Padding(3, 3, 3, 9) };
            ProgressBarLbl = new Label { AutoSize = true };
            ProgressBar = new ProgressBar { Dock = DockStyle.Fill, Height = 20 };
            ProgressBarTotalLbl = new Label { AutoSize = true };
            ProgressBarTotal = new ProgressBar { Dock = DockStyle.Fill, Height = 20 };
            var cancel = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel, Anchor = AnchorStyles.Right };
            table.Controls.AddRange(new Control[] { MainLabel, ProgressBarLbl, ProgressBar, ProgressBarTotalLbl, ProgressBarTotal, cancel });

            Controls.Add(table);
            CancelButton = cancel;
            ClientSize = new Size(420, 190);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = MinimizeBox = false;
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterParent;
        }

        public Label MainLabel { get; private set; }

        public Label ProgressBarLbl { get; private set; }

        public ProgressBar ProgressBar { get; private set; }

        public Label ProgressBarTotalLbl { get; private set; }

        public ProgressBar ProgressBarTotal { get; private set; }
    }
}
