namespace EvraRen.UI.Controls
{
    using System;
    using System.Drawing;
    using System.Runtime.InteropServices;
    using System.Windows.Forms;
    using EvraRen.Utilities;

    /// <summary>
    ///     Provides a combo box which DropDownWidth grows dynamically if needed
    ///     and the content is larger than what is allowed by the system (up to screen limits).
    /// </summary>
    /// <remarks>
    ///     This code is partially from http://support.microsoft.com/kb/142636
    /// </remarks>
    public class AdjustableComboBox : ComboBox
    {
        private const uint WM_CTLCOLORLISTBOX = 0x0134;
        private const int SWP_NOSIZE = 0x0001;

        /// <summary>
        /// Width at construction; UpdateDropDownWidth never sets the drop-down narrower than this.
        /// </summary>
        private readonly int _initialDropDownWidth;

        public AdjustableComboBox()
        {
            _initialDropDownWidth = DropDownWidth;
        }

        /// <summary>
        ///     Make the combobox ignore mouse wheel when not focused.
        ///     This is useful when the combobox is inside a scrollable panel.
        ///     This behavior is turned off by default in order to respect the SLAP.
        /// </summary>
        public bool IgnoreMouseWheelWhenNotFocused { get; set; }

        protected override void OnMouseWheel(MouseEventArgs e)
        {
            if (!IgnoreMouseWheelWhenNotFocused || Focused)
            {
                base.OnMouseWheel(e);
            }
            else
            {
                // WinForms passes HandledMouseEventArgs here; marking it handled without calling
                // base stops default wheel handling, so the selection does not change.
                var e2 = (HandledMouseEventArgs)e;
                e2.Handled = true;
            }
        }

        protected override void OnHandleCreated(EventArgs e)
        {
            base.OnHandleCreated(e);
            UpdateDropDownWidth();
        }

        /// <summary>
        /// Enum items are measured by GetDescription() rather than ToString().
        /// </summary>
        public void UpdateDropDownWidth()
        {
            using (Graphics graphics = CreateGraphics())
            {
                float maxWidth = 0;
                foreach (object item in Items)
                {
                    string text = item.ToString();
                    var enumVar = item as Enum;
                    if (enumVar != null)
                    {
                        text = enumVar.GetDescription();
                    }
                    maxWidth = Math.Max(maxWidth, graphics.MeasureString(text, Font).Width);
                }
                // A vertical scroll bar appears only when there are more items than
                // MaxDropDownItems, so its width is added only then.
                maxWidth += (Items.Count > MaxDropDownItems) ? SystemInformation.VerticalScrollBarWidth : 0;
                // decimal.Round rounds halves to even, e.g. 120.5 becomes 120 and 121.5 becomes
                // 122.
                var maxWidthInt = (int)decimal.Round((decimal)maxWidth);
                // Capped at the working area of the screen showing the control.
                if (maxWidthInt > Screen.GetWorkingArea(this).Width)
                {
                    maxWidthInt = Screen.GetWorkingArea(this).Width;
                }
                if (maxWidthInt > _initialDropDownWidth)
                {
                    DropDownWidth = maxWidthInt;
                }
            }
        }

        [DllImport("user32.dll")]
        private static extern bool SetWindowPos(IntPtr hWnd, IntPtr hWndInsertAfter, int X, int Y, int cx, int cy, uint uFlags);

        protected override void WndProc(ref Message m)
        {
            // Sent before the drop-down list paints; LParam is the list's window handle.
            if (m.Msg == WM_CTLCOLORLISTBOX)
            {
                Rectangle screenBounds = Screen.FromControl(this).WorkingArea;
                var pushToLeft = PointToScreen(new Point(0, 0)).X - screenBounds.X;
                // Only moves the list when it would overflow the right edge of the working area.
                if (DropDownWidth > screenBounds.Width - pushToLeft)
                {
                    // Make the dropdown open upwards if there is not enough space to show it downwards
                    Rectangle screenRect = RectangleToScreen(ClientRectangle);
                    var totalHeight = 0;
                    // Only up to MaxDropDownItems rows are visible, so only those count toward the
                    // height.
                    for (var i = 0; i < Items.Count && i < MaxDropDownItems; i++)
                    {
                        totalHeight += ItemHeight;
                    }
                    int y;
                    if (totalHeight > screenBounds.Height - PointToScreen(new Point(0, 0)).Y)
                    {
                        y = screenRect.Top - totalHeight - 2;
                    }
                    else
                    {
                        y = screenRect.Bottom;
                    }
                    // Shifts left by the overflow, e.g. width 1000, pushToLeft 800, DropDownWidth
                    // 300 gives 100 px left.
                    int x = screenRect.Left - (DropDownWidth - (screenBounds.Width - pushToLeft));
                    // SWP_NOSIZE keeps the size and only moves the list.
                    SetWindowPos(m.LParam, IntPtr.Zero, x, y, 0, 0, SWP_NOSIZE);
                }
            }
            base.WndProc(ref m);
        }
    }
}
