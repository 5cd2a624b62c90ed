using System.ComponentModel;
using System.Windows.Forms;

namespace EvraRen.UI.Controls
{
    /// <summary>
    /// Property grid for a settings object, sorted by category, with the description pane shown.
    /// </summary>
    public class RichPropertyDisplay : PropertyGrid
    {
        public RichPropertyDisplay()
        {
            HelpVisible = true;
            PropertySort = PropertySort.CategorizedAlphabetical;
            ToolbarVisible = false;
        }

        /// <summary>
        /// The object whose properties are shown and edited.
        /// </summary>
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public object PropertyObject
        {
            get { return SelectedObject; }
            set { SelectedObject = value; }
        }
    }
}
