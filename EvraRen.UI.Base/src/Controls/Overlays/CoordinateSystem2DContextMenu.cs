/*
 * Builds a right-click menu for a 2D coordinate system drawn on an OpenGL canvas and applies the
 * chosen command to it. The constructor adds a combo box for each value type and a menu item for
 * each action type, and leaves out free editing when that licensed feature is off. Show must run
 * before any click. It stores the target coordinate system that OnItemClicked later changes, syncs
 * each item's enabled and checked state with it, and opens the menu at the matching canvas screen
 * point.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using EvraRen.LicenseManager;
using EvraRen.Domain.Computation;
using OpenGLCanvas2DLib;
using EvraRen.UI.Base.Controls.ContextMenus;


using EvraRen.Utilities;



namespace EvraRen.UI.Base.Controls.Overlays
{
    public class CoordinateSystem2DContextMenu : AggregatedEnumMenuBase
    {
        /// <summary>
        /// Canvas the menu opens on; its image-to-screen conversion places the menu.
        /// </summary>
        private readonly OpenGLCanvas2D _glCanvas;

        /// <summary>
        /// Target set by Show on each opening and null until the first Show, so Show must be called
        /// before any item is clicked.
        /// </summary>
        private CoordinateSystem2D _coordinateSystem;

        public CoordinateSystem2DContextMenu(OpenGLCanvas2D glCanvas)
            : base(false, null)
        {
            _glCanvas = glCanvas;

            CoordinateSystemValueType coordinateSystemValueTypes = FlagEnumHelpers.AllEnums<CoordinateSystemValueType>();
            AddNewComboBoxes(coordinateSystemValueTypes, true, false);

            AddNewSeparator();

            CoordinateSystemActionType coordinateSystemActionTypes = FlagEnumHelpers.AllEnums<CoordinateSystemActionType>();
            //Only show Free Editing if the licensed feature is enabled
            if (!RegistrationManager.Instance.CurrentMapper.GetFeatureBool(LicensedBoolFeature.SceneForm_CoordSystemFreeEdit))
            {
                // Clearing the FreeEdit bit keeps that item from being created, and the null check
                // in Show covers its absence.
                coordinateSystemActionTypes &= ~CoordinateSystemActionType.FreeEdit;
            }
            AddNewMenuItems(coordinateSystemActionTypes);
        }

        protected override void OnItemClicked(ToolStripItemClickedEventArgs e)
        {
            if (e.ClickedItem as ToolStripMenuItem != null)
            {
                var item = (ToolStripMenuItem)e.ClickedItem;
                // Menu item tags are read as action types; a tag outside the three handled cases
                // reaches the default branch and throws before the base handler runs.
                CoordinateSystemActionType tag = (CoordinateSystemActionType)item.Tag;

                switch (tag)
                {
                    case CoordinateSystemActionType.SetSquare:
                        {
                            _coordinateSystem.SetSquare();
                            break;
                        }
                    case CoordinateSystemActionType.FreeEdit:
                        {
                            // Each click flips the current state, and Show set the check mark from
                            // this same property before the menu opened.
                            _coordinateSystem.FreeEditingEnabled = !_coordinateSystem.FreeEditingEnabled;
                            break;
                        }
                    case CoordinateSystemActionType.LockPosition:
                        {
                            _coordinateSystem.PositionLocked = !_coordinateSystem.PositionLocked;
                            break;
                        }
                    default:
                        {
                            throw new ArgumentOutOfRangeException();
                        }
                }
            }
            else if (e.ClickedItem as ToolStripComboBox != null)
            {
                var item = (ToolStripComboBox)e.ClickedItem;
                // When this yields null, the distance is left unchanged.
                double? value = GetComboBoxValue(item);

                var valueType = (CoordinateSystemValueType)item.Tag;

                if (valueType == CoordinateSystemValueType.DistanceMm)
                {
                    if (value != null)
                    {
                        _coordinateSystem.ChangeDistanceMm(value.Value);
                    }
                }
                else
                {
                    // Distance is the only value type handled; a combo box tagged with any other
                    // value type throws here.
                    throw new ArgumentOutOfRangeException();
                }
            }


            // Runs after the change, so handlers of the ItemClicked event see the updated
            // coordinate system.
            base.OnItemClicked(e);
        }

        public void Show(CoordinateSystem2D coordinateSystem, PointF imageLocation)
        {
            _coordinateSystem = coordinateSystem;

            var distanceMm = GetComboBoxOrNull(CoordinateSystemValueType.DistanceMm);
            if (distanceMm != null)
            {
                // A locked position disables the distance box, the set-square item and the
                // free-edit item, but leaves the lock toggle usable so the lock can be undone.
                distanceMm.Enabled = !coordinateSystem.PositionLocked;
                // The box starts from the current distance in UI formatting.
                distanceMm.Text = coordinateSystem.DistanceMm.ToStringInUI();
            }

            var setSquare = GetMenuItemOrNull(CoordinateSystemActionType.SetSquare);
            if (setSquare != null)
            {
                setSquare.Enabled = !coordinateSystem.PositionLocked;
            }

            var freeEdit = GetMenuItemOrNull(CoordinateSystemActionType.FreeEdit);
            if (freeEdit != null)
            {
                freeEdit.Enabled = !coordinateSystem.PositionLocked;
                freeEdit.Checked = coordinateSystem.FreeEditingEnabled;
            }

            var position = GetMenuItemOrNull(CoordinateSystemActionType.LockPosition);
            if (position != null)
            {
                position.Checked = coordinateSystem.PositionLocked;
            }

            // Image coordinates are truncated to integers before conversion, so (12.7, 3.2)
            // becomes (12, 3).
            base.Show(this._glCanvas, this._glCanvas.ConvertImageToScreenPoint((int)imageLocation.X, (int)imageLocation.Y));
        }
    }
}
