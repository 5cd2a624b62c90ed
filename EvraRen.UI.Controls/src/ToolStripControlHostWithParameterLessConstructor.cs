using System.Windows.Forms;

namespace EvraRen.UI.Controls
{
    /// <summary>
    /// Tool strip host that the designer can create without arguments; derived items hand their
    /// control to the second constructor.
    /// </summary>
    public class ToolStripControlHostWithParameterLessConstructor : ToolStripControlHost
    {
        public ToolStripControlHostWithParameterLessConstructor()
            : base(new Control())
        {
        }

        public ToolStripControlHostWithParameterLessConstructor(Control c)
            : base(c)
        {
        }
    }
}
