/*
 * Tab control that paints its own tab headers: a tab is filled with the window color when selected
 * and the control color otherwise, and its text is drawn centered in a bold font two points larger
 * than the system caption font.
 */
using System.Drawing;
using System.Windows.Forms;

namespace EvraRen.SSG.Controls
{
    public class HorizontalTabControl : TabControl
    {
        private static readonly Font LabelTextFont = new Font(SystemFonts.CaptionFont.FontFamily,
            SystemFonts.CaptionFont.Size + 2, FontStyle.Bold);

        private static readonly StringFormat TextTabStringFormat = new StringFormat
        {
            Alignment = StringAlignment.Center,
            LineAlignment = StringAlignment.Center
        };

        public HorizontalTabControl()
        {
            // Owner-draw mode is what makes the control call OnDrawItem for each tab, and fixed
            // size mode gives every tab the same size instead of sizing it to its text.
            DrawMode = TabDrawMode.OwnerDrawFixed;
            SizeMode = TabSizeMode.Fixed;
        }

        protected override void OnDrawItem(DrawItemEventArgs e)
        {
            TabPage currentTabPage = TabPages[e.Index];
            Rectangle tabBounds = GetTabRect(e.Index);
            Graphics graphics = e.Graphics;
            Brush textBrush;

            if (e.State == DrawItemState.Selected)
            {
                textBrush = SystemBrushes.ControlText;
                graphics.FillRectangle(SystemBrushes.Window, e.Bounds);
            }
            else
            {
                textBrush = SystemBrushes.ControlText;
                graphics.FillRectangle(SystemBrushes.Control, e.Bounds);
            }

            graphics.DrawString(currentTabPage.Text, LabelTextFont,
                textBrush, tabBounds, TextTabStringFormat);
        }
    }
}
