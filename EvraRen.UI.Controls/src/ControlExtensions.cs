using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

namespace EvraRen.UI.Controls
{
    /// <summary>
    /// Walks a control's children.
    /// </summary>
    public static class ControlExtensions
    {
        /// <summary>
        /// Every control below this one, at any depth, parents before their children.
        /// </summary>
        public static IEnumerable<Control> GetAllChildControls(this Control control)
        {
            foreach (Control child in control.Controls)
            {
                yield return child;
                foreach (Control grandChild in child.GetAllChildControls())
                    yield return grandChild;
            }
        }

        /// <summary>
        /// The size the table layouts directly in this control need: the widest one's preferred
        /// width and the sum of their preferred heights.
        /// </summary>
        public static Size GetChildTableLayoutsSize(this Control control)
        {
            var sizes = control.Controls.OfType<TableLayoutPanel>().Select(table => table.PreferredSize).ToArray();
            return new Size(sizes.Select(size => size.Width).DefaultIfEmpty(0).Max(), sizes.Sum(size => size.Height));
        }
    }
}
