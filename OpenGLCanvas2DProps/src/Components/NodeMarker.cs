using System;
using System.Drawing;
using OpenGLCanvas2DLib;
using OpenGLCanvasBase;

#if !NET35
using System.Linq;
#endif

namespace OpenGLCanvas2DProps.Components
{
    public class NodeMarker : MarkerComponent
    {
        #region Constants

        public static readonly Font FontType = new Font( "Verdana", 12, FontStyle.Bold );

        public static readonly Color DefaultColor = Color.Green;
        public static readonly Color DefaultFirstColor = Color.Indigo;
        public static readonly Color DefaultLastColor = Color.PaleGreen;
        public static readonly Color DefaultHighlightedColor = Color.LimeGreen;
        public static readonly Color DefaultTextColor = Color.White;

        #endregion

        #region Constructors

        public NodeMarker()
            : this( new PointF(), 0, DefaultColor )
        {
        }

        public NodeMarker( PointF position )
            : this( position, 0, DefaultColor )
        {
        }

        public NodeMarker( PointF position, float value )
            : this( position, value, DefaultColor )
        {
        }

        public NodeMarker( PointF position, float value, Color color )
        {
            IsValid = true;

            Position = position;
            Value = value;
            Size = 6.25f;
            Zoom = 1;
            GrabFactor = 2.5f;

            MarkerColor = color;
            FirstMarkerColor = DefaultFirstColor;
            LastMarkerColor = DefaultLastColor;
            HighlightedMarkerColor = DefaultHighlightedColor;
            TextColor = DefaultTextColor;
        }

        #endregion

        #region Properties

        public bool IsValid { get; set; }
        public bool IsValueShown { get; set; }

        public float Value { get; set; }
        public String ValueSuffix { get; set; }

        public Color FirstMarkerColor { get; set; }
        public Color LastMarkerColor { get; set; }
        public Color HighlightedMarkerColor { get; set; }

        public Color TextColor { get; set; }

        public NodeAppearanceType Appearance { get; set; }

        #endregion

        #region Methods

        internal void RenderValueLabel( GLRenderingSettings renderingSettings, GLRenderingService2D renderService )
        {
            if ( renderingSettings.HideLabels && !AlwaysShowLabels )
            {
                return;
            }

            String valueText = Value.ToString( "F3" );
            if ( !String.IsNullOrEmpty( ValueSuffix ) )
            {
                valueText += " (" + ValueSuffix + ")";
            }

            SizeF textSize = renderService.GetTextSize( FontType, valueText );
            PointF position = renderService.PositionTextAsLabelToPoint( renderingSettings, Position,
                textSize, Size * 1.25f, false );
            renderService.RenderTextWithBackground( FontType, valueText, position, TextColor, textSize );
        }

        protected override void DoRender( GLRenderingSettings renderingSettings, GLRenderingService2D renderService, ManagedShader activeShader )
        {
            Zoom = renderingSettings.ZoomFactor;

            RenderTemplate( renderingSettings, renderService );

            if ( Appearance != NodeAppearanceType.Normal )
            {
                Size += 2.5f;
            }

            float xPos = Position.X;
            float yPos = Position.Y;
            float size = ActualSize;

            // Render quad
            renderService.SetCurrentLayer( LayerType.MarkersAndVectors );
            if ( Appearance != NodeAppearanceType.First )
            {
                renderService.RenderDuoColorOrthoQuadOutline( Position, renderingSettings.XAxisOrientation, renderingSettings.YAxisOrientation,
                    BackgroundColor, BackgroundInvertedColor, size, Zoom );
            }
            else
            {
                float dist = ( size * 0.5f ) + ( 2 * Zoom );

                renderService.RenderQuad( new PointF( xPos - dist, yPos ), new PointF( xPos, yPos - dist ),
                    new PointF( xPos + dist, yPos ), new PointF( xPos, yPos + dist ), BackgroundColor );
            }

            Color quadColor = MarkerColor;
            if ( Appearance == NodeAppearanceType.First )
            {
                quadColor = FirstMarkerColor;
            }
            else if ( Appearance == NodeAppearanceType.Last )
            {
                quadColor = LastMarkerColor;
            }
            else if ( Appearance == NodeAppearanceType.Highlighted )
            {
                quadColor = HighlightedMarkerColor;
            }

            if ( Appearance != NodeAppearanceType.First )
            {
                renderService.RenderGradientOrthoQuad( Position, renderingSettings.XAxisOrientation, renderingSettings.YAxisOrientation, size, quadColor );
            }
            else
            {
                renderService.RenderQuad( new PointF( xPos - size * 0.5f, yPos ), new PointF( xPos, yPos - size * 0.5f ),
                    new PointF( xPos + size * 0.5f, yPos ), new PointF( xPos, yPos + size * 0.5f ), quadColor );
            }

            if ( IsValueShown )
            {
                RenderValueLabel( renderingSettings, renderService );
            }

            if ( Appearance != NodeAppearanceType.Normal )
            {
                Size -= 2.5f;
            }
        }

        #endregion
    }
}
