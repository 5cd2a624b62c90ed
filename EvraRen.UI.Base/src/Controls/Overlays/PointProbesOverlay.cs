/*
 * Draws and edits point probes on a GL canvas through the single-probe overlay base, with
 * lime-green markers. Point probes carry a tracked width. The 2D menu offers a Width value.
 * Setting WidthTemplateSize pushes the size to both width markers of every composite marker and
 * re-evaluates the width templates. The context menu fills its width box from millimetre graph
 * data and its vector box from the probe. UpdateRenderables passes the reference probes and their
 * renderable tracked data to UpdateProbes.
 */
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

namespace EvraRen.UI.Base.Controls.Overlays
{
	/// <summary>
	/// Represents a <see cref="OpenGLCanvas2D"/> overlay that renders and user-interacts
	/// with a set of Point Probes.
	/// </summary>
	public sealed class PointProbesOverlay : SingleProbesOverlayBase
	{
		/// <summary>
		/// Creates an instance of this class with the specified attributes.
		/// </summary>
		/// <param name="glCanvas">A GL canvas for which to create this overlay.</param>
		public PointProbesOverlay(OpenGLCanvas2D glCanvas) : base(glCanvas, PrimitiveType.PointProbe, Color.LimeGreen) { }

		/// <inheritdoc />
		protected override ContextMenuValueType ContextMenuValueTypes2D
		{
			// Width is the only value entry a point probe offers in the 2D menu.
			get { return ContextMenuValueType.Width; }
		}

		/// <inheritdoc />
		protected override ContextMenuActionType ContextMenuActionTypes2D
		{
			// In 2D a point probe can be converted to a rigid probe or deleted; in 3D it can only
			// be deleted.
			get { return ContextMenuActionType.ConvertToRigid | ContextMenuActionType.Delete; }
		}

		/// <inheritdoc />
		protected override ContextMenuActionType ContextMenuActionTypes3D
		{
			get { return ContextMenuActionType.Delete; }
		}

		/// <inheritdoc />
		public override Size WidthTemplateSize
		{
			set
			{
				_widthTemplateSize = value;
				// Each composite marker has two width markers, and both receive the same template
				// size.
				foreach (CompositeMarker marker in Overlay.CompositeMarkers)
				{
					((MarkerComponent) marker.FirstWidthMarker).TemplateSize = value;
					((MarkerComponent) marker.SecondWidthMarker).TemplateSize = value;
				}
				// Passes true to re-evaluate the width template, whereas the strain-gauge overlay
				// passes false for its main template size.
				RefreshTemplateEvalutions(true);
			}
		}

		/// <inheritdoc />
		protected override void ShowUpdatedContextMenu(int probeIndex, PointF imageLocation)
		{
			var currentProbes = _refDataPx.GetPointProbes();
			if (probeIndex >= currentProbes.Length)
			{
				throw new ArgumentOutOfRangeException(nameof(probeIndex));
			}
			var probe = currentProbes[probeIndex];
			var commonPrimitiveActions = ManipulationEnabled ? ContextMenuActionType.All : ContextMenuActionType.None;
			// Without manipulation the menu still exposes the displayed-vector selector, so the
			// shown vector type stays changeable in read-only mode.
			var commonValueActions = ManipulationEnabled ? ContextMenuValueType.All : ContextMenuValueType.DisplayedVector;
			if (!probe.IsWidthTracked)
			{
				// Width is masked out for probes whose width is not tracked, even when
				// manipulation is enabled.
				commonValueActions &= ~ContextMenuValueType.Width;
			}
			// The last flag is true here, while the calibration, rigid-plane and strain-gauge
			// overlays pass false.
			var contextMenu = GetOrCreateContextMenu(probe.SupportedGraphDataValueTypes2D, probe.SupportedGraphDataValueTypes3D, false, false, true);
			var widthBox = contextMenu.GetComboBoxOrNull(ContextMenuValueType.Width);
			// The width box is filled only in 2D and only when the menu actually contains one.
			if (Is2D && widthBox != null)
			{
				// SingleOrDefault yields null when no PointWidthMm unit exists for this probe
				// name, which leaves the box empty; more than one matching unit would throw.
				double? width = _graphDataMm.GetPrimitiveGraphDataUnits(probe.Name, GraphDataValueType.PointWidthMm).SingleOrDefault()?.DataValue;
				widthBox.Text = width.HasValue ? width.Value.ToStringInUI() : string.Empty;
			}
			var shownVectorTypeBox = contextMenu.GetComboBoxOrNull(ContextMenuValueType.DisplayedVector);
			if (shownVectorTypeBox != null)
			{
				// The selector is matched by the enum's description text, so its items must be
				// those description strings.
				shownVectorTypeBox.SelectedItem = probe.ShownVectorType.GetDescription();
			}
			contextMenu.Show(probeIndex, probe.Name, commonValueActions, commonPrimitiveActions, ContextMenuActionType.None, Is2D, imageLocation);
		}

		/// <inheritdoc />
		public override void UpdateRenderables()
		{
			UpdateProbes(_refDataPx.GetPointProbes(), _trackedDataPxOrMm.GetRenderablePointProbes());
		}
	}
}
