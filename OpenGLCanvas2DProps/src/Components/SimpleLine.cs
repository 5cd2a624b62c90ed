using OpenGLCanvas2DLib;
using OpenGLCanvasBase;
using System.Drawing;

namespace OpenGLCanvas2DProps.Components
{
    public class SimpleLine : GLComponentBase
    {
        #region Fields

        public static readonly float DefaultLineWidth = 2.0f;

        public static readonly Color DefaultLineColor = Color.LimeGreen;

        public static readonly Color DefaultTextColor = Color.Gold;

        /// <summary>
        /// One font shared by every line, used both to measure and to draw the label.
        /// </summary>
        public static readonly Font FontType = new Font("Verdana", 12f, FontStyle.Bold);

        #endregion

        #region Constructor

        /// <summary>
        /// Each default line gets its own pair of markers.
        /// </summary>
        public SimpleLine()
            : this(new SimpleMarker(), new SimpleMarker())
        {
        }

        /// <summary>
        /// Markers are kept by reference, so moving either marker moves this line end.
        /// </summary>
        public SimpleLine(SimpleMarker startMarker, SimpleMarker endMarker)
        {
            IsEnabled = true;
            StartMarker = startMarker;
            EndMarker = endMarker;
            LineWidth = DefaultLineWidth;
            LineColor = DefaultLineColor;
            TextColor = DefaultTextColor;
        }

        #endregion

        #region Public Properties

        public bool IsEnabled { get; set; }

        public bool HideEndpoints { get; set; }

        /// <summary>
        /// The start marker
        /// </summary>
        public SimpleMarker StartMarker { get; private set; }

        /// <summary>
        /// The end marker
        /// </summary>
        public SimpleMarker EndMarker { get; private set; }

        /// <summary>
        /// The logical width of the line
        /// </summary>
        public float LineWidth { get; set; }

        /// <summary>
        /// Color of the line
        /// </summary>
        public Color LineColor { get; set; }

        /// <summary>
        /// Text to display next to the line
        /// </summary>
        public string Text { get; set; }

        /// <summary>
        /// Color of the above text
        /// </summary>
        public Color TextColor { get; set; }

        /// <summary>
        /// The size of the end points
        /// </summary>
        public float EndPointSize
        {
            // Reads the start marker only; the setter keeps both markers equal.
            get { return StartMarker.Size; }
            set { StartMarker.Size = value; EndMarker.Size = value; }
        }

        /// <summary>
        /// The color of the end points
        /// </summary>
        public Color EndPointColor
        {
            get { return StartMarker.MarkerColor; }
            set { StartMarker.MarkerColor = value; EndMarker.MarkerColor = value; }
        }

        /// <summary>
        /// One of the enum values of the point appearances
        /// </summary>
        public SimpleMarkerStyle EndPointStyle
        {
            get { return StartMarker.Style; }
            set { StartMarker.Style = value; EndMarker.Style = value; }
        }

        #endregion

        #region Private Properties

        /// <summary>
        /// The zoom factor we last used for rendering - does not belong here but is convenient
        /// </summary>
        private float Zoom { get; set; }

        /// <summary>
        /// Actual width of the line - depends on zoom factory
        /// </summary>
        private float ActualLineWidth
        {
            // Logical width scaled by the last zoom, e.g. width 2 at zoom 1.5 gives 3.
            get { return LineWidth * Zoom; }
        }

        #endregion

        #region Render
        
        /// <summary>
        /// Renders the optional text if we are allowed
        /// </summary>
        internal void RenderOptionalText(GLRenderingSettings renderingSettings, GLRenderingService2D renderService)
        {
            // Labels hidden by the settings still show when AlwaysShowLabels is set; null or empty
            // text draws nothing.
            if ((renderingSettings.HideLabels && !AlwaysShowLabels) ||
                string.IsNullOrEmpty(Text))
                return;

            // Midpoint of the two markers, e.g. (0,0) and (10,4) give (5,2).
            var middle = new PointF((StartMarker.Position.X + EndMarker.Position.X) * 0.5f,
                                    (StartMarker.Position.Y + EndMarker.Position.Y) * 0.5f);

            // Measured first so the text can be centred on the midpoint and the background sized
            // to it.
            var textSize = ((GLRenderingServiceBase)renderService).GetTextSize(FontType, Text);
            var textLocation = renderService.PositionTextWithPointAsCenter(renderingSettings, middle, textSize);

            renderService.RenderTextWithBackground(FontType, Text, textLocation, TextColor, textSize);
        }

        protected override void DoRender(GLRenderingSettings renderingSettings, GLRenderingService2D renderService, ManagedShader activeShader)
        {
            // Keep the zoom so later hit tests can scale the line width to the same view.
            Zoom = renderingSettings.ZoomFactor;

            // Set the layer we want to render on
            renderService.SetCurrentLayer(LayerType.RoiOverlay);

            // The line never uses a dash pattern
            renderService.RenderLine(StartMarker.Position, EndMarker.Position, LineColor, LineWidth, false);

            // Optionally show the endpoints
            if (!HideEndpoints)
            {
                // Markers are drawn after the line.
                StartMarker.Render(renderingSettings, renderService);
                EndMarker.Render(renderingSettings, renderService);
            }
        }

        #endregion

        #region Hit Testing

        /// <summary>
        /// Returns true if the supplied canvas location is on the line
        /// </summary>
        internal bool HitTest(PointF location)
        {
            // Zoom is only set in DoRender, so this tolerance is the width from the last render,
            // and zero before the first render.
            return CanvasUtils.PointOnLineTest(location, StartMarker.Position, EndMarker.Position, ActualLineWidth);
        }

        #endregion
    }
}
