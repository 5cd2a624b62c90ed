/*
 * A tree view that draws its own checkbox images. The constructor renders a checked box and an
 * unchecked box into a two-entry state image list. Node drawing picks image 0 or 1 for top-level
 * nodes from their Checked property and clears the image on second-level nodes. SizeToFit sets the
 * height from the node count, and WndProc filters two window messages.
 */
namespace EvraRen.UI.Controls
{
    using System;
    using System.Drawing;
    using System.Windows.Forms;
    using System.Windows.Forms.VisualStyles;

    public class ProjectTreeView : TreeView
    {
        public ProjectTreeView()
        {
            ShowPlusMinus = false;
            ShowLines = false;
            StateImageList = new ImageList();
            for (var i = 0; i < 2; ++i)
            {
                var bmp = new Bitmap(StateImageList.ImageSize.Width, StateImageList.ImageSize.Height);
                StateImageList.Images.Add(bmp);
                using (var g = Graphics.FromImage(bmp))
                {
                    switch (i)
                    {
                        case 0:
                            CheckBoxRenderer.DrawCheckBox(g, new Point(0, 1), CheckBoxState.CheckedNormal);
                            break;
                        case 1:
                            CheckBoxRenderer.DrawCheckBox(g, new Point(0, 1), CheckBoxState.UncheckedNormal);
                            break;
                        default:
                            throw new InvalidOperationException("ProjectTreeView - ProjectCheckBoxState");
                    }
                }
            }
        }

        public void SizeToFit()
        {
            // Size Height of control so it does not make part visible externally
            var nodes = 0;
            foreach (TreeNode parentNode in Nodes)
            {
                // Counts each root node plus its direct children; deeper levels are not counted.
                // Two roots with 3 and 1 children give 6 rows, so with ItemHeight 16 the height is
                // 96 plus the scroll bar height plus 5.
                nodes += parentNode.Nodes.Count + 1;
            }
            Height = (nodes * ItemHeight) + SystemInformation.HorizontalScrollBarHeight + 5;
        }

        protected override void WndProc(ref Message m)
        {
            // One message is answered with a zero result and another is dropped entirely; neither
            // reaches the base TreeView.
            if (m.Msg == 0x0203)
            {
                m.Result = IntPtr.Zero;
                return;
            }
            if (m.Msg == 0x0007)
                return;
            base.WndProc(ref m);
        }

        // needed to fix tristate images properly for tree nodes
        protected override void OnDrawNode(DrawTreeNodeEventArgs e)
        {
            switch (e.Node.Level)
            {
                case 0:
                    e.Node.StateImageIndex = e.Node.Checked ? 0
                        : 1;
                    break;
                case 1:
                    e.Node.StateImageIndex = -1;
                    break;
            }
            base.OnDrawNode(e);
        }
    }
}
