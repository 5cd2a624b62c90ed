using System;
using System.ComponentModel;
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
            var resources = new ComponentResourceManager(typeof(ImportWizard));
            _fileTxt = new TextBox();
            resources.ApplyResources(_fileTxt, "_fileTxt");
            var browse = new Button();
            resources.ApplyResources(browse, "_browseBtn");
            // Columns count from 0, so the default of 1 picks the second column.
            _column = new NumericUpDown { Minimum = 0, Maximum = 1000, Value = 1 };
            resources.ApplyResources(_column, "_column");
            _quantityCmb = new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList, FormattingEnabled = true };
            resources.ApplyResources(_quantityCmb, "_quantityCmb");
            _quantityCmb.Items.AddRange(Enum.GetValues(typeof(MeasuredQuantityType)).Cast<object>().ToArray());
            // Selecting the first item here keeps the SelectedMeasuredType cast from ever seeing
            // null.
            _quantityCmb.SelectedIndex = 0;
            // The items stay enum values and only their displayed text becomes the description, so
            // the casts in the properties keep working.
            _quantityCmb.Format += (s, e) => e.Value = ((MeasuredQuantityType)e.ListItem).GetDescription();
            _separatorCmb = new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList };
            resources.ApplyResources(_separatorCmb, "_separatorCmb");
            _separatorCmb.Items.AddRange(Enum.GetValues(typeof(CsvFieldSeparator)).Cast<object>().ToArray());
            // The items are boxed enum values, and boxed equality matches them, so this preselects
            // Semicolon.
            _separatorCmb.SelectedItem = CsvFieldSeparator.Semicolon;
            var ok = new Button();
            resources.ApplyResources(ok, "_okBtn");
            // Cancel closes the form through its DialogResult and skips the file check.
            var cancel = new Button { DialogResult = DialogResult.Cancel };
            resources.ApplyResources(cancel, "_cancelBtn");

            var table = new TableLayoutPanel { ColumnCount = 3, RowCount = 5 };
            resources.ApplyResources(table, "tableLayoutPanel1");
            table.ColumnStyles.Add(new ColumnStyle(SizeType.AutoSize));
            table.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100));
            table.ColumnStyles.Add(new ColumnStyle(SizeType.AutoSize));
            AddRow(table, 0, resources, "_fileLbl", _fileTxt, browse);
            AddRow(table, 1, resources, "_columnLbl", _column, null);
            AddRow(table, 2, resources, "_quantityLbl", _quantityCmb, null);
            AddRow(table, 3, resources, "_separatorLbl", _separatorCmb, null);
            table.Controls.Add(ok, 1, 4);
            table.Controls.Add(cancel, 2, 4);
            Controls.Add(table);

            AcceptButton = ok;
            CancelButton = cancel;
            resources.ApplyResources(this, "$this");
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = MinimizeBox = false;
            ShowInTaskbar = false;

            browse.Click += (s, e) =>
            {
                using (var dialog = new OpenFileDialog { Filter = resources.GetString("_openFileDialog.Filter") })
                {
                    if (dialog.ShowDialog(this) == DialogResult.OK)
                        _fileTxt.Text = dialog.FileName;
                }
            };
            // The OK button has no DialogResult of its own, so a click never closes the form by
            // itself. It closes only when this handler sets DialogResult, which lets the warning
            // below keep the dialog open.
            ok.Click += (s, e) =>
            {
                // File.Exists returns false rather than throwing for an empty or malformed path,
                // so a blank text box also lands on the warning.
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

        private static void AddRow(TableLayoutPanel table, int row, ComponentResourceManager resources, string labelName, Control control, Control extra)
        {
            var label = new Label();
            resources.ApplyResources(label, labelName);
            table.Controls.Add(label, 0, row);
            table.Controls.Add(control, 1, row);
            if (extra != null)
                table.Controls.Add(extra, 2, row);
            else
                table.SetColumnSpan(control, 2);
        }
    }
}
