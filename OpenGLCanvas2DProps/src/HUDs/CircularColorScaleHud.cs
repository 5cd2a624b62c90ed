using System;
using System.Drawing;
using System.Windows.Forms;
using OpenGLCanvas2DLib;
using OpenGLCanvasBase;

namespace OpenGLCanvas2DProps.HUDs
{
    /// <summary>
    /// Round colour-scale legend drawn by a shader, with quarter labels, titles, and a drag that
    /// snaps to the canvas edges.
    /// </summary>
    public class CircularColorScaleHud : ColorScaleHudBase
    {
        #region Construction

        public const float DefaultRelativeSize = 0.25f;
        public const AnchorStyles DefaultAnchor = AnchorStyles.Top | AnchorStyles.Right;

        private PointF _lastPoint;

        public CircularColorScaleHud(IUserInteractive userInteraction, bool autoRefresh)
            : base(userInteraction, autoRefresh)
        {
            // create the associated shader
            UserInteractive.RunOnRCThread(() => _shader.RecompileShader(@"#version 110
            // varying variables
            varying vec2 texcoord;
            // main function
            void main()
            {
                texcoord = gl_MultiTexCoord0.st;
                gl_Position = ftransform();
            }
            ",
            @"#version 110
            #define M_PI 3.1415926535897932384626433832795
            // varying variables
            varying vec2 texcoord;
            // uniform variables
            uniform sampler1D colorScale;
            uniform int numColors;
            uniform float relativeBgrSize;
            uniform float transparency;
            // main function
            void main()
            {
                // compute distance of the pixel from center of scale and its associated direction vector
                vec2 directionVec = texcoord - 0.5;
                float distanceFromCenter = length(directionVec);
                // determine color of the pixel according to these values
                vec4 color;
                if (distanceFromCenter < (0.5 - relativeBgrSize) / 2.0)
                { // pixel is part of the color scale - underflow color
                    color = texture1D(colorScale, 0.0);
                    color.a = 1.0;
                }
                else if (distanceFromCenter < (0.5 - relativeBgrSize))
                { // pixel is part of the color scale - normal color
                    // convert direction vector to a normalized float value
                    float value = clamp(((atan(-directionVec.y, directionVec.x) / M_PI + 1.0) / 2.0), 0.0001, 0.9999);
                    if (numColors > 0)
                    { // apply value offset and scale to fit the value onto a 1D color scale
                        float offset = 1.0 / float(numColors);
                        float scale = float(numColors - 2) / float(numColors);
                        value = (value * scale) + offset;
                    }
                    // retrieve color from 1D texture and force its opacity
                    color = texture1D(colorScale, value);
                    color.a = 1.0;
                }
                else if (distanceFromCenter < 0.5)
                { // pixel is part of the background
                    color = vec4(0.0, 0.0, 0.0, 0.5);
                }
                else
                { // pixel is not a part of the color scale
                    discard;
                }
                // apply transparency and write resulting color
                color.a = color.a * (1.0 - transparency);
                gl_FragColor = color;
            }
            "));
            // Set after the base constructor so these defaults replace the anchor the base leaves
            // unset.
            RelativeSize = DefaultRelativeSize;
            Anchor = DefaultAnchor;
        }

        #endregion

        #region Properties

        public float RelativeSize { get; set; }

        /// <summary>
        /// The dark ring is as wide as the text "PI", so the widest label always fits inside it.
        /// </summary>
        public float BackgroundSize => RenderService.GetTextSize(FontType, "PI").Width;

        public bool LabelsAsPi { get; set; }

        public string LabelMaxStr => LabelsAsPi ? "PI" : "1";

        #endregion

        #region Protected methods

        protected override SizeF AbsoluteSize
        {
            get
            { // make sure the resulting color scale indicator occupies the user-specified fraction of the smallest canvas dimension
                // Uses the smaller canvas side so the circle always fits; e.g. 800x600 at 0.25
                // gives 150.
                float length = Math.Min(UserInteractive.CanvasSize.Width, UserInteractive.CanvasSize.Height)*RelativeSize;
                return new SizeF(length, length);
            }
        }

        #endregion

        #region Private methods

        private void RenderScale()
        {
            // compute scale sizing and position
            float backgroundSize = BackgroundSize;
            float length = AbsoluteSize.Width;
            float scaleQuadLength = length;
            float scaleQuadOffset = scaleQuadLength / 2.0f;
            // render background scale quad
            _shader.ActivateShader();
            // The shader reserves the first and last texels for out-of-range colours, so it needs
            // the full texture width to map values between them.
            _shader.SetUniformInt("numColors", ColorScaleTextureWidth);
            _shader.SetUniformFloat("transparency", Transparency);
            _shader.SetUniformSampler1D("colorScale", ColorScaleTextureId, 1);
            // The ring thickness goes in as a fraction of the quad so the shader can compare it
            // with texture-space distances.
            _shader.SetUniformFloat("relativeBgrSize", backgroundSize / length);
            RenderService.RenderTexturedQuad(Position - new SizeF(scaleQuadOffset, scaleQuadOffset), new SizeF(scaleQuadLength, scaleQuadLength));
            _shader.DeactivateShader();
        }

        /// <summary>
        /// The labels sit inside the ring at the top, right, left and bottom, matching the angle
        /// mapping in the shader where the right is 0 and the left is the maximum.
        /// </summary>
        private void RenderLabels()
        {
            // compute distance of each label from scale center
            float dist = AbsoluteSize.Width/2.0f;
            float backgroundOffset = BackgroundSize/2.0f;
            // render individual color scale labels
            RenderService.RenderCenteredHudText(FontType, LabelMaxStr + "/2", new PointF(Position.X, Position.Y - dist + backgroundOffset), LabelColor, RenderService.GetTextSize(FontType, LabelMaxStr + "/2"));
            RenderService.RenderCenteredHudText(FontType, "0", new PointF(Position.X + dist - backgroundOffset, Position.Y), LabelColor, RenderService.GetTextSize(FontType, "0"));
            RenderService.RenderCenteredHudText(FontType, LabelMaxStr, new PointF(Position.X - dist + backgroundOffset, Position.Y), LabelColor, RenderService.GetTextSize(FontType, LabelMaxStr));
            RenderService.RenderCenteredHudText(FontType, "-" + LabelMaxStr + "/2", new PointF(Position.X, Position.Y + dist - backgroundOffset), LabelColor, RenderService.GetTextSize(FontType, "-" + LabelMaxStr + "/2"));
        }

        #endregion

        #region ISceneOverlay implementation

        protected override void DoRender()
        {
            // check if color scale is available and bail out if it isn't
            if (ColorScaleTexture == null)
                return;
            // sync up HUD indicator's size and position and render it
            UpdatePosition();
            // Position has to be updated before drawing, since the scale, labels and titles all
            // read it.
            RenderScale();
            RenderLabels();
            RenderTitles(true);
        }

        protected override void OnMouseDown(object sender, CanvasMouseEventArgs e)
        {
            // process the event only if it wasn't handled by anything else
            if (UserInteractive.MovementLock != null)
                return;

            // we are interested only in left button presses
            if (e.Button != MouseButtons.Left)
                return;

            // check if the mouse was pressed to start moving the color scale around the canvas
            if ((UserInteractive.MovementLock == null) && HitTest(e.Location))
            {
                _lastPoint = e.Location;
                UserInteractive.MovementLock = this;
            }
        }

        protected override void OnMouseMove(object sender, CanvasMouseEventArgs e)
        {
            // process the event only if it wasn't handled by anything else or the previous click isn't finished
            if (UserInteractive.MovementLock != null && UserInteractive.MovementLock != this)
                return;

            // detect whether we are hovering over the color scale, and set changed cursor if necessary
            if ((UserInteractive.MovementLock == this) || HitTest(e.Location))
                SetCursor(Cursors.Hand);

            // check if we are dragging the color scale around
            if (UserInteractive.MovementLock == this)
            {
                // move the color scale by the relative movement since the last mouse event
                PointF newLoc = ClampPointCoordsToWindow(e.Location, Offset);
                // A move without a change in position is ignored so the window isn't redrawn for
                // nothing.
                if (Math.Abs(_lastPoint.X - newLoc.X) < double.Epsilon && Math.Abs(_lastPoint.Y - newLoc.Y) < double.Epsilon)
                    return;
                // The drag is relative to the last point, so the legend keeps the offset where it
                // was grabbed.
                Position -= new SizeF(_lastPoint.X - newLoc.X, _lastPoint.Y - newLoc.Y);
                _lastPoint = newLoc;
                // After a move the legend snaps back within the Offset margin and the anchor is
                // worked out again from the edges it touches.
                OffsetPositionAndUpdateAnchorSettings();
                UserInteractive.RefreshWindow();
            }
        }

        protected override void OnMouseUp(object sender, CanvasMouseEventArgs e)
        {
            // check for the end of color scale dragging by the mouse
            if (UserInteractive.MovementLock == this)
                UserInteractive.MovementLock = null;
        }

        #endregion

        #region Hit testing

        /// <summary>
        /// Circular hit test: true inside or on the circle of half the absolute size.
        /// </summary>
        private bool HitTest(PointF location)
        {
            // compute distance from the center of the visualisation
            float radius = AbsoluteSize.Width/2.0f;
            float dist = (float) Math.Sqrt(Math.Pow(Position.X - location.X, 2.0) + Math.Pow(Position.Y - location.Y, 2.0));
            return radius >= dist;
        }

        #endregion
    }
}
