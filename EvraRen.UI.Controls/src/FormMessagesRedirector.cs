using System;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace EvraRen.UI.Controls
{
    /// <summary>
    /// Application message filter that sends mouse-wheel messages to the window under the cursor
    /// rather than to the focused window.
    /// </summary>
    public class FormMessagesRedirector : IMessageFilter
    {
        private const int WM_MOUSEWHEEL = 0x020A;

        [DllImport("user32.dll")]
        private static extern IntPtr WindowFromPoint(Point p);

        [DllImport("user32.dll", CharSet = CharSet.Auto)]
        private static extern IntPtr SendMessage(IntPtr hWnd, uint Msg, IntPtr wParam, IntPtr lParam);

        public bool PreFilterMessage(ref Message m)
        {
            switch (m.Msg)
            {
                case WM_MOUSEWHEEL:
                    return HandleMouseWheel(ref m);

                default:
                    // Every other message passes through unchanged.
                    return false;
            }
        }

        private bool HandleMouseWheel(ref Message m)
        {
            var windowUnderCursor = WindowFromPoint(Cursor.Position);
            // Zero means no window is at that point, and then the message is left alone.
            if (windowUnderCursor != IntPtr.Zero && windowUnderCursor != m.HWnd) // if the window we are hovering is not the already focused window
            {
                // if we are hovering over a form created using our code, so that we can be sure is a friendly behaviour.
                Control ctrl = Control.FromHandle(windowUnderCursor);
                // Control.FromHandle gives null for windows that are not Windows Forms controls
                // here. Those are left to normal handling.
                if (ctrl != null)
                {
                    SendMessage(windowUnderCursor, (uint)m.Msg, m.WParam, m.LParam); // we send the unprocessed message (with lParam, wParam) to the window under the cursor
                    return true; // block the message from going to the focused window, because otherwise it will scroll.
                }
            }

            return false;
        }
    }
}
