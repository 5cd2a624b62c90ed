/*
 * Hosts a DiskSpaceStatusViewer on a tool strip, offered by the designer for all tool strip kinds.
 * BackColor and Text pass straight through to the hosted control and are marked read-only and not
 * serialized, so the designer neither edits nor stores them.
 */
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms.Design;

namespace EvraRen.UI.Controls
{
    [ToolStripItemDesignerAvailability(ToolStripItemDesignerAvailability.All)]
    public class ToolStripDiskSpaceStatusViewer : ToolStripControlHostWithParameterLessConstructor
    {
        public ToolStripDiskSpaceStatusViewer()
            : base(new DiskSpaceStatusViewer())
        {
        }

        public DiskSpaceStatusViewer DiskSpaceStatusViewerControl
        {
            // The as-cast returns the viewer passed to the base constructor.
            get { return Control as DiskSpaceStatusViewer; }
        }

        [ReadOnly(true)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public override Color BackColor
        {
            get { return DiskSpaceStatusViewerControl.BackColor; }
            set { DiskSpaceStatusViewerControl.BackColor = value; }
        }

        [ReadOnly(true)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public override string Text
        {
            get { return DiskSpaceStatusViewerControl.Text; }
            set { DiskSpaceStatusViewerControl.Text = value; }
        }
    }
}
