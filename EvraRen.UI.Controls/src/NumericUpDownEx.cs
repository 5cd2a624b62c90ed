/*
 * A NumericUpDown that, with IgnoreMouseWheelWhenNotFocused set, swallows wheel input unless it
 * has focus.
 */
using System.Windows.Forms;

namespace EvraRen.UI.Controls
{
    public class NumericUpDownEx : NumericUpDown
    {
        public bool IgnoreMouseWheelWhenNotFocused { get; set; }

        protected override void OnMouseWheel(MouseEventArgs e)
        {
            if (!IgnoreMouseWheelWhenNotFocused || Focused)
            {
                base.OnMouseWheel(e);
            }
            else
            {
                ((HandledMouseEventArgs)e).Handled = true;
            }
        }
    }
}
