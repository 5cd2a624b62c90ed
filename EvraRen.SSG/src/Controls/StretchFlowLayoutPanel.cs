/*
 * Flow layout panel that, on every resize, stretches each child across the flow: horizontal flows
 * give children the inner height and vertical flows give them the inner width.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;

namespace EvraRen.SSG.Controls
{
    public class StretchFlowLayoutPanel : FlowLayoutPanel
    {
        protected override void OnSizeChanged(EventArgs e)
        {
            base.OnSizeChanged(e);
            // Only resizing triggers this automatically; children added later keep their size
            // until the panel resizes or StretchChildren is called.
            this.StretchChildren();
        }

        public void StretchChildren()
        {
            StretchChildren(this);
        }

        private static void StretchChildren(FlowLayoutPanel panel)
        {
            if (panel == null) throw new ArgumentNullException(nameof(panel));

            panel.SuspendLayout();
            foreach (Control child in panel.Controls)
            {
                switch (panel.FlowDirection)
                {
                    case FlowDirection.LeftToRight:
                    case FlowDirection.RightToLeft:
                        // Inner height is client height minus top and bottom padding, e.g. 100
                        // with padding 5 and 5 gives 90.
                        child.Height =
                            panel.ClientSize.Height - panel.Padding.Top - panel.Padding.Bottom;
                        break;
                    case FlowDirection.TopDown:
                    case FlowDirection.BottomUp:
                        child.Width = panel.ClientSize.Width - panel.Padding.Left - panel.Padding.Right;
                        break;
                    default:
                        throw new InvalidEnumArgumentException();
                }
            }
            panel.ResumeLayout();
        }
    }
}
