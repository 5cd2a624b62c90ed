/*
 * Draws one camera view of a 3D coordinate system on an OpenGL canvas. A system defined by custom
 * points is shown as named, read-only markers; any other is shown as a draggable origin with two
 * axis lines. SetCoordinateSystem3D stores the system and refreshes visibility, axis anchoring,
 * marker positions, colors and labels. Dragging raises SystemChanged, which writes the new pixel
 * positions back into the system for the side chosen by InitCameraStatus, so that call should come
 * before a system is set. A right-click on the system opens a context menu.
 */
using System.Drawing;
using System.Windows.Forms;
using OpenGLCanvas2DLib;
using OpenGLCanvas2DProps.Components;
using OpenGLCanvas2DProps.Overlays;
using EvraRen.Domain.Computation;
using EvraRen.Domain.DataTypes;
using EvraRen.Domain.DataTypes.Geometry;

namespace EvraRen.UI.Base.Controls.Overlays
{
	public sealed class CoordinateSystem3DOverlay
	{
		/// <summary>
		/// Both overlays are registered hidden, and the custom-point overlay has movement and
		/// selection turned off, so it only displays.
		/// </summary>
		public CoordinateSystem3DOverlay(OpenGLCanvas2D glCanvas)
		{
			// glCanvas
			_mainOverlay = new SeparablePerspectiveOverlay(glCanvas, false) { Visible = false, TextColor = Color.Yellow, SystemColor = _defaultColor };
			_mainOverlay.XAxis.EndMarker.Name = "X axis";
			_mainOverlay.YAxis.EndMarker.Name = "XY plane";
			glCanvas.RegisterOverlay(_mainOverlay);
			_customPointsOverlay = new CompositeMarkersOverlay(glCanvas, false) { Visible = false, MovementEnabled = false, SelectionEnabled = false };
			glCanvas.RegisterOverlay(_customPointsOverlay);
			_mainOverlay.SystemChanged += new System.EventHandler(Overlay_SystemChanged);
			_mainOverlay.SystemSelected += new System.EventHandler<CanvasMouseEventArgs>(Overlay_SystemSelected);
			_contextMenu = new CoordinateSystem3DContextMenu(glCanvas);
		}

		public bool Visible { get { return _mainOverlay.Visible; } }
		public bool InteractivityEnabled { get { return _interactivityEnabled; } set { _interactivityEnabled = value; UpdateVisibilityAndInteractivity(); } }
		public bool ManipulationAndSelectionEnabled { get { return _manipulationAndSelectionEnabled; } set { _manipulationAndSelectionEnabled = value; UpdateVisibilityAndInteractivity(); } }
		/// <summary>
		/// An alpha of 0.3 is applied when enabled and 0 otherwise.
		/// </summary>
		public bool TransparencyEnabled { get { return _transparencyEnabled; } set { _transparencyEnabled = value; _mainOverlay.Transparency = value ? 0.3f : 0; } }

		public void InitCameraStatus(bool isLeft)
		{
			_isLeft = isLeft;
		}

		public void SetCoordinateSystem3D(CoordinateSystem3D coordinateSystem)
		{
			_coordinateSystem3D = coordinateSystem;
			_keypointsValid = true;
			UpdateVisibilityAndInteractivity();
			UpdateMainOverlayIfNeeded();
			UpdateCustomPointsOverlayIfNeeded();
		}

		/// <summary>
		/// Moves the markers to the given positions without changing anchoring or colors, and
		/// blanks every info label. Validity feeds visibility through _keypointsValid.
		/// UpdatePositions reads _coordinateSystem3D.Keypoints, so a CoordinateSystem3D must have
		/// been set first.
		/// </summary>
		public void SetCoordinateSystem3D(DoubleCoordinateSystem motionRemovalSystem)
		{
			_keypointsValid = motionRemovalSystem.IsValid;
			UpdateVisibilityAndInteractivity();
			UpdatePositions(motionRemovalSystem);
			_mainOverlay.Origin.Info = string.Empty;
			_mainOverlay.XAxis.StartMarker.Info = string.Empty;
			_mainOverlay.XAxis.EndMarker.Info = string.Empty;
			_mainOverlay.YAxis.StartMarker.Info = string.Empty;
			_mainOverlay.YAxis.EndMarker.Info = string.Empty;
		}

		public void UpdateVisibilityAndInteractivity()
		{
			// The main overlay needs all five conditions. The custom overlay ignores IsEnabled and
			// _keypointsValid. Movement is also blocked by IsFixed, but selection is not, so a
			// fixed system can still be right-clicked.
			_mainOverlay.Visible = _coordinateSystem3D != null && _coordinateSystem3D.IsEnabled && _coordinateSystem3D.IsShown && !_coordinateSystem3D.IsDefinedByCustomPoints && _keypointsValid;
			_mainOverlay.MovementEnabled = _interactivityEnabled && _manipulationAndSelectionEnabled && (_coordinateSystem3D != null) && !_coordinateSystem3D.IsFixed;
			_mainOverlay.SelectionEnabled = _interactivityEnabled && _manipulationAndSelectionEnabled;
			_customPointsOverlay.Visible = _coordinateSystem3D != null && _coordinateSystem3D.IsShown && _coordinateSystem3D.IsDefinedByCustomPoints;
		}

		private void UpdateMainOverlayIfNeeded()
		{
			// Custom-point systems are drawn only by the other overlay, so the axis markers are
			// left untouched.
			if (_coordinateSystem3D == null || _coordinateSystem3D.IsDefinedByCustomPoints) return;
			// An anchored axis line is attached to the origin, so its start marker follows the
			// origin. That is why its start marker is skipped below and in UpdatePositions.
			if (_coordinateSystem3D.Keypoints.XAxisAnchored) _mainOverlay.AttachAxisLineToOrigin(_mainOverlay.XAxis);
			else _mainOverlay.SeparateAxisLineFromOrigin(_mainOverlay.XAxis);
			if (_coordinateSystem3D.Keypoints.YAxisAnchored) _mainOverlay.AttachAxisLineToOrigin(_mainOverlay.YAxis);
			else _mainOverlay.SeparateAxisLineFromOrigin(_mainOverlay.YAxis);
			// Only the keypoint set for this camera side is drawn.
			UpdatePositions(_isLeft ? _coordinateSystem3D.Keypoints.Left : _coordinateSystem3D.Keypoints.Right);
			_mainOverlay.Origin.MarkerColor = _coordinateSystem3D.Origin3D.IsValid ? _defaultColor : _notFoundColor;
			_mainOverlay.Origin.Info = _coordinateSystem3D.Origin3D.IsValid ? "" : "??";
			if (!_coordinateSystem3D.Keypoints.XAxisAnchored)
			{
				_mainOverlay.XAxis.StartMarker.MarkerColor = _coordinateSystem3D.XAxis3D.StartPoint.IsValid ? _defaultColor : _notFoundColor;
				// The label is "??" when the 3D point is invalid, empty when the system is
				// inactive, and otherwise the converted point's text.
				_mainOverlay.XAxis.StartMarker.Info = !_coordinateSystem3D.XAxis3D.StartPoint.IsValid ? "??" :
					!_coordinateSystem3D.IsActive ? "" : _coordinateSystem3D.XAxis3DConverted.StartPoint.ToString();
			}
			_mainOverlay.XAxis.EndMarker.MarkerColor = _coordinateSystem3D.XAxis3D.EndPoint.IsValid ? _defaultColor : _notFoundColor;
			_mainOverlay.XAxis.EndMarker.Info = !_coordinateSystem3D.XAxis3D.EndPoint.IsValid ? "??" :
				!_coordinateSystem3D.IsActive ? "" : _coordinateSystem3D.XAxis3DConverted.EndPoint.ToString();
			if (!_coordinateSystem3D.Keypoints.YAxisAnchored)
			{
				_mainOverlay.YAxis.StartMarker.MarkerColor = _coordinateSystem3D.YAxis3D.StartPoint.IsValid ? _defaultColor : _notFoundColor;
				_mainOverlay.YAxis.StartMarker.Info = !_coordinateSystem3D.YAxis3D.StartPoint.IsValid ? "??" :
					!_coordinateSystem3D.IsActive ? "" : _coordinateSystem3D.YAxis3DConverted.StartPoint.ToString();
			}
			_mainOverlay.YAxis.EndMarker.MarkerColor = _coordinateSystem3D.YAxis3D.EndPoint.IsValid ? _defaultColor : _notFoundColor;
			_mainOverlay.YAxis.EndMarker.Info = !_coordinateSystem3D.YAxis3D.EndPoint.IsValid ? "??" :
				!_coordinateSystem3D.IsActive ? "" : _coordinateSystem3D.YAxis3DConverted.EndPoint.ToString();
		}

		private void UpdateCustomPointsOverlayIfNeeded()
		{
			// Clearing first means that switching away from custom points leaves no stale markers.
			_customPointsOverlay.CompositeMarkers.Clear();
			if (_coordinateSystem3D == null || !_coordinateSystem3D.IsDefinedByCustomPoints) return;
			CoordinateSystem3DCustomPoints ps = _coordinateSystem3D.CustomPoints;
			for (int i = 0; i < ps.Names.Length; i++)
			{
				// Names, PointsMm and the pixel arrays are read in parallel by index. Names.Length
				// drives the loop, so the other arrays need at least that many entries.
				CompositeMarker m = new CompositeMarker() { Name = ps.Names[i], Info = ps.PointsMm[i].ToString(), Position = _isLeft ? ps.LeftPointsPx[i].ToPointF() : ps.RightPointsPx[i].ToPointF(), Color = _defaultColor };
				_customPointsOverlay.CompositeMarkers.Add(m);
			}
			// Read after the loop, so the origin marker is added last.
			DoublePoint p = _isLeft ? _coordinateSystem3D.CustomOriginLeft : _coordinateSystem3D.CustomOriginRight;
			if (p.IsValid)
			{
				// The origin is named "0" and drawn at half alpha (128 of 255), and only when its
				// point is valid.
				CompositeMarker m = new CompositeMarker() { Name = "0", Position = p.ToPointF(), Color = Color.FromArgb(128, _defaultColor) };
				_customPointsOverlay.CompositeMarkers.Add(m);
			}
		}

		private void UpdatePositions(DoubleCoordinateSystem points)
		{
			// An invalid set leaves every marker where it was.
			if (!points.IsValid) return;
			_mainOverlay.Origin.Position = points.Origin.ToPointF();
			if (!_coordinateSystem3D.Keypoints.XAxisAnchored) _mainOverlay.XAxis.StartMarker.Position = points.XAxis.StartPoint.ToPointF();
			_mainOverlay.XAxis.EndMarker.Position = points.XAxis.EndPoint.ToPointF();
			if (!_coordinateSystem3D.Keypoints.YAxisAnchored) _mainOverlay.YAxis.StartMarker.Position = points.YAxis.StartPoint.ToPointF();
			_mainOverlay.YAxis.EndMarker.Position = points.YAxis.EndPoint.ToPointF();
		}

		private void Overlay_SystemChanged(object sender, System.EventArgs e)
		{
			// Writes back the dragged pixel positions for the current side. The StartMarkerShared
			// flags report whether each axis now starts at the origin.
			_coordinateSystem3D.Set2DPoints(_isLeft,
				(DoublePoint)_mainOverlay.Origin.Position,
				new DoubleLine((DoublePoint)_mainOverlay.XAxis.StartMarker.Position, (DoublePoint)_mainOverlay.XAxis.EndMarker.Position),
				new DoubleLine((DoublePoint)_mainOverlay.YAxis.StartMarker.Position, (DoublePoint)_mainOverlay.YAxis.EndMarker.Position),
				_mainOverlay.XAxis.StartMarkerShared, _mainOverlay.YAxis.StartMarkerShared);
		}

		private void Overlay_SystemSelected(object sender, CanvasMouseEventArgs e)
		{
			// Only the right button opens the menu, at the click location.
			if (e.Button == MouseButtons.Right) _contextMenu.Show(_coordinateSystem3D, e.Location);
		}

		private readonly SeparablePerspectiveOverlay _mainOverlay;
		private readonly CompositeMarkersOverlay _customPointsOverlay;
		private readonly CoordinateSystem3DContextMenu _contextMenu;
		/// <summary>
		/// Stays null until SetCoordinateSystem3D(CoordinateSystem3D) is called. Every update
		/// method checks for null, except UpdatePositions and the event handlers.
		/// </summary>
		private CoordinateSystem3D _coordinateSystem3D;
		private bool _isLeft;
		private bool _keypointsValid;
		private bool _transparencyEnabled;
		/// <summary>
		/// Interactivity starts enabled, so the overlay can be moved once a non-fixed system is
		/// set.
		/// </summary>
		private bool _interactivityEnabled = true;
		private bool _manipulationAndSelectionEnabled = true;
		/// <summary>
		/// Marks keypoints whose 3D point is invalid; the default color is used otherwise.
		/// </summary>
		private static readonly Color _notFoundColor = Color.DarkBlue;
		private static readonly Color _defaultColor = Color.DodgerBlue;
	}
}
