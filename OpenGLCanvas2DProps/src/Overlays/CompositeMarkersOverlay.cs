/*
 * Renders the enabled composite markers and lets the user drag their main or width markers with
 * the left mouse button. Mouse down hit-tests from the last marker to the first, then stores the
 * grabbed component and the list index of its owner. It also takes the movement and selection
 * locks on the shared UserInteractive. Each mouse move updates that marker, recomputes the width
 * markers and raises MarkerMoved. Mouse up releases the locks, and a click raises MarkerSelected
 * with the marker's index and the mouse coordinates passed through TransformOutgoingMouseCoords.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using OpenGLCanvas2DLib;
using OpenGLCanvas2DProps.Components;
using Vector = System.Windows.Vector;
using Math = System.Math;

namespace OpenGLCanvas2DProps.Overlays {

	/// <summary>
	/// Carries the list index of the moved composite marker and where its main marker and both
	/// width markers ended up.
	/// </summary>
	public class CompositeMarkerChangedEventArgs : EventArgs {
		public int MarkerId { get; private set; }
		public PointF MarkerPosition { get; private set; }
		public PointF FirstWidthMarkerPosition { get; private set; }
		public PointF SecondWidthMarkerPosition { get; private set; }
		public CompositeMarkerChangedEventArgs(
			int markerId,
			PointF markerPosition,
			PointF firstWidthMarkerPosition,
			PointF secondWidthMarkerPosition
		) {
			MarkerId = markerId;
			MarkerPosition = markerPosition;
			FirstWidthMarkerPosition = firstWidthMarkerPosition;
			SecondWidthMarkerPosition = secondWidthMarkerPosition;
		}
	}

	public class MarkerSelectedEventArgs : CanvasMouseEventArgs {
		public int MarkerId { get; private set; }
		/// <summary>
		/// Copies the button and coordinates from the given args, which the caller has already
		/// passed through TransformOutgoingMouseCoords.
		/// </summary>
		public MarkerSelectedEventArgs(CanvasMouseEventArgs cmea, int markerId) : base(cmea.Button, cmea.X, cmea.Y) {
			MarkerId = markerId;
		}
	}

	public sealed class CompositeMarkersOverlay : GLSceneOverlayBase {
		#region Lists
		private readonly List<CompositeMarker> _compositeMarkers = new List<CompositeMarker>();
		public IList<CompositeMarker> CompositeMarkers {
			get { return _compositeMarkers; }
		}
		#endregion

		#region Runtime state
		/// <summary>
		/// Drag state: the grabbed component is null and the index is -1 while nothing is held. The
		/// index points into _compositeMarkers and selects the owning CompositeMarker on every
		/// move.
		/// </summary>
		private MarkerComponent _hitMarker;
		private int _hitMarkerIndex = -1;
		#endregion

		#region Constructor
		public CompositeMarkersOverlay(IUserInteractive userInteraction, bool autoRefresh) : base(userInteraction, autoRefresh) {
		}
		#endregion

		#region Rendering
		protected override void DoRender() {
			foreach(CompositeMarker i in _compositeMarkers) {
				if(!i.IsEnabled)
					continue;
				i.Render(UserInteractive.RenderingSettings, RenderService);
			}
		}
		#endregion

		#region User input
		protected override void OnMouseDown(object sender, CanvasMouseEventArgs e) {
			// Another holder of the movement lock, or this overlay mid-drag, blocks a new grab.
			if(UserInteractive.MovementLock != null)
				return;
			if(e.Button != MouseButtons.Left)
				return;
			if(_hitMarker == null) {
				_hitMarker = GetHitMarkerComponentIfAny(e.Location, out _hitMarkerIndex);
				if(_hitMarker != null) {
					_hitMarker.Grabbed = true;
					UserInteractive.MovementLock = this;
					UserInteractive.SelectionLock = this;
					UserInteractive.RefreshWindow();
				}
			}
		}
		protected override void OnMouseMove(object sender, CanvasMouseEventArgs e) {
			if(UserInteractive.MovementLock != null && UserInteractive.MovementLock != this)
				return;
			int dummy;
			// Shows the hand cursor while dragging, or while hovering over any hittable marker.
			if(_hitMarker != null || GetHitMarkerComponentIfAny(e.Location, out dummy) != null)
				SetCursor(Cursors.Hand);
			if(_hitMarker != null) {
				CompositeMarker cm = _compositeMarkers[_hitMarkerIndex];
				// A grabbed SimpleMarker is handled as a width marker: its distance and angle come
				// from the cursor's offset from the composite's position.
				if(_hitMarker is SimpleMarker) {
					Vector vd = new Vector(e.X - cm.Position.X, e.Y - cm.Position.Y);
					float d = (float)vd.Length;
					// Normalizing a zero-length vector would divide by zero, so a cursor exactly
					// on the centre keeps the zero vector.
					if(Math.Abs(vd.X) > double.Epsilon || Math.Abs(vd.Y) > double.Epsilon)
						vd.Normalize();
					float angle = CanvasUtils.ComputeOrientedAngle(cm.ReferenceVector, vd);
					if(_hitMarker == cm.FirstWidthMarker)
						cm.FirstWidthMarkerDistance = d;
					else {
						cm.SecondWidthMarkerDistance = d;
						// The second width marker sits on the opposite side, so its angle is
						// turned by π and stays in (−π, π]. For example, 0.5 becomes 0.5 − π ≈
						// −2.64, and −1 becomes −1 + π ≈ 2.14. WidthLineAngle therefore always
						// holds the first marker's direction.
						angle += angle >= 0f ? -(float)Math.PI : +(float)Math.PI;
					}
					cm.WidthLineAngle = angle;
				}
				else
					_hitMarker.Position = e.Location;
				// Recomputes the width-marker positions from the updated values, so dragging the
				// main marker carries them along.
				cm.RepositionWidthMarkers();
				OnMarkerMoved((int)_hitMarkerIndex);
				AutoRefreshWindow();
			}
		}
		protected override void OnMouseUp(object sender, CanvasMouseEventArgs e) {
			// Releases the selection lock only if this overlay holds it.
			if(UserInteractive.SelectionLock == this)
				UserInteractive.SelectionLock = null;
			if(_hitMarker != null) {
				UserInteractive.MovementLock = null;
				_hitMarker.Grabbed = false;
				_hitMarker = null;
				UserInteractive.RefreshWindow();
			}
		}
		protected override void OnMouseClick(object sender, CanvasMouseEventArgs e) {
			if(UserInteractive.SelectionLock != null && UserInteractive.SelectionLock != this)
				return;
			// During a drag the stored index is reused; otherwise the hit test overwrites id.
			int id = _hitMarkerIndex;
			MarkerComponent mc = _hitMarker ?? GetHitMarkerComponentIfAny(e.Location, out id);
			if(mc != null) {
				UserInteractive.SelectionLock = this;
				OnMarkerSelected(e, id);
			}
		}
		#endregion

		#region Data manipulation
		/// <summary>
		/// Within one composite, the width markers are tested before the main marker, so they win
		/// where they overlap. They are only tested when width tracking is on.
		/// </summary>
		private MarkerComponent GetHitMarkerComponentIfAny(PointF location, out int index) {
			index = -1;
			// clicking on a more recent marker means that we want clicking and grabbing on the one that's on top of the heap
			for(int i = _compositeMarkers.Count - 1; i >= 0; --i) {
				CompositeMarker cm = _compositeMarkers[i];
				if(!cm.IsEnabled)
					continue;
				if(cm.IsWidthTrackingEnabled) {
					if(cm.FirstWidthMarker.HitTest(location)) {
						index = i;
						return cm.FirstWidthMarker;
					}
					if(cm.SecondWidthMarker.HitTest(location)) {
						index = i;
						return cm.SecondWidthMarker;
					}
				}
				if(cm.MainMarker.HitTest(location)) {
					index = i;
					return cm.MainMarker;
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
		public event EventHandler<CompositeMarkerChangedEventArgs> MarkerMoved;
		private void OnMarkerMoved(int markerId) {
			if(MarkerMoved != null) {
				CompositeMarker c = _compositeMarkers[markerId];
				MarkerMoved(this, new CompositeMarkerChangedEventArgs(
					markerId,
					c.MainMarker.Position,
					c.FirstWidthMarker.Position,
					c.SecondWidthMarker.Position
			));
			}
		}
		public event EventHandler<MarkerSelectedEventArgs> MarkerSelected;
		private void OnMarkerSelected(CanvasMouseEventArgs cmea, int markerId) {
			if(MarkerSelected != null)
				MarkerSelected(this, new MarkerSelectedEventArgs(
					TransformOutgoingMouseCoords(cmea), markerId
			));
		}
		#endregion
	}
}
