/*
 * Draws the enabled anchored markers and lets the left button drag a main marker or one of its
 * anchors. A mouse down that hits a component grabs it and takes the movement and selection locks.
 * Moves then place the component at the cursor and raise MarkerMoved, and mouse up releases the
 * grab and both locks. A click on a component takes the selection lock and raises MarkerSelected.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using OpenGLCanvas2DLib;
using OpenGLCanvas2DProps.Components;

namespace OpenGLCanvas2DProps.Overlays
{
    public sealed class AnchoredMarkersOverlay : GLSceneOverlayBase
    {
        private readonly List<AnchoredMarker> _anchoredMarkers = new List<AnchoredMarker>();

        /// <summary>
        /// The grabbed component, null when nothing is dragged; the two indices beside it come from
        /// the same hit test, with anchor -1 meaning the main marker.
        /// </summary>
        private MarkerComponent _hitMarker;
        private int _hitMarkerIndex = -1;
        private int _hitAnchorIndex = -1;

        public AnchoredMarkersOverlay(IUserInteractive userInteraction, bool autoRefresh)
            : base(userInteraction, autoRefresh)
        {
        }

        public IList<AnchoredMarker> AnchoredMarkers
        { get { return _anchoredMarkers; } }

        protected override void DoRender()
        {
            foreach (AnchoredMarker am in _anchoredMarkers)
            {
                if (am.IsEnabled)
                    am.Render(UserInteractive.RenderingSettings, RenderService);
            }
        }

        protected override void OnMouseDown(object sender, CanvasMouseEventArgs e)
        {
            if (UserInteractive.MovementLock != null)
                return; // another overlay is using the movement lock

            if (e.Button != MouseButtons.Left)
                return;

            if (_hitMarker == null)
            {
                _hitMarker = GetHitMarkerComponentIfAny(e.Location, out _hitMarkerIndex, out _hitAnchorIndex);
                if (_hitMarker != null)
                {
                    _hitMarker.Grabbed = true;
                    // Holding both locks makes other overlays' handlers return early until mouse
                    // up.
                    UserInteractive.MovementLock = this;
                    UserInteractive.SelectionLock = this;
                    UserInteractive.RefreshWindow();
                }
            }
        }

        protected override void OnMouseMove(object sender, CanvasMouseEventArgs e)
        {
            if (UserInteractive.MovementLock != null && UserInteractive.MovementLock != this)
                return; // another overlay is using the movement lock

            // Hover hits write to throwaway indices so the ones saved for the current drag are not
            // overwritten.
            int mp, ap;
            if (_hitMarker != null || GetHitMarkerComponentIfAny(e.Location, out mp, out ap) != null)
                SetCursor(Cursors.Hand);

            if (_hitMarker != null)
            {
                // The component jumps to the cursor; no offset from the grab point is kept.
                _hitMarker.Position = e.Location;
                this.OnMarkerMoved(_hitMarkerIndex, _hitAnchorIndex);
                AutoRefreshWindow();
            }
        }

        protected override void OnMouseUp(object sender, CanvasMouseEventArgs e)
        {
            if (UserInteractive.SelectionLock == this)
                UserInteractive.SelectionLock = null;

            if (_hitMarker != null)
            {
                UserInteractive.MovementLock = null;
                _hitMarker.Grabbed = false;
                _hitMarker = null;
                UserInteractive.RefreshWindow();
            }
        }

        protected override void OnMouseClick(object sender, CanvasMouseEventArgs e)
        {
            if (UserInteractive.SelectionLock != null && UserInteractive.SelectionLock != this)
                return; // another overlay is using the selection lock

            // The saved indices are used while a component is grabbed; otherwise the ?? runs the
            // hit test, which overwrites mi and ai.
            int mi = _hitMarkerIndex;
            int ai = _hitAnchorIndex;
            if ((_hitMarker ?? GetHitMarkerComponentIfAny(e.Location, out mi, out ai)) != null)
            {
                UserInteractive.SelectionLock = this;
                OnMarkerSelected(e, mi, ai);
            }
        }

        protected override void Destroy()
        {
        }

        /// <summary>
        /// Searches anchored markers from last to first, testing each main marker before its
        /// anchors (last to first) and skipping disabled anchored markers entirely. Both indices
        /// stay -1 on a miss, and anchorIndex stays -1 on a main marker hit.
        /// </summary>
        private MarkerComponent GetHitMarkerComponentIfAny(PointF location, out int markerIndex, out int anchorIndex)
        {
            markerIndex = -1;
            anchorIndex = -1;

            for (int i = _anchoredMarkers.Count - 1; i >= 0; i--) // reversed order: markers on top are tested first
            {
                AnchoredMarker am = _anchoredMarkers[i];
                if (am.IsEnabled)
                {
                    if (am.MainMarker.HitTest(location))
                    {
                        markerIndex = i;
                        return am.MainMarker;
                    }

                    for (int j = am.AnchorLines.Count - 1; j >= 0; j--) // reversed order: markers on top are tested first
                    {
                        NamedMarker m = am[j];
                        if (m.IsEnabled && m.HitTest(location))
                        {
                            markerIndex = i;
                            anchorIndex = j;
                            return m;
                        }
                    }
                }
            }

            return null;
        }

        public event EventHandler<AnchoredMarkerChangedEventArgs> MarkerMoved;
        private void OnMarkerMoved(int markerId, int anchorId)
        {
            if (MarkerMoved != null)
            {
                AnchoredMarker am = _anchoredMarkers[markerId];
                // Anchor index -1 means the main marker moved, so PointF.Empty is reported as the
                // anchor position.
                NamedMarker anchor = anchorId >= 0 ? am[anchorId] : null;

                MarkerMoved(this, new AnchoredMarkerChangedEventArgs(
                    markerId,
                    anchorId,
                    am.MainMarker.Position,
                    anchor != null ? anchor.Position : PointF.Empty));
            }
        }

        public event EventHandler<AnchoredMarkerSelectedEventArgs> MarkerSelected;
        private void OnMarkerSelected(CanvasMouseEventArgs cmea, int markerId, int anchorId)
        {
            // Listeners receive the mouse arguments after TransformOutgoingMouseCoords.
            if (MarkerSelected != null)
                MarkerSelected(this, new AnchoredMarkerSelectedEventArgs(TransformOutgoingMouseCoords(cmea), markerId, anchorId));
        }
    }
}
