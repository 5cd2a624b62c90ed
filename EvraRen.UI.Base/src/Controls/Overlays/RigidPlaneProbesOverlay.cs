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
	/// with a set of Rigid Plane Probes.
	/// </summary>
	public sealed class RigidPlaneProbesOverlay : SingleProbesOverlayBase
	{
		/// <summary>
		/// Creates an instance of this class with the specified attributes.
		/// </summary>
		/// <param name="glCanvas">A GL canvas for which to create this overlay.</param>
		public RigidPlaneProbesOverlay(OpenGLCanvas2D glCanvas) : base(glCanvas, PrimitiveType.RigidPlaneProbe, Color.RosyBrown) { }

		/// <inheritdoc />
		protected override ContextMenuActionType ContextMenuActionTypes2D
		{
			// A rigid plane can be converted back to a point probe in 2D; in 3D only deletion is
			// offered.
			get { return ContextMenuActionType.ConvertToPoint | ContextMenuActionType.Delete; }
		}

		/// <inheritdoc />
		protected override ContextMenuActionType ContextMenuActionTypes3D
		{
			get { return ContextMenuActionType.Delete; }
		}

		/// <inheritdoc />
		protected override void ShowUpdatedContextMenu(int probeIndex, PointF imageLocation)
		{
			var currentProbes = _refDataPx.GetRigidPlaneProbes();
			// Only the upper bound is checked; a negative index fails on the array access instead.
			if (probeIndex >= currentProbes.Length)
			{
				throw new ArgumentOutOfRangeException(nameof(probeIndex));
			}
			var probe = currentProbes[probeIndex];
			var commonPrimitiveActions = ManipulationEnabled ? ContextMenuActionType.All : ContextMenuActionType.None;
			// Without manipulation rights the menu offers no value entries at all.
			var commonValueActions = ManipulationEnabled ? ContextMenuValueType.All : ContextMenuValueType.None;
			// No width box is requested, so rigid planes never show a width value.
			var contextMenu = GetOrCreateContextMenu(probe.SupportedGraphDataValueTypes2D, probe.SupportedGraphDataValueTypes3D, false, false, false);
			contextMenu.Show(probeIndex, probe.Name, commonValueActions, commonPrimitiveActions, ContextMenuActionType.None, Is2D, imageLocation);
		}

		/// <inheritdoc />
		public override void UpdateRenderables()
		{
			UpdateProbes(_refDataPx.GetRigidPlaneProbes(), _trackedDataPxOrMm.GetRenderableRigidPlaneProbes());
		}
	}
}
