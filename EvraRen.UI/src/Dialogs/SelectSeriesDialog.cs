/*
 * Shows two drop-down lists of series identifiers and pairs the chosen x and y items into a
 * GraphSeriesDefinition. The caller reads the result through GetSeriesDefinition after the dialog
 * closes.
 */
using System.Windows.Forms;
using EvraRen.Presenter.Services;
using System.Collections.Generic;
using EvraRen.Domain.DataTypes.GraphData;

namespace EvraRen.UI.Dialogs
{
    public partial class SelectSeriesDialog : Form
    {
        public SelectSeriesDialog(IReadOnlyList<GraphDataSeriesIdentifier> xValues, IReadOnlyList<GraphDataSeriesIdentifier> yValues)
        {
            InitializeComponent();
            _xAvailableValues.DataSource = xValues;
            _yAvailableValues.DataSource = yValues;

            // KeyPreview is set in the designer, so the form receives Escape before the focused
            // combo box does.
            this.KeyDown += (s, e) =>
            {
                if (e.KeyCode == Keys.Escape)
                {
                    DialogResult = DialogResult.Cancel;
                }
            };
        }

        public GraphSeriesDefinition GetSeriesDefinition()
        {
            // Reads the current selections, so call this after the dialog closes and before the
            // combo boxes are disposed.
            GraphDataSeriesIdentifier x = (GraphDataSeriesIdentifier)_xAvailableValues.SelectedItem;
            GraphDataSeriesIdentifier y = (GraphDataSeriesIdentifier)_yAvailableValues.SelectedItem;
            return new GraphSeriesDefinition(x, y);
        }
    }
}
