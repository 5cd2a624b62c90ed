/*
 * Shows a one-item right-click menu for a 3D coordinate system on an OpenGL canvas; the item
 * toggles whether the system is fixed. Show stores the target, sets the item's check mark from
 * IsFixed and opens the menu at the converted screen point. The click handler then flips IsFixed
 * on that stored target, so Show must run before any click.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using EvraRen.Domain.Computation;
using OpenGLCanvas2DLib;
using EvraRen.UI.Base.Controls.ContextMenus;


namespace EvraRen.UI.Base.Controls.Overlays
{
    public class CoordinateSystem3DContextMenu : AggregatedEnumMenuBase
    {
        private readonly OpenGLCanvas2D _glCanvas;

        private CoordinateSystem3D _coordinateSystem;

        public CoordinateSystem3DContextMenu(OpenGLCanvas2D glCanvas)
            : base(false, null)
        {
            _glCanvas = glCanvas;

            // The LockPosition action maps to IsFixed here.
            AddNewMenuItems(CoordinateSystemActionType.LockPosition);
        }

        protected override void OnItemClicked(ToolStripItemClickedEventArgs e)
        {
            if (e.ClickedItem as ToolStripMenuItem != null)
            {
                var item = (ToolStripMenuItem)e.ClickedItem;
                var tag = (CoordinateSystemActionType)item.Tag;

                // Any other tag on a menu item throws before the base handler runs; clicks on
                // other item kinds go straight to the base handler.
                if (tag == CoordinateSystemActionType.LockPosition)
                {
                    _coordinateSystem.IsFixed = !_coordinateSystem.IsFixed;
                }
                else
                {
                    throw new ArgumentOutOfRangeException();
                }
            }
            
            base.OnItemClicked(e);
        }

        public void Show(CoordinateSystem3D coordinateSystem, PointF imageLocation)
        {
            _coordinateSystem = coordinateSystem;

            var position = GetMenuItemOrNull(CoordinateSystemActionType.LockPosition);
            if (position != null)
            {
                position.Checked = coordinateSystem.IsFixed;
            }

            // Image coordinates are truncated to integers before conversion, so (12.7, 3.2)
            // becomes (12, 3).
            base.Show(this._glCanvas, this._glCanvas.ConvertImageToScreenPoint((int)imageLocation.X, (int)imageLocation.Y));
        }
    }
}
