/*
 * Shows a grid of measured values on an OpenGL canvas as coloured polygons, with a colour-scale
 * HUD beside them. A subclass implements UpdateRenderables and passes its grid to UpdateGrid,
 * which works out the colour-scale ranges and triangle indices and then fills one polygon per
 * sector or a single polygon. Reference data has to be set through ReinitReferenceData before a 2D
 * update or any mouse handling, because those steps read _refDataPx. Clicks and HUD scale edits
 * are not applied to the overlay here; they are sent to the reference data's
 * ResultingGridModifier.
 */
using EvraRen.Domain.Computation;
using EvraRen.Domain.DataTypes;
using EvraRen.Domain.DataTypes.Geometry;
using EvraRen.Domain.DataTypes.GraphData;
using EvraRen.Domain.DataTypes.Primitives;
using EvraRen.Domain.DataTypes.TrackedData;
using EvraRen.UI.Base.Controls.ContextMenus;
using EvraRen.Utilities;
using OpenGLCanvas2DLib;
using OpenGLCanvas2DProps.Components;
using OpenGLCanvas2DProps.HUDs;
using OpenGLCanvas2DProps.Overlays;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
namespace EvraRen.UI.Base.Controls.Overlays
{
	public abstract class GridOverlayBase : IDisposable
	{
		protected readonly OpenGLCanvas2D _glCanvas;

		protected readonly MappedAreaOverlay _overlay;

		protected readonly LinearColorScaleHud _colorScaleHud;

		protected readonly PrimitiveType _primitiveType;

		/// <summary>
		/// Set by ReinitCameraStatus; picks the mono or stereo minimum scale length and is passed
		/// to the context menu.
		/// </summary>
		private bool _is2D;

		private GridsOverlayContextMenu _contextMenu;

		protected ReferenceTrackedData _refDataPx;

		protected DeformedTrackedData _trackedDataPxOrMm;

		private bool _transparencyEnabled;

		/// <summary>
		/// Recomputed on every UpdateGrid; controls HUD visibility and whether nodes show values.
		/// </summary>
		protected bool _valuesPresent;

		public virtual bool Visible
		{
			get
			{
				return _overlay.Visible;
			}
			set
			{
				_overlay.Visible = value;
				// The HUD follows the overlay only when the last grid had values, so showing an
				// empty grid leaves the HUD hidden.
				_colorScaleHud.Visible = (value && _valuesPresent);
			}
		}

		public bool InteractivityEnabled
		{
			get;
			set;
		}

		public bool TransparencyEnabled
		{
			get
			{
				return _transparencyEnabled;
			}
			set
			{
				_transparencyEnabled = value;
				_overlay.Transparency = (value ? 0.3f : 0f);
			}
		}

		/// <summary>
		/// Read only in 2D mode, where it feeds the mono minimum scale length.
		/// </summary>
		public Size FrameResolution
		{
			get;
			set;
		}

		/// <summary>
		/// The overlay and HUD are both registered with the canvas here. The HUD stays hidden until
		/// a grid with values arrives, and no context menu exists until ReinitReferenceData runs.
		/// </summary>
		protected GridOverlayBase ( OpenGLCanvas2D glCanvas,  PrimitiveType primitiveType )
		{
			_glCanvas = glCanvas;
			_overlay = new MappedAreaOverlay( glCanvas, false );
			_overlay.PolygonMovedOrSelected += Overlay_PolygonMovedOrSelected;
			glCanvas.RegisterOverlay( _overlay );
			_colorScaleHud = new LinearColorScaleHud( glCanvas, false )
			{
				ControlEnabled = true,
				Visible = false
			};
			_colorScaleHud.ScaleChanged += ColorScaleHud_ScaleChanged;
			glCanvas.RegisterOverlay( _colorScaleHud );
			_primitiveType = primitiveType;
			InteractivityEnabled = true;
		}

		public abstract void UpdateRenderables ();

		/// <summary>
		/// Only stores the flag; it takes effect on the next UpdateGrid or right-click.
		/// </summary>
		public void ReinitCameraStatus ( bool is2D )
		{
			_is2D = is2D;
		}

		public void ReinitReferenceData ( ReferenceTrackedData refDataPx )
		{
			if ( refDataPx == null )
				throw new ArgumentNullException( "refDataPx" );
			_refDataPx = refDataPx;
			RemoveContextMenuIfAny();
			// Any previous menu is disposed first, so each reference data set owns exactly one
			// menu.
			_contextMenu = new GridsOverlayContextMenu( _primitiveType, _glCanvas, refDataPx );
		}

		/// <summary>
		/// Stores the data and immediately calls the subclass's UpdateRenderables.
		/// </summary>
		public void SetTrackedData ( DeformedTrackedData trackedDataPxOrMm )
		{
			if ( trackedDataPxOrMm == null )
				throw new ArgumentNullException( "trackedDataPxOrMm" );
			_trackedDataPxOrMm = trackedDataPxOrMm;
			UpdateRenderables();
		}

		/// <summary>
		/// The overlay and the HUD get the same texture, so the polygons and the legend use the
		/// same colours.
		/// </summary>
		public void SetColorScale ( CountedRef<OpenGLCanvasBase.ManagedTexture> texture )
		{
			_overlay.ColorScaleTexture = texture;
			_colorScaleHud.ColorScaleTexture = texture;
		}

		/// <summary>
		/// Only zeroes the stored ranges; nothing is redrawn until the next update.
		/// </summary>
		public void ResetColorScale ()
		{
			_colorScaleHud.LocalMin = ( _colorScaleHud.LocalMax = 0f );
			_colorScaleHud.GlobalMin = ( _colorScaleHud.GlobalMax = 0f );
			foreach ( ValuedPolygon item in _overlay.ValuedPolygons )
			{
				item.ScaleMin = ( item.ScaleMax = 0f );
			}
		}

		protected virtual void UpdateGrid ( IGridInfo gridInfo, IGridData gridData )
		{
			// A missing or empty grid clears all polygons and hides the HUD instead of drawing
			// stale data.
			if ( gridInfo == null || gridData == null || gridData.GridPoints.Length == 0 )
			{
				_overlay.ValuedPolygons.Clear();
				_colorScaleHud.Visible = false;
				_valuesPresent = false;
				return;
			}
			bool isReferencePivField = gridInfo is ReferencePivField;
			// For a ReferencePivField the positions and triangles come from gridInfo, but validity
			// always comes from gridData's points.
			DoublePoint[] gridPoints = ( gridInfo is ReferencePivField ) ? gridInfo.GridPoints : gridData.GridPoints;
			bool[] validityFlags = gridData.GridPoints.Select( ( DoublePoint item ) => item.IsValid ).ToArray();
			double?[] values = gridData.GetValues( gridInfo.DisplayedDataType );
			_valuesPresent = ( values.Length > 0 );
			DataRangeType rangeType = gridInfo.SelectedRangeTypes.Get( gridInfo.DisplayedDataType );
			RangeF minScaleLength = GetMinScaleLength( gridInfo.DisplayedDataType );
			RangeF globalRange = gridInfo.GlobalRanges.Get( gridInfo.DisplayedDataType );
			RangeF customRange = gridInfo.CustomRanges.Get( gridInfo.DisplayedDataType );
			UpdateColorScale( values, gridInfo.Name, gridInfo.DisplayedDataDescription, rangeType, minScaleLength, globalRange, customRange );
			// When values exist, a node counts only if it is valid and has a value; for example, a
			// valid node with a null value is filtered out. Without values, validity alone
			// decides.
			bool[] filterFlags = _valuesPresent ? values.Zip( validityFlags, ( double? a, bool b ) => a.HasValue && b ).ToArray() : validityFlags;
			// Triangles touching filtered-out nodes are dropped, and the rest are flattened into
			// index triples, so two triangles give six indices.
			uint[] indices = ( from t in ( isReferencePivField ? gridInfo.Triangles : gridData.Triangles ).FilterTriangles( filterFlags )
			select new uint[]
			{
				( uint )t.A,
				( uint )t.B,
				( uint )t.C
			} ).SelectMany( ( uint[] t ) => t ).ToArray<uint>();
			// Hidden vectors become an empty array, and UpdatePolygon then sets no vectors.
			DoublePoint[] vectors = ( ( IVectorInfo )gridInfo ).HideVectors ? new DoublePoint[0] : gridData.Vectors.Get( gridInfo.DisplayedDataType );
			bool vectorDotsVisible = !gridInfo.HideGridPoints;
			bool vectorsBidirectional = ( GraphDataValueTypeExtensions.ValueTypesWithBidirectionalVectors ).Contains( gridInfo.DisplayedDataType );
			// Each sector becomes its own polygon over a contiguous run of points. With
			// SectorLengths [3, 4], polygon 0 gets points 0–2 and polygon 1 gets points 3–6.
			// Polygons left over from an earlier update with more sectors are trimmed.
			if ( gridInfo.SectorsIndependent )
			{
				int dataStart = 0;
				int sectorCount = gridInfo.SectorLengths.Length;
				for ( int i = 0; i < sectorCount; i++ )
				{
					int sectorLength = gridInfo.SectorLengths[i];
					string polygonName = StringExtensions.GenerateLabelFromId( i );
					UpdatePolygon( i, polygonName, gridPoints, validityFlags, values, gridInfo.SelectedGridPointIds, indices, vectors, gridInfo.VectorVisibilityFlags, vectorDotsVisible, vectorsBidirectional, dataStart, sectorLength );
					dataStart += sectorLength;
				}
				_overlay.ValuedPolygons.TrimExcess( sectorCount );
				return;
			}
			// Without sectors, one unnamed polygon covers every point.
			UpdatePolygon( 0, string.Empty, gridPoints, validityFlags, values, gridInfo.SelectedGridPointIds, indices, vectors, gridInfo.VectorVisibilityFlags, vectorDotsVisible, vectorsBidirectional, 0, gridPoints.Length );
			_overlay.ValuedPolygons.TrimExcess( 1 );
		}

		private RangeF GetMinScaleLength ( GraphDataValueType selectedDataType )
		{
			if ( _is2D )
			{
				// Mono mode reads _refDataPx, so ReinitReferenceData must have run before a 2D
				// update.
				return ScaleComputer.GetAreaMinScaleLengthMono( _refDataPx.PointConverter, FrameResolution, selectedDataType );
			}
			return ScaleComputer.GetAreaMinScaleLengthStereo( selectedDataType );
		}

		private void UpdateColorScale ( double? [] localValues, string gridName, string dataDescription, DataRangeType rangeType, RangeF minResolution, RangeF globalRange, RangeF customRange )
		{
			_colorScaleHud.TitleFirst = ( gridName + ":" );
			_colorScaleHud.TitleSecond = dataDescription.ReplaceCanvasUnfriendlyCharacters();
			_colorScaleHud.Visible = ( _overlay.Visible && _valuesPresent );
			_colorScaleHud.RangeType = ( ScaleRangeType )rangeType;
			// The global range is widened so it spans at least the minimum scale length.
			_colorScaleHud.GlobalMin = Math.Min( minResolution.Min, globalRange.Min );
			_colorScaleHud.GlobalMax = Math.Max( minResolution.Max, globalRange.Max );
			// Only non-null, non-NaN values count. If none remain, Min and Max give null and the
			// local range becomes 0 to 0.
			_colorScaleHud.LocalMin = ( float )( localValues.DefaultIfEmpty().Where( ( double? item ) => item.HasValue && !double.IsNaN( item.Value ) ).Min() ?? 0.0 );
			_colorScaleHud.LocalMax = ( float )( localValues.DefaultIfEmpty().Where( ( double? item ) => item.HasValue && !double.IsNaN( item.Value ) ).Max() ?? 0.0 );
			_colorScaleHud.MinValue = customRange.Min;
			_colorScaleHud.MaxValue = customRange.Max;
		}

		private void UpdatePolygon ( int polygonIndex, string polygonName, DoublePoint[] gridPoints, bool[] validityFlags, double? [] values, ICollection<int> selectedGridPointIds, uint[] indices, DoublePoint[] vectors, bool[] vectorVisibilityFlags, bool vectorDotsVisible, bool vectorsBidirectional, int dataStart, int dataLength )
		{
			// Polygons and nodes are reused by index rather than recreated. Node indices are local
			// to the sector, while the input arrays are indexed globally from dataStart.
			ValuedPolygon valuedPolygon = _overlay.ValuedPolygons.AddOrModify( polygonIndex );
			valuedPolygon.Name = polygonName;
			for ( int i = dataStart; i < dataStart + dataLength; i++ )
			{
				NodeMarker nodeMarker = valuedPolygon.Nodes.AddOrModify( i - dataStart );
				nodeMarker.Position = gridPoints[i].ToPointF();
				nodeMarker.IsValid = validityFlags[i];
				nodeMarker.IsValueShown = ( _valuesPresent && values[i].HasValue );
				// A missing value, or a NaN after conversion to float, is stored as the lowest
				// float value.
				nodeMarker.Value = ( _valuesPresent ? ( ( float )( values[i] ?? -3.4028234663852886E+38 ) ) : float.MinValue );
				if ( float.IsNaN( nodeMarker.Value ) )
				{
					nodeMarker.Value = float.MinValue;
				}
				// Selection ids are global point indices, so the label uses i, not the local node
				// index.
				if ( selectedGridPointIds.Contains( i ) )
				{
					nodeMarker.ValueSuffix = StringExtensions.GenerateLabelFromId( i );
					nodeMarker.Appearance = NodeAppearanceType.Highlighted;
				}
				else
				{
					nodeMarker.ValueSuffix = string.Empty;
					nodeMarker.Appearance = NodeAppearanceType.Normal;
				}
			}
			valuedPolygon.Nodes.TrimExcess( dataLength );
			// Each polygon uses the range that matches the HUD's current range type; any other
			// type throws.
			switch ( _colorScaleHud.RangeType )
			{
			case ScaleRangeType.Global:
				valuedPolygon.ScaleMin = _colorScaleHud.GlobalMin;
				valuedPolygon.ScaleMax = _colorScaleHud.GlobalMax;
				break;
			case ScaleRangeType.Local:
				valuedPolygon.ScaleMin = _colorScaleHud.LocalMin;
				valuedPolygon.ScaleMax = _colorScaleHud.LocalMax;
				break;
			case ScaleRangeType.Custom:
				valuedPolygon.ScaleMin = _colorScaleHud.MinValue;
				valuedPolygon.ScaleMax = _colorScaleHud.MaxValue;
				break;
			default:
				throw new NotSupportedException( "RangeType" );
			}
			// This assumes the flattened indices are ordered by sector. It skips indices below
			// dataStart and stops at the first one past the sector, then rebases the rest. With
			// dataStart 3 and length 4, indices 3–6 become 0–3.
			uint[] polygonIndices = indices.SkipWhile( ( uint item ) => ( long )item < ( long )dataStart ).TakeWhile( ( uint item ) => ( long )item < ( long )( dataStart + dataLength ) ).Select( ( uint item ) => ( uint )( ( long )item - ( long )dataStart ) ).ToArray<uint>();
			valuedPolygon.SetIndices( polygonIndices );
			if ( vectors.Length != 0 )
			{
				// Vectors are sliced to the sector, and visibility is checked with the global
				// index; hidden vectors become zero vectors.
				PointF[] primaryVectors = vectors.Skip( dataStart ).Take( dataLength ).Select( delegate ( DoublePoint item, int id )
				{
					if ( !vectorVisibilityFlags[id + dataStart] )
					{
						return System.Drawing.PointF.Empty;
					}
					return item.ToPointF();
				} ).ToArray<PointF>();
				valuedPolygon.SetPrimaryVectors( primaryVectors );
			}
			else
			{
				valuedPolygon.SetPrimaryVectors( new PointF[0] );
			}
			valuedPolygon.VectorDotsVisible = vectorDotsVisible;
			valuedPolygon.VectorsBidirectional = vectorsBidirectional;
		}

		private void Overlay_PolygonMovedOrSelected ( object sender, PolygonChangedOrSelectedEventArgs e )
		{
			// A left click selects the polygon's auto-selected node only when interactivity is on
			// and a node was found. A left click with interactivity off does nothing.
			if ( e.Button == MouseButtons.Left && InteractivityEnabled )
			{
				int autoSelectedNodeId = _overlay.ValuedPolygons[e.PolygonId].AutoSelectedNodeId;
				if ( autoSelectedNodeId >= 0 )
				{
					_refDataPx.ResultingGridModifier.ChangeSelectedGridPoint( _primitiveType, autoSelectedNodeId, e.PolygonId );
					return;
				}
			}
			else if ( e.Button == MouseButtons.Right )
			{
				if ( InteractivityEnabled )
				{
					ValuedPolygon valuedPolygon = _overlay.ValuedPolygons[e.PolygonId];
					// The menu is pre-filled with the clicked polygon's current scale before it
					// opens.
					_contextMenu.GetComboBoxOrNull( ContextMenuValueType.ScaleMinimum ).Text = valuedPolygon.ScaleMin.ToStringInUI();
					_contextMenu.GetComboBoxOrNull( ContextMenuValueType.ScaleMaximum ).Text = valuedPolygon.ScaleMax.ToStringInUI();
					_contextMenu.Show( ( ReferencePolygonalArea )_refDataPx.FindPrimitiveByTypeIndex( _primitiveType, -1 ), _is2D, e.Location );
					return;
				}
				// With interactivity off, a right click cycles the displayed data type instead of
				// opening the menu.
				_refDataPx.ResultingGridModifier.CycleDisplayedDataType( _primitiveType );
			}
		}

		/// <summary>
		/// HUD scale edits are sent to the modifier as a range and range type rather than being
		/// written to the polygons directly.
		/// </summary>
		private void ColorScaleHud_ScaleChanged ( object sender, ScaleChangedEventArgs e )
		{
			RangeF range = new RangeF( e.MinValue, e.MaxValue );
			_refDataPx.ResultingGridModifier.ChangeColorScale( _primitiveType, ( DataRangeType )e.RangeType, range );
		}

		/// <summary>
		/// Nulling the field makes repeated calls harmless.
		/// </summary>
		private void RemoveContextMenuIfAny ()
		{
			if ( _contextMenu != null )
			{
				_contextMenu.Dispose();
				_contextMenu = null;
			}
		}

		/// <summary>
		/// Releases only the context menu.
		/// </summary>
		public void Dispose ()
		{
			RemoveContextMenuIfAny();
		}
	}
}
