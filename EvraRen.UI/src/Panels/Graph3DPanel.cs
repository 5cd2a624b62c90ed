/*
 * Hosts an OpenGL 3D canvas and draws tracked measurement data on it as overlays: point, line and
 * polyline probes, textured surfaces, and a grid area whose values are color-mapped. The
 * constructor builds the overlays and the context menu once. After that, presenter-facing methods
 * run their work through Link.RunBlocking and rebuild overlay components in place, reusing each
 * component by its index through AddOrModify and removing leftovers with TrimExcess. Several flags
 * (_hideColorMap, _hideTextures, _frameValid, _valuesPresent, _polygonVisibility) are shared
 * between those updates and the context-menu handler, and each redraw combines them. Reinitialize
 * must run before any path that reads Presenter.Value.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Imaging;
using System.Linq;
using System.Windows.Forms;

using EvraRen.Domain.DataTypes;
using EvraRen.Domain.DataTypes.Geometry;
using EvraRen.Domain.DataTypes.GraphData;
using EvraRen.Domain.DataTypes.Primitives;
using EvraRen.Domain.DataTypes.Settings;
using EvraRen.Domain.DataTypes.TrackedData;
using EvraRen.Domain.Cameras;
using EvraRen.Presenter.Base;
using EvraRen.Presenter.Base.DataTypes;
using EvraRen.Presenter.Panels;
using EvraRen.Presenter.Panels.Views;
using EvraRen.UI.Base;
using EvraRen.UI.Controls;
using EvraRen.UI.Properties;
using EvraRen.Utilities;
using EvraRen.Utilities.DomainTools;

using OpenGLCanvasBase;
using OpenGLCanvas3DLib;

using OpenGLCanvas3DProps.Components;
using OpenGLCanvas3DProps.HUDs;
using OpenGLCanvas3DProps.Overlays;


namespace EvraRen.UI.Panels
{
	public sealed partial class Graph3DPanel : UserControl, IGraph3DPanelView
	{
		private readonly AxesOverlay _axesOverlay;
		private readonly ColorScaleHud _colorScaleHud;
		private readonly ComponentsOverlay _componentsOverlay;
		private readonly Graph3DContextMenu _graph3DContextMenu;
		/// <summary>
		/// Placeholder logo quad. ClearEverything shows it, and UpdateStereoData hides it when the
		/// first data arrives.
		/// </summary>
		private readonly ComponentsOverlay _logoOverlay;
		/// <summary>
		/// Cleared together with the inner polygons whenever grid data is missing, and in
		/// ClearEverything.
		/// </summary>
		private readonly ComponentsOverlay _sectionsOverlay;

		/// <summary>
		/// Fill used for outer polygons when no camera frame is available or textures are hidden.
		/// </summary>
		private static readonly Color SurfaceSolidColor = Color.DarkGray;

		/// <summary>
		/// The user's preferred view, either InnerOnly or OuterOnly. It reaches the overlay only
		/// when both inner and outer polygons exist; otherwise the overlay gets None and this
		/// preference is kept. It also decides whether the color scale may be shown.
		/// </summary>
		private PolygonVisibilityType _polygonVisibility = PolygonVisibilityType.InnerOnly;

		private bool _hideColorMap;
		private bool _hideColorScale;
		/// <summary>
		/// True when the grid's displayed value array is non-empty. It gates color-scale visibility
		/// and the redraw after the color toggles.
		/// </summary>
		private bool _valuesPresent;
		private bool _hideTextures;

		/// <summary>
		/// Index into _componentsOverlay.Components, where -1 means the graph center. It equals the
		/// pivot combo index minus one, because the combo's first entry is the center entry.
		/// </summary>
		private int _viewRotationPivotIndex = -1;

		/// <summary>
		/// Set by UpdateTextureData to whether a frame was supplied. Outer polygon colors and inner
		/// polygon appearance depend on it.
		/// </summary>
		private bool _frameValid;

		/// <summary>
		/// Stays null until Reinitialize, so any path that touches Presenter.Value must run after
		/// that call.
		/// </summary>
		private Lazy<Graph3DPanelPresenter> Presenter;

		private IContainer components;
		private SaveFileDialog _saveGraphAsFile;
		private OpenGLCanvas3D _openGLCanvas3D;

		public Graph3DPanel()
		{
			// In design mode the constructor stops here, so none of the readonly overlay fields or
			// the context menu are created.
			InitializeComponent();
			if (FormExtensions.IsInDesignMode())
				return;

			_graph3DContextMenu = new Graph3DContextMenu();
			_graph3DContextMenu.ItemClicked += ContextMenu_ItemClicked;
			ContextMenuStrip = _graph3DContextMenu;

			var debugParameters = SettingsLocator.Instance.GetSettings<SystemSettings>();
			// The GL context is created here, with the debug-context option read from system
			// settings. The designer sets AutoRefresh to true, and this line switches it off, so
			// the canvas redraws only on explicit RefreshWindow calls.
			_openGLCanvas3D.InitGL(debugParameters.DebuggingParameters.UseOpenGlDebugContext);
			_openGLCanvas3D.AutoRefresh = false;

			_axesOverlay = new AxesOverlay(_openGLCanvas3D, autoRefresh: false)
			{
				AxisLineColor = Color.DarkSlateGray,
				TextColor = Color.Black,

				Visible = false
			};
			_openGLCanvas3D.RegisterOverlay(_axesOverlay);

			// The logo quad is a square of side 45.5 centered on the origin: it starts at -22.75
			// and extends 45.5, ending at +22.75 on both axes.
			var logoInitialPos = new PointF(-22.75f, -22.75f);
			var logoInitialSize = new SizeF(22.75f * 2f, 22.75f * 2f);

			var outerPoly = OuterPolygon.CreateTexturedQuad(logoInitialPos, logoInitialSize, flipY: true,
				yOffset: 17f / 100f);
			outerPoly.DisplayOutline = true;

			var logoTexture = OpenGLCanvasHelper.GetLogoTexture();
			_logoOverlay = new ComponentsOverlay(_openGLCanvas3D, autoRefresh: false)
			{
				ImageTexture = logoTexture,
			};
			_logoOverlay.OuterPolys.Add(outerPoly);

			_openGLCanvas3D.RegisterOverlay(_logoOverlay);
			_componentsOverlay = new ComponentsOverlay(_openGLCanvas3D, autoRefresh: false);

			_openGLCanvas3D.RegisterOverlay(_componentsOverlay);
			_sectionsOverlay = new ComponentsOverlay(_openGLCanvas3D, autoRefresh: false);

			_openGLCanvas3D.RegisterOverlay(_sectionsOverlay);
			// The HUD accepts user input (ControlEnabled). Its range edits are forwarded to the
			// presenter through ColorScaleHud_ScaleChanged.
			_colorScaleHud = new ColorScaleHud(_openGLCanvas3D, autoRefresh: false)
			{
				ControlEnabled = true,
				Visible = false
			};
			_colorScaleHud.ScaleChanged += ColorScaleHud_ScaleChanged;
			_openGLCanvas3D.RegisterOverlay(_colorScaleHud);

			// Called once every overlay has been registered. Because AutoRefresh is off, the
			// PropertyChanged handler below is what turns canvas property changes into redraws.
			_openGLCanvas3D.RegisterEvents();
			_openGLCanvas3D.ResetView();
			_openGLCanvas3D.PropertyChanged += (s, e) =>
				{
					_openGLCanvas3D.RefreshWindow();
				};
		}

		public WindowId Id { get; set; }

		public IUserInterfaceLink Link { get; set; }

		public bool VetoWindowClose { get; set; }

		/// <summary>
		/// Explicit interface mapping that forwards straight to the control's own Enabled property.
		/// </summary>
		bool IView.Enabled
		{
			get { return Enabled; }
			set { Enabled = value; }
		}

		public void Reinitialize(IPresenterFactory factory)
		{
			// Only a Lazy wrapper is stored here; the presenter is resolved on the first
			// Presenter.Value access.
			Presenter = factory.CreatePresenter<Graph3DPanelPresenter>();
		}


		public void ReleaseResources()
		{
			// Disposes the GL canvas directly. Dispose(bool) below releases only the designer's
			// components container.
			_openGLCanvas3D.Dispose();
		}

		/// <summary>
		/// Applies the mode to the overlay and relabels the toggle menu item: OuterOnly shows the
		/// areas text, InnerOnly shows the surfaces text, and any other mode shows the combined
		/// text and disables the item. For example, None produces a disabled "surfaces/areas" item.
		/// The _polygonVisibility preference is not changed here.
		/// </summary>
		private void SetPolygonVisibility(PolygonVisibilityType type)
		{
			_componentsOverlay.PolygonVisibility = type;

			string itemStr;
			switch (type)
			{
				case PolygonVisibilityType.OuterOnly:
					itemStr = UiStrings.viewAreasStr;
					break;
				case PolygonVisibilityType.InnerOnly:
					itemStr = UiStrings.viewSurfacesStr;
					break;
				default:
					itemStr = UiStrings.viewSurfacesSlashAreas;
					break;
			}

			var menuItem = _graph3DContextMenu.GetMenuItemOrNull(
				Graph3DContextMenuActionType.ViewSurfacesSlashAreas);
			menuItem.Text = itemStr;
			menuItem.Enabled = type == PolygonVisibilityType.InnerOnly ||
				type == PolygonVisibilityType.OuterOnly;
		}

		/// <summary>
		/// A negative index centers the pivot. An in-range index moves the pivot to that
		/// component's center, but only when the component is visible. An out-of-range index or a
		/// hidden component leaves the current pivot unchanged.
		/// </summary>
		private void RefreshViewRotationPivot()
		{
			if (_viewRotationPivotIndex <= -1)
			{
				_openGLCanvas3D.CenterRotationPivot();
				return;
			}

			if (_viewRotationPivotIndex < _componentsOverlay.Components.Count())
			{
				var comp = _componentsOverlay.Components.ElementAt(_viewRotationPivotIndex);
				if (comp.Visible)
					_openGLCanvas3D.SetRotationPivot(comp.Center);
			}
		}

		/// <summary>
		/// Replaces the combo entries, selects entry 0 and resets the pivot index to match.
		/// UpdateStereoData always passes a list that starts with the center-of-graph entry, so
		/// index 0 exists.
		/// </summary>
		private void RepopulateViewRotationPivotCmbBox(string[] componentNames)
		{
			var cmbBox = _graph3DContextMenu.GetComboBoxOrNull(
				Graph3DContextMenuComboBoxType.ViewRotationPivot);

			cmbBox.Items.Clear();
			cmbBox.Items.AddRange(componentNames.Cast<object>().ToArray());
			cmbBox.SelectedIndex = 0;

			_viewRotationPivotIndex = -1;
		}

		/// <summary>
		/// Node i is reused for probe i. A name is added to componentNames only for nodes beyond
		/// the existing count, and only when a list is passed, which happens on the first load
		/// after clearing. A node's vector is the single vector of the shown type when both the
		/// info and the data support vectors; otherwise it is the default point. Nodes beyond the
		/// probe count are trimmed.
		/// </summary>
		private void UpdatePointProbes(IReadOnlyList<ReferencePrimitiveBase> probeInfo,
			IReadOnlyList<IPoint> pointProbes, List<string> componentNames)
		{
			// probeInfo and pointProbes are parallel lists, so their counts must match.
			if (probeInfo.Count != pointProbes.Count)
				throw new ArgumentException("Input arrays must be of the same length!");

			for (int i = 0; i < pointProbes.Count; ++i)
			{
				var info = probeInfo[i];
				var data = pointProbes[i];

				if (i >= _componentsOverlay.Nodes.Count && componentNames != null)
					componentNames.Add(UiStrings.pointProbeStr + " " + info.Name);

				var node = _componentsOverlay.Nodes.AddOrModify(i);
	
				node.Name = info.Name;
				node.Position = data.Position.ToPointF3D();
				node.Visible = data.IsValid;
				var vectorSelectionInfo = info as IVectorSelectionInfo;
				var vectorData = data as IVectorData;
				node.Vector = vectorSelectionInfo != null && vectorData != null
					? vectorData.Vectors.Get(vectorSelectionInfo.ShownVectorType)
						.SingleOrDefault().ToPointF3D()
					: default(PointF3D);
			}

			_componentsOverlay.Nodes.TrimExcess(pointProbes.Count);
		}

		/// <summary>
		/// Label placement depends on validity. When the whole line is valid, the name sits on the
		/// line. When it is not, the name moves to both endpoint nodes, and each endpoint is shown
		/// only if its own point is valid. The line is shown if either endpoint is valid.
		/// </summary>
		private void UpdateLineProbes(ReferenceLineProbe[] lineInfo,
			DeformedLineProbe[] lineProbes, List<string> componentNames)
		{
			if (lineInfo.Length != lineProbes.Length)
				throw new ArgumentException("Input arrays must be of the same length!");

			for (int i = 0; i < lineProbes.Length; ++i)
			{
				var info = lineInfo[i];
				var data = lineProbes[i];

				if (i >= _componentsOverlay.Lines.Count && componentNames != null)
					componentNames.Add(UiStrings.lineProbeStr + " " + info.Name);

				var lineComponent = _componentsOverlay.Lines.AddOrModify(i);
				lineComponent.Name = data.Line.IsValid ? info.Name : string.Empty;
				lineComponent.Visible = data.Line.StartPoint.IsValid || data.Line.EndPoint.IsValid;

				lineComponent.StartNode.Name = !data.Line.IsValid ? info.Name : string.Empty;
				lineComponent.StartNode.Position = data.Line.StartPoint.ToPointF3D();
				lineComponent.StartNode.Visible = data.Line.StartPoint.IsValid;

				lineComponent.EndNode.Name = !data.Line.IsValid ? info.Name : string.Empty;
				lineComponent.EndNode.Position = data.Line.EndPoint.ToPointF3D();
				lineComponent.EndNode.Visible = data.Line.EndPoint.IsValid;
			}

			_componentsOverlay.Lines.TrimExcess(lineProbes.Length);
		}

		/// <summary>
		/// Each polyline stays visible if its start, its end or any divider is valid. The start
		/// node always carries the name. If the start is invalid, the name also goes to the first
		/// valid divider; if no divider is valid either, it goes to the end node. For example, with
		/// an invalid start and dividers [invalid, valid, valid], divider 1 gets the label.
		/// </summary>
		private void UpdateDividedLineProbes(ReferencePrimitiveBase[] dividedLineInfo,
			IDividedLine[] dividedLineProbes, List<string> componentNames)
		{
			if (dividedLineInfo.Length != dividedLineProbes.Length)
				throw new ArgumentException("Input arrays must be of the same length!");

			for (int i = 0; i < dividedLineProbes.Length; ++i)
			{
				var info = dividedLineInfo[i];
				var data = dividedLineProbes[i];

				if (i >= _componentsOverlay.Polylines.Count && componentNames != null)
					componentNames.Add(UiStrings.polylineProbeStr + " " + info.Name);

				var lineComponent = _componentsOverlay.Polylines.AddOrModify(i);

				int firstValidDivIdx = data.Dividers.IndexOfFirst(item => item.IsValid);
				var iinfo = info as IReferencePolyline;
				bool areSegmentsIndependent = iinfo != null && iinfo.AreSegmentsIndependent;

				lineComponent.Visible = data.Line.StartPoint.IsValid ||
					data.Line.EndPoint.IsValid ||
					data.Dividers.Any(item => item.IsValid);

				lineComponent.StartNode.Name = info.Name;
				lineComponent.StartNode.Position = data.Line.StartPoint.ToPointF3D();
				lineComponent.StartNode.Visible = data.Line.StartPoint.IsValid;

				lineComponent.EndNode.Name = !data.Line.StartPoint.IsValid && firstValidDivIdx == -1
					? info.Name : string.Empty;
				lineComponent.EndNode.Position = data.Line.EndPoint.ToPointF3D();
				lineComponent.EndNode.Visible = data.Line.EndPoint.IsValid;

				for (int j = 0; j < data.Dividers.Length; ++j)
				{
					var div = data.Dividers[j];

					// Only newly created divider nodes get the default size, so sizes already set
					// on reused nodes are kept.
					bool charChanged = j >= lineComponent.DividerNodes.Count;
					var divComponent = lineComponent.DividerNodes.AddOrModify(j);

					if (charChanged)
						divComponent.Size = 0.625f;
					divComponent.Name = !data.Line.StartPoint.IsValid && firstValidDivIdx == j
						? info.Name : string.Empty;
					divComponent.Position = div.ToPointF3D();
					divComponent.Visible = div.IsValid;
				}

				lineComponent.DividerNodes.TrimExcess(data.Dividers.Length);
				// For independent segments there is one label per segment, taken from the
				// reference polyline's divider count. For example, 3 dividers give 4 labels
				// generated from ids 0 to 3. Otherwise there are no labels.
				lineComponent.DivisionLabels = areSegmentsIndependent
					? Enumerable.Range(0, ((IDividedLine)iinfo).Dividers.Length + 1)
						.Select(StringExtensions.GenerateLabelFromId).ToArray()
					: null;
			}

			_componentsOverlay.Polylines.TrimExcess(dividedLineProbes.Length);
		}

		/// <summary>
		/// The triangles are filtered by vertex validity and flattened into uint index triples. A
		/// polygon starts hidden and becomes visible if any vertex is valid. When HideVectors is
		/// set, empty vector arrays are assigned, so vectors from an earlier update are cleared.
		/// </summary>
		private void UpdateSurfaceAreas(ReferenceSurface[] surfaceInfo,
			DeformedSurface[] surfaceAreas,
			List<string> componentNames)
		{
			if (surfaceInfo.Length != surfaceAreas.Length)
				throw new ArgumentException("Input arrays must be of the same length!");

			for (int i = 0; i < surfaceAreas.Length; ++i)
			{
				var info = surfaceInfo[i];
				var data = surfaceAreas[i];

				if (i >= _componentsOverlay.OuterPolys.Count && componentNames != null)
					componentNames.Add(UiStrings.surfaceStr + " " + info.Name);

				var poly = _componentsOverlay.OuterPolys.AddOrModify(i);
				poly.Name = info.Name;

				// One flag per vertex, passed to FilterTriangles.
				var validArray = data.Vertices.Select(v => v.IsValid).ToArray();

				poly.SetIndices(info.GetOrComputeTriangles().FilterTriangles(validArray)
					.SelectMany(t => new[] { (uint)t.A, (uint)t.B, (uint)t.C }).ToArray());
				poly.Visible = false;

				for (int j = 0; j < data.Vertices.Count; ++j)
				{
					var node = poly.Nodes.AddOrModify(j);
					var vertex = data.Vertices[j];

					node.Position = vertex.ToPointF3D();
					node.Visible = vertex.IsValid;
					poly.Visible |= vertex.IsValid;
				}

				poly.Nodes.TrimExcess(data.Vertices.Count);

				if (!info.HideVectors)
				{
					poly.SetPrimaryVectors(data.Vectors.Get(GraphDataValueType.PrimaryVector)
						.Select(item => item.ToPointF3D()).ToArray());
					poly.SetSecondaryVectors(data.Vectors.Get(GraphDataValueType.SecondaryVector)
						.Select(item => item.ToPointF3D()).ToArray());
				}
				else
				{
					poly.SetPrimaryVectors(new PointF3D[0]);
					poly.SetSecondaryVectors(new PointF3D[0]);
				}
			}

			_componentsOverlay.OuterPolys.TrimExcess(surfaceAreas.Length);
		}

		/// <summary>
		/// Grid data counts as present only when both objects exist and there is at least one grid
		/// point. Without it, the color-map menu items and the value combo are disabled, and the
		/// inner polygons and sections are cleared. The grid name is added once, only when no inner
		/// polygon exists yet.
		/// </summary>
		private void UpdateGridArea(ReferenceGridArea gridInfo,
			DeformedGridArea gridData,
			List<string> componentNames)
		{
			bool validData = gridInfo != null && gridData != null &&
				gridData.GridPoints.Length != 0;

			_graph3DContextMenu.GetMenuItemOrNull(Graph3DContextMenuActionType.HideColorMap)
				.Enabled = validData;
			_graph3DContextMenu.GetMenuItemOrNull(Graph3DContextMenuActionType.HideColorScale)
				.Enabled = validData;

			_graph3DContextMenu.GetComboBoxOrNull(Graph3DContextMenuComboBoxType.DisplayedValue)
				.Enabled = validData;

			if (!validData)
			{
				_componentsOverlay.InnerPolys.Clear();
				_sectionsOverlay.Lines.Clear();
				return;
			}

			_graph3DContextMenu.UpdateDisplayedValueItems(gridInfo);

			if (_componentsOverlay.InnerPolys.Count == 0 && componentNames != null)
				componentNames.Add(gridInfo.Name);

			var gridPoints = gridData.GridPoints;
			bool[] validityFlags = gridData.GridPoints.Select(item => item.IsValid).ToArray();
			var values = gridData.Values.Get(gridInfo.DisplayedDataType);
			// Set before UpdateColorScale runs, because that method uses this flag to decide HUD
			// visibility.
			_valuesPresent = values.Length != 0;

			var title = string.Format("{0}: {1}", gridInfo.Name,
				gridInfo.DisplayedDataDescription);
			var rangeType = gridInfo.SelectedRangeTypes.Get(gridInfo.DisplayedDataType);
			var minResolution = Presenter.Value.Get3DAreaMinScaleLength(gridInfo.DisplayedDataType);
			var globalRange = gridInfo.GlobalRanges.Get(gridInfo.DisplayedDataType);
			var customRange = gridInfo.CustomRanges.Get(gridInfo.DisplayedDataType);
			// The HUD is updated before the inner polygons because UpdateInnerPolygon reads its
			// min and max from the HUD.
			UpdateColorScale(values, title, rangeType, minResolution, globalRange, customRange);

			// When values exist, a point counts only if it is geometrically valid and also has a
			// value. When there are no values, geometric validity alone decides. Zip stops at the
			// shorter of the two arrays.
			var validFlagsOnly = values.Length != 0
				? values.Zip(validityFlags, (v, flag) => v.HasValue && flag).ToArray()
				: validityFlags;
			var indices = gridData.Triangles.FilterTriangles(validFlagsOnly)
				.SelectMany(t => new[] { (uint)t.A, (uint)t.B, (uint)t.C }).ToArray();

			var vectors = gridInfo.HideVectors
				? new DoublePoint[0]
				: gridData.Vectors.Get(gridInfo.DisplayedDataType);
			bool vectorsBidirectional = GraphDataValueTypeExtensions
				.ValueTypesWithBidirectionalVectors.Contains(gridInfo.DisplayedDataType);

			// Sectors take consecutive slices of the grid points. For example, SectorLengths [4,
			// 6] gives polygon 0 points 0 to 3 and polygon 1 points 4 to 9, with id holding the
			// running start offset.
			if (gridInfo.SectorsIndependent)
			{
				int id = 0;
				int len = gridInfo.SectorLengths.Length;
				for (int i = 0; i < len; ++i)
				{
					var sectorLength = gridInfo.SectorLengths[i];
					var sectorName = StringExtensions.GenerateLabelFromId(i);

					UpdateInnerPolygon(i, sectorName, gridPoints, validityFlags, values,
						gridInfo.SelectedGridPointIds, indices, vectors, gridInfo.VectorVisibilityFlags,
						vectorsBidirectional, id, sectorLength);
					id += sectorLength;
				}

				_componentsOverlay.InnerPolys.TrimExcess(len);
			}
			else
			{
				// In the non-sectored case, one unnamed polygon covers every grid point, and any
				// extra polygons are trimmed.
				UpdateInnerPolygon(0, string.Empty, gridPoints, validityFlags, values,
					gridInfo.SelectedGridPointIds, indices, vectors,
					gridInfo.VectorVisibilityFlags, vectorsBidirectional, 0, gridPoints.Length);
				_componentsOverlay.InnerPolys.TrimExcess(1);
			}

			UpdatePaths(gridInfo.SelectedPaths, gridData);
		}

		/// <summary>
		/// The global range is widened to cover minResolution. For example, a minimum scale of [-1,
		/// 1] and a global range of [0.2, 0.5] give [-1, 1]. The local range comes from the values:
		/// Min and Max over nullables skip nulls, and DefaultIfEmpty plus GetValueOrDefault yield 0
		/// when the array is empty or all null.
		/// </summary>
		private void UpdateColorScale(double?[] localValues, string title, DataRangeType rangeType,
			RangeF minResolution, RangeF globalRange, RangeF customRange)
		{
			_colorScaleHud.Title = title.ReplaceCanvasUnfriendlyCharacters();
			_colorScaleHud.Visible = !_hideColorScale && _valuesPresent &&
				_polygonVisibility == PolygonVisibilityType.InnerOnly;

			// The enum is converted by its underlying value, and ColorScaleHud_ScaleChanged
			// converts back the same way.
			_colorScaleHud.RangeType = (ScaleRangeType)rangeType;
			_colorScaleHud.GlobalMin = Math.Min(minResolution.Min, globalRange.Min);
			_colorScaleHud.GlobalMax = Math.Max(minResolution.Max, globalRange.Max);
			_colorScaleHud.LocalMin = (float)localValues.DefaultIfEmpty().Min().GetValueOrDefault();
			_colorScaleHud.LocalMax = (float)localValues.DefaultIfEmpty().Max().GetValueOrDefault();
			_colorScaleHud.MinValue = customRange.Min;
			_colorScaleHud.MaxValue = customRange.Max;
		}

		/// <summary>
		/// Node i - dataStart mirrors grid point i. A node is shown only when its point is valid
		/// and it has a value, so with no values every node stays hidden. A missing value is stored
		/// as float.MinValue. Selected grid points get a label generated from their global id.
		/// </summary>
		private void UpdateInnerPolygon(int polygonIndex, string polygonName,
			DoublePoint[] gridPoints, bool[] validityFlags, double?[] values,
			ICollection<int> selectedGridPointIds, uint[] indices,
			DoublePoint[] vectors, bool[] vectorVisibilityFlags, bool vectorsBidirectional,
			int dataStart, int dataLength)
		{
			var poly = _componentsOverlay.InnerPolys.AddOrModify(polygonIndex);
			poly.Name = polygonName;
			poly.Visible = false;

			for (int i = dataStart; i < dataStart + dataLength; ++i)
			{
				var node = poly.Nodes.AddOrModify(i - dataStart);
				node.Position = gridPoints[i].ToPointF3D();
				node.Visible = validityFlags[i] && i < values.Length && values[i].HasValue;
				node.Value = i < values.Length
					? (float)values[i].GetValueOrDefault(float.MinValue)
					: float.MinValue;

				if (selectedGridPointIds.Contains(i))
				{
					node.Name = StringExtensions.GenerateLabelFromId(i);
					node.IsSelected = true;
				}
				else
				{
					node.Name = string.Empty;
					node.IsSelected = false;
				}

				poly.Visible |= node.Visible;
			}

			poly.Nodes.TrimExcess(dataLength);

			// Copies whichever of the HUD's three ranges is active. An unknown range type throws.
			switch (_colorScaleHud.RangeType)
			{
				case ScaleRangeType.Global:
					poly.MinValue = _colorScaleHud.GlobalMin;
					poly.MaxValue = _colorScaleHud.GlobalMax;
					break;

				case ScaleRangeType.Local:
					poly.MinValue = _colorScaleHud.LocalMin;
					poly.MaxValue = _colorScaleHud.LocalMax;
					break;

				case ScaleRangeType.Custom:
					poly.MinValue = _colorScaleHud.MinValue;
					poly.MaxValue = _colorScaleHud.MaxValue;
					break;

				default:
					throw new NotSupportedException("RangeType");
			}

			// This step assumes the triangle indices of each sector form one contiguous run in the
			// flattened list. The run is cut out and shifted to local indices; for example, with
			// dataStart 4, global index 7 becomes local 3.
			var indicesArray = indices.SkipWhile(item => item < dataStart)
				.TakeWhile(item => item < dataStart + dataLength)
				.Select(item => item - (uint)dataStart).ToArray();
			poly.SetIndices(indicesArray);

			if (vectors.Length != 0)
			{
				// The visibility flags are indexed globally, hence id + dataStart.
				var primaryVectors = vectors.Skip(dataStart).Take(dataLength)
					// select only those vectors flagged as visible
					// or replace others by an invalidated vector
					.Select((item, id) => vectorVisibilityFlags[id + dataStart]
						? item.ToPointF3D()
						: default(PointF3D)).ToArray();
				poly.SetPrimaryVectors(primaryVectors);
			}
			else
			{
				poly.SetPrimaryVectors(new PointF3D[0]);
			}

			poly.VectorsBidirectional = vectorsBidirectional;
		}

		/// <summary>
		/// If a frame exists and textures are shown, the appearance is textured, with or without
		/// the value map depending on _hideColorMap. Otherwise it is plain or value-mapped. Every
		/// inner polygon gets the same appearance.
		/// </summary>
		private void UpdateInnerPolygonAppearance()
		{
			InnerPolygonAppearanceType appearanceType;
			if (_frameValid && !_hideTextures)
			{
				appearanceType = _hideColorMap
					? InnerPolygonAppearanceType.TexturedPolygon
					: InnerPolygonAppearanceType.TextureAndValueMappedPolygon;
			}
			else
			{
				appearanceType = _hideColorMap
					? InnerPolygonAppearanceType.PlainPolygon
					: InnerPolygonAppearanceType.ValueMappedPolygon;
			}

			foreach (var poly in _componentsOverlay.InnerPolys)
				poly.Appearance = appearanceType;
		}

		/// <summary>
		/// Video saving is enabled only when the caller allows it and at least one component
		/// exists.
		/// </summary>
		public void SetVideoSavingEnabled(bool value)
		{
			Link.RunBlocking(() =>
			{
				_graph3DContextMenu.GetMenuItemOrNull(
					Graph3DContextMenuActionType.SaveVideoSequence).Enabled =
					value && _componentsOverlay.Components.Any();
			});
		}

		/// <summary>
		/// Save and Stop are shown as mutually exclusive items.
		/// </summary>
		public void SetStopVideoVisible(bool visible)
		{
			Link.RunBlocking(() =>
			{
				_graph3DContextMenu.GetMenuItemOrNull(
					Graph3DContextMenuActionType.SaveVideoSequence).Visible = !visible;
				_graph3DContextMenu.GetMenuItemOrNull(
					Graph3DContextMenuActionType.StopVideoSequence).Visible = visible;
			});

		}

		/// <summary>
		/// Resets the panel to its empty state with the logo visible. Passing None to
		/// SetPolygonVisibility disables the toggle item but keeps the user's _polygonVisibility
		/// preference. Bounding-box expansion and on-demand computation are switched off before the
		/// view is reset.
		/// </summary>
		public void ClearEverything()
		{
			Link.RunBlocking(() =>
			{
				_axesOverlay.Visible = false;
				_logoOverlay.Visible = true;

				_componentsOverlay.Nodes.Clear();
				_componentsOverlay.Lines.Clear();
				_componentsOverlay.Polylines.Clear();
				_componentsOverlay.InnerPolys.Clear();
				_componentsOverlay.OuterPolys.Clear();
				_sectionsOverlay.Lines.Clear();

				_graph3DContextMenu.GetComboBoxOrNull(
					Graph3DContextMenuComboBoxType.ViewRotationPivot).Items.Clear();

				_graph3DContextMenu.GetMenuItemOrNull(
					Graph3DContextMenuActionType.HideColorMap).Enabled = false;
				_graph3DContextMenu.GetMenuItemOrNull(
					Graph3DContextMenuActionType.HideColorScale).Enabled = false;
				_graph3DContextMenu.GetComboBoxOrNull(
					Graph3DContextMenuComboBoxType.DisplayedValue).Enabled = false;
				_colorScaleHud.Visible = _valuesPresent = false;

				SetPolygonVisibility(PolygonVisibilityType.None);
				_viewRotationPivotIndex = -1;

				_openGLCanvas3D.DisableBoundingBoxExpansion();
				_openGLCanvas3D.DisableOnDemandBBComputation();
				_openGLCanvas3D.ResetView();

				_openGLCanvas3D.RefreshWindow();
			});
		}

		/// <summary>
		/// noComponents marks the first load after clearing. Only then is a component-name list
		/// built, starting with the center entry, and the rotation-pivot combo refilled. The update
		/// methods run in a fixed order, so names are appended as points, lines, polylines,
		/// surfaces and then the grid.
		/// </summary>
		public void UpdateStereoData(ReferenceTrackedData info, RealTrackedData data,
			bool isReference, bool refreshCanvas)
		{
			Link.RunBlocking(() =>
			{
				bool noComponents = !_componentsOverlay.Components.Any();
				var componentNames = noComponents
					? new List<string> { UiStrings.centerOfGraphStr } : null;

				// When calibration probes exist, they replace the regular point probes and point
				// groups in the point-node list.
				if (info.GetCalibrationProbes().Length == 0)
					UpdatePointProbes(info.GetPointProbes().OfType<ReferencePrimitiveBase>()
						.Concat(info.GetPointGroups()).ToArray(), data.GetPointProbes().OfType<IPoint>()
						.Concat(data.GetPointGroups()).ToArray(), componentNames);
				else
					UpdatePointProbes(info.GetCalibrationProbes(), data.GetCalibrationProbes(),
						componentNames);

				UpdateLineProbes(info.GetLineProbes(), data.GetLineProbes(), componentNames);
				UpdateDividedLineProbes(info.GetChainProbes().OfType<ReferencePrimitiveBase>()
						.Concat(info.GetPolylineProbes()).ToArray(),
					data.GetChainProbes().OfType<IDividedLine>().Concat(data.GetPolylineProbes()).ToArray(),
					componentNames);

				UpdateSurfaceAreas(info.GetSurfaces(), data.GetSurfaces(), componentNames);
				UpdateGridArea(info.GetGridArea(), data.GetGridArea(), componentNames);

				// On a reference update or the first load, the overlay is marked as the reference,
				// and its visibility is temporarily set to None. SetPolygonVisibility below then
				// sets the final mode.
				if (noComponents || isReference)
				{
					_componentsOverlay.PolygonVisibility = PolygonVisibilityType.None;
					_componentsOverlay.SetAsReference();
				}

				if (noComponents)
				{
					_axesOverlay.Visible = true;
					_logoOverlay.Visible = false;

					RepopulateViewRotationPivotCmbBox(componentNames.ToArray());

					_openGLCanvas3D.CenterRotationPivot();
					_openGLCanvas3D.EnableBoundingBoxExpansionAndReset();

					// On the first load, a bounding box saved earlier by the presenter is
					// restored. Its top-left corner becomes the origin, and width, height and
					// depth become the size.
					var rect = Presenter.Value.StoredBoundingBox;
					if (rect.IsValid)
					{
						_openGLCanvas3D.BoundingBox = new RectangleF3D(
							rect.TopLeft.ToPointF3D(),
							new PointF3D((float)rect.Width, (float)rect.Height, (float)rect.Depth));
					}
				}

				RefreshViewRotationPivot();
				SetPolygonVisibility(_componentsOverlay.OuterPolys.Count > 0 &&
					_componentsOverlay.InnerPolys.Count > 0 ? _polygonVisibility : PolygonVisibilityType.None);

				//For performance, do computation of standard BBox only when necessary. 
				_openGLCanvas3D.EnableOnDemandBBComputationAndRecomputeBoundingBox();
				// The recomputed box is stored back as two corners, origin and origin plus size,
				// so the next first load can restore it.
				var bbox = _openGLCanvas3D.BoundingBox;
				var storedBBox = new DoubleRectangle(new DoublePoint(bbox.X, bbox.Y, bbox.Z),
					new DoublePoint(bbox.X + bbox.SizeX, bbox.Y + bbox.SizeY,
						bbox.Z + bbox.SizeZ));
				Presenter.Value.StoredBoundingBox = storedBBox;

				if (noComponents)
					_openGLCanvas3D.ResetView();

				if (refreshCanvas)
					_openGLCanvas3D.RefreshWindow();
			});
		}

		/// <summary>
		/// Texture coordinates are pixel positions divided by the frame size. For example, X 320 in
		/// a 640-wide frame gives U 0.5. Invalid points, or a missing frame, get (0, 0).
		/// </summary>
		public void UpdateTextureData(ImageTrackedData imageData, CameraFrameData frame)
		{
			Link.RunBlocking(() =>
			{
				_frameValid = frame != null;
				var surfaces = imageData.GetSurfaces();
				for (int i = 0; i < surfaces.Length; ++i)
				{
					var surface = surfaces[i];
					var poly = _componentsOverlay.OuterPolys.AddOrModify(i);
					poly.OverrideColor = !_frameValid || _hideTextures
						? SurfaceSolidColor : Color.Empty;

					for (int j = 0; j < surface.Vertices.Count; ++j)
					{
						var node = poly.Nodes.AddOrModify(j);
						node.UVs = (surface.Vertices.Count > j) &&
							surface.Vertices[j].IsValid && frame != null
							? new PointF((float)(surface.Vertices[j].X / frame.Width),
								(float)(surface.Vertices[j].Y / frame.Height))
							: default(PointF);
					}
				}

				var gridData = imageData.GetGridArea();
				if (gridData != null)
				{
					// Grid points are matched to inner polygon nodes with a running offset,
					// following the same consecutive sector slices that UpdateGridArea created.
					int ptId = 0;
					foreach (var poly in _componentsOverlay.InnerPolys)
					{
						for (int i = 0; i < poly.Nodes.Count; ++i)
						{
							var node = poly.Nodes[i];
							int gridPointId = i + ptId;

							node.UVs = (gridData.GridPoints.Length > gridPointId) &&
								gridData.GridPoints[gridPointId].IsValid && frame != null
								? new PointF((float)(gridData.GridPoints[gridPointId].X / frame.Width),
									(float)(gridData.GridPoints[gridPointId].Y / frame.Height))
								: default(PointF);
						}
						ptId += poly.Nodes.Count;
					}
				}

				// The texture is refreshed only when there is a surface or grid that could display
				// it.
				if (surfaces.Length != 0 || gridData != null)
					_componentsOverlay.ImageTexture = OpenGLCanvasHelper.GetOrUpdateTexture(frame,
						_componentsOverlay.ImageTexture);

				UpdateInnerPolygonAppearance();

				_openGLCanvas3D.RefreshWindow();
			});
		}

		/// <summary>
		/// The overlay and the HUD share one color-scale texture, so the polygons and the legend
		/// use the same colors.
		/// </summary>
		public void SetColorScheme(uint[] colorScale)
		{
			Link.RunBlocking(() =>
			{
				var tex = OpenGLCanvasHelper.GetColorScaleTexture(colorScale);
				_componentsOverlay.ColorScaleTexture = tex;
				_colorScaleHud.ColorScaleTexture = tex;
				_openGLCanvas3D.RefreshWindow();
			});
		}

		/// <summary>
		/// Zeros every range and switches the HUD back to the global range type.
		/// </summary>
		public void ResetScaleRange()
		{
			Link.RunBlocking(() =>
			{
				_colorScaleHud.LocalMin = _colorScaleHud.LocalMax = 0;
				_colorScaleHud.GlobalMin = _colorScaleHud.GlobalMax = 0;
				_colorScaleHud.RangeType = ScaleRangeType.Global;

				foreach (var poly in _componentsOverlay.InnerPolys)
					poly.MinValue = poly.MaxValue = 0;

				_openGLCanvas3D.RefreshWindow();
			});
		}

		public void SetVectorMultiplier(float vectorMultiplier, bool refreshCanvas)
		{
			Link.RunBlocking(() =>
			{
				_openGLCanvas3D.VectorMultiplier = vectorMultiplier;
				if (refreshCanvas)
					_openGLCanvas3D.RefreshWindow();
			});
		}

		public void SetCoordinateSystemOriginShown(bool shown)
		{
			Link.RunBlocking(() =>
			{
				_axesOverlay.AxesLockedAtZero = shown;
				_openGLCanvas3D.RefreshWindow();
			});
		}

		#region IDisplayedCanvasImageProvider

		/// <summary>
		/// Reports the size of the canvas's captured area.
		/// </summary>
		public Size GetDisplayedImageSize
		{
			get { return _openGLCanvas3D.GetCapturedAoi().Size; }
		}

		/// <summary>
		/// The capture runs inside Link.RunBlocking, and the result is passed out through the
		/// captured local.
		/// </summary>
		public Bitmap AcquireDisplayedImage(bool includeAlphaChannelToRGB)
		{
			Bitmap image = null;
			Link.RunBlocking(() =>
			{
				image = _openGLCanvas3D.GetDisplayedImage(includeAlphaChannelToRGB);
			});

			return image;
		}

		#endregion

		#region Event handling

		/// <summary>
		/// Dispatches on the clicked item's Tag. Menu items carry an action type and combo boxes
		/// carry a combo type; any other Tag type throws. Most toggles flip the item's Checked
		/// state together with the matching canvas property or local flag, and then redraw.
		/// </summary>
		private void ContextMenu_ItemClicked(object sender, ToolStripItemClickedEventArgs e)
		{
			Link.RunEventHandler(() =>
			{
				if (e.ClickedItem is ToolStripMenuItem)
				{
					var menuItem = (ToolStripMenuItem)e.ClickedItem;
					if (menuItem.Tag is Graph3DContextMenuActionType)
					{
						var menuActionType = (Graph3DContextMenuActionType)menuItem.Tag;
						switch (menuActionType)
						{
							case Graph3DContextMenuActionType.LockRotationPivot:
								menuItem.Checked = !menuItem.Checked;
								_openGLCanvas3D.LockRotationPivot(menuItem.Checked);
								// The pivot combo is disabled while the pivot is locked.
								_graph3DContextMenu.GetComboBoxOrNull(
									Graph3DContextMenuComboBoxType.ViewRotationPivot).Enabled =
									!menuItem.Checked;
								RefreshViewRotationPivot();
								_openGLCanvas3D.RefreshWindow();
								break;

							case Graph3DContextMenuActionType.CopyGraphToClipboard:
								using (var image = _openGLCanvas3D.GetDisplayedImage(true))
									if (image != null)
										System.Windows.Forms.Clipboard.SetDataObject(image, true);
								break;

							case Graph3DContextMenuActionType.SaveGraphAs:
								// The menu is closed before the modal save dialog opens.
								ContextMenuStrip.Close();

								if (_saveGraphAsFile.ShowDialog() == DialogResult.OK)
									using (var image = _openGLCanvas3D.GetDisplayedImage(true))
										if (image != null)
											image.Save(_saveGraphAsFile.FileName);
								break;

							case Graph3DContextMenuActionType.SaveVideoSequence:
								ContextMenuStrip.Close();
								Presenter.Value.SaveVideoSequence();
								break;

							case Graph3DContextMenuActionType.StopVideoSequence:
								Presenter.Value.StopVideoSequence();
								break;

							case Graph3DContextMenuActionType.OrthographicProjection:
								menuItem.Checked = !menuItem.Checked;
								_openGLCanvas3D.Ortho = !_openGLCanvas3D.Ortho;
								_openGLCanvas3D.RefreshWindow();
								break;

							case Graph3DContextMenuActionType.InvertColors:
								menuItem.Checked = !menuItem.Checked;
								_openGLCanvas3D.InvertColors = !_openGLCanvas3D.InvertColors;
								_openGLCanvas3D.RefreshWindow();
								break;

							case Graph3DContextMenuActionType.HideLabels:
								menuItem.Checked = !menuItem.Checked;
								_openGLCanvas3D.HideLabels = !_openGLCanvas3D.HideLabels;
								_openGLCanvas3D.RefreshWindow();
								break;

							case Graph3DContextMenuActionType.HideTextures:
								menuItem.Checked = !menuItem.Checked;
								_hideTextures = !_hideTextures;

								// An outer polygon keeps its texture only when a frame exists and
								// textures are shown.
								_componentsOverlay.OuterPolys.ForEach(poly =>
									poly.OverrideColor = !_frameValid || _hideTextures
										? SurfaceSolidColor : Color.Empty);
								UpdateInnerPolygonAppearance();
								// The redraw happens only when there are polygons this toggle
								// could affect.
								if (_componentsOverlay.OuterPolys.Count > 0 ||
									_componentsOverlay.InnerPolys.Count > 0)
									_openGLCanvas3D.RefreshWindow();
								break;

							case Graph3DContextMenuActionType.HideColorMap:
								menuItem.Checked = !menuItem.Checked;
								_hideColorMap = !_hideColorMap;
								UpdateInnerPolygonAppearance();
								if (_valuesPresent)
									_openGLCanvas3D.RefreshWindow();
								break;

							case Graph3DContextMenuActionType.HideColorScale:
								menuItem.Checked = !menuItem.Checked;
								_hideColorScale = !_hideColorScale;

								_colorScaleHud.Visible = !_hideColorScale && _valuesPresent &&
									_polygonVisibility == PolygonVisibilityType.InnerOnly;
								if (_valuesPresent)
									_openGLCanvas3D.RefreshWindow();
								break;

							// Swaps between InnerOnly and OuterOnly and records the choice in
							// _polygonVisibility. In any other mode nothing changes, but the
							// window is still redrawn.
							case Graph3DContextMenuActionType.ViewSurfacesSlashAreas:
								if (_componentsOverlay.PolygonVisibility == PolygonVisibilityType.InnerOnly)
								{
									_polygonVisibility = PolygonVisibilityType.OuterOnly;
									SetPolygonVisibility(_polygonVisibility);
								}
								else if (_componentsOverlay.PolygonVisibility == PolygonVisibilityType.OuterOnly)
								{
									_polygonVisibility = PolygonVisibilityType.InnerOnly;
									SetPolygonVisibility(_polygonVisibility);
								}
								_openGLCanvas3D.RefreshWindow();
								break;

							default:
								throw new InvalidOperationException("actionType");
						}
					}
					else
						throw new InvalidEnumArgumentException("Unknown menu type.");
				}
				else if (e.ClickedItem is ToolStripComboBox)
				{
					var comboBox = (ToolStripComboBox)e.ClickedItem;
					if (comboBox.Tag is Graph3DContextMenuComboBoxType)
					{
						var comboType = (Graph3DContextMenuComboBoxType)comboBox.Tag;
						switch (comboType)
						{
							case Graph3DContextMenuComboBoxType.ViewRotationPivot:
								// Combo entry 0 is the center entry, so it maps to -1, and entry 1
								// maps to component 0.
								_viewRotationPivotIndex = comboBox.SelectedIndex - 1;
								RefreshViewRotationPivot();
								_openGLCanvas3D.RefreshWindow();
								break;

							case Graph3DContextMenuComboBoxType.DisplayedValue:
								// The selected combo index picks the item from
								// DisplayedValueItems, and the presenter is told to switch the
								// grid's displayed data type.
								Presenter.Value.ChangeAreaSelectedData(
									_graph3DContextMenu.DisplayedValueItems[comboBox.SelectedIndex]);
								break;

							default:
								throw new InvalidOperationException("cmbType");
						}
					}
					else
						throw new InvalidEnumArgumentException("Unknown combo box type.");
				}
			});
		}

		/// <summary>
		/// User edits on the HUD are sent to the presenter as a range type plus a custom min/max
		/// range.
		/// </summary>
		private void ColorScaleHud_ScaleChanged(object sender, ScaleChangedEventArgs e)
		{
			var customRange = new RangeF(e.MinValue, e.MaxValue);
			Presenter.Value.ChangeAreaColorScale((DataRangeType)e.RangeType, customRange);
		}

		#endregion

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			// Releases only the designer's components container. The GL canvas is released
			// separately in ReleaseResources.
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		#region Windows Form Designer generated code

		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(Graph3DPanel));
            this._saveGraphAsFile = new System.Windows.Forms.SaveFileDialog();
            this._openGLCanvas3D = new OpenGLCanvas3DLib.OpenGLCanvas3D();
            this.SuspendLayout();
            // 
            // _saveGraphAsFile
            // 
            this._saveGraphAsFile.DefaultExt = "png";
            resources.ApplyResources(this._saveGraphAsFile, "_saveGraphAsFile");
            this._saveGraphAsFile.RestoreDirectory = true;
            // 
            // _openGLCanvas3D
            // 
            this._openGLCanvas3D.AutoRefresh = true;
            this._openGLCanvas3D.BackColor = System.Drawing.Color.DarkGray;
            this._openGLCanvas3D.Cursor = System.Windows.Forms.Cursors.Hand;
            resources.ApplyResources(this._openGLCanvas3D, "_openGLCanvas3D");
            this._openGLCanvas3D.LockRotation = false;
            this._openGLCanvas3D.MultisamplingEnabled = false;
            this._openGLCanvas3D.Name = "_openGLCanvas3D";
            this._openGLCanvas3D.Ortho = false;
            this._openGLCanvas3D.TwoLevelRotation = false;
            // 
            // Graph3DPanel
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this._openGLCanvas3D);
            this.Name = "Graph3DPanel";
            this.ResumeLayout(false);

		}
		#endregion
	}
}
