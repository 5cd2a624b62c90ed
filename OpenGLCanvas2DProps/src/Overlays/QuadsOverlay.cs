using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows;
using System.Windows.Forms;
using OpenGLCanvas2DLib;
using OpenGLCanvas2DProps.Components;

namespace OpenGLCanvas2DProps.Overlays {

  /// <summary>Allows to display quads (4-sided shapes which can be rotated).</summary>
  public sealed class QuadsOverlay : GLSceneOverlayBase {
    private readonly List<MarkerQuad> _quads = new List<MarkerQuad>();
    private GLComponentBase _hitComponent;
    private PointF _lastPoint;

    /// <summary>Initializes a new instance of the <see cref="QuadsOverlay"/> class.</summary>
    /// <param name="userInteraction">The user interaction manager.</param>
    /// <param name="autoRefresh">Flag to auto-refresh the render window when needed.</param>
    public QuadsOverlay(IUserInteractive userInteraction, bool autoRefresh)
      : base(userInteraction, autoRefresh) {
    }

    /// <summary>Gets the quads.</summary>
    public IList<MarkerQuad> Quads
    {
      get { return _quads; }
    }

    /// <summary>Renders the content of this overlay.</summary>
    protected override void DoRender() {
      foreach (MarkerQuad quad in _quads) {
        if (quad.IsEnabled) {
          quad.Render(UserInteractive.RenderingSettings, RenderService);
        }
      }
    }

    #region User interaction

    // This overlay reacts to mouse events
    protected override void OnMouseDown(object sender, CanvasMouseEventArgs e) {
      // Abort if movement lock is set but not responsible (otherwise continue to simplify movement logic)
      if (UserInteractive.MovementLock != null) {
        return;
      }

      // Only do something when left or middle mouse button is pressed
      if (e.Button != MouseButtons.Left && e.Button != MouseButtons.Middle) {
        return;
      }

      if (_hitComponent == null) {
        // The middle button passes false, so markers are skipped and only quads in display mode
        // None can be grabbed for rotation.
        GLComponentBase component = GetHitComponentIfAny(e.Location, e.Button == MouseButtons.Left);
        if (component != null) {
          _hitComponent = component;
          _lastPoint = e.Location;

          // Request movement for this overlay
          UserInteractive.MovementLock = this;
          // The selection lock is also taken on press, so a click raised after this press is
          // accepted by this overlay.
          UserInteractive.SelectionLock = this;
        }
      }
    }

    // This overlay reacts to mouse events
    protected override void OnMouseMove(object sender, CanvasMouseEventArgs e) {
      // Check whether or not this overlay is responsible, otherwise do nothing
      if (UserInteractive.MovementLock != null && UserInteractive.MovementLock != this) {
        return;
      }

      // Indicate that the mouse indicator is over any hit testable component (also used for repositioning obviously).
      if (_hitComponent != null || GetHitComponentIfAny(e.Location, true) != null) {
        SetCursor(Cursors.SizeAll);
      }

      // Do movement
      if (_hitComponent == null) {
        return;
      }

      // The as-cast yields null for a MarkerQuad, which then falls through to the quad branch.
      var marker = _hitComponent as NamedMarker; // Also handles null
      if (marker != null) {
        // Move marker if it is related to any quad (positioning related to the location of the cursor)
        MarkerQuad[] quads = GetAssociatedQuads(marker);
        // A marker no longer contained in any quad is not moved.
        if (quads.Length > 0) {
          marker.Position = e.Location;
          foreach (MarkerQuad quad in quads) {
            // A marker may be shared by several quads. Every quad that holds it reports the move.
            OnMarkerMoved(_quads.IndexOf(quad));
          }
        }
      } else if (_hitComponent is MarkerQuad) {
        var quad = _hitComponent as MarkerQuad;
        if (e.Button == MouseButtons.Left) {
          // Move the quad
          float xDiff = _lastPoint.X - e.X;
          float yDiff = _lastPoint.Y - e.Y;

          quad.Marker0.Position = new PointF(quad.Marker0.Position.X - xDiff, quad.Marker0.Position.Y - yDiff);
          quad.MarkerX.Position = new PointF(quad.MarkerX.Position.X - xDiff, quad.MarkerX.Position.Y - yDiff);
          quad.MarkerY.Position = new PointF(quad.MarkerY.Position.X - xDiff, quad.MarkerY.Position.Y - yDiff);
          quad.MarkerXY.Position = new PointF(quad.MarkerXY.Position.X - xDiff, quad.MarkerXY.Position.Y - yDiff);
          OnMarkerMoved(_quads.IndexOf(quad));
        } else if (e.Button == MouseButtons.Middle) {
          // Rotate the quad
          PointF center = quad.GetCenter();
          // The angle is measured around the quad centre between the previous and the current
          // cursor position, so each move event rotates only by the increment since the last one.
          float angle = CanvasUtils.ComputeOrientedAngle(_lastPoint, e.Location, center);
          // A zero step returns early, so neither _lastPoint nor the window is refreshed, and no
          // rotation event is raised.
          if (Math.Abs(angle) < Single.Epsilon) {
            return;
          }

          // All four offsets are taken from the same centre before any corner moves, because
          // moving a corner first could shift the centre that GetCenter reports.
          PointF p0 = quad.Marker0.Position;
          PointF px = quad.MarkerX.Position;
          PointF py = quad.MarkerY.Position;
          PointF pxy = quad.MarkerXY.Position;
          Vector v0 = CanvasUtils.RotateVector(new Vector(p0.X - center.X, p0.Y - center.Y), angle);
          Vector vx = CanvasUtils.RotateVector(new Vector(px.X - center.X, px.Y - center.Y), angle);
          Vector vy = CanvasUtils.RotateVector(new Vector(py.X - center.X, py.Y - center.Y), angle);
          Vector vxy = CanvasUtils.RotateVector(new Vector(pxy.X - center.X, pxy.Y - center.Y), angle);

          quad.Marker0.Position = new PointF(center.X + (float)v0.X, center.Y + (float)v0.Y);
          quad.MarkerX.Position = new PointF(center.X + (float)vx.X, center.Y + (float)vx.Y);
          quad.MarkerY.Position = new PointF(center.X + (float)vy.X, center.Y + (float)vy.Y);
          quad.MarkerXY.Position = new PointF(center.X + (float)vxy.X, center.Y + (float)vxy.Y);

          OnQuadRotated(_quads.IndexOf(quad), angle);
        }

        // This is updated only for a quad drag, since marker moves use absolute positions.
        _lastPoint = e.Location;
      }

      AutoRefreshWindow();
    }

    // This overlay reacts to mouse events
    protected override void OnMouseUp(object sender, CanvasMouseEventArgs e) {
      if (UserInteractive.SelectionLock == this) {
        UserInteractive.SelectionLock = null;
      }

      if (_hitComponent != null) {
        UserInteractive.MovementLock = null;
        _hitComponent = null;
      }
    }

    // This overlay reacts to mouse events
    protected override void OnMouseClick(object sender, CanvasMouseEventArgs e) {
      if (UserInteractive.SelectionLock != null && UserInteractive.SelectionLock != this) {
        return;
      }

      GLComponentBase component = _hitComponent ?? GetHitComponentIfAny(e.Location, true);
      if (component != null) {
        UserInteractive.SelectionLock = this;

        // An exact type check is used, so subclasses of NamedMarker or MarkerQuad raise no
        // selection event.
        if (component.GetType() == typeof(NamedMarker)) {
          // In this case the name tells something about the quad, not itself
          MarkerQuad[] quads = GetAssociatedQuads(component as NamedMarker);
          if (quads.Length > 0) {
            // When a marker is shared, only the first quad in list order is reported as selected.
            MarkerQuad d = quads.First();
            OnQuadSelected(e, _quads.IndexOf(d));
          }
        } else if (component.GetType() == typeof(MarkerQuad)) {
          OnQuadSelected(e, _quads.IndexOf(component as MarkerQuad));
        }
      }
    }

    #endregion User interaction

    /// <summary>Destroys this instance.</summary>
    protected override void Destroy() {
    }

    /// <summary>Gets the associated quads of the given marker.</summary>
    /// <param name="marker">The markers.</param>
    /// <returns>The quads associated with the componenent.</returns>
    private MarkerQuad[] GetAssociatedQuads(MarkerComponent marker) {
      // Matching is by reference equality on the four corner slots.
      return _quads.Where(quad => quad[0] == marker || quad[1] == marker || quad[2] == marker || quad[3] == marker).ToArray();
    }

    /// <summary>Gets the hit component if any.</summary>
    /// <param name="location">The location.</param>
    /// <param name="testMarkers">Flag to test whether or not the markers should be tested as well.</param>
    /// <returns>The hit component; or null if there was no such component.</returns>
    private GLComponentBase GetHitComponentIfAny(PointF location, bool testMarkers) {
      // The list is walked backwards, so the quad added last, which is drawn on top, is hit first.
      foreach (MarkerQuad quad in Enumerable.Reverse(_quads)) {
        if (quad.IsEnabled) {
          // A quad in mode None is grabbed as a whole by its area. In any other mode only its
          // markers are hit-testable, and the quad body never is.
          if (quad.Mode == QuadDisplayType.None) {
            if (quad.HitTest(location)) {
              return quad;
            }
          } else if (testMarkers) {
            foreach (NamedMarker component in quad.Reverse()) {
              // Evaluate markers in reverse test order (test the hit test drawn lastly first)
              if (component.HitTest(location)) {
                return component;
              }
            }
          }
        }
      }

      return null;
    }

    #region Events

    /// <summary>A marker has moved.</summary>
    public event EventHandler<QuadChangedEventArgs> MarkerMoved;

    /// <summary>Called when a marker moved.</summary>
    /// <param name="quadId">The quad id.</param>
    private void OnMarkerMoved(int quadId) {
      if (MarkerMoved != null) {
        MarkerQuad quad = _quads[quadId];
        // All four corner positions are sent, even when only one marker changed, so handlers can
        // rebuild the whole quad.
        MarkerMoved.Invoke(this, new QuadChangedEventArgs(quadId, quad[0].Position, quad[1].Position, quad[2].Position, quad[3].Position));
      }
    }

    /// <summary>A quad was rotated.</summary>
    public event EventHandler<QuadRotatedEventArgs> QuadRotated;

    /// <summary>Called when a quad was rotated.</summary>
    /// <param name="quadId">The quad id.</param>
    /// <param name="angle">The angle of rotation.</param>
    private void OnQuadRotated(int quadId, float angle) {
      if (QuadRotated != null) {
        QuadRotated.Invoke(this, new QuadRotatedEventArgs(quadId, angle));
      }
    }

    /// <summary>A quad was selected.</summary>
    public event EventHandler<QuadSelectedEventArgs> QuadSelected;

    /// <summary>Raises the <see cref="QuadSelected"/> event.</summary>
    /// <param name="cmea">The <see cref="CanvasMouseEventArgs"/>.</param>
    /// <param name="quadId">The quad id.</param>
    private void OnQuadSelected(CanvasMouseEventArgs cmea, int quadId) {
      if (QuadSelected != null) {
        // The quad id is the index in Quads at the time of the event. It changes if quads are
        // inserted or removed earlier in the list.
        QuadSelected.Invoke(this, new QuadSelectedEventArgs(TransformOutgoingMouseCoords(cmea), quadId));
      }
    }

    #endregion Events
  }

  #region Event arguments

  /// <summary>Holds information about the a change in the quads.</summary>
  public class QuadChangedEventArgs : EventArgs {
    /// <summary>Initializes a new instance of the <see cref="QuadChangedEventArgs"/> class.</summary>
    /// <param name="quadId">The quad id.</param>
    /// <param name="firstMarkerPosition">The position of the first marker.</param>
    /// <param name="secondMarkerPosition">The position of the second marker.</param>
    /// <param name="thirdMarkerPosition">The position of the third marker.</param>
    /// <param name="fourthMarkerPosition">The position of the fourth marker.</param>
    public QuadChangedEventArgs(int quadId, PointF firstMarkerPosition, PointF secondMarkerPosition, PointF thirdMarkerPosition, PointF fourthMarkerPosition) {
      QuadId = quadId;
      FirstMarkerPosition = firstMarkerPosition;
      SecondMarkerPosition = secondMarkerPosition;
      ThirdMarkerPosition = thirdMarkerPosition;
      FourthMarkerPosition = fourthMarkerPosition;
    }

    /// <summary>Gets the quad id.</summary>
    public int QuadId { get; private set; }

    /// <summary>Gets the position of the first marker.</summary>
    public PointF FirstMarkerPosition { get; private set; }

    /// <summary>Gets the position of the second marker.</summary>
    public PointF SecondMarkerPosition { get; private set; }

    /// <summary>Gets the position of the third marker.</summary>
    public PointF ThirdMarkerPosition { get; private set; }

    /// <summary>Gets the position of the fourth marker.</summary>
    public PointF FourthMarkerPosition { get; private set; }
  }

  /// <summary>Holds information about the rotation of a quad.</summary>
  public class QuadRotatedEventArgs : EventArgs {
    /// <summary>Initializes a new instance of the <see cref="QuadRotatedEventArgs"/> class.</summary>
    /// <param name="quadId">The quad id.</param>
    /// <param name="angle">The angle.</param>
    public QuadRotatedEventArgs(int quadId, float angle) {
      QuadId = quadId;
      Angle = angle;
    }

    /// <summary>Gets the quad id.</summary>
    public int QuadId { get; private set; }

    /// <summary>Gets the angle of rotation.</summary>
    public float Angle { get; private set; }
  }

  /// <summary>Event arguments when quad was selected.</summary>
  public class QuadSelectedEventArgs : CanvasMouseEventArgs {
    /// <summary>Initializes a new instance of the <see cref="QuadSelectedEventArgs"/> class.</summary>
    /// <param name="cmea">The base event arguments.</param>
    /// <param name="quadId">The quad id.</param>
    public QuadSelectedEventArgs(CanvasMouseEventArgs cmea, int quadId)
      : base(cmea.Button, cmea.X, cmea.Y) {
      // Only the button and the X/Y coordinates are copied from the base arguments.
      QuadId = quadId;
    }

    /// <summary>Gets the quad id.</summary>
    public int QuadId { get; private set; }
  }

  #endregion Event arguments
}
