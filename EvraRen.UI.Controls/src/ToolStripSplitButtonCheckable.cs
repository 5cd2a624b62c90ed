using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using System.Windows.Forms.Design;

namespace EvraRen.UI.Controls
{
    /// <summary>
    /// Split button whose button part can show a checked state, like a checked tool strip button;
    /// the drop-down part works as usual.
    /// </summary>
    [ToolStripItemDesignerAvailability(ToolStripItemDesignerAvailability.ToolStrip)]
    public class ToolStripSplitButtonCheckable : ToolStripSplitButton
    {
        private bool _checked;

        [Category("Appearance")]
        [DefaultValue(false)]
        public bool Checked
        {
            get { return _checked; }
            set
            {
                if (_checked != value)
                {
                    _checked = value;
                    Invalidate();
                }
            }
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);

            if (_checked)
            {
                // Frames the button part the way a checked tool strip button is framed.
                var bounds = ButtonBounds;
                bounds.Width -= 1;
                bounds.Height -= 1;
                using (var brush = new SolidBrush(Color.FromArgb(60, SystemColors.Highlight)))
                {
                    e.Graphics.FillRectangle(brush, bounds);
                }
                e.Graphics.DrawRectangle(SystemPens.Highlight, bounds);
            }
        }
    }
}
