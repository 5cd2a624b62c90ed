using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;

namespace EvraRen.UI.Dialogs
{
    /// <summary>
    /// Asks where the model points stand in a CSV file: the first of the three position columns
    /// (X, Y, Z) and the column of the values (-1 for none), counted from 0, with the first lines
    /// of the file shown.
    /// </summary>
    public class CsvModelSettingsDialog : Form
    {
        private const int PreviewLineCount = 10;

        private readonly TextBox _preview;
        private readonly NumericUpDown _positionColumn;
        private readonly NumericUpDown _valuesColumn;

        public CsvModelSettingsDialog()
        {
            _preview = new TextBox { Multiline = true, ReadOnly = true, ScrollBars = ScrollBars.Both, WordWrap = false, Dock = DockStyle.Fill, Font = new Font(FontFamily.GenericMonospace, 8.25f) };
            _positionColumn = new NumericUpDown { Minimum = 0, Maximum = 1000, Value = 0, Dock = DockStyle.Fill };
            _valuesColumn = new NumericUpDown { Minimum = -1, Maximum = 1000, Value = 3, Dock = DockStyle.Fill };
            var ok = new Button { Text = "OK", DialogResult = DialogResult.OK, Anchor = AnchorStyles.Right };
            var cancel = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel, Anchor = AnchorStyles.Right };

            var table = new TableLayoutPanel { Dock = DockStyle.Fill, ColumnCount = 3, RowCount = 4, Padding = new Padding(8) };
            table.ColumnStyles.Add(new ColumnStyle(SizeType.AutoSize));
            table.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100));
            table.ColumnStyles.Add(new ColumnStyle(SizeType.AutoSize));
            table.RowStyles.Add(new RowStyle(SizeType.Percent, 100));
            table.Controls.Add(_preview, 0, 0);
            table.SetColumnSpan(_preview, 3);
            table.Controls.Add(new Label { Text = "First position column (X, Y, Z)", AutoSize = true, Anchor = AnchorStyles.Left }, 0, 1);
            table.Controls.Add(_positionColumn, 1, 1);
            table.SetColumnSpan(_positionColumn, 2);
            table.Controls.Add(new Label { Text = "Values column (-1: none)", AutoSize = true, Anchor = AnchorStyles.Left }, 0, 2);
            table.Controls.Add(_valuesColumn, 1, 2);
            table.SetColumnSpan(_valuesColumn, 2);
            table.Controls.Add(ok, 1, 3);
            table.Controls.Add(cancel, 2, 3);
            Controls.Add(table);

            AcceptButton = ok;
            CancelButton = cancel;
            Text = "CSV model";
            ClientSize = new Size(480, 320);
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterParent;
        }

        public int PositionColumnStartIndex
        {
            get { return (int)_positionColumn.Value; }
        }

        public int ValuesColumnIndex
        {
            get { return (int)_valuesColumn.Value; }
        }

        /// <summary>
        /// Shows the first lines of the file.
        /// </summary>
        public void InitCsvPreview(string filePath)
        {
            _preview.Lines = File.ReadLines(filePath).Take(PreviewLineCount).ToArray();
        }
    }
}
