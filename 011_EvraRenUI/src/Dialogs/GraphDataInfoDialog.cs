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
            var table = new TableLayoutPanel { Dock = DockStyle.Fill, ColumnCount = 2, Padding = new Padding(8), AutoSize = true };
            table.ColumnStyles.Add(new ColumnStyle(SizeType.Absolute, 24));
            table.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100));
            AddLegend(table, Color.LimeGreen, "Value of a probe or area computed from the images");
            AddLegend(table, Color.DarkOrange, "Value measured by a device (test rig, sensor, imported data)");
            AddLegend(table, Color.OrangeRed, "Custom series computed by a formula");
            AddLegend(table, Color.DeepSkyBlue, "Filtered series");
            table.Controls.Add(new Label
            {
                Text = "The check box shows or hides the series in the graphs. Type a new name to give the series an alias. IO sets which values are sent to the IO services.",
                AutoSize = true,
                MaximumSize = new Size(380, 0),
                Margin = new Padding(3, 12, 3, 3)
            }, 0, table.RowCount);
            table.SetColumnSpan(table.Controls[table.Controls.Count - 1], 2);
            var ok = new Button { Text = "OK", DialogResult = DialogResult.OK, Anchor = AnchorStyles.Right };
            table.Controls.Add(ok, 1, table.RowCount + 1);
            Controls.Add(table);

            AcceptButton = CancelButton = ok;
            Text = "Graph data";
            ClientSize = new Size(420, 230);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = MinimizeBox = false;
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterParent;
        }

        private static void AddLegend(TableLayoutPanel table, Color color, string text)
        {
            int row = table.RowCount++;
            table.Controls.Add(new Panel { BackColor = color, Size = new Size(14, 14), BorderStyle = BorderStyle.FixedSingle }, 0, row);
            table.Controls.Add(new Label { Text = text, AutoSize = true, Anchor = AnchorStyles.Left }, 1, row);
        }
    }
}
