/*
 * Draws and edits calibration probes on a GL canvas through the single-probe overlay base, with a
 * fixed primitive type and orange markers. UpdateRenderables passes the reference probes from
 * _refDataPx and their renderable tracked counterparts to UpdateProbes. ShowUpdatedContextMenu
 * looks a probe up by index and opens a menu that lists no graph-data value types.
 * InitCalibrationProbeIfNecessary seeds a single probe at the frame centre when none exists yet.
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

namespace EvraRen.UI.Base.Controls.Overlays
{
	/// <summary>
	/// Represents a <see cref="OpenGLCanvas2D"/> overlay that renders and user-interacts
	/// with a set of Calibration Probes.
	/// </summary>
	public sealed class CalibrationProbesOverlay : SingleProbesOverlayBase
	{
		/// <summary>
		/// Creates an instance of this class with the specified attributes.
		/// </summary>
		/// <param name="glCanvas">A GL canvas for which to create this overlay.</param>
		public CalibrationProbesOverlay(OpenGLCanvas2D glCanvas) : base(glCanvas, PrimitiveType.CalibrationProbe, Color.Orange) { }

		/// <inheritdoc />
		protected override ContextMenuActionType ContextMenuActionTypes2D
		{
			// Calibration probes get no type-specific menu actions, neither here in 2D nor in 3D
			// below.
			get { return ContextMenuActionType.None; }
		}

		/// <inheritdoc />
		protected override ContextMenuActionType ContextMenuActionTypes3D
		{
			get { return ContextMenuActionType.None; }
		}

		/// <inheritdoc />
		protected override void ShowUpdatedContextMenu(int probeIndex, PointF imageLocation)
		{
			var currentProbes = _refDataPx.GetCalibrationProbes();
			// Only the upper bound is checked; an index at or past the end raises
			// ArgumentOutOfRangeException before the array access.
			if (probeIndex >= currentProbes.Length)
			{
				throw new ArgumentOutOfRangeException(nameof(probeIndex));
			}
			var probe = currentProbes[probeIndex];
			// With manipulation disabled, both the action mask and the value mask are None, so the
			// menu offers nothing editable.
			var commonPrimitiveActions = ManipulationEnabled ? ContextMenuActionType.All : ContextMenuActionType.None;
			var commonValueActions = ManipulationEnabled ? ContextMenuValueType.All : ContextMenuValueType.None;
			// Both value-type arrays are empty because calibration probes expose no graph-data
			// values in the menu.
			var contextMenu = GetOrCreateContextMenu(new GraphDataValueType[0], new GraphDataValueType[0], false, false, false);
			contextMenu.Show(probeIndex, probe.Name, commonValueActions, commonPrimitiveActions, ContextMenuActionType.None, Is2D, imageLocation);
		}

		/// <inheritdoc />
		public override void UpdateRenderables()
		{
			UpdateProbes(_refDataPx.GetCalibrationProbes(), _trackedDataPxOrMm.GetRenderableCalibrationProbes());
		}

		public void InitCalibrationProbeIfNecessary(int frameWidth, int frameHeight)
		{
			// The probe is added only when the list is empty, so repeated calls add at most one
			// probe.
			if (_refDataPx.GetCalibrationProbes().Length == 0)
			{
				// Integer division happens before the conversion to double, so a 641x481 frame
				// gives the centre (320, 240).
				var probePos = new DoublePoint(frameWidth / 2, frameHeight / 2);
				_refDataPx.AddPrimitive(ReferencePrimitiveBase.Create(_primitiveType, probePos, default(DoublePoint)));
			}
		}
	}
}
