/*
 * Provides overlays for a 2D OpenGL canvas: a color-map overlay that maps float values stored in a
 * texture through a 1D color-scale texture with a GLSL shader, an image overlay that draws one
 * texture as a quad, and a lines overlay that hit-tests, drags and reports editable marker lines,
 * plus the event-argument types those overlays raise. Textures are held as CountedRef values; a
 * setter disposes the reference held before and stores value.Copy(), and Destroy disposes what is
 * left. Shader work is passed to UserInteractive.RunOnRCThread, and redraws go through
 * AutoRefreshWindow. LinesOverlay coordinates with other overlays through the MovementLock and
 * SelectionLock of its IUserInteractive: mouse down grabs a component, mouse move drags it, and
 * mouse up releases it.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows;
using System.Windows.Forms;

using OpenGLCanvas2DLib;
using OpenGLCanvasBase;

using OpenGLCanvas2DProps.Components;

namespace OpenGLCanvas2DProps.Overlays
{
    /// <summary>
    /// Colors a grid of float values by looking each one up in a color-scale texture. It draws only
    /// once SetRange has been called and both textures are assigned, because refreshes are
    /// requested only when all three are present.
    /// </summary>
    public class ColorMapOverlay : GLSceneOverlayBase
    {
        #region Public methods and constructors

        /// <summary>
        /// The shader pair is compiled through RunOnRCThread, so compilation happens on the thread
        /// that owns the render context rather than on the caller's. With circularMapping on, the
        /// vertex stage turns a value into an angle in [-π, π] and passes its unit vector; for
        /// example, min 0, max 10 and value 5 give angle 0 and vector (1,0). The fragment stage
        /// turns it back with atan: (0/π + 1)/2 = 0.5, which maps to 5. Interpolated vectors
        /// shorter than 0.5 fall back to minValue. Normalized values are then remapped to
        /// value*(N-2)/N + 1/N for N colors. With N = 256, 0 becomes 1/256 and 1 becomes 255/256.
        /// </summary>
        public ColorMapOverlay(IUserInteractive userInteraction, bool autoRefresh)
            : base(userInteraction, autoRefresh)
        {
            UserInteractive.RunOnRCThread(() =>
                _shader.RecompileShader(
                    @"#version 110
            #define M_PI 3.1415926535897932384626433832795
            // attribute variables
            attribute float valueAttrib;
            // varying variables
            varying float valueVar;
            varying vec2 valueVec;
            varying vec2 texcoord;
            // uniform variables
            uniform float minValue;
            uniform float maxValue;
            uniform bool circularMapping;
            // main function
            void main()
            {
                if (circularMapping)
                { // forward float values as vectors
                    float valueRadians = (((valueAttrib - minValue) / (maxValue - minValue)) * 2.0 - 1.0) * M_PI;
                    valueVec = vec2(cos(valueRadians), sin(valueRadians));
                }
                else
                { // forward float values as they are
                    valueVar = valueAttrib;
                }
                // forward texture coordinates and write vertex position
                texcoord = gl_MultiTexCoord0.st;
                gl_Position = ftransform();
            }
            ",
                    @"#version 110
            #define M_PI 3.1415926535897932384626433832795
            // varying variables
            varying float valueVar;
            varying vec2 valueVec;
            varying vec2 texcoord;
            // uniform variables
            uniform sampler1D colorScale;
            uniform sampler2D floatArray;
            uniform int numColors;
            uniform float minValue;
            uniform float maxValue;
            uniform float transparency;
            uniform bool forceOpacity;
            uniform bool readValuesFromFloatArray;
            uniform bool circularMapping;
            // main function
            void main()
            {
                float value;
                if (circularMapping)
                { // restore float value from passed vector
                    if (length(valueVec) < 0.5)
                    { // vector too small - underflow
                        value = minValue;
                    }
                    else
                    {
                        value = clamp(((atan(valueVec.y, valueVec.x) / M_PI + 1.0) / 2.0), 0.0001, 0.9999) * (maxValue - minValue) + minValue;
                    }
                }
                else
                { // read float value from passed varying
                    value = valueVar;
                }
                if (readValuesFromFloatArray)
                { // read values from float array instead of using the ones passed as attributes
                    value = texture2D(floatArray, texcoord).r;
                }
                // normalize incoming value
                value = (value - minValue) / (maxValue - minValue);
                // compute and apply value offset and scale
                if (numColors > 0)
                { // possible division by zero ahead
                    float offset = 1.0 / float(numColors);
                    float scale = float(numColors - 2) / float(numColors);
                    value = (value * scale) + offset;
                }
                // map color to color scale
                vec4 mappedColor = texture1D(colorScale, value);
                if (forceOpacity)
                { // force opacity if needed
                    mappedColor.a = 1.0;
                }
                // apply transparency and write mapped color
                mappedColor.a = mappedColor.a * (1.0 - transparency);
                gl_FragColor = mappedColor;
            }
            "
            )
            );
        }

        #endregion

        #region Public properties

        /// <summary>
        /// Color-scale lookup texture, whose width is sent to the shader as numColors. Setting null
        /// only releases the held reference. A redraw is requested only if the float texture is
        /// also set and the range is ready.
        /// </summary>
        public CountedRef<ManagedTexture> ColorScaleTexture
        {
            get { return _colorScaleTexture; }

            set
            {
                RemoveColorScaleTextureIfAny();
                if (value != null)
                {
                    _colorScaleTexture = value.Copy();
                }
                if (FloatArrayTexture != null && _rangeReady)
                {
                    AutoRefreshWindow();
                }
            }
        }

        /// <summary>
        /// Falls back to 0 when no color scale is assigned, and that 0 is what the sampler is given
        /// in DoRender.
        /// </summary>
        private uint ColorScaleTextureId
        {
            get { return ColorScaleTexture == null ? 0 : ColorScaleTexture.Value.Identifier; }
        }

        /// <summary>
        /// A width of 0 makes numColors 0, so the shader skips the offset and scale step.
        /// </summary>
        private int ColorScaleTextureWidth
        {
            get { return ColorScaleTexture == null ? 0 : ColorScaleTexture.Value.Width; }
        }

        /// <summary>
        /// Texture whose red channel holds the values to be colored; DoRender always tells the
        /// shader to read from it. Replacing it follows the same dispose-then-copy rule as
        /// ColorScaleTexture.
        /// </summary>
        public CountedRef<ManagedTexture> FloatArrayTexture
        {
            get { return _floatArrayTexture; }

            set
            {
                RemoveFloatArrayTextureIfAny();
                if (value != null)
                {
                    _floatArrayTexture = value.Copy();
                }
                if (ColorScaleTexture != null && _rangeReady)
                {
                    AutoRefreshWindow();
                }
            }
        }

        /// <summary>
        /// Falls back to 0 when no float texture is assigned.
        /// </summary>
        private uint FloatArrayTextureId
        {
            get { return FloatArrayTexture == null ? 0 : FloatArrayTexture.Value.Identifier; }
        }

        private int FloatArrayTextureWidth
        {
            get { return FloatArrayTexture == null ? 0 : FloatArrayTexture.Value.Width; }
        }

        /// <summary>
        /// Together with FloatArrayTextureWidth, this sizes the drawn quad. Both are 0 without a
        /// texture, which makes the quad empty.
        /// </summary>
        private int FloatArrayTextureHeight
        {
            get { return FloatArrayTexture == null ? 0 : FloatArrayTexture.Value.Height; }
        }

        #endregion

        #region Public methods

        /// <summary>
        /// Widens the range by 0.0001 on each side before uploading it. SetRange(0, 10) uploads
        /// -0.0001 and 10.0001, so 0 normalizes to about 0.00001 instead of exactly 0, and
        /// SetRange(5, 5) still gives the shader a non-zero span. The uniforms are set on the
        /// render-context thread, while _rangeReady is set at once on the calling thread.
        /// </summary>
        public void SetRange(float minValue, float maxValue)
        {
            UserInteractive.RunOnRCThread(() =>
            {
                _shader.SetUniformFloat("minValue", minValue - 0.0001f);
                _shader.SetUniformFloat("maxValue", maxValue + 0.0001f);
            }
            );
            _rangeReady = true;
            if (ColorScaleTexture != null && FloatArrayTexture != null && _rangeReady)
            {
                AutoRefreshWindow();
            }
        }

        #endregion

        #region Private fields

        /// <summary>
        /// Owned shader, compiled in the constructor and disposed through RunOnRCThread in Destroy.
        /// </summary>
        private readonly ManagedShader _shader = new ManagedShader();
        private CountedRef<ManagedTexture> _colorScaleTexture;
        private CountedRef<ManagedTexture> _floatArrayTexture;
        /// <summary>
        /// Set by the first SetRange call and never cleared in this class; it gates the refreshes
        /// in both texture setters.
        /// </summary>
        private bool _rangeReady;

        #endregion

        #region Private methods

        /// <summary>
        /// Disposes the held reference and nulls the field, so calling this again does nothing.
        /// </summary>
        private void RemoveColorScaleTextureIfAny()
        {
            if (_colorScaleTexture != null)
            {
                _colorScaleTexture.Dispose();
                _colorScaleTexture = null;
            }
        }

        private void RemoveFloatArrayTextureIfAny()
        {
            if (_floatArrayTexture != null)
            {
                _floatArrayTexture.Dispose();
                _floatArrayTexture = null;
            }
        }

        #endregion

        #region Override methods

        /// <summary>
        /// The float array is bound to texture unit 0 and the color scale to unit 1. forceOpacity
        /// is off, so the color scale's own alpha is kept and then scaled by (1 - Transparency).
        /// The quad starts at (-0.5, -0.5) and has the float texture's size in canvas units.
        /// </summary>
        protected override void DoRender()
        {
            _shader.ActivateShader();
            _shader.SetUniformBool("forceOpacity", false);
            _shader.SetUniformBool("readValuesFromFloatArray", true);
            _shader.SetUniformInt("numColors", ColorScaleTextureWidth);
            _shader.SetUniformFloat("transparency", Transparency);
            _shader.SetUniformSampler2D("floatArray", FloatArrayTextureId, 0);
            _shader.SetUniformSampler1D("colorScale", ColorScaleTextureId, 1);
            RenderService.RenderTexturedQuad(new PointF(-0.5f, -0.5f), new SizeF(FloatArrayTextureWidth, FloatArrayTextureHeight));
            _shader.DeactivateShader();
        }

        /// <summary>
        /// Textures are released on the current thread, while the shader's disposal is queued to
        /// the render-context thread where it was compiled.
        /// </summary>
        protected override void Destroy()
        {
            RemoveColorScaleTextureIfAny();
            RemoveFloatArrayTextureIfAny();
            UserInteractive.RunOnRCThread(() => _shader.Dispose());
        }

        #endregion
    }

    /// <summary>
    /// Draws one texture as a quad at TopLeft. It relies on the _shader inherited from
    /// ImageOverlayBase, whose "image" sampler it sets.
    /// </summary>
    public class ImageOverlay : ImageOverlayBase
    {
        #region Public methods and constructors

        public ImageOverlay(IUserInteractive userInteraction, bool autoRefresh)
            : base(userInteraction, autoRefresh)
        {
        }

        #endregion

        #region Public properties

        /// <summary>
        /// The overlay counts as active exactly while an image texture is held.
        /// </summary>
        public override bool Active
        {
            get { return ImageTexture != null; }
        }

        /// <summary>
        /// Setting a texture sizes the overlay to one less than the texture, so a 512×256 texture
        /// gives 511×255. Null resets the size to 0×0. A redraw is requested in either case.
        /// </summary>
        public CountedRef<ManagedTexture> ImageTexture
        {
            get { return _imageTexture; }

            set
            {
                RemoveImageTextureIfAny();
                if (value != null)
                {
                    _imageTexture = value.Copy();
                    OverlaySize = new System.Drawing.Size(ImageTextureWidth - 1, ImageTextureHeight - 1);
                }
                else
                {
                    OverlaySize = new System.Drawing.Size(0, 0);
                }
                AutoRefreshWindow();
            }
        }

        /// <summary>
        /// Falls back to 0 when no image is set.
        /// </summary>
        private uint ImageTextureId
        {
            get { return ImageTexture == null ? 0 : ImageTexture.Value.Identifier; }
        }

        private int ImageTextureWidth
        {
            get { return ImageTexture == null ? 0 : ImageTexture.Value.Width; }
        }

        private int ImageTextureHeight
        {
            get { return ImageTexture == null ? 0 : ImageTexture.Value.Height; }
        }

        #endregion

        #region Private fields

        private CountedRef<ManagedTexture> _imageTexture;

        #endregion

        #region Private methods

        private void RemoveImageTextureIfAny()
        {
            if (_imageTexture != null)
            {
                _imageTexture.Dispose();
                _imageTexture = null;
            }
        }

        #endregion

        #region Override methods

        /// <summary>
        /// Binds the image to texture unit 0 and draws it at TopLeft shifted by -0.5 on both axes,
        /// at the texture's full size.
        /// </summary>
        protected override void RenderImage()
        {
            _shader.SetUniformSampler2D("image", ImageTextureId, 0);
            RenderService.RenderTexturedQuad(new PointF(TopLeft.X - 0.5f, TopLeft.Y - 0.5f), new SizeF(ImageTextureWidth, ImageTextureHeight));
        }

        /// <summary>
        /// Releases this class's texture reference before letting the base class clean up its own
        /// resources.
        /// </summary>
        protected override void Destroy()
        {
            RemoveImageTextureIfAny();
            base.Destroy();
        }

        #endregion
    }

    /// <summary>
    /// Event data for dragging a dividing marker. Button and coordinates come from the given mouse
    /// event, which LinesOverlay has already passed through TransformOutgoingMouseCoords. LineId is
    /// an index into LinesOverlay.Lines, and MarkerId is an index into that line's DividingMarkers.
    /// </summary>
    public class DividingMarkerChangedEventArgs : CanvasMouseEventArgs
    {
        #region Public properties

        public int LineId { get; private set; }

        public int MarkerId { get; private set; }

        public PointF MarkerPosition { get; private set; }

        #endregion

        #region Public methods and constructors

        public DividingMarkerChangedEventArgs(CanvasMouseEventArgs cmea, int lineId, int markerId, PointF markerPosition)
            : base(cmea.Button, cmea.X, cmea.Y)
        {
            LineId = lineId;
            MarkerId = markerId;
            MarkerPosition = markerPosition;
        }

        #endregion
    }

    /// <summary>
    /// Snapshot of every marker position on one line after a drag, raised once per affected line.
    /// DraggedRelativePosition is 0 when the start marker was dragged and 1 for the end marker. It
    /// is -1 for a middle or width marker, and it is the projected relative position of the cursor
    /// when the whole line was dragged.
    /// </summary>
    public class LineChangedEventArgs : CanvasMouseEventArgs
    {
        #region Public properties

        public int LineId { get; private set; }

        public PointF StartMarkerPosition { get; private set; }

        public PointF EndMarkerPosition { get; private set; }

        public PointF FirstWidthMarkerPosition { get; private set; }

        public PointF SecondWidthMarkerPosition { get; private set; }

        /// <summary>
        /// Built with ToArray in OnMarkerMoved, so it is a separate array of positions taken at the
        /// moment the event is raised.
        /// </summary>
        public PointF[] DividingMarkerPositions { get; private set; }

        public float DraggedRelativePosition { get; private set; }

        #endregion

        #region Public methods and constructors

        public LineChangedEventArgs(CanvasMouseEventArgs cmea, int lineId, PointF startMarkerPosition, PointF endMarkerPosition, PointF firstWidthMarkerPosition, PointF secondWidthMarkerPosition, PointF[] dividingMarkerPositions, float draggedRelativePosition)
            : base(cmea.Button, cmea.X, cmea.Y)
        {
            LineId = lineId;
            StartMarkerPosition = startMarkerPosition;
            EndMarkerPosition = endMarkerPosition;
            FirstWidthMarkerPosition = firstWidthMarkerPosition;
            SecondWidthMarkerPosition = secondWidthMarkerPosition;
            DividingMarkerPositions = dividingMarkerPositions;
            DraggedRelativePosition = draggedRelativePosition;
        }

        #endregion
    }

    /// <summary>
    /// Raised when a line or one of its markers is clicked. LineId is the index of that line in
    /// LinesOverlay.Lines.
    /// </summary>
    public class LineSelectedEventArgs : CanvasMouseEventArgs
    {
        #region Public properties

        public int LineId { get; private set; }

        #endregion

        #region Public methods and constructors

        public LineSelectedEventArgs(CanvasMouseEventArgs cmea, int lineId)
            : base(cmea.Button, cmea.X, cmea.Y)
        {
            LineId = lineId;
        }

        #endregion
    }

    /// <summary>
    /// Edits marker lines with the mouse. Mouse down picks a component through GetHitComponentIfAny
    /// and takes both interaction locks. Mouse move drags the component, which updates the
    /// dependent markers and raises MarkerMoved or DividingMarkerMoved. Mouse up releases the grab.
    /// Line ids in events are positions in Lines, so reordering the list changes the ids.
    /// </summary>
    public sealed class LinesOverlay : GLSceneOverlayBase
    {
        #region Public properties

        /// <summary>
        /// Returns the internal list itself, so callers add and remove lines directly, and those
        /// changes take effect at the next render or hit test.
        /// </summary>
        public IList<MarkerLine> Lines { get { return _lines; } }

        /// <summary>
        /// When true, which is the default, dragging a width marker only changes its distance along
        /// the current width direction. When false, the drag also rotates the width line toward the
        /// cursor.
        /// </summary>
        public bool LockWidthRotation { get; set; }

        #endregion

        #region Public methods and constructors

        public LinesOverlay(IUserInteractive userInteraction, bool autoRefresh)
            : base(userInteraction, autoRefresh)
        {
            LockWidthRotation = true;
        }

        #endregion

        #region Private fields

        /// <summary>
        /// Drawn in list order and hit-tested in reverse, so later lines are on top both visually
        /// and for picking.
        /// </summary>
        private readonly List<MarkerLine> _lines = new List<MarkerLine>();
        /// <summary>
        /// Component grabbed on mouse down; while it is non-null, moves drag it instead of
        /// hit-testing. It is cleared on mouse up.
        /// </summary>
        private GLComponentBase _hitComponent;
        /// <summary>
        /// Previous cursor position during a whole-line drag; each move applies only the delta
        /// since this point.
        /// </summary>
        private PointF _lastPoint;

        // helper members
        private bool _isMiddle, _isOnSide, _isDividing;

        #endregion

        #region Private

        /// <summary>
        /// A single marker can be shared, for example as the end of one line and the start of
        /// another, so every line that refers to it in any role is returned. Markers are compared
        /// with ==.
        /// </summary>
        private MarkerLine[] GetAssociatedLines(MarkerComponent marker)
        {
            return
                _lines.Where(
                    item => item.StartMarker == marker || item.EndMarker == marker ||
                            item.MiddleMarker.MainMarker == marker || item.MiddleMarker.FirstWidthMarker == marker || item.MiddleMarker.SecondWidthMarker == marker ||
                            item.DividingMarkers.Any(divMarker => divMarker == marker)).ToArray();
        }

        /// <summary>
        /// Checks lines from last to first and returns the first hit. Within a line the order is:
        /// width markers and the middle marker (only when width tracking is on, and the middle
        /// marker only when enabled), then the end marker, start marker, dividing markers (only
        /// when editable), and finally the line body. Each hit sets the three flags to match. A
        /// miss returns null and leaves the flags as they were.
        /// </summary>
        private GLComponentBase GetHitComponentIfAny(PointF location)
        {
            foreach (var item in _lines.Reverse<MarkerLine>())
            {
                if (item.IsEnabled)
                {
                    // Width markers are tested first, so they win over a middle marker lying
                    // underneath them.
                    if (item.IsWidthTrackingEnabled)
                    {
                        if (item.MiddleMarker.FirstWidthMarker.HitTest(location))
                        {
                            // widthMarkers
                            _isMiddle = false;
                            _isOnSide = true;
                            _isDividing = false;
                            return item.MiddleMarker.FirstWidthMarker;
                        }
                        if (item.MiddleMarker.SecondWidthMarker.HitTest(location))
                        {
                            // widthMarkers
                            _isMiddle = false;
                            _isOnSide = true;
                            _isDividing = false;
                            return item.MiddleMarker.SecondWidthMarker;
                        }
                        if (item.MiddleMarker.MainMarker.IsEnabled && item.MiddleMarker.MainMarker.HitTest(location))
                        {
                            // middleMarker
                            _isMiddle = true;
                            _isOnSide = false;
                            _isDividing = false;
                            return item.MiddleMarker.MainMarker;
                        }
                    }
                    if (item.EndMarker.HitTest(location))
                    {
                        // end marker
                        _isMiddle = false;
                        _isOnSide = false;
                        _isDividing = false;
                        return item.EndMarker;
                    }
                    if (item.StartMarker.HitTest(location))
                    {
                        // start marker
                        _isMiddle = false;
                        _isOnSide = false;
                        _isDividing = false;
                        return item.StartMarker;
                    }
                    if (item.EditDividingMarkers)
                    {
                        foreach (var divMarker in item.DividingMarkers)
                        {
                            if (divMarker.HitTest(location))
                            {
                                // divMarkers
                                _isMiddle = false;
                                _isOnSide = false;
                                _isDividing = true;
                                return divMarker;
                            }
                        }
                    }
                    if (item.HitTest(location))
                    {
                        // line
                        _isMiddle = false;
                        _isOnSide = false;
                        _isDividing = false;
                        return item;
                    }
                }
            }
            return null;
        }

        #endregion

        #region Public events

        /// <summary>
        /// Raised for each line affected by a start, end, middle or width marker drag, or by a
        /// whole-line drag.
        /// </summary>
        public event EventHandler<LineChangedEventArgs> MarkerMoved;

        /// <summary>
        /// lineId must be a valid index into _lines, because the line is fetched from the list to
        /// build the snapshot. Nothing is built when there are no subscribers.
        /// </summary>
        private void OnMarkerMoved(CanvasMouseEventArgs cmea, int lineId, float draggedRelativePosition)
        {
            if (MarkerMoved != null)
            {
                var line = _lines[lineId];
                MarkerMoved(this, new LineChangedEventArgs(TransformOutgoingMouseCoords(cmea), lineId, line.StartMarker.Position, line.EndMarker.Position,
                                                           line.MiddleMarker.FirstWidthMarker.Position, line.MiddleMarker.SecondWidthMarker.Position,
                                                           line.DividingMarkers.Select(item => item.Position).ToArray(), draggedRelativePosition));
            }
        }

        public event EventHandler<DividingMarkerChangedEventArgs> DividingMarkerMoved;

        /// <summary>
        /// divMarkerId is the marker's index in the line's DividingMarkers, as computed in
        /// OnMouseMove.
        /// </summary>
        private void OnDividingMarkerMoved(CanvasMouseEventArgs cmea, int lineId, int divMarkerId)
        {
            if (DividingMarkerMoved != null)
            {
                var line = _lines[lineId];
                var marker = line.DividingMarkers[divMarkerId];
                DividingMarkerMoved(this, new DividingMarkerChangedEventArgs(TransformOutgoingMouseCoords(cmea), lineId, divMarkerId, marker.Position));
            }
        }

        public event EventHandler<LineSelectedEventArgs> LineSelected;

        /// <summary>
        /// Coordinates are converted with TransformOutgoingMouseCoords, the same as for the other
        /// events.
        /// </summary>
        private void OnLineSelected(CanvasMouseEventArgs cmea, int lineId)
        {
            if (LineSelected != null)
            {
                LineSelected(this, new LineSelectedEventArgs(TransformOutgoingMouseCoords(cmea), lineId));
            }
        }

        #endregion

        #region Overrides

        #region Drawing

        /// <summary>
        /// Disabled lines are neither drawn nor hit-tested.
        /// </summary>
        protected override void DoRender()
        {
            foreach (var item in _lines)
            {
                if (item.IsEnabled)
                {
                    item.Render(UserInteractive.RenderingSettings, RenderService);
                }
            }
        }

        #endregion

        #region Interaction

        /// <summary>
        /// Ignored while any overlay holds the movement lock, this one included, and for buttons
        /// other than left. On a hit, both locks are taken so other overlays leave the drag and
        /// click alone. A grabbed marker is redrawn at once so its grabbed state shows.
        /// </summary>
        protected override void OnMouseDown(object sender, CanvasMouseEventArgs e)
        {
            if (UserInteractive.MovementLock != null)
                return;
            if (e.Button != MouseButtons.Left)
                return;
            if (_hitComponent == null)
            {
                var hit = GetHitComponentIfAny(e.Location);
                if (hit != null)
                {
                    _hitComponent = hit;
                    _lastPoint = e.Location;
                    UserInteractive.MovementLock = this;
                    UserInteractive.SelectionLock = this;
                    var marker = _hitComponent as MarkerComponent;
                    if (marker != null)
                    {
                        marker.Grabbed = true;
                        UserInteractive.RefreshWindow();
                    }
                }
            }
        }

        /// <summary>
        /// With nothing grabbed, this only sets a hover cursor: SizeAll over a line body and Hand
        /// over a marker. It returns early only when a different overlay holds the movement lock.
        /// </summary>
        protected override void OnMouseMove(object sender, CanvasMouseEventArgs e)
        {
            if (UserInteractive.MovementLock != null && UserInteractive.MovementLock != this)
                return;
            var hit = _hitComponent ?? GetHitComponentIfAny(e.Location);
            if (hit != null)
            {
                if (hit is MarkerLine)
                    SetCursor(Cursors.SizeAll);
                else
                    SetCursor(Cursors.Hand);
            }
            if (_hitComponent != null)
            {
                // Exact marker classes are tested here; a MarkerLine hit is handled in the else-if
                // branch below.
                if (_hitComponent is NamedMarker || _hitComponent is SimpleMarker)
                {
                    // move marker and adjust dependencies
                    var marker = (MarkerComponent)_hitComponent;
                    // check which lines use the marker
                    var lines = GetAssociatedLines(marker);
                    if (lines.Length > 0)
                    {
                        // The dividing marker is placed at the raw cursor location on the first
                        // line that uses it, without projection onto the line. Dividing drags skip
                        // the width-marker update and MarkerMoved further down.
                        if (_isDividing)
                        {
                            // move the dividing marker
                            var ml = lines.First();
                            marker.Position = e.Location;
                            OnDividingMarkerMoved(e, _lines.IndexOf(ml), ml.DividingMarkers.ToList().IndexOf((NamedMarker)marker));
                        }
                        else if (_isOnSide)
                        {
                            // modify width
                            var ml = lines.First();
                            // Offset from the middle marker to the cursor.
                            var projected = new Vector(e.X - ml.MiddleMarker.Position.X, e.Y - ml.MiddleMarker.Position.Y);
                            if (LockWidthRotation)
                            {
                                var widthDirection = ml.MiddleMarker.WidthLineDirection;
                                if (Math.Abs(widthDirection.X) > double.Epsilon || Math.Abs(widthDirection.Y) > double.Epsilon)
                                    widthDirection.Normalize();
                                // Vector * Vector is the dot product here. After normalizing,
                                // dir·dir is 1, so factor is the signed distance along the width
                                // direction. With direction (1,0) and offset (3,4), factor is 3:
                                // the first marker gets distance 3, while the second gets max(-3,
                                // 0) = 0. The clamp stops either marker from crossing the middle.
                                var factor = projected * widthDirection / (widthDirection * widthDirection);
                                // no degeneration
                                if (_hitComponent == ml.MiddleMarker.FirstWidthMarker)
                                    ml.MiddleMarker.FirstWidthMarkerDistance = (float)Math.Max(factor, 0);
                                else
                                    ml.MiddleMarker.SecondWidthMarkerDistance = (float)Math.Max(-factor, 0);
                            }
                            else
                            {
                                // Distance is taken before normalizing, because normalizing would
                                // shrink the vector to length 1.
                                var distance = (float)projected.Length;
                                if (Math.Abs(projected.X) > double.Epsilon || Math.Abs(projected.Y) > double.Epsilon)
                                    projected.Normalize();
                                var widthDirection = CanvasUtils.ComputeOrientedAngle(ml.MiddleMarker.ReferenceVector, projected);
                                if (_hitComponent == ml.MiddleMarker.FirstWidthMarker)
                                    ml.MiddleMarker.FirstWidthMarkerDistance = distance;
                                else
                                {
                                    ml.MiddleMarker.SecondWidthMarkerDistance = distance;
                                    // The second marker lies opposite the first, so its angle is
                                    // turned by half a turn toward the other side. For example,
                                    // 0.5 becomes 0.5 - π ≈ -2.64, and -1 becomes -1 + π ≈ 2.14.
                                    widthDirection += widthDirection >= 0 ? -(float)Math.PI : (float)Math.PI;
                                }
                                ml.MiddleMarker.WidthLineAngle = widthDirection;
                            }
                        }
                        else if (_isMiddle)
                        {
                            // move the middle marker
                            var ml = lines.First();
                            // The middle marker stays on the line: the cursor is projected onto it
                            // and stored as a relative position.
                            ml.MiddleMarkerRelPos = ml.GetProjectedRelativePosition(e.Location);
                        }
                        else
                        {
                            // prevent two anchors ending up at the same position
                            foreach (var item in lines)
                            {
                                // Exact float equality against the other start and end markers. On
                                // a match, the whole move is dropped, including the events and the
                                // refresh.
                                if (((item.StartMarker != marker) && (item.StartMarker.Position == e.Location)) ||
                                    ((item.EndMarker != marker) && (item.EndMarker.Position == e.Location)))
                                    return;
                            }
                            // move the end/start marker
                            marker.Position = e.Location;
                        }

                        // Runs once per associated line, so dragging a shared start or end marker
                        // raises MarkerMoved for each line that uses it.
                        if (!_isDividing)
                        {
                            // fix projection of dividing markers
                            foreach (var ln in lines)
                            {
                                // -1 signals a middle or width drag. Otherwise 0 means the start
                                // marker was dragged and 1 means the end marker was.
                                var pos = -1f;
                                if (!_isOnSide && !_isMiddle)
                                    pos = ln.StartMarker == marker ? 0 : 1;
                                ln.RepositionWidthMarkers();
                                OnMarkerMoved(e, _lines.IndexOf(ln), pos);
                            }
                        }
                    }
                }
                else if (_hitComponent is MarkerLine)
                {
                    // move both markers and dependencies
                    var inventedItem = (MarkerLine)_hitComponent;
                    // Despite its name, this is the x delta from the last point to the cursor,
                    // subtracted so markers follow the cursor. From (10,10) to (12,15) the deltas
                    // are -2 and -5, and every marker moves by (+2,+5).
                    var projected = _lastPoint.X - e.X;
                    var projectedY = _lastPoint.Y - e.Y;
                    inventedItem.StartMarker.Position = new PointF(inventedItem.StartMarker.Position.X - projected,
                                                                   inventedItem.StartMarker.Position.Y - projectedY);
                    inventedItem.EndMarker.Position = new PointF(inventedItem.EndMarker.Position.X - projected,
                                                                 inventedItem.EndMarker.Position.Y - projectedY);
                    foreach (var divMarker in inventedItem.DividingMarkers)
                        divMarker.Position = new PointF(divMarker.Position.X - projected,
                                                        divMarker.Position.Y - projectedY);
                    _lastPoint = e.Location;
                    // Only the start, end and dividing markers are shifted directly; the width
                    // markers are then rebuilt from the moved line.
                    inventedItem.RepositionWidthMarkers();
                    OnMarkerMoved(e, _lines.IndexOf(inventedItem), inventedItem.GetProjectedRelativePosition(e.Location));
                }
                // Any active drag ends with a refresh request, and the marker branches reach this
                // line only when at least one associated line was found.
                AutoRefreshWindow();
            }
        }

        /// <summary>
        /// The selection lock is released only if this overlay holds it. The movement lock is
        /// cleared whenever something was grabbed, which is the case in which OnMouseDown took it.
        /// </summary>
        protected override void OnMouseUp(object sender, CanvasMouseEventArgs e)
        {
            if (UserInteractive.SelectionLock == this)
                UserInteractive.SelectionLock = null;
            if (_hitComponent != null)
            {
                UserInteractive.MovementLock = null;

                var marker = _hitComponent as MarkerComponent;
                if (marker != null)
                {
                    marker.Grabbed = false;
                    UserInteractive.RefreshWindow();
                }

                _hitComponent = null;
            }
        }

        /// <summary>
        /// Skipped while another overlay holds the selection lock. Unlike OnMouseMove, this uses
        /// exact GetType comparisons, so only NamedMarker, SimpleMarker and MarkerLine instances
        /// themselves lead to a selection. Clicking a marker selects the first line that uses it.
        /// The selection lock taken here is not released in this method.
        /// </summary>
        protected override void OnMouseClick(object sender, CanvasMouseEventArgs e)
        {
            if (UserInteractive.SelectionLock != null && UserInteractive.SelectionLock != this)
                return;

            var hit = _hitComponent ?? GetHitComponentIfAny(e.Location);
            if (hit != null)
            {
                UserInteractive.SelectionLock = this;
                if (hit.GetType() == typeof(NamedMarker) || hit.GetType() == typeof(SimpleMarker))
                {
                    var lines = GetAssociatedLines((MarkerComponent)hit);
                    if (lines.Length > 0)
                    {
                        var line = lines.First();
                        OnLineSelected(e, _lines.IndexOf(line));
                    }
                }
                else if (hit.GetType() == typeof(MarkerLine))
                {
                    OnLineSelected(e, _lines.IndexOf((MarkerLine)hit));
                }
            }
        }

        #endregion

        /// <summary>
        /// Lines and markers are owned by whoever fills Lines; this overlay creates no textures or
        /// shaders of its own to release.
        /// </summary>
        protected override void Destroy() { }

        #endregion
    }

    /// <summary>
    /// Carries the index of a polygon together with the button and coordinates copied from the
    /// source mouse event.
    /// </summary>
    public class PolygonChangedOrSelectedEventArgs : CanvasMouseEventArgs
    {
        #region Public properties

        public int PolygonId { get; private set; }

        #endregion

        #region Public methods and constructors

        public PolygonChangedOrSelectedEventArgs(CanvasMouseEventArgs cmea, int polygonId)
            : base(cmea.Button, cmea.X, cmea.Y)
        {
            PolygonId = polygonId;
        }

        #endregion
    }
}
