/*
 * Renders colored polygons and lets the user drag single nodes with the left button or whole
 * polygons with the middle button. Mouse down picks the component and its polygon index, then
 * takes the movement and selection locks. Each move either puts the node at the cursor or shifts
 * all nodes by the cursor increment, then raises NodeMoved. Hovering and clicking test both nodes
 * and interiors. A click raises PolygonSelected with the node index, or -1 for an interior.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using OpenGLCanvas2DLib;
using OpenGLCanvas2DProps.Components;
using OpenGLCanvasBase;

namespace OpenGLCanvas2DProps.Overlays {
	/// <summary>
	/// For a whole-polygon move, NodeId is -1 and NodePosition is PointF.Empty.
	/// </summary>
	public class PolygonChangedEventArgs : EventArgs {
		public int PolygonId { get; private set; }
		public int NodeId { get; private set; }
		public PointF NodePosition { get; private set; }
		public PolygonChangedEventArgs(int polygonId, int nodeId, PointF nodePosition) {
			PolygonId = polygonId;
			NodeId = nodeId;
			NodePosition = nodePosition;
		}
	}
	public class PolygonSelectedEventArgs : CanvasMouseEventArgs {
		public int PolygonId { get; private set; }
		public int NodeId { get; private set; }
		public PolygonSelectedEventArgs(CanvasMouseEventArgs cmea, int polygonId, int nodeId) : base(cmea.Button, cmea.X, cmea.Y) {
			PolygonId = polygonId;
			NodeId = nodeId;
		}
	}

	public sealed class MonoAreaOverlay : GLSceneOverlayBase {
		#region Lists
		private readonly List<ColoredPolygon> _coloredPolygons = new List<ColoredPolygon>();
		public IList<ColoredPolygon> ColoredPolygons {
			get { return _coloredPolygons; }
		}
		#endregion

		#region Runtime state
		/// <summary>
		/// The hit component is either a NodeMarker or the ColoredPolygon itself. The index points
		/// into _coloredPolygons and is -1 when nothing was hit.
		/// </summary>
		private GLComponentBase _hitComponent;
		private PointF _lastPoint;
		private int _hitPolygonIndex = -1;
		#endregion

		#region Constructor
		public MonoAreaOverlay(IUserInteractive userInteraction, bool autoRefresh) : base(userInteraction, autoRefresh) {
		}
		#endregion

		#region Rendering
		protected override void DoRender() {
			foreach(ColoredPolygon i in _coloredPolygons)
				i.Render(UserInteractive.RenderingSettings, RenderService);
		}
		#endregion

		#region User input
		protected override void OnMouseDown(object sender, CanvasMouseEventArgs e) {
			if(UserInteractive.MovementLock != null)
				return;
			// Only the left and middle buttons start a grab.
			if(e.Button != MouseButtons.Left && e.Button != MouseButtons.Middle)
				return;
			if(_hitComponent == null) {
				// The left button tests only nodes and the middle button only interiors, so each
				// button grabs one kind of component.
				GLComponentBase hc = GetHitComponentIfAny(
					e.Location,
					e.Button == MouseButtons.Left,
					e.Button == MouseButtons.Middle,
					out _hitPolygonIndex
				);
				if(hc != null) {
					_hitComponent = hc;
					_lastPoint = e.Location;
					UserInteractive.MovementLock = this;
					UserInteractive.SelectionLock = this;
					// Only markers have a grabbed look, so only they need an immediate redraw.
					MarkerComponent mc = _hitComponent as MarkerComponent;
					if(mc != null) {
						mc.Grabbed = true;
						UserInteractive.RefreshWindow();
					}
				}
			}
		}
		protected override void OnMouseMove(object sender, CanvasMouseEventArgs e) {
			if(UserInteractive.MovementLock != null && UserInteractive.MovementLock != this)
				return;
			int dummy;
			// Hover testing checks both nodes and interiors, so the cursor shows what either
			// button could grab.
			GLComponentBase h = _hitComponent ?? GetHitComponentIfAny(e.Location, true, true, out dummy);
			if(h is NodeMarker)
				SetCursor(Cursors.Hand);
			else if(h != null)
				SetCursor(Cursors.SizeAll);
			if(_hitComponent == null)
				return;
			NodeMarker nodeMarker = _hitComponent as NodeMarker;
			if(nodeMarker != null) {
				nodeMarker.Position = e.Location;
				// The node's index is looked up by IndexOf in the owning polygon on every move.
				OnNodeMoved(_hitPolygonIndex, _coloredPolygons[_hitPolygonIndex].Nodes.IndexOf(nodeMarker));
			}
			else if(_hitComponent is PolygonComponent) {
				PolygonComponent pc = (PolygonComponent)_hitComponent;
				// This uses the same increment logic as a node drag: the nodes move by current −
				// last cursor position.
				float dx = _lastPoint.X - e.X;
				float dy = _lastPoint.Y - e.Y;
				foreach(NodeMarker i in pc.Nodes)
					i.Position = new PointF(i.Position.X - dx, i.Position.Y - dy);
				#region Last point copy
				_lastPoint = e.Location;
				OnPolygonMoved(_hitPolygonIndex);
				#endregion
			}
			AutoRefreshWindow();
		}
		protected override void OnMouseUp(object sender, CanvasMouseEventArgs e) {
			if(UserInteractive.SelectionLock == this)
				UserInteractive.SelectionLock = null;
			if(_hitComponent != null) {
				if (!(_hitComponent is ValuedPolygon))
				{
					UserInteractive.MovementLock = null;
				}
				MarkerComponent marker = _hitComponent as MarkerComponent;
				if(marker != null) {
					marker.Grabbed = false;
					UserInteractive.RefreshWindow();
				}
				_hitComponent = null;
			}
		}
		protected override void OnMouseClick(object sender, CanvasMouseEventArgs e) {
			if(UserInteractive.SelectionLock != null && UserInteractive.SelectionLock != this)
				return;
			// While a grab is held, its index is reused; otherwise the hit test overwrites id.
			int id = _hitPolygonIndex;
			GLComponentBase c = _hitComponent ?? GetHitComponentIfAny(e.Location, true, true, out id);
			if(c != null) {
				UserInteractive.SelectionLock = this;
				if(c is NodeMarker)
					OnNodeSelected(e, id, _coloredPolygons[id].Nodes.IndexOf(c as NodeMarker));
				else
					OnPolygonSelected(e, id);
			}
		}
		#endregion

		#region Data manipulation
		/// <summary>
		/// All polygons' nodes are tested before any interior, so a node of a lower polygon wins
		/// over an overlapping interior above it. Within each pass, the last polygon counts as
		/// topmost.
		/// </summary>
		private GLComponentBase GetHitComponentIfAny(PointF location, bool testNodes, bool testInterior, out int polygonId) {
			polygonId = -1;
			GLComponentBase gc;
			if(testNodes) {
				// clicking on a more recent polygon means that we want to be able to click and grab on the one that's on top of the heap
				for(int i = _coloredPolygons.Count - 1; i >= 0; --i) {
					gc = _coloredPolygons[i].GetHitNodeIfAny(location);
					if(gc != null) {
						polygonId = i;
						return gc;
					}
				}
			}
			if(testInterior) {
				// clicking on a more recent polygon means that we want to be able to click and grab on the one that's on top of the heap
				for(int i = _coloredPolygons.Count - 1; i >= 0; --i)
					if(_coloredPolygons[i].HitTest(location)) {
						polygonId = i;
						gc = _coloredPolygons[i];
						return gc;
					}
			}
			return null;
		}
		#endregion

		#region Destructor
		protected override void Destroy() {
		}
		#endregion

		#region Events
		public event EventHandler<PolygonChangedEventArgs> NodeMoved;
		private void OnNodeMoved(int polygonId, int nodeId) {
			if(NodeMoved != null)
				NodeMoved(this, new PolygonChangedEventArgs(polygonId, nodeId, _coloredPolygons[polygonId].Nodes[nodeId].Position));
		}
		/// <summary>
		/// A whole-polygon move reuses NodeMoved, with node -1 and an empty position.
		/// </summary>
		private void OnPolygonMoved(int polygonId) {
			if(NodeMoved != null)
				NodeMoved(this, new PolygonChangedEventArgs(polygonId, -1, PointF.Empty));
		}
		public event EventHandler<PolygonSelectedEventArgs> PolygonSelected;
		private void OnNodeSelected(CanvasMouseEventArgs cmea, int polygonId, int nodeId) {
			if(PolygonSelected != null)
				PolygonSelected(this, new PolygonSelectedEventArgs(
					TransformOutgoingMouseCoords(cmea), polygonId, nodeId
			));
		}
		private void OnPolygonSelected(CanvasMouseEventArgs cmea, int polygonId) {
			if(PolygonSelected != null)
				PolygonSelected(this, new PolygonSelectedEventArgs(
					TransformOutgoingMouseCoords(cmea), polygonId, -1
			));
		}
		#endregion
	}
}
