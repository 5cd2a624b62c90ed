using System;
using System.Drawing;
using OpenGLCanvas2DLib;
using OpenGLCanvasBase;

#if !NET35
#endif

namespace OpenGLCanvas2DProps.Components
{
    public class NamedMarker : MarkerComponent
    {
        #region Constants

        public static readonly Color DefaultColor = Color.BlueViolet;
        public static readonly Color DefaultTextColor = Color.Gold;
        public static readonly Color DefaultVectorColor = Color.LightBlue;

        public static readonly Font FontType = new Font( "Verdana", 12, FontStyle.Bold );

        public const float DefaultWidth = 5;
        public const float DefaultVectorArrowSize = 15f;

        #endregion

        #region Constructors

        public NamedMarker()
            : this( null, null, new PointF(), DefaultColor )
        {
        }

        public NamedMarker( String name )
            : this( name, null, new PointF(), DefaultColor )
        {
        }

        public NamedMarker( PointF position )
            : this( null, null, position, DefaultColor )
        {
        }

        public NamedMarker( String name, PointF position )
            : this( name, null, position, DefaultColor )
        {
        }

        public NamedMarker( String name, PointF position, Color color )
            : this( name, null, position, color )
        {
        }

        public NamedMarker( String name, String info )
            : this( name, info, new PointF(), DefaultColor )
        {
        }

        public NamedMarker( String name, String info, PointF position )
            : this( name, info, position, DefaultColor )
        {
        }

        public NamedMarker( String name, String info, PointF position, Color color )
        {
            IsEnabled = true;

            Name = name;
            Info = info;
            Position = position;
            Size = 30;
            Width = DefaultWidth;
            Zoom = 1;
            GrabFactor = 1;

            MarkerColor = color;
            TextColor = DefaultTextColor;

            VectorColor = DefaultVectorColor;
            VectorWidth = DefaultWidth;
            VectorArrowSize = DefaultVectorArrowSize;
        }

        #endregion

        #region Properties

        public bool IsEnabled { get; set; }

        public String Name { get; set; }
        public String Info { get; set; }

        public float Width { get; set; }
        private float ActualWidth { get { return Width * Zoom; } }

        public Color TextColor { get; set; }

        public PointF Vector { get; set; }
        public Color VectorColor { get; set; }
        public float VectorWidth { get; set; }
        public float VectorArrowSize { get; set; }
        public bool VectorReversed { get; set; }

        public PointF ArrowDirectionVector { get; set; }

        #endregion

        #region Methods

        protected override void DoRender( GLRenderingSettings renderingSettings, GLRenderingService2D renderService, ManagedShader activeShader )
        {
            Zoom = renderingSettings.ZoomFactor;

            RenderTemplate( renderingSettings, renderService );

            // Get vector multiplier
            float mult = renderingSettings.VectorMultiplier;

            // Normalize vector object
            PointF normVector = new PointF( Vector.X * mult, Vector.Y * mult );
            // Render vector
            if ( !normVector.IsEmpty )
            {
                if ( VectorReversed )
                {
                    float trans = renderService.Transparency;
                    renderService.Transparency += ( 1f - trans ) * 0.5f;

                    PointF revertedPosition = new PointF( Position.X - Vector.X, Position.Y - Vector.Y );
                    renderService.SetCurrentLayer( LayerType.MarkersAndVectors );
                    renderService.RenderGradientCross( revertedPosition, renderingSettings.XAxisOrientation, renderingSettings.YAxisOrientation,
                        MarkerColor, ActualSize, ActualWidth );
                    renderService.RenderDuoColorCrossOutline( revertedPosition, renderingSettings.XAxisOrientation, renderingSettings.YAxisOrientation,
                        BackgroundColor, BackgroundInvertedColor, ActualSize, ActualWidth, Zoom );
                    renderService.Transparency = trans;
                    renderService.SetCurrentLayer( LayerType.MarkerVector );
                    renderService.RenderVector( revertedPosition, normVector, VectorColor, VectorWidth, false, VectorArrowSize * renderingSettings.ZoomFactor );
                }
                else
                {
                    renderService.SetCurrentLayer( LayerType.MarkerVector );
                    renderService.RenderVector( Position, normVector, VectorColor, VectorWidth, false, VectorArrowSize * renderingSettings.ZoomFactor );
                }
            }

            renderService.SetCurrentLayer( LayerType.MarkersAndVectors );

            if ( ArrowDirectionVector.IsEmpty )
            {
                renderService.RenderGradientCross( Position, renderingSettings.XAxisOrientation, renderingSettings.YAxisOrientation,
                    MarkerColor, ActualSize, ActualWidth );
                renderService.RenderDuoColorCrossOutline( Position, renderingSettings.XAxisOrientation, renderingSettings.YAxisOrientation,
                    BackgroundColor, BackgroundInvertedColor, ActualSize, ActualWidth, Zoom );
            }
            else
            {
                renderService.RenderGradientArrowTip( Position, ArrowDirectionVector,
                    renderingSettings.XAxisOrientation, renderingSettings.YAxisOrientation, MarkerColor, ActualSize * 0.5f, ActualWidth );
                renderService.RenderDuoColorArrowTipOutline( Position, ArrowDirectionVector,
                    BackgroundColor, BackgroundInvertedColor, ActualSize * 0.5f,
                    ActualWidth, Zoom );
            }

            // Render name and info text
            if ( !renderingSettings.HideLabels || AlwaysShowLabels )
            {
                float distY = ( Width + 2 ) * Zoom;

                if ( !String.IsNullOrEmpty( Name ) )
                {
                    PointF nameOffset = Position +
                            new SizeF( renderingSettings.XAxisOrientation.X * distY, renderingSettings.XAxisOrientation.Y * distY ) -
                            new SizeF( renderingSettings.YAxisOrientation.X * distY, renderingSettings.YAxisOrientation.Y * distY );

                    renderService.RenderTextWithBackground( FontType, Name, nameOffset,
                        TextColor, renderService.GetTextSize( FontType, Name ) );
                }

                if ( !String.IsNullOrEmpty( Info ) )
                {
                    float extraOffset = !String.IsNullOrEmpty( Info )
                        ? ( renderService.GetTextSize( FontType, Info ).Height - 4 ) * Zoom
                        : 0;
                    PointF infoOffset = Position +
                            new SizeF( renderingSettings.XAxisOrientation.X * distY, renderingSettings.XAxisOrientation.Y * distY ) +
                            new SizeF( renderingSettings.YAxisOrientation.X * ( distY + extraOffset ), renderingSettings.YAxisOrientation.Y * ( distY + extraOffset ) );

                    renderService.RenderTextWithBackground( FontType,
                        Info, infoOffset, TextColor,
                        renderService.GetTextSize( FontType, Info ) );
                }
            }
        }

        #endregion

        internal NamedMarker Clone()
        {
            return MemberwiseClone() as NamedMarker;
        }
    }
}
