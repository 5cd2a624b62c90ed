/*
 * Builds a context menu for one primitive overlay in a fixed order: graph-data items with their
 * action entries, then stress and strain selectors, a vector combo box, value combo boxes and
 * finally action items. Separators appear only between groups that were added. Show then refreshes
 * the menu for a given primitive, enabling each control whose Tag bit is in the caller's masks,
 * and displays it at an image location.
 */
using System.Collections.Generic;
using System.Linq;
using System.Drawing;
using System.Windows.Forms;
using EvraRen.Utilities;
using EvraRen.Domain.DataTypes.Primitives;
using EvraRen.Domain.DataTypes.TrackedData;
using EvraRen.Domain.DataTypes.GraphData;
using OpenGLCanvas2DLib;

namespace EvraRen.UI.Base.Controls.ContextMenus {
    public class PrimitivesOverlayContextMenu:PrimitivesOverlayMenuBase {
        public PrimitivesOverlayContextMenu( PrimitiveType primitiveType, OpenGLCanvas2D glCanvas, ReferenceTrackedData referenceDataPx, IList<GraphDataValueType> graphDataTypes,
                                             ContextMenuValueType valueTypes, ContextMenuActionType actionTypes, bool isSingleton, bool hasValueSelection, bool hasVectorSelection) : base ( primitiveType, glCanvas, referenceDataPx ) {
            
            // The separators and graph-data action entries are added only when at least one
            // graph-data item was created, so an empty graphDataTypes list leaves no stray
            // separators.
            var insertSeparator = AddNewGraphDataMenuItems(graphDataTypes).Length > 0;
            if (insertSeparator) {
                AddNewSeparator ( );
                var graphDataActionTypes = FlagEnumHelpers.AllEnums<ContextMenuGraphDataActionType> ( );
                if (isSingleton) {
                    graphDataActionTypes &= ~ContextMenuGraphDataActionType.SetForAllProbesOfType;
                }
                AddNewMenuItems(graphDataActionTypes);
                AddNewSeparator ( );
            }

            if (hasValueSelection) {
                // Any Displacement bits are cleared from the Stress | Strain combination before
                // those selector items are added.
                AddNewMenuItems((GraphDataSelectorType.Stress | GraphDataSelectorType.Strain) & ~GraphDataSelectorType.Displacement);
                AddNewSeparator ( );
            }

            if (hasVectorSelection) {
                var vectorTypes = (ContextMenuVectorType[])System.Enum.GetValues ( typeof ( ContextMenuVectorType ) );
                var comboBox = AddNewLabeledComboBox ( ContextMenuValueType.DisplayedVector, false, false );
                // The combo is cleared and refilled with the descriptions of all four vector types
                // in ascending value order, so the item index, not the enum value, identifies the
                // choice.
                comboBox.Items.Clear ( );
                comboBox.Items.AddRange ( vectorTypes.Select ( item => item.GetDescription ( ) ).Cast < object> ( ).ToArray ( ) );    
            }

            // Value fields are added in two calls so that YoungsModulus and PoissonRatio get true
            // as the third argument while every other requested field gets false. The two counts
            // are summed to decide on the separator below.
            int comboBoxCount = AddNewComboBoxes ( valueTypes & ~ ( ContextMenuValueType.YoungsModulus | ContextMenuValueType.PoissonRatio ), true, false ).Length;
            comboBoxCount += AddNewComboBoxes ( valueTypes & ( ContextMenuValueType.YoungsModulus | ContextMenuValueType.PoissonRatio ), true, true ).Length;
            
            if (hasVectorSelection || comboBoxCount > 0) {
                AddNewSeparator ( );
            }

            AddNewMenuItems(actionTypes);
        }

        public void Show( int primitiveIndex, string primitiveName, ContextMenuValueType enabledValueTypes,
                          ContextMenuActionType enabledActionTypes, ContextMenuActionType checkedActionTypes,
                          bool is2D, PointF imageLocation) {
            SetPrimitiveIndex ( primitiveIndex );
            EditableTitleTxtBox.Visible = !string.IsNullOrEmpty ( primitiveName );
            EditableTitleTxtBox.Text = primitiveName;

            var notSupportedTypes = GetNotSupportedTensorTypes(is2D);
            GetMenuItems(typeof(GraphDataValueType)).ForEach ( 
                item => item.Enabled = !notSupportedTypes.Contains((GraphDataValueType)item.Tag)
            );

            // Because All sets every bit, passing All enables every value combo box and action
            // item, while a mask of None disables each one whose Tag is nonzero.
            GetComboBoxes ( typeof ( ContextMenuValueType ) ).ForEach ( item => item.Enabled = enabledValueTypes.HasFlag ( (ContextMenuValueType) item.Tag ) );
            GetMenuItems ( typeof ( ContextMenuActionType ) ).ForEach ( item => item.Enabled = enabledActionTypes.HasFlag ( (ContextMenuActionType) item.Tag ) );
            ExclusiveSetMenuItemsChecked ( checkedActionTypes, true );
            Show ( imageLocation );
        }
    }
}
