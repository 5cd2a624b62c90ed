using System.Windows.Forms;

namespace EvraRen.UI.Controls
{
    /// <summary>
    /// Mode of the pair up-down control.
    /// </summary>
    public enum NumericPairUpDownMode
    {
        /// <summary>
        /// Values are fixed explicitly, so stored or cast integers keep their meaning.
        /// </summary>
        ModifySmaller = 0,
        ModifyBigger = 1,
        ModifyBoth = 2
    }
}
