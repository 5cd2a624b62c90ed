// Stand-in for DockPanelSuite's VS2003 theme package (DockPanelSuite.ThemeVS2003), which no
// registry serves. DockPanelSuite 3.x docks nothing without a theme. This plain theme takes the
// library's own placeholder parts (dock windows, splitters, captions, auto-hide, indicators,
// outline) and adds a tab strip that draws the tabs of a pane and switches between them.
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

namespace WeifenLuo.WinFormsUI.Docking
{
    /// <summary>
    /// Plain docking theme: the library's placeholder factories plus <see cref="PlainDockPaneStrip"/>.
    /// </summary>
    public class VS2003Theme : ThemeBase
    {
        public VS2003Theme()
        {
            // The library keeps its placeholder theme internal; its factories are copied from an
            // instance of it.
            Type placeholderType = typeof(ThemeBase).Assembly.GetType("WeifenLuo.WinFormsUI.Docking.DefaultTheme", true);
            using (var placeholder = (ThemeBase)Activator.CreateInstance(placeholderType, true))
            {
                foreach (var property in typeof(DockPanelExtender).GetProperties())
                {
                    object factory = property.GetValue(placeholder.Extender, null);
                    if (factory != null && property.CanWrite)
                    {
                        property.SetValue(Extender, factory, null);
                    }
                }
            }
            Extender.DockPaneStripFactory = new PlainDockPaneStripFactory();
        }

        private class PlainDockPaneStripFactory : DockPanelExtender.IDockPaneStripFactory
        {
            public DockPaneStripBase CreateDockPaneStrip(DockPane pane)
            {
                return new PlainDockPaneStrip(pane);
            }
        }
    }

    /// <summary>
    /// A row of flat tabs, one per content of the pane, the active one raised. A click on a tab
    /// activates its content (done by the base class through <see cref="HitTest(Point)"/>).
    /// </summary>
    internal class PlainDockPaneStrip : DockPaneStripBase
    {
        private const int TextPadding = 6;
        private const int TabGap = 2;

        public PlainDockPaneStrip(DockPane pane)
            : base(pane)
        {
            SetStyle(ControlStyles.ResizeRedraw | ControlStyles.UserPaint |
                ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer, true);
        }

        protected override int MeasureHeight()
        {
            return Font.Height + 2 * TextPadding;
        }

        protected override void EnsureTabVisible(IDockContent content)
        {
            Invalidate();
        }

        protected override void OnRefreshChanges()
        {
            Invalidate();
        }

        protected override int HitTest(Point point)
        {
            for (int index = 0; index < Tabs.Count; index++)
            {
                if (GetTabBounds(Tabs[index]).Contains(point))
                {
                    return index;
                }
            }
            return -1;
        }

        public override GraphicsPath GetOutline(int index)
        {
            // Screen outline of the tab and the pane below it, shown while a content is dragged.
            var path = new GraphicsPath();
            path.AddRectangle(RectangleToScreen(GetTabBounds(Tabs[index])));
            path.AddRectangle(DockPane.RectangleToScreen(DockPane.ClientRectangle));
            return path;
        }

        protected override Rectangle GetTabBounds(Tab tab)
        {
            int x = TabGap;
            foreach (Tab current in Tabs)
            {
                int width = TextRenderer.MeasureText(GetTabText(current), Font).Width + 2 * TextPadding;
                if (current == tab)
                {
                    return new Rectangle(x, TabGap, width, Height - TabGap);
                }
                x += width + TabGap;
            }
            return Rectangle.Empty;
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            e.Graphics.Clear(SystemColors.Control);
            e.Graphics.DrawLine(SystemPens.ControlDark, 0, Height - 1, Width, Height - 1);

            foreach (Tab tab in Tabs)
            {
                Rectangle bounds = GetTabBounds(tab);
                bool active = tab.Content == DockPane.ActiveContent;
                e.Graphics.FillRectangle(active ? SystemBrushes.Window : SystemBrushes.ControlLight, bounds);
                e.Graphics.DrawRectangle(SystemPens.ControlDark, bounds.X, bounds.Y, bounds.Width - 1, bounds.Height - (active ? 0 : 1));
                TextRenderer.DrawText(e.Graphics, GetTabText(tab), Font, bounds,
                    active ? SystemColors.ControlText : SystemColors.GrayText,
                    TextFormatFlags.HorizontalCenter | TextFormatFlags.VerticalCenter | TextFormatFlags.EndEllipsis);
            }
        }

        private static string GetTabText(Tab tab)
        {
            return tab.Content.DockHandler.TabText;
        }
    }
}
