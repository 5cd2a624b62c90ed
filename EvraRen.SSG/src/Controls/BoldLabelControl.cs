using System.Drawing;
using System.Windows.Forms;

namespace EvraRen.SSG.Controls
{
    /// <summary>
    /// A label in bold type, as the bottom strip of the main window lists the selected cameras and
    /// SW modules.
    /// </summary>
    public class BoldLabelControl : Label
    {
        public BoldLabelControl()
        {
            AutoSize = true;
            Font = new Font(Font, FontStyle.Bold);
            TextAlign = ContentAlignment.MiddleLeft;
        }
    }
}
