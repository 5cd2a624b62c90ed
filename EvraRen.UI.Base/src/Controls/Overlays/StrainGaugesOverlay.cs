/*
 * Draws and edits strain gauges on a QuadsOverlay: each gauge is a quad with four corner markers
 * and a centre. A left click while primitive entry is active adds a complete gauge at once. Marker
 * drags and quad rotations from the overlay go to _refDataPx.StrainGaugeModifier. Quad clicks
 * either remove a gauge or open a menu seeded with its width, height and flags. UpdateRenderables
 * mirrors the reference gauges and their tracked renderables into the overlay's quads by index.
 */
using System;
using System.Drawing;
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
using OpenGLCanvas2DProps.Rendering;

namespace EvraRen.UI.Base.Controls.Overlays
{
	/// <summary>
	/// Represents a <see cref="OpenGLCanvas2D"/> overlay that renders and user-interacts with a set of Strain Gauges.
	/// </summary>
	public sealed class StrainGaugesOverlay : PrimitivesOverlayBase<QuadsOverlay>
	{
		/// <summary>
		/// This is a span in screen pixels, measured from the canvas origin, so the image length it
		/// covers changes with zoom.
		/// </summary>
		private const int StrainGaugesInitialLength = 60; // px

		/// <summary>
		/// Creates an instance of this class with the specified attributes.
		/// </summary>
		/// <param name="glCanvas">A GL canvas for which to create this overlay.</param>
		public StrainGaugesOverlay(OpenGLCanvas2D glCanvas) : base(glCanvas, PrimitiveType.StrainGauge)
		{
			// Canvas clicks create gauges, and the quad overlay's events send edits and menu
			// requests back to the reference data.
			glCanvas.MouseDown += GlCanvas_MouseDown;
			Overlay.MarkerMoved += Overlay_MarkerMoved;
			Overlay.QuadRotated += Overlay_QuadRotated;
			Overlay.QuadSelected += Overlay_QuadSelected;
		}

		/// <inheritdoc />
		protected override ContextMenuValueType ContextMenuValueTypes2D
		{
			// The 2D menu offers width and height; the 3D menu offers no values.
			get { return ContextMenuValueType.Width | ContextMenuValueType.Height; }
		}

		/// <inheritdoc />
		protected override ContextMenuValueType ContextMenuValueTypes3D
		{
			get { return ContextMenuValueType.None; }
		}

		/// <inheritdoc />
		protected override ContextMenuActionType ContextMenuActionTypes2D
		{
			get
			{
				return ContextMenuActionType.AlignWithXY | ContextMenuActionType.KeepAspectRatio
					| ContextMenuActionType.VectorsHidden | ContextMenuActionType.ConvertToPoints | ContextMenuActionType.Delete;
			}
		}
		
		/// <inheritdoc />
		protected override ContextMenuActionType ContextMenuActionTypes3D
		{
			get { return ContextMenuActionType.Delete; }
		}

		/// <inheritdoc />
		public override Size TemplateSize
		{
			set
			{
				_templateSize = value;
				// Each quad and its four corner markers get the new size, then colours are
				// re-evaluated with isWidth false, the only case RefreshTemplateEvalutions acts on
				// here.
				foreach (var marker in Overlay.Quads)
				{
					marker.TemplateSize = value;
					((MarkerComponent) marker.Marker0).TemplateSize = value;
					((MarkerComponent) marker.MarkerX).TemplateSize = value;
					((MarkerComponent) marker.MarkerY).TemplateSize = value;
					((MarkerComponent) marker.MarkerXY).TemplateSize = value;
				}
				RefreshTemplateEvalutions(false);
			}
		}

		/// <inheritdoc />
		protected override QuadsOverlay CreateOverlay(OpenGLCanvas2D glCanvas)
		{
			return new QuadsOverlay(glCanvas, false);
		}

		/// <inheritdoc />
		public override void RefreshTemplateEvalutions(bool isWidth)
		{
			// The non-short-circuit | gives the same result as ||. Nothing is evaluated for width
			// requests, when manipulation is disabled, or while the template size is empty.
			if (!ManipulationEnabled | isWidth || _templateSize.IsEmpty)
			{
				return;
			}
			foreach (MarkerQuad marker in Overlay.Quads)
			{
				// The quad centre and each of its four corners receive their own template colour.
				marker.TemplateColor = EvaluateMarkerTemplate(marker.GetCenter(), false);
				((MarkerComponent)marker.Marker0).TemplateColor = EvaluateMarkerTemplate(((MarkerComponent)marker.Marker0).Position, false);
				((MarkerComponent)marker.MarkerX).TemplateColor = EvaluateMarkerTemplate(((MarkerComponent)marker.MarkerX).Position, false);
				((MarkerComponent)marker.MarkerY).TemplateColor = EvaluateMarkerTemplate(((MarkerComponent)marker.MarkerY).Position, false);
				((MarkerComponent)marker.MarkerXY).TemplateColor = EvaluateMarkerTemplate(((MarkerComponent)marker.MarkerXY).Position, false);
			}
		}
		public override void FinalizeEnteredPrimitive()
		{
			// no-op
			// strain gauges are always finalized upon click
		}

		/// <inheritdoc />
		protected override void ShowUpdatedContextMenu(int strainGaugeIndex, PointF imageLocation)
		{
			var currentStrainGauges = _refDataPx.GetStrainGauges();
			if (strainGaugeIndex >= currentStrainGauges.Length)
			{
				throw new ArgumentOutOfRangeException(nameof(strainGaugeIndex));
			}
			var strainGauge = currentStrainGauges[strainGaugeIndex];
			// This mask collects flags from the gauge's state and goes to Show as the fifth
			// argument, where the probe overlays pass None; enabledPrimitiveActions shrinks to
			// VectorsHidden in read-only mode.
			var commonPrimitiveActions = ContextMenuActionType.None;
			var enabledPrimitiveActions = ManipulationEnabled ? ContextMenuActionType.All : ContextMenuActionType.VectorsHidden;
			var commonValueActions = ManipulationEnabled ? ContextMenuValueType.All : ContextMenuValueType.None;
			// Since Double.Epsilon is the smallest positive double, this holds only for a rotation
			// of exactly zero.
			if (Math.Abs(strainGauge.Rotation) < Double.Epsilon)
			{
				commonPrimitiveActions |= ContextMenuActionType.AlignWithXY;
			}
			if (strainGauge.KeepAspectRatio)
			{
				commonPrimitiveActions |= ContextMenuActionType.KeepAspectRatio;
			}
			if (strainGauge.HideVectors)
			{
				commonPrimitiveActions |= ContextMenuActionType.VectorsHidden;
			}
			var contextMenu = GetOrCreateContextMenu(strainGauge.SupportedGraphDataValueTypes2D, strainGauge.SupportedGraphDataValueTypes3D, false, false, false);
			var widthBox = contextMenu.GetComboBoxOrNull(ContextMenuValueType.Width);
			// Both boxes are dereferenced without a check, so the menu built for strain gauges
			// must contain width and height boxes.
			widthBox.Text = strainGauge.Width.ToStringInUI();
			var heightBox = contextMenu.GetComboBoxOrNull(ContextMenuValueType.Height);
			heightBox.Text = strainGauge.Height.ToStringInUI();
			contextMenu.Show(strainGaugeIndex, strainGauge.Name, commonValueActions, enabledPrimitiveActions, commonPrimitiveActions, Is2D, imageLocation);
		}

		private void GlCanvas_MouseDown(object sender, MouseEventArgs e)
		{
			if (e.Button != MouseButtons.Left)
			{
				return;
			}
			if (!PrimitiveEntryActive)
			{
				return;
			}
			// create strain gauge with default parameters
			var pxCenter = ConvertMmToPxIfNeeded(_glCanvas.ConvertScreenToImagePoint(e.Location.X, e.Location.Y));
			// Corners sit 50 px from the centre on each axis regardless of zoom: a click at (200,
			// 100) gives a square from (150, 50) to (250, 150).
			var point0 = new DoublePoint(pxCenter.X - 50.0, pxCenter.Y - 50.0);
			var pointX = new DoublePoint(pxCenter.X + 50.0, pxCenter.Y - 50.0);
			var pointY = new DoublePoint(pxCenter.X - 50.0, pxCenter.Y + 50.0);
			var pointXY = new DoublePoint(pxCenter.X + 50.0, pxCenter.Y + 50.0);
			var pxOrigin = ConvertMmToPxIfNeeded(_glCanvas.ConvertScreenToImagePoint(0, 0));
			// The initial width is the image-space span of StrainGaugesInitialLength screen
			// pixels, scaled to mm. If 60 screen px cover 120 image px and the converter maps 10
			// px to 1 mm, the width is 120 * 0.1 = 12.
			var pxInitial = ConvertMmToPxIfNeeded(_glCanvas.ConvertScreenToImagePoint(StrainGaugesInitialLength, StrainGaugesInitialLength));
			IPxToMmPointConverter pointConverter = _refDataPx.PointConverter;
			double pxToMmScale = pointConverter.DistanceMm / pointConverter.DistancePx;
			double initialWidth = Math.Abs(pxInitial.X - pxOrigin.X) * pxToMmScale;
			// Only the X span enters the width; the Y component of pxInitial is not used.
			var primitive = ReferencePrimitiveBase.Create(point0, pointX, pointY, pointXY, initialWidth);
			_refDataPx.AddPrimitive(primitive);
		}

		private void Overlay_MarkerMoved(object sender, QuadChangedEventArgs e)
		{
			// Only the quad id and the first marker position, converted to pixels, are handed to
			// the modifier.
			_refDataPx.StrainGaugeModifier.Change(e.QuadId, ConvertMmToPxIfNeeded(e.FirstMarkerPosition));
		}

		private void Overlay_QuadRotated(object sender, QuadRotatedEventArgs e)
		{
			// The angle goes to the modifier without any unit conversion, unlike the positions.
			_refDataPx.StrainGaugeModifier.Rotate(e.QuadId, e.Angle);
		}

		private void Overlay_QuadSelected(object sender, QuadSelectedEventArgs e)
		{
			// QuadId serves as the gauge index, matching the quad i that UpdateRenderables creates
			// for gauge i. Shift+left click deletes only while manipulation is enabled, and a
			// right click opens the menu in either mode.
			if ((e.Button == MouseButtons.Left) && ManipulationEnabled && Control.ModifierKeys == Keys.Shift)
			{
				_refDataPx.RemovePrimitive(_primitiveType, e.QuadId);
			}
			else if (e.Button == MouseButtons.Right)
			{
				ShowUpdatedContextMenu(e.QuadId, e.Location);
			}
		}

		/// <inheritdoc />
		public override void UpdateRenderables()
		{
			// The loop runs over the renderables and indexes this array with the same i, so it
			// must be at least as long and in the same order.
			ReferenceStrainGauge[] currentStrainGauges = _refDataPx.GetStrainGauges();
			IQuad[] newRenderables = _trackedDataPxOrMm.GetRenderableStrainGauges();
			for (int i = 0; i < newRenderables.Length; i++)
			{
				ReferenceStrainGauge probe = currentStrainGauges[i];
				IQuad renderable = newRenderables[i];
				// Quad i is obtained through AddOrModify for every index, and TrimExcess below
				// receives the same count.
				MarkerQuad existingMarker = Overlay.Quads.AddOrModify(i);
				existingMarker.IsEnabled = renderable.IsValid;
				((MarkerComponent)existingMarker.Marker0).Position = renderable.Quad.Point0;
				((MarkerComponent) existingMarker.MarkerX).Position = renderable.Quad.PointX;
				((MarkerComponent) existingMarker.MarkerY).Position = renderable.Quad.PointY;
				((MarkerComponent) existingMarker.MarkerXY).Position = renderable.Quad.PointXY;
				existingMarker.SetCenter(renderable.Center.ToNullablePointF());
				// Size labels show at most three decimals, so 12.3456 becomes "12.346 mm"; they
				// are blank while manipulation is off.
				existingMarker.AxisXLabel = !ManipulationEnabled ? String.Empty : probe.Width.ToString("0.###") + " mm";
				existingMarker.AxisYLabel = !ManipulationEnabled ? String.Empty : probe.Height.ToString("0.###") + " mm";
				var gaussableVector = renderable as IVectorData;
				// Vectors are drawn only for vector-bearing renderables with a valid centre whose
				// gauge does not hide them. In that case the name replaces the width label on the
				// X axis.
				if (gaussableVector != null && renderable.Center.IsValid && !probe.HideVectors)
				{
					DoublePoint[] primaryVectors = gaussableVector.Vectors.Get(GraphDataValueType.PrimaryVector);
					DoublePoint[] secondaryVectors = gaussableVector.Vectors.Get(GraphDataValueType.SecondaryVector);
					// Element 4 of each vector array is used; an array shorter than five yields a
					// zero vector.
					existingMarker.PrimaryVector = (primaryVectors.Length < 5) ? new PointF() : primaryVectors[4].ToPointF();
					existingMarker.SecondaryVector = (secondaryVectors.Length < 5) ? new PointF() : secondaryVectors[4].ToPointF();
					existingMarker.Name = String.Empty;
					existingMarker.AxisXLabel = probe.Name;
				}
				else
				{
					// Otherwise the vectors are zeroed and the name is shown on the quad itself,
					// and the size labels remain.
					existingMarker.PrimaryVector = existingMarker.SecondaryVector = new PointF();
					existingMarker.Name = probe.Name;
				}
			}
			// Receives the renderable count so that quads past the last index touched above, such
			// as one left over after a deletion, can be trimmed.
			Overlay.Quads.TrimExcess(newRenderables.Length);
		}
	}
}
