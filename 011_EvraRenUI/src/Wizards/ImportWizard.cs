using System;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using EvraRen.Domain.DataTypes;
using EvraRen.UI.Properties;
using EvraRen.Utilities;

namespace EvraRen.UI.Wizards
{
    /// <summary>
    /// Asks which externally measured values to import into the open project: the CSV file, the
    /// column holding the values (counted from 0), what quantity they are and how the fields are
    /// separated. OK needs an existing file.
    /// </summary>
    public class ImportWizard : Form
    {
        private readonly TextBox _fileTxt;
        private readonly NumericUpDown _column;
        private readonly ComboBox _quantityCmb;
        private readonly ComboBox _separatorCmb;

        public ImportWizard()
        {
            _fileTxt = new TextBox { Dock = DockStyle.Fill };
            var browse = new Button { Text = "...", Width = 30 };
            _column = new NumericUpDown { Minimum = 0, Maximum = 1000, Value = 1, Dock = DockStyle.Fill };
            _quantityCmb = new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList, Dock = DockStyle.Fill, FormattingEnabled = true };
            _quantityCmb.Items.AddRange(Enum.GetValues(typeof(MeasuredQuantityType)).Cast<object>().ToArray());
            _quantityCmb.SelectedIndex = 0;
            _quantityCmb.Format += (s, e) => e.Value = ((MeasuredQuantityType)e.ListItem).GetDescription();
            _separatorCmb = new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList, Dock = DockStyle.Fill };
            _separatorCmb.Items.AddRange(Enum.GetValues(typeof(CsvFieldSeparator)).Cast<object>().ToArray());
            _separatorCmb.SelectedItem = CsvFieldSeparator.Semicolon;
            var ok = new Button { Text = "OK", Anchor = AnchorStyles.Right };
            var cancel = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel, Anchor = AnchorStyles.Right };

            var table = new TableLayoutPanel { Dock = DockStyle.Fill, ColumnCount = 3, RowCount = 5, Padding = new Padding(8) };
            table.ColumnStyles.Add(new ColumnStyle(SizeType.AutoSize));
            table.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100));
            table.ColumnStyles.Add(new ColumnStyle(SizeType.AutoSize));
            AddRow(table, 0, "CSV file", _fileTxt, browse);
            AddRow(table, 1, "Value column", _column, null);
            AddRow(table, 2, "Quantity", _quantityCmb, null);
            AddRow(table, 3, "Field separator", _separatorCmb, null);
            table.Controls.Add(ok, 1, 4);
            table.Controls.Add(cancel, 2, 4);
            Controls.Add(table);

            AcceptButton = ok;
            CancelButton = cancel;
            Text = "Import measured data";
            ClientSize = new Size(460, 170);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = MinimizeBox = false;
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterParent;

            browse.Click += (s, e) =>
            {
                using (var dialog = new OpenFileDialog { Filter = "CSV (*.csv)|*.csv|All files (*.*)|*.*" })
                {
                    if (dialog.ShowDialog(this) == DialogResult.OK)
                        _fileTxt.Text = dialog.FileName;
                }
            };
            ok.Click += (s, e) =>
            {
                if (!File.Exists(MeasuredDataCSVFile))
                {
                    MessageBox.Show(this, UiStrings.noDataToImport, Text, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    return;
                }
                DialogResult = DialogResult.OK;
            };
        }

        public string MeasuredDataCSVFile
        {
            get { return _fileTxt.Text; }
        }

        public int CsvMeasuredValuesColumn
        {
            get { return (int)_column.Value; }
        }

        public MeasuredQuantityType SelectedMeasuredType
        {
            get { return (MeasuredQuantityType)_quantityCmb.SelectedItem; }
        }

        public CsvFieldSeparator CsvFieldSeparator
        {
            get { return (CsvFieldSeparator)_separatorCmb.SelectedItem; }
        }

        private static void AddRow(TableLayoutPanel table, int row, string label, Control control, Control extra)
        {
            table.Controls.Add(new Label { Text = label, AutoSize = true, Anchor = AnchorStyles.Left }, 0, row);
            table.Controls.Add(control, 1, row);
            if (extra != null)
                table.Controls.Add(extra, 2, row);
            else
                table.SetColumnSpan(control, 2);
        }
    }
}
