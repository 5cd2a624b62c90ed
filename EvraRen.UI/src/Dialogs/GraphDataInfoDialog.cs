using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace EvraRen.UI.Dialogs
{
    /// <summary>
    /// Explains the results strip: what the colour box of a result item says about where its value
    /// comes from, and what its controls do.
    /// </summary>
    public class GraphDataInfoDialog : Form
    {
        public GraphDataInfoDialog()
        {
            var resources = new ComponentResourceManager(typeof(GraphDataInfoDialog));
            var table = new TableLayoutPanel { ColumnCount = 2 };
            resources.ApplyResources(table, "tableLayoutPanel1");
            table.ColumnStyles.Add(new ColumnStyle(SizeType.Absolute, 24));
            table.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100));
            // Each call puts its box and label in a new row, so the legend rows keep the order of
            // these calls.
            AddLegend(table, Color.LimeGreen, resources, "_imageValueLbl");
            AddLegend(table, Color.DarkOrange, resources, "_deviceValueLbl");
            AddLegend(table, Color.OrangeRed, resources, "_customSeriesLbl");
            AddLegend(table, Color.DeepSkyBlue, resources, "_filteredSeriesLbl");
            var controlsLbl = new Label();
            resources.ApplyResources(controlsLbl, "_controlsLbl");
            // Once the legends are added, RowCount is the first free row.
            table.Controls.Add(controlsLbl, 0, table.RowCount);
            table.SetColumnSpan(table.Controls[table.Controls.Count - 1], 2);
            var ok = new Button { DialogResult = DialogResult.OK };
            resources.ApplyResources(ok, "_okBtn");
            // This goes one row below the label, and the panel grows to take it.
            table.Controls.Add(ok, 1, table.RowCount + 1);
            Controls.Add(table);

            // OK is both accept and cancel button, so Enter and Esc both close the dialog.
            AcceptButton = CancelButton = ok;
            resources.ApplyResources(this, "$this");
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = MinimizeBox = false;
            ShowInTaskbar = false;
        }

        private static void AddLegend(TableLayoutPanel table, Color color, ComponentResourceManager resources, string labelName)
        {
            // The post-increment gives the new row the old count and grows RowCount by one.
            int row = table.RowCount++;
            var box = new Panel { BackColor = color, BorderStyle = BorderStyle.FixedSingle };
            resources.ApplyResources(box, "_legendBox");
            table.Controls.Add(box, 0, row);
            var label = new Label();
            resources.ApplyResources(label, labelName);
            table.Controls.Add(label, 1, row);
        }
    }
}
