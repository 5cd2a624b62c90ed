using System;
using System.Windows.Forms;

namespace EvraRen.UI.Controls
{
    /// <summary>
    /// Tool strip that can act on the click that activates its window, so a button in an inactive
    /// window needs one click, not two.
    /// </summary>
    public class ToolStripEx : ToolStrip
    {
        /// <summary>
        /// When set, the click that activates the window also reaches the item under the mouse.
        /// </summary>
        public bool ClickThrough { get; set; }

        protected override void WndProc(ref Message m)
        {
            base.WndProc(ref m);

            // The base answers "activate and eat" to a click in an inactive window; "activate"
            // lets the click through.
            if (ClickThrough &&
                m.Msg == NativeConstants.WM_MOUSEACTIVATE &&
                m.Result == (IntPtr)NativeConstants.MA_ACTIVATEANDEAT)
            {
                m.Result = (IntPtr)NativeConstants.MA_ACTIVATE;
            }
        }
    }
}
