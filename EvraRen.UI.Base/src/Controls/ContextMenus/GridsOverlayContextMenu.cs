namespace EvraRen.UI.Base.Controls.ContextMenus
{
	#region Using Directives

	using System;
	using System.Drawing;
	using System.Linq;
	using System.Windows.Forms;
	using System.Xml.Serialization;
	using EvraRen.Domain.DataTypes;
	using EvraRen.Domain.DataTypes.GraphData;
	using EvraRen.Domain.DataTypes.Primitives;
	using EvraRen.Domain.DataTypes.SerializableData;
	using EvraRen.Domain.DataTypes.TrackedData;
	using EvraRen.UI.Base.Controls.ContextMenus;
	using OpenGLCanvas2DLib;
	using EvraRen.Utilities;

	#endregion Using Directives

	/// <summary>
	/// A <see cref="ContextMenu"/> capable of reflecting information about <see cref="ReferencePolygonalArea"/> objects. The object's
	/// information can be modified through the context menu. A label can always be edited. The set of values that
	/// can be edited in the context menu is provided in the constructor of this class.
	/// </summary>
	public class GridsOverlayContextMenu : PrimitivesOverlayMenuBase
	{
		#region Construction and Destruction

		/// <summary>
		/// Initializes a new instance of the <see cref="GridsOverlayContextMenu"/> class.
		/// </summary>
		/// <param name="primitiveType">The primitive type.</param>
		/// <param name="glCanvas">The OpenGL canvas.</param>
		/// <param name="referenceDataPx">The reference data in pixel units.</param>
		public GridsOverlayContextMenu(PrimitiveType primitiveType, OpenGLCanvas2D glCanvas,
			ReferenceTrackedData referenceDataPx) : base(primitiveType, glCanvas, referenceDataPx)
		{
			// Menu items are created for every GraphDataValueType once; Show only toggles
			// visibility, so the item set never changes after construction.
			var allSupportedTypes = Enum.GetValues(typeof(GraphDataValueType)).Cast<GraphDataValueType>().ToArray();
			AddNewGraphDataMenuItems(allSupportedTypes);

			AddNewSeparator();
			AddNewMenuItems(GraphDataSelectorType.Deviation | GraphDataSelectorType.Value);

			AddNewSeparator();
			AddNewLabeledComboBox(ContextMenuValueType.DisplayedValue, false, false);
			// The second argument is true only for the scale limits and false for the displayed
			// value.
			AddNewLabeledComboBox(ContextMenuValueType.ScaleMinimum, true, false);
			AddNewLabeledComboBox(ContextMenuValueType.ScaleMaximum, true, false);

			AddNewSeparator();
			AddNewMenuItems(ContextMenuActionType.GridPointsHidden | ContextMenuActionType.VectorsHidden |
			                ContextMenuActionType.ShowGlobalRange | ContextMenuActionType.ShowLocalRange);
		}

		#endregion Construction and Destruction

		#region Methods

		/// <summary>
		/// Configures the context menu settings.
		/// </summary>
		/// <param name="referenceInfo">The reference information.</param>
		/// <param name="is2D"><c>true</c> value if the rendering is 2D, <c>false</c> otherwise.</param>
		/// <param name="imageLocation">The image location.</param>
		public void Show(ReferencePolygonalArea referenceInfo, bool is2D, PointF imageLocation)
		{
			EditableTitleTxtBox.Text = referenceInfo.Name;

			var supportedTypes = referenceInfo.GlobalRanges.GetValueTypes();
			var notSupportedTypes = GetNotSupportedTensorTypes(is2D);
			// Visible types are those in the area's global ranges minus the ones not supported for
			// the current 2D/3D mode; an area with no ranges hides all value items.
			var visibleTypes = supportedTypes.Except(notSupportedTypes).ToArray();

			// Hide all non-supported values in the value table.
			//
			GetMenuItems(typeof(GraphDataValueType))
				.ForEach(item => item.Visible = visibleTypes.Contains((GraphDataValueType) item.Tag));

			// Hide sub-menus that are empty as a result of the above operation.
			//
			GetMenuItems(typeof(ContextMenuGraphDataSubmenuType)).ForEach(subMenu =>
				subMenu.Visible = subMenu.DropDownItems.Cast<ToolStripMenuItem>().Any(item => item.Available));

			// Runs after visibility is set so the displayed-value choices are limited to the
			// visible types.
			UpdateDisplayedValueItems(visibleTypes, referenceInfo.DisplayedDataType,
				ContextMenuValueType.DisplayedValue);

			// Update the state of all other menu actions.
			//
			GetMenuItemOrNull(ContextMenuActionType.GridPointsHidden).Checked = referenceInfo.HideGridPoints;
			GetMenuItemOrNull(ContextMenuActionType.VectorsHidden).Checked = referenceInfo.HideVectors;

			Show(imageLocation);
		}

		#endregion Methods
	}
}
