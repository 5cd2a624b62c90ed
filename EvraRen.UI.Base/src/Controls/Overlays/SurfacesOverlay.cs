namespace EvraRen.UI.Base.Controls.Overlays
{
	#region Using Directives

	using System;
	using System.Drawing;
	using System.Linq;
	using System.Windows.Forms;
	using EvraRen.Domain.DataTypes.Geometry;
	using EvraRen.Domain.DataTypes.GraphData;
	using EvraRen.Domain.DataTypes.Primitives;
	using EvraRen.Domain.DataTypes.TrackedData;
	using EvraRen.UI.Base.Controls.ContextMenus;
	using EvraRen.Utilities;
	using OpenGLCanvas2DLib;
	using OpenGLCanvas2DProps.Components;
	using OpenGLCanvas2DProps.Overlays;

	#endregion Using Directives

	/// <summary>
	/// This <see cref="PrimitivesOverlayBase{T}"/> sub-class handles the rendering and user interaction of a set of
	/// <see cref="ReferenceSurface"/>s on a <see cref="OpenGLCanvas2D"/> control.
	/// </summary>
	public sealed class SurfacesOverlay : PrimitivesOverlayBase<MonoAreaOverlay>
	{
		#region Fields

		private static readonly Color _foundColor = Color.Green;
		private static readonly Color _foundLastColor = Color.LimeGreen;
		private static readonly Color _firstColor = Color.Indigo;
		private static readonly Color _notFoundColor = Color.Red;
		private static readonly Color _notFoundLastColor = Color.OrangeRed;
		private static readonly Color _polygonColor = Color.LightGray;

		#endregion Fields

		#region Construction and Destruction

		/// <summary>
		/// Initializes a new instance of the <see cref="SurfacesOverlay"/> class.
		/// </summary>
		/// <param name="glCanvas">The <see cref="OpenGLCanvas2D"/> controls to rendered on.</param>
		public SurfacesOverlay(OpenGLCanvas2D glCanvas) : base(glCanvas, PrimitiveType.Surface)
		{
			// Wire-up event handlers.
			//
			glCanvas.MouseDown += GlCanvas_MouseDown;
			glCanvas.MouseMove += GlCanvas_MouseMove;
			Overlay.PolygonSelected += Overlay_PolygonSelected;
			Overlay.NodeMoved += Overlay_NodeMoved;
		}

		#endregion Construction and Destruction

		#region Properties

		/// <summary>
		/// Gets the supported value types for context menu on 2D images.
		/// </summary>
		protected override ContextMenuValueType ContextMenuValueTypes2D => ContextMenuValueType.None;

		/// <summary>
		/// Gets the supported value types for context menu on 3D images.
		/// </summary>
		protected override ContextMenuValueType ContextMenuValueTypes3D => ContextMenuValueType.None;

		/// <summary>
		/// Gets the supported action types for context menu on 2D images.
		/// </summary>
		protected override ContextMenuActionType ContextMenuActionTypes2D
		{
			get { return ContextMenuActionTypes; }
		}

		/// <summary>
		/// Gets the supported action types for context menu on 3D images.
		/// </summary>
		protected override ContextMenuActionType ContextMenuActionTypes3D
		{
			get { return ContextMenuActionTypes; }
		}

		/// <summary>
		/// Gets the supported action types for context menu.
		/// </summary>
		private ContextMenuActionType ContextMenuActionTypes =>
			ContextMenuActionType.VectorsHidden | ContextMenuActionType.Delete;

		/// <summary>
		/// Sets the label template size.
		/// </summary>
		public override Size TemplateSize
		{
			set
			{
				_templateSize = value;
				// Every existing node gets the new size before re-evaluation, so the colours below
				// use it.
				Overlay.ColoredPolygons.ForEach(poly => poly.Nodes.ForEach(node => node.TemplateSize = value));
				RefreshTemplateEvalutions(false);
			}
		}

		#endregion Properties

		#region Methods

		/// <summary>
		/// Creates the overlay to be rendered on the specified OpenGL canvas.
		/// </summary>
		/// <param name="glCanvas">The OpenGL canvas.</param>
		/// <returns>Returns an area overlay object.</returns>
		protected override MonoAreaOverlay CreateOverlay(OpenGLCanvas2D glCanvas)
		{
			return new MonoAreaOverlay(glCanvas, false);
		}

		/// <summary>
		/// Refresh tresholds evaluations of whole surfaces
		/// </summary>
		/// <param name="isWidth">if set to <c>true</c> [is width].</param>
		public override void RefreshTemplateEvalutions(bool isWidth)
		{
			// Width refreshes and an empty template size are skipped, so markers keep their
			// previous template colour.
			if (!ManipulationEnabled || isWidth || _templateSize.IsEmpty)
				return;

			foreach (var surface in Overlay.ColoredPolygons)
				surface.Nodes.ForEach(node =>
					node.TemplateColor = EvaluateMarkerTemplate((DoublePoint)node.Position, false));
		}

		/// <summary>
		/// Finalizes any unfinished area that is being entered by the user.
		/// </summary>
		public override void FinalizeEnteredPrimitive()
		{
			if (!PrimitiveEntryActive)
				return;

			var lastSurface = Overlay.ColoredPolygons.LastOrDefault();

			if (lastSurface != null && lastSurface.IsUnfinished)
			{
				// Finalize the data upon click by removing the last free cursor-vertex.
				//
				lastSurface.IsUnfinished = false;
				// The -1 indices remove the last vertex of the last surface, which is the free
				// cursor-vertex that follows the mouse.
				_refDataPx.PolygonalAreaModifier.RemoveVertex(_primitiveType, -1, -1);
			}
		}

		/// <summary>
		/// Handles the MouseDown event of the _glCanvas control.
		/// </summary>
		/// <param name="sender">The source of the event.</param>
		/// <param name="e">The <see cref="MouseEventArgs"/> instance containing the event data.</param>
		private void GlCanvas_MouseDown(object sender, MouseEventArgs e)
		{
			if (e.Button != MouseButtons.Left || !PrimitiveEntryActive)
				return;

			var imagePoint = _glCanvas.ConvertScreenToImagePoint(e.Location.X, e.Location.Y);

			// When entering vertices, create a vertex where click is made, convert the possible mm to pxs.
			//
			var pxLocation = ConvertMmToPxIfNeeded((DoublePoint)imagePoint, null);

			if (!_refDataPx.EnteringPrimitive)
			{
				// Add a new area with 2 vertices; one for the fixed vertex and one for the free cursor-vertex.
				//
				_refDataPx.AddPrimitive(ReferencePrimitiveBase.Create(_primitiveType, pxLocation, default(DoublePoint)));
				_refDataPx.EnteringPrimitive = true;
			}
			else
			{
				// Check if the click is for finishing the area being entered.
				//
				if (Overlay.ColoredPolygons.Last().Nodes.First().HitTest(imagePoint))
				{
					// Stop entering vertices.
					//
					_refDataPx.EnteringPrimitive = false;
					return;
				}

				// Add a vertex to the surface being entered.
				//
				_refDataPx.PolygonalAreaModifier.AddVertex(_primitiveType, -1, pxLocation);
			}
		}

		/// <summary>
		/// Handles the MouseMove event of the _glCanvas control.
		/// </summary>
		/// <param name="sender">The source of the event.</param>
		/// <param name="e">The <see cref="MouseEventArgs"/> instance containing the event data.</param>
		private void GlCanvas_MouseMove(object sender, MouseEventArgs e)
		{
			if (!PrimitiveEntryActive || !_refDataPx.EnteringPrimitive)
				return;

			var imagePoint = _glCanvas.ConvertScreenToImagePoint(e.Location.X, e.Location.Y);

			// Convert the possible mm to pxs.
			//
			var pxLocation = ConvertMmToPxIfNeeded((DoublePoint)imagePoint, null);

			// Move the last added vertex to the cursor position.
			//
			_refDataPx.PolygonalAreaModifier.MoveVertex(_primitiveType, -1, -1, pxLocation);
		}

		/// <summary>
		/// Handles the PolygonSelected event of the _overlay control.
		/// </summary>
		/// <param name="sender">The source of the event.</param>
		/// <param name="e">The <see cref="PolygonSelectedEventArgs"/> instance containing the event data.</param>
		private void Overlay_PolygonSelected(object sender, PolygonSelectedEventArgs e)
		{
			// Shift+left-click deletes; a node hit removes just that vertex, while a hit on the
			// polygon body (NodeId below 0) removes the whole surface.
			if (e.Button == MouseButtons.Left && ManipulationEnabled && Control.ModifierKeys == Keys.Shift)
			{
				// Delete the surface or one of its vertices.
				//
				if (e.NodeId >= 0)
					_refDataPx.PolygonalAreaModifier.RemoveVertex(_primitiveType, e.PolygonId, e.NodeId);
				else
					_refDataPx.RemovePrimitive(_primitiveType, e.PolygonId);
			}
			else if (e.Button == MouseButtons.Right)
				ShowUpdatedContextMenu(e.PolygonId, e.Location);
		}

		/// <summary>
		/// Handles the NodeMoved event of the _overlay control.
		/// </summary>
		/// <param name="sender">The source of the event.</param>
		/// <param name="e">The <see cref="PolygonChangedEventArgs"/> instance containing the event data.</param>
		private void Overlay_NodeMoved(object sender, PolygonChangedEventArgs e)
		{
			if (e.NodeId >= 0)
			{
				// Change the position of the vertex, convert the possible mm to pxs.
				//
				_refDataPx.PolygonalAreaModifier.MoveVertex(_primitiveType, e.PolygonId, e.NodeId,
					ConvertMmToPxIfNeeded((DoublePoint)e.NodePosition, null));
			}
			else
			{
				// Change the position of the entire area, evaluated all at once.
				//
				var vertices =
					Overlay.ColoredPolygons[e.PolygonId].Nodes
						.Select(node => ConvertMmToPxIfNeeded((DoublePoint)node.Position, null))
						.ToArray();
				_refDataPx.PolygonalAreaModifier.MoveVertices(_primitiveType, e.PolygonId, vertices);
			}
		}

		/// <summary>
		/// Shows the updated context menu.
		/// </summary>
		/// <param name="areaIndex">Index of the area.</param>
		/// <param name="imageLocation">The image location.</param>
		/// <exception cref="ArgumentOutOfRangeException">areaIndex</exception>
		protected override void ShowUpdatedContextMenu(int areaIndex, PointF imageLocation)
		{
			var areas = _refDataPx.GetSurfaces();

			// Only the upper bound is checked; a negative index is not caught here.
			if (areaIndex >= areas.Length)
				throw new ArgumentOutOfRangeException(nameof(areaIndex));

			var area = areas[areaIndex];

			var supportedActions = ContextMenuActionType.None;
			var editableActions =
				ManipulationEnabled ? ContextMenuActionType.All : ContextMenuActionType.Deviation;
			var editableValues = ManipulationEnabled ? ContextMenuValueType.All : ContextMenuValueType.None;

			if (area.HideVectors)
				supportedActions |= ContextMenuActionType.VectorsHidden;

			var contextMenu = GetOrCreateContextMenu(area.SupportedGraphDataValueTypes2D,
				area.SupportedGraphDataValueTypes3D, false, false, false);

			contextMenu.Show(areaIndex, area.Name, editableValues, editableActions, supportedActions, Is2D,
				imageLocation);
		}

		/// <summary>
		/// Updates the renderables.
		/// </summary>
		public override void UpdateRenderables()
		{
			var surfaces = _refDataPx.GetSurfaces();
			var renderableSurfaces = _trackedDataPxOrMm.GetRenderableSurfaces();
			var surfaceCount = surfaces.Length;
			// Surfaces are iterated by the reference count, and renderableSurfaces is indexed by
			// the same i, so both arrays must hold the same surfaces in the same order or the
			// lookup below throws or pairs the wrong data.
			for (var i = 0; i < surfaceCount; i++)
			{
				var surface = renderableSurfaces[i];
				// A polygon is new when its index is past the current list; only new polygons get
				// the base colour, so a colour set later is not overwritten on each update.
				var isNewPoly = (i >= Overlay.ColoredPolygons.Count);
				var poly = Overlay.ColoredPolygons.AddOrModify(i);

				if (isNewPoly)
					poly.BaseColor = _polygonColor;

				poly.Name = surfaces[i].Name;
				// Only the last surface can be unfinished, and only while entry is active and a
				// surface is being entered; that polygon keeps a free cursor-vertex that follows
				// the mouse.
				poly.IsUnfinished = (i == surfaceCount - 1 && PrimitiveEntryActive && _refDataPx.EnteringPrimitive);

				var mergedSurfaces = surface as IAggregatePolygon;

				for (var j = 0; j < surface.Vertices.Count; j++)
				{
					var vertex = surface.Vertices[j];
					var node = poly.Nodes.AddOrModify(j);
					node.IsValid = vertex.IsValid;
					node.Position = vertex.ToPointF();

					// && binds tighter than ||, so a node counts as valid either when its
					// aggregate estimate at index j exists and is valid, or, when manipulation is
					// disabled, when the vertex itself is valid.
					var isValid = mergedSurfaces != null && mergedSurfaces.Polygon.Estimates.Count > j &&
					              mergedSurfaces.Polygon.Estimates[j] != null &&
					              mergedSurfaces.Polygon.Estimates[j].Value.IsValid || !ManipulationEnabled &&
					              vertex.IsValid;

					// In 2D every marker gets the found colour whatever isValid says; validity
					// colouring only applies to 3D.
					node.MarkerColor = Is2D || isValid ? _foundColor : _notFoundColor;
					node.FirstMarkerColor = _firstColor;
					node.LastMarkerColor = Is2D || isValid ? _foundLastColor : _notFoundLastColor;
				}
				// Trimming after the loop drops nodes left over from a surface that lost vertices,
				// so node count always equals the vertex count.
				poly.Nodes.TrimExcess(surface.Vertices.Count);
			}
			// Drops polygons beyond the current surface count, e.g. after a surface is removed.
			Overlay.ColoredPolygons.TrimExcess(surfaceCount);
		}
		#endregion Methods
	}
}
