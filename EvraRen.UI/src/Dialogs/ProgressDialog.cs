using System.ComponentModel;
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
            var resources = new ComponentResourceManager(typeof(ProgressDialog));
            var table = new TableLayoutPanel { ColumnCount = 1, RowCount = 6 };
            resources.ApplyResources(table, "tableLayoutPanel1");
            MainLabel = new Label { Font = new Font(Font, FontStyle.Bold) };
            resources.ApplyResources(MainLabel, "MainLabel");
            ProgressBarLbl = new Label();
            resources.ApplyResources(ProgressBarLbl, "ProgressBarLbl");
            ProgressBar = new ProgressBar();
            resources.ApplyResources(ProgressBar, "ProgressBar");
            ProgressBarTotalLbl = new Label();
            resources.ApplyResources(ProgressBarTotalLbl, "ProgressBarTotalLbl");
            ProgressBarTotal = new ProgressBar();
            resources.ApplyResources(ProgressBarTotal, "ProgressBarTotal");
            var cancel = new Button { DialogResult = DialogResult.Cancel };
            resources.ApplyResources(cancel, "_cancelBtn");
            table.Controls.AddRange(new Control[] { MainLabel, ProgressBarLbl, ProgressBar, ProgressBarTotalLbl, ProgressBarTotal, cancel });

            Controls.Add(table);
            CancelButton = cancel;
            resources.ApplyResources(this, "$this");
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = MinimizeBox = false;
            ShowInTaskbar = false;
        }

        public Label MainLabel { get; private set; }

        public Label ProgressBarLbl { get; private set; }

        public ProgressBar ProgressBar { get; private set; }

        public Label ProgressBarTotalLbl { get; private set; }

        public ProgressBar ProgressBarTotal { get; private set; }
    }
}
