/*
 * Modal list of graph series with one checkbox each. The constructor fills the items in order from
 * two parallel arrays, and GetCheckedFlags reads the states back in that same order, so entry i of
 * the result belongs to seriesNames[i].
 */
using System.Windows.Forms;

namespace EvraRen.UI.Dialogs
{
    public partial class ShowOrHideGraphSeriesDialog : Form
    {
        public ShowOrHideGraphSeriesDialog(string[] seriesNames, bool[] checkedFlags)
        {
            // Arrays of different length throw before any control is built.
            if (seriesNames.Length != checkedFlags.Length)
            {
                throw new System.InvalidOperationException("seriesNames and checkedIndices must be the same length.");
            }

            InitializeComponent();
            PopulateSeriesNames(seriesNames, checkedFlags);
        }

        private void PopulateSeriesNames(string[] seriesNames, bool[] checkedFlags)
        {
            for (int count = 0; count < seriesNames.Length; ++count)
            {
                _seriesList.Items.Add(seriesNames[count], checkedFlags[count]);
            }
        }

        public bool[] GetCheckedFlags()
        {
            bool[] checkedFlags = new bool[_seriesList.Items.Count];
            for (int index = 0; index < _seriesList.Items.Count; ++index)
            {
                checkedFlags[index] = _seriesList.GetItemChecked(index);
            }
            return checkedFlags;
        }
    }
}
