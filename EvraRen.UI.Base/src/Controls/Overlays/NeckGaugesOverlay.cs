/*
 * Draws neck gauges as composite rectangles on an OpenGL 2D canvas and sends the user's edits back
 * into the pixel reference data. While primitive entry is active, a left click creates a gauge
 * centered on the click point. Later overlay events for select, move, expand and width-marker drag
 * go to _refDataPx.NeckGaugeModifier or open the context menu. UpdateRenderables pairs reference
 * and renderable gauges by index and rebuilds each rectangle's dividing line and width markers
 * from them. The template-size setters store the size, push it onto the markers, then recolor them
 * through RefreshTemplateEvalutions.
 */
#region using

using EvraRen.Domain.DataTypes.Geometry;
using EvraRen.Domain.DataTypes.GraphData;
using EvraRen.Domain.DataTypes.Primitives;
using EvraRen.UI.Base.Controls.ContextMenus;
using EvraRen.Utilities;
using OpenGLCanvas2DLib;
using OpenGLCanvas2DProps.Components;
using OpenGLCanvas2DProps.Overlays;
using System;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;


#endregion

namespace EvraRen.UI.Base.Controls.Overlays
{
	public class NeckGaugesOverlay : PrimitivesOverlayBase<RectanglesOverlay>
	{
		#region private constants

		/// <summary>
		/// Length of a new gauge in screen pixels; GlCanvas_MouseDown converts it to image units at
		/// the current zoom.
		/// </summary>
		private const int NeckGaugesInitialLenght = 120;
		/// <summary>
		/// Marker color for a dividing-line endpoint whose reference gauge has that point fixed.
		/// </summary>
		private static readonly Color _fixedColor = Color.Gray;
		private static readonly Color _invalidWidthLineColor = Color.Red;
		private static readonly Color _shortestWidthLineColor = Color.GreenYellow;

		#endregion

		#region constructor and initializers

		public NeckGaugesOverlay(OpenGLCanvas2D glCanvas)
			: base(glCanvas, PrimitiveType.NeckGauge)
		{
			// Creation of new gauges is driven from raw canvas clicks, not from overlay events.
			glCanvas.MouseDown += GlCanvas_MouseDown;

			// Each overlay event reports a rectangle id, which is the gauge's index in
			// _refDataPx.GetNeckGauges().
			Overlay.RectangleSelected += Overlay_RectangleSelected;
			Overlay.RectangleMoved += Overlay_RectangleMoved;
			Overlay.RectangleExpanded += Overlay_RectangleExpanded;
			Overlay.WidthMarkerMoved += Overlay_WidthMarkerMoved;
		}

		#endregion

		#region public properties

		protected override ContextMenuValueType ContextMenuValueTypes2D
		{
			get
			{
				return ContextMenuValueType.Length | ContextMenuValueType.CrossSections | ContextMenuValueType.EnforcedWidth |
					ContextMenuValueType.CrossSectionArea;
			}
		}

		protected override ContextMenuValueType ContextMenuValueTypes3D
		{
			get { return ContextMenuValueType.None; }
		}

		protected override ContextMenuActionType ContextMenuActionTypes2D
		{
			get
			{
				return ContextMenuActionType.CrossSectionAreaCalculator | ContextMenuActionType.StartPointFixed |
					   ContextMenuActionType.EndPointFixed | ContextMenuActionType.WidthEqualized |
					   ContextMenuActionType.SectionsIndependent | ContextMenuActionType.AnchorPointsEnabled |
					   ContextMenuActionType.ConvertToLine | ContextMenuActionType.Rotate | ContextMenuActionType.Delete;
			}
		}

		protected override ContextMenuActionType ContextMenuActionTypes3D
		{
			get { return ContextMenuActionType.Delete; }
		}

		public override Size TemplateSize
		{
			set
			{
				// Applies the size to both dividing-line endpoints and every composite width
				// marker, then recolors them with the non-width evaluation.
				_templateSize = value;
				foreach (CompositeRect compositeRect in Overlay.Rectangles)
				{
					compositeRect.DividingLine.StartMarker.TemplateSize = value;
					compositeRect.DividingLine.EndMarker.TemplateSize = value;
					compositeRect.WidthMarkers.ForEach(item => item.TemplateSize = value);
				}
				RefreshTemplateEvalutions(false);
			}
		}

		public override Size WidthTemplateSize
		{
			set
			{
				// Only the first and second markers of each width line take this size;
				// dividing-line and main markers keep the regular template size.
				_widthTemplateSize = value;
				foreach (CompositeRect compositeRect in Overlay.Rectangles)
				{
					foreach (CompositeMarker compositeMarker in compositeRect.WidthMarkers)
					{
						compositeMarker.FirstWidthMarker.TemplateSize = _widthTemplateSize;
						compositeMarker.SecondWidthMarker.TemplateSize = _widthTemplateSize;
					}
				}
				RefreshTemplateEvalutions(isWidth: true);
			}
		}

		#endregion

		#region public methods

		protected override RectanglesOverlay CreateOverlay(OpenGLCanvas2D glCanvas)
		{
			return new RectanglesOverlay(glCanvas, false);
		}

		public override void RefreshTemplateEvalutions(bool isWidth)
		{
			// The width template size is checked when manipulation is disabled or isWidth is set;
			// otherwise the regular size is checked. If the checked size is empty, no colors
			// change.
			if ((!ManipulationEnabled || isWidth) ? _widthTemplateSize.IsEmpty : _templateSize.IsEmpty)
			{
				return;
			}
			foreach (CompositeRect compositeRect in Overlay.Rectangles)
			{
				// The width pass recolors only the two ends of each width line. The other pass
				// recolors the dividing-line ends and only the main markers that are enabled,
				// which UpdateRenderables does only when anchor points are on.
				if (isWidth)
				{
					foreach (CompositeMarker compositeMarker in compositeRect.WidthMarkers)
					{
						compositeMarker.FirstWidthMarker.TemplateColor =
								EvaluateMarkerTemplate(compositeMarker.FirstWidthMarker.Position, isWidth);
						compositeMarker.SecondWidthMarker.TemplateColor =
								EvaluateMarkerTemplate(compositeMarker.SecondWidthMarker.Position, isWidth);
					}
				}
				else
				{
					compositeRect.DividingLine.StartMarker.TemplateColor =
							EvaluateMarkerTemplate(compositeRect.DividingLine.StartMarker.Position, false);
					compositeRect.DividingLine.EndMarker.TemplateColor =
							EvaluateMarkerTemplate(compositeRect.DividingLine.EndMarker.Position, false);
					foreach (CompositeMarker compositeMarker in compositeRect.WidthMarkers.Where(item => item.MainMarker.IsEnabled))
					{
						compositeMarker.TemplateColor = EvaluateMarkerTemplate(compositeMarker.MainMarker.Position, false);
					}
				}
			}
		}

		/// <summary>
		/// Gauges are added to the reference data by the mouse click itself, so no entry is left
		/// pending here.
		/// </summary>
		public override void FinalizeEnteredPrimitive()
		{}

		#endregion

		#region protected methods

		protected override void ShowUpdatedContextMenu(int neckGaugeIndex, PointF imageLocation)
		{
			var neckGauges = _refDataPx.GetNeckGauges();
			// Only the upper bound is checked; a negative index makes the array access below throw
			// IndexOutOfRangeException.
			if (neckGaugeIndex >= neckGauges.Length)
				throw new ArgumentOutOfRangeException("neckGaugeIndex");

			var neckGauge = neckGauges[neckGaugeIndex];

			var currentActions = ContextMenuActionType.None;
			// With manipulation enabled, ~None turns on every action and value flag; otherwise
			// only SetAll is offered and no values are editable.
			var newActions = ManipulationEnabled ? ~ContextMenuActionType.None : ContextMenuActionType.SetAll;
			var valueTypes = ManipulationEnabled ? ~ContextMenuValueType.None : ContextMenuValueType.None;
			// currentActions holds the checked state of each toggle, copied from the gauge's
			// flags.
			if (neckGauge.IsStartPointFixed)
				currentActions |= ContextMenuActionType.StartPointFixed;
			if (neckGauge.IsEndPointFixed)
				currentActions |= ContextMenuActionType.EndPointFixed;
			if (neckGauge.IsWidthEqualized)
				currentActions |= ContextMenuActionType.WidthEqualized;
			if (neckGauge.AreWidthLinesIndependent)
				currentActions |= ContextMenuActionType.SectionsIndependent;
			if (neckGauge.AnchorPointsEnabled)
				currentActions |= ContextMenuActionType.AnchorPointsEnabled;

			//to prevent setting the enforcement value when it's not enabled
			if (!neckGauge.IsWidthEqualized)
				valueTypes &= ~ContextMenuValueType.EnforcedWidth;


			var contextMenu = GetOrCreateContextMenu(
				neckGauge.SupportedGraphDataValueTypes2D,
				neckGauge.SupportedGraphDataValueTypes3D,
				false,
				true,
				false);

			// The length comes from millimetre graph data; SingleOrDefault throws if the gauge has
			// more than one length entry, and no entry leaves the box empty.
			var graphData = _graphDataMm.GetPrimitiveGraphDataUnits(neckGauge.Name, GraphDataValueType.NeckGaugeLength)
				.SingleOrDefault();

			contextMenu.GetComboBoxOrNull(ContextMenuValueType.Length).Text = graphData?.DataValue?.ToStringInUI() ?? string.Empty;
			contextMenu.GetComboBoxOrNull(ContextMenuValueType.EnforcedWidth).Text = neckGauge.EnforcedWidth != null ? neckGauge.EnforcedWidth.Value.ToStringInUI() : string.Empty;
			// The cross-section count shown is the number of width lines on the reference gauge.
			contextMenu.GetComboBoxOrNull(ContextMenuValueType.CrossSections).Text = neckGauge.WidthLines.Length.ToString();
			contextMenu.GetComboBoxOrNull(ContextMenuValueType.CrossSectionArea).Text = neckGauge.CrossSectionArea.ToStringInUI();

			contextMenu.Show(
				neckGaugeIndex,
				neckGauge.Name,
				valueTypes,
				newActions,
				currentActions,
				Is2D, imageLocation);
		}


		#endregion

		#region private event handlers

		private void GlCanvas_MouseDown(object sender, MouseEventArgs e)
		{
			// Other buttons, or clicks made while entry is inactive, create nothing.
			if (e.Button == MouseButtons.Left && PrimitiveEntryActive)
			{
				var imagePoint = _glCanvas.ConvertScreenToImagePoint(e.Location.X, e.Location.Y);

				// The X distance between the image points of screen (0,0) and (120,120) gives 120
				// screen pixels in image units. Example: at 0.5 image units per screen pixel
				// lengthStd is 60, so a click at image (200,100) gives a vertical gauge from
				// (200,70) to (200,130).
				var imageOrigin = _glCanvas.ConvertScreenToImagePoint(0, 0);
				var imageLength = _glCanvas.ConvertScreenToImagePoint(NeckGaugesInitialLenght, NeckGaugesInitialLenght);

				var lengthStd = Math.Abs(imageLength.X - imageOrigin.X);

				var start = new DoublePoint(imagePoint.X, imagePoint.Y - lengthStd * 0.5);
				var end = new DoublePoint(imagePoint.X, imagePoint.Y + lengthStd * 0.5);

				var neckGauge = ReferencePrimitiveBase.Create(start, end, lengthStd);

				// The new gauge appears on screen only after UpdateRenderables runs again.
				_refDataPx.AddPrimitive(neckGauge);
			}
		}

		private void Overlay_RectangleSelected(object sender, RectangleSelectedEventArgs e)
		{
			// ModifierKeys must equal Shift exactly, so Ctrl+Shift or Alt+Shift with a left click
			// does not delete the gauge.
			if (e.Button == MouseButtons.Left && ManipulationEnabled && Control.ModifierKeys == Keys.Shift)
			{
				_refDataPx.RemovePrimitive(_primitiveType, e.RectangleId);
			}
			else if (e.Button == MouseButtons.Right)
			{
				ShowUpdatedContextMenu(e.RectangleId, e.Location);
			}
		}

		private void Overlay_RectangleMoved(object sender, RectangleChangedEventArgs e)
		{
			// Passes the dragged rectangle geometry and the new dividing-line endpoints to the
			// modifier, which updates the reference gauge.
			_refDataPx.NeckGaugeModifier.Change(
				e.RectangleId,
				e.RectanglePosition,
				e.RectangleWidth,
				e.RectangleHeight,
				e.DivLineStartPosition,
				e.DivLineEndPosition);
		}

		private void Overlay_RectangleExpanded(object sender, RectangleExpandedEventArgs e)
		{
			_refDataPx.NeckGaugeModifier.Expand(e.RectangleId, e.RectangleSize);
		}

		private void Overlay_WidthMarkerMoved(object sender, WidthLineChangedEventArgs e)
		{
			// The dragged width line is rebuilt from its two end-marker positions.
			_refDataPx.NeckGaugeModifier.ChangeWidthLine(
				e.RectangleId,
				e.WidthLineId,
				new DoubleLine(e.StartMarkerPosition, e.EndMarkerPosition));
		}

		#endregion

		#region private methods

		/// <summary>
		/// Reference gauges are read by the same index as renderable ones, so _refDataPx must hold
		/// at least as many gauges as _trackedDataPxOrMm renders.
		/// </summary>
		public override void UpdateRenderables()
		{
			var referenceNeckGauges = _refDataPx.GetNeckGauges();
			var renderableNeckGauges = _trackedDataPxOrMm.GetRenderableNeckGauges();

			for (int i = 0; i < renderableNeckGauges.Length; i++)
			{
				var referenceNeckGauge = referenceNeckGauges[i];
				var renderableNeckGauge = renderableNeckGauges[i];

				// Reuses the rectangle at index i if one exists, otherwise appends it; extra
				// rectangles are trimmed after the loop.
				var compositeRect = Overlay.Rectangles.AddOrModify(i);
				compositeRect.Name = referenceNeckGauge.Name;
				compositeRect.IsEnabled = renderableNeckGauge.IsValid;

				// Gauges that are divided rectangles draw the full box; any other gauge draws only
				// its line, with the endpoint markers placed directly.
				var dividedRect = renderableNeckGauge as IDividedRectangle;
				if (dividedRect != null)
				{
					compositeRect.ShowOnlyLines = false;
					compositeRect.Position = dividedRect.Rectangle.Center;
					compositeRect.Width = (float)dividedRect.Rectangle.Width;
					compositeRect.Height = (float)dividedRect.Rectangle.Height;
					compositeRect.DividingLineDir = dividedRect.LineIsHorizontal ? LineDirection.Horizontal : LineDirection.Vertical;
					compositeRect.PositionDividingLine(renderableNeckGauge.Line.StartPoint, renderableNeckGauge.Line.EndPoint);
				}
				else
				{
					compositeRect.ShowOnlyLines = true;
					compositeRect.DividingLine.StartMarker.Position = renderableNeckGauge.Line.StartPoint;
					compositeRect.DividingLine.EndMarker.Position = renderableNeckGauge.Line.EndPoint;
				}

				compositeRect.DividingLine.StartMarker.MarkerColor = referenceNeckGauge.IsStartPointFixed ? _fixedColor : CompositeRect.DefaultCircleColor;
				compositeRect.DividingLine.EndMarker.MarkerColor = referenceNeckGauge.IsEndPointFixed ? _fixedColor : CompositeRect.DefaultCircleColor;

				var multiWidthLines = renderableNeckGauge as IMultiWidthLines;
				if (multiWidthLines != null)
				{
					var widthLines = multiWidthLines.WidthLines;
					for (var j = 0; j < widthLines.Length; j++)
					{
						var widthLine = widthLines[j];

						// Checked before AddOrModify, because after that call the count already
						// includes j. Default styling is applied only to newly created markers.
						var newWidthMarker = j >= compositeRect.WidthMarkers.Count;
						var widthMarker = compositeRect.WidthMarkers.AddOrModify(j);
						if (newWidthMarker)
						{
							widthMarker.MainMarker.MarkerColor = CompositeRect.DefaultCircleColor;
							widthMarker.MainMarker.Size = 10;
							widthMarker.MainMarker.Width = 2.5f;
						}
						widthMarker.MainMarker.IsEnabled = multiWidthLines.AnchorPointsEnabled;

						// With independent sections the label appears in exactly one place: on the
						// anchor marker when anchor points are on, otherwise on the width line.
						var label = j.GenerateLabelFromId();

						if (multiWidthLines.AnchorPointsEnabled)
						{
							widthMarker.Position = multiWidthLines.AnchorPoints[j].ToPointF();
							widthMarker.MainMarker.Info = referenceNeckGauge.AreWidthLinesIndependent ? label : string.Empty;
						}

						// Width lines with an invalid state are shown disabled; their end markers
						// are still moved to the new positions.
						widthMarker.WidthLine.IsEnabled = widthLine.IsValid;
						widthMarker.WidthLine.Text = referenceNeckGauge.AreWidthLinesIndependent && !multiWidthLines.AnchorPointsEnabled ? label : string.Empty;

						widthMarker.FirstWidthMarker.Position = widthLine.StartPoint.ToPointF();
						widthMarker.SecondWidthMarker.Position = widthLine.EndPoint.ToPointF();
					}

					//removing excess markers
					compositeRect.WidthMarkers.TrimExcess(widthLines.Length);

					// Red for invalid lines and the shortest-line highlight are set after this
					// call, on top of whatever it applies.
					compositeRect.NormalizeLineSettings();

					var referenceMultiWidthLines = multiWidthLines as IReferenceMultiWidthLines;
					if (referenceMultiWidthLines != null)
					{
						// WidthLinesValidities is read at every width line index, so it must be at
						// least as long as WidthLines.
						for (int i1 = 0; i1 < widthLines.Length; i1++)
							if (!referenceMultiWidthLines.WidthLinesValidities[i1])
								compositeRect.WidthMarkers[i1].WidthLine.LineColor = _invalidWidthLineColor;
					}

					var shortestLineId = multiWidthLines.SelectedWidthLineId;
					// A SelectedWidthLineId of -1 means no line is highlighted. The highlight
					// appears only when manipulation is disabled, and it doubles the current line
					// width, for example from 2 to 4.
					if (!ManipulationEnabled && shortestLineId > -1)
					{
						var shortestLine = compositeRect.WidthMarkers[shortestLineId].WidthLine;

						shortestLine.LineWidth = shortestLine.LineWidth * 2;
						shortestLine.LineColor = _shortestWidthLineColor;
					}
				}
			}
			//removing excess rectangles
			Overlay.Rectangles.TrimExcess(renderableNeckGauges.Length);
		}
		#endregion
	}
}
