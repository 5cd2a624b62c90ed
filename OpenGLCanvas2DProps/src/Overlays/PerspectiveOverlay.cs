using System;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using OpenGLCanvas2DLib;
using OpenGLCanvas2DProps.Components;

namespace OpenGLCanvas2DProps.Overlays {

  /// <summary>This overlay estimates a perspective marker.</summary>
  public sealed class PerspectiveOverlay : GLSceneOverlayBase {

    /// <summary>Line width which used by default.</summary>
    public const float DefaultLineWidth = 2.0f;

    /// <summary>The default color of the quad figure used when no other color has been set.</summary>
    public static readonly Color DefaultQuadColor = Color.SaddleBrown;

    /// <summary>The default color of the text used when no other color has been set.</summary>
    public static readonly Color DefaultTextColor = Color.LightGreen;
    private readonly MarkerQuad _quad;
    private NamedMarker _hitMarker;

    /// <summary>Initializes a new instance of the <see cref="PerspectiveOverlay"/> class.</summary>
    /// <param name="userInteraction">The user interaction manager.</param>
    /// <param name="autoRefresh">Flag to auto-refresh the render window when needed.</param>
    public PerspectiveOverlay(IUserInteractive userInteraction, bool autoRefresh)
      : base(userInteraction, autoRefresh) {

      // Markers are created in the order origin, X, Y, XY, so index 0 is the origin and index 3 is
      // the XY corner; SecondaryColor and the index passed to MarkerMoved both rely on this order.
      // Y sits above the origin because screen Y grows downward.
      _quad = new MarkerQuad(new NamedMarker("0", new PointF(150, 250), DefaultQuadColor), new NamedMarker("X", new PointF(250, 250), DefaultQuadColor), new NamedMarker("Y", new PointF(150, 150), DefaultQuadColor), new NamedMarker("XY", new PointF(250, 150), DefaultQuadColor)) { Mode = QuadDisplayType.Outline };
      // Setting these through the properties rather than on the quad also pushes the colors onto
      // every marker, so markers and outline start out matching.
      QuadColor = DefaultQuadColor;
      TextColor = DefaultTextColor;
      LineWidth = DefaultLineWidth;
    }

    /// <summary>Gets or sets the color of the quad.</summary>
    public Color QuadColor
    {
      get { return _quad.LineColor; }
      set {
        _quad.LineColor = value;
        // Each marker keeps its own color, so the quad color alone would leave the markers drawn
        // in their old color.
        foreach (NamedMarker marker in _quad) {
          marker.MarkerColor = value;
        }
      }
    }

    /// <summary>Gets or sets the color of the secondary lines of the quad.</summary>
    public Color SecondaryColor {
      get { return _quad.SecondaryLineColor; }
      set {
        _quad.SecondaryLineColor = value;
        // Only the fourth marker (XY) takes the secondary color. Setting QuadColor afterwards
        // overwrites it with the primary color again.
        _quad[3].MarkerColor = value;
      }
    }

    /// <summary>Gets or sets the color of the text.</summary>
    public Color TextColor
    {
      get { return _quad.TextColor; }
      set {
        _quad.TextColor = value;
        foreach (NamedMarker marker in _quad) {
          marker.TextColor = value;
        }
      }
    }

    /// <summary>Gets or sets the width of the lines.</summary>
    public float LineWidth {
      get { return _quad.LineWidth; }
      set { _quad.LineWidth = value; }
    }

    /// <summary>Gets or sets the name displayed in the center of this instance.</summary>
    public string CentralLabel {
      get { return _quad.Name; }
      set { _quad.Name = value; }
    }

    /// <summary>Gets or sets the name of the axis.</summary>
    public string AxisLabel { get; set; }

    /// <summary>Gets the whole quad with all the markers.</summary>
    public MarkerQuad Markers
    {
      get { return _quad; }
    }

    /// <summary>Gets or sets the marker representing the origin.</summary>
    public NamedMarker Marker0 {
      get { return _quad.Marker0; }
      set { _quad.Marker0 = value; }
    }

    /// <summary>Gets or sets the marker representing the X axis.</summary>
    public NamedMarker MarkerX {
      get { return _quad.MarkerX; }
      set { _quad.MarkerX = value; }
    }

    /// <summary>Gets or sets the marker representing the Y axis.</summary>
    public NamedMarker MarkerY
    {
      get { return _quad.MarkerY; }
      set { _quad.MarkerY = value; }
    }

    /// <summary>Gets or sets the marker representing the XY axis.</summary>
    public NamedMarker MarkerXY
    {
      get { return _quad.MarkerXY; }
      set { _quad.MarkerXY = value; }
    }

    /// <summary>Renders the content of this overlay.</summary>
    protected override void DoRender() {
      // When the view is rotated, the axis label moves from the X axis to the Y axis so that it
      // stays on the same visual edge. The unused label is set to an empty string rather than left
      // with its old value.
      if (UserInteractive.RenderingSettings.IsRotated) {
        _quad.AxisXLabel = "";
        _quad.AxisYLabel = AxisLabel;
      } else {
        _quad.AxisXLabel = AxisLabel;
        _quad.AxisYLabel = "";
      }
      _quad.Render(UserInteractive.RenderingSettings, RenderService);
    }

    #region User interaction

    // This overlay reacts to mouse events
    protected override void OnMouseDown(object sender, CanvasMouseEventArgs e) {
      // Only prepare component
      if (UserInteractive.MovementLock != null) {
        // Another overlay, or this one, already owns the drag, so no second marker may be grabbed.
        return;
      }

      if (e.Button != MouseButtons.Left) {
        return;
      }

      // Only one marker can be grabbed at a time. A later press while one is held does not switch
      // markers.
      if (_hitMarker == null) {
        NamedMarker component = GetHitMarkerComponentIfAny(e.Location);
        if (component != null) {
          _hitMarker = component;
          _hitMarker.Grabbed = true;
          // Holding the movement lock keeps other overlays from reacting to the drag until
          // OnMouseUp releases it.
          UserInteractive.MovementLock = this;

          UserInteractive.RefreshWindow();
        }
      }
    }

    // This overlay reacts to mouse events
    protected override void OnMouseMove(object sender, CanvasMouseEventArgs e) {
      // Check whether or not this overlay is responsible, otherwise do nothing
      if (UserInteractive.MovementLock != null && UserInteractive.MovementLock != this) {
        // Another overlay owns the drag. This one neither changes the cursor nor moves anything.
        return;
      }

      if (_hitMarker != null || GetHitMarkerComponentIfAny(e.Location) != null) {
        SetCursor(Cursors.Hand);
      }

      if (_hitMarker != null) {
        // Test whether or not there is already a marker which occupies the same location as the already existing marker
        bool locationUsed = false;
        foreach (NamedMarker marker in _quad) {
          // This is an exact PointF equality check. Only a marker at precisely the same
          // coordinates blocks the move, which keeps two corners from collapsing onto one point.
          if (marker != _hitMarker && marker.Position == e.Location) {
            locationUsed = true;
          }
        }

        if (!locationUsed) {
          // The marker jumps to the cursor, not by the mouse delta, so the grab offset inside the
          // marker is lost on the first move.
          _hitMarker.Position = e.Location;
          // The event index is the marker's position in the quad, 0 to 3, in the origin, X, Y, XY
          // order set in the constructor.
          OnMarkerMoved(_quad.IndexOf(_hitMarker));
        }

        AutoRefreshWindow();
      }
    }

    // This overlay reacts to mouse events
    protected override void OnMouseUp(object sender, CanvasMouseEventArgs e) {
      // The selection lock is released on any mouse up, even when no marker was grabbed, so a
      // selection taken by a click lasts only until the next release.
      if (UserInteractive.SelectionLock == this) {
        UserInteractive.SelectionLock = null;
      }

      if (_hitMarker != null) {
        UserInteractive.MovementLock = null;
        _hitMarker.Grabbed = false;
        _hitMarker = null;

        UserInteractive.RefreshWindow();
      }
    }

    // This overlay reacts to mouse events
    protected override void OnMouseClick(object sender, CanvasMouseEventArgs e) {
      if (UserInteractive.SelectionLock != null && UserInteractive.SelectionLock != this) {
        return;
      }

      // A click that follows a drag uses the grabbed marker, so selection does not depend on the
      // cursor still lying over it.
      NamedMarker marker = _hitMarker ?? GetHitMarkerComponentIfAny(e.Location);
      if (marker != null) {
        UserInteractive.SelectionLock = this;

        OnPerspectiveSelected(e);
      }
    }

    #endregion User interaction

    /// <summary>Destroys this instance.</summary>
    protected override void Destroy() {
    }

    /// <summary>Gets the hit marker if any.</summary>
    /// <param name="location">The location.</param>
    /// <returns>The hit marker; or null if there was no such marker.</returns>
    private NamedMarker GetHitMarkerComponentIfAny(PointF location) {
      // Reversed so the marker drawn last, which lies on top, wins when markers overlap.
      foreach (NamedMarker component in _quad.Reverse()) {
        if (component.HitTest(location)) {
          return component;
        }
      }

      return null;
    }

    #region Events

    /// <summary>A marker has moved.</summary>
    public event EventHandler<PerspectiveChangedEventArgs> MarkerMoved;

    /// <summary>Called when a marker moved.</summary>
    /// <param name="markerId">The marker id.</param>
    private void OnMarkerMoved(int markerId) {
      if (MarkerMoved != null) {
        MarkerMoved.Invoke(this, new PerspectiveChangedEventArgs(markerId, _quad[markerId].Position));
      }
    }

    /// <summary>Occurs when this component is selected.</summary>
    public event EventHandler<CanvasMouseEventArgs> PerspectiveSelected;

    /// <summary>Raises the <see cref="PerspectiveSelected"/> event.</summary>
    /// <param name="cmea">The <see cref="CanvasMouseEventArgs"/>.</param>
    private void OnPerspectiveSelected(CanvasMouseEventArgs cmea) {
      if (PerspectiveSelected != null) {
        // Coordinates are transformed before leaving the overlay, so handlers receive outgoing
        // coordinates rather than the raw canvas event values.
        PerspectiveSelected.Invoke(this, TransformOutgoingMouseCoords(cmea));
      }
    }

    #endregion Events
  }
}
