using System.Windows.Forms;

namespace EvraRen.UI.Controls
{
    /// <summary>
    /// Defines the state of the plot check box.
    /// </summary>
    public enum ProjectCheckBoxState
    {
        Checked,
        /// <summary>
        /// A plot check box has only two states and no indeterminate state.
        /// </summary>
        Unchecked,
    }
}
