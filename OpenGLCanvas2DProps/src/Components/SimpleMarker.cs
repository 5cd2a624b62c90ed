using System.Drawing;
using OpenGLCanvasBase;
using OpenTK.Graphics.OpenGL;


namespace OpenGLCanvas2DProps.Components
{
    /// <summary>
    /// Implements a simple circular marker.
    /// </summary>
    public class SimpleMarker : MarkerComponent
    {
        #region Constants

        /// <summary>
        /// Represents the default color of the marker.
        /// </summary>
        public static readonly Color DefaultColor = Color.DarkRed;

        #endregion
        #region Construction

        /// <summary>
        /// Creates a new instance of the SimpleMarker class.
        /// </summary>
        public SimpleMarker()
            : this(new PointF(), DefaultColor)
        { }

        /// <summary>
        /// Creates a new instance of the SimpleMarker class.
        /// </summary>
        /// <param name="position">The position of the marker.</param>
        public SimpleMarker(PointF position)
            : this(position, DefaultColor)
        { }

        /// <summary>
        /// Creates a new instance of the SimpleMarker class.
        /// </summary>
        /// <param name="color">The marker color.</param>
        public SimpleMarker(Color color)
            : this(new PointF(), color)
        { }

        /// <summary>
        /// Creates a new instance of the SimpleMarker class.
        /// </summary>
        /// <param name="position">The position of the marker.</param>
        /// <param name="color">The marker color.</param>
        public SimpleMarker(PointF position, Color color)
        {
            // set properties
            Position = position;
            // Size is the base size in canvas units and ActualSize is derived from it together
            // with Zoom. The circle style uses Size directly, so it does not follow the zoom.
            Size = 5.0f;
            Zoom = 1.0f;
            GrabFactor = 1.0f;
            MarkerColor = color;
        }

        #endregion
        #region Properties

        /// <summary>
        /// Gets or sets the style the marker is rendered with.
        /// </summary>
        public SimpleMarkerStyle Style { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether the marker rendering ignores zoom factors.
        /// </summary>
        internal bool TransformInvariant { get; set; }

        #endregion
        #region Methods

        /// <summary>
        /// Gets called whenever the component is about to render itself.
        /// </summary>
        protected override void DoRender(GLRenderingSettings renderingSettings, OpenGLCanvas2DLib.GLRenderingService2D renderService, ManagedShader activeShader)
        {
            // adapt rendering according to zoom factor
            Zoom = (this.TransformInvariant ? 1.0f : renderingSettings.ZoomFactor);

            // rendering goes based on the template
            RenderTemplate(renderingSettings, renderService);
            // The layer is set after RenderTemplate, so the marker's own shapes land on the
            // SimpleMarker layer whatever layer the template left.
            renderService.SetCurrentLayer(OpenGLCanvas2DLib.LayerType.SimpleMarker);

            // basic rendering for marker
            if (this.Style == SimpleMarkerStyle.Square)
            { // square
                // When TransformInvariant is set, fixed unit axes and a zoom of 1 keep the square
                // upright and at a constant size, no matter how the canvas is rotated or zoomed.
                PointF xOrientation = (this.TransformInvariant ? new PointF(1.0f, 0.0f) : renderingSettings.XAxisOrientation);
                PointF yOrientation = (this.TransformInvariant ? new PointF(0.0f, 1.0f) : renderingSettings.YAxisOrientation);
                renderService.RenderGradientOrthoQuad(Position, xOrientation, yOrientation, ActualSize, MarkerColor);
                renderService.RenderDuoColorOrthoQuadOutline(Position, xOrientation, yOrientation, BackgroundColor, BackgroundInvertedColor, ActualSize, Zoom);
            }
            else if (this.Style == SimpleMarkerStyle.Circle)
            { // circle
                // The background circle is 2 units wider and is drawn first, so a ring of
                // background colour shows around the marker colour. For Size 5 the two circles are
                // 7 and 5.
                renderService.RenderCircles(new PointF[] { Position }, BackgroundColor, this.Size + 2.0f);
                renderService.RenderCircles(new PointF[] { Position }, MarkerColor, this.Size);
            }
        }
        #endregion
    }
}
