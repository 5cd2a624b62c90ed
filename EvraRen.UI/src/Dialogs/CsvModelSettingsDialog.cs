using System.ComponentModel;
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
        /// <summary>
        /// Only this many lines are read for the preview, however long the file is.
        /// </summary>
        private const int PreviewLineCount = 10;

        private readonly TextBox _preview;
        private readonly NumericUpDown _positionColumn;
        private readonly NumericUpDown _valuesColumn;

        public CsvModelSettingsDialog()
        {
            var resources = new ComponentResourceManager(typeof(CsvModelSettingsDialog));
            _preview = new TextBox { Multiline = true, ReadOnly = true, ScrollBars = ScrollBars.Both, WordWrap = false, Font = new Font(FontFamily.GenericMonospace, 8.25f) };
            resources.ApplyResources(_preview, "_preview");
            // The three position columns are this index and the next two: 0 gives X=0, Y=1, Z=2.
            _positionColumn = new NumericUpDown { Minimum = 0, Maximum = 1000, Value = 0 };
            resources.ApplyResources(_positionColumn, "_positionColumn");
            // -1 means the file has no values column. The default 3 is the first column after
            // positions that start at 0.
            _valuesColumn = new NumericUpDown { Minimum = -1, Maximum = 1000, Value = 3 };
            resources.ApplyResources(_valuesColumn, "_valuesColumn");
            var positionColumnLbl = new Label();
            resources.ApplyResources(positionColumnLbl, "_positionColumnLbl");
            var valuesColumnLbl = new Label();
            resources.ApplyResources(valuesColumnLbl, "_valuesColumnLbl");
            var ok = new Button { DialogResult = DialogResult.OK };
            resources.ApplyResources(ok, "_okBtn");
            var cancel = new Button { DialogResult = DialogResult.Cancel };
            resources.ApplyResources(cancel, "_cancelBtn");

            var table = new TableLayoutPanel { ColumnCount = 3, RowCount = 4 };
            resources.ApplyResources(table, "tableLayoutPanel1");
            table.ColumnStyles.Add(new ColumnStyle(SizeType.AutoSize));
            table.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100));
            table.ColumnStyles.Add(new ColumnStyle(SizeType.AutoSize));
            table.RowStyles.Add(new RowStyle(SizeType.Percent, 100));
            table.Controls.Add(_preview, 0, 0);
            table.SetColumnSpan(_preview, 3);
            table.Controls.Add(positionColumnLbl, 0, 1);
            table.Controls.Add(_positionColumn, 1, 1);
            table.SetColumnSpan(_positionColumn, 2);
            table.Controls.Add(valuesColumnLbl, 0, 2);
            table.Controls.Add(_valuesColumn, 1, 2);
            table.SetColumnSpan(_valuesColumn, 2);
            table.Controls.Add(ok, 1, 3);
            table.Controls.Add(cancel, 2, 3);
            Controls.Add(table);

            AcceptButton = ok;
            CancelButton = cancel;
            resources.ApplyResources(this, "$this");
            ShowInTaskbar = false;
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
            // File.ReadLines reads lazily, so Take stops after ten lines. A shorter file shows all
            // its lines. A missing or unreadable file throws here.
            _preview.Lines = File.ReadLines(filePath).Take(PreviewLineCount).ToArray();
        }
    }
}
