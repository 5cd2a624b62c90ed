using System;
using System.Drawing;
using System.Windows.Forms;
using OpenGLCanvas2DLib;
using OpenGLCanvasBase;

#if !NET35
using System.Linq;
#endif

namespace OpenGLCanvas2DProps.Components
{
    public class TransparentRect : GLComponentBase
    {
        #region Constants

        public static readonly Color DefaultColor = Color.WhiteSmoke;
        public static readonly Color DefaultTextColor = Color.Yellow;

        public static readonly Font FontType = new Font( "Verdana", 12, FontStyle.Bold );

        public const float DefaultWidth = 7.5f;

        #endregion

        #region Constructors

        public TransparentRect()
            : this( Point.Empty, 100, 100 )
        {
        }

        public TransparentRect( PointF position, float width = 100, float height = 100 )
        {
            IsEnabled = true;

            Position = position;
            Width = width;
            Height = height;
            SquareColor = Color.FromArgb( 100, 0, 0, 0 );
            OutlineWidth = DefaultWidth;
            OutlineColor = DefaultColor;

            TextColor = DefaultTextColor;
        }

        #endregion

        #region Properties

        public bool IsEnabled { get; set; }

        public PointF Position { get; set; }

        public float Width { get; set; }
        public float Height { get; set; }

        public Color SquareColor { get; set; }
        public Color OutlineColor { get; set; }
        public float OutlineWidth { get; set; }

        public String Name { get; set; }
        public Color TextColor { get; set; }

        /// <summary>
        /// Zoom is set every time the squard is rendered
        /// </summary>
        private float Zoom { get; set; }

        private float ActualOutlineWidth { get { return OutlineWidth * Zoom; } }

        #endregion

        #region Methods

        public void Reset()
        {
            OutlineColor = DefaultColor;
        }

        protected void RenderRectangle( GLRenderingSettings renderingSettings, GLRenderingService2D renderService )
        {
            Zoom = renderingSettings.ZoomFactor;

            // Draw square
            renderService.SetCurrentLayer( LayerType.Background );
            renderService.RenderOrthoQuad( Position, new SizeF( Width, Height ), SquareColor );

            // Calculate outline positions
            PointF topLeft = new PointF( Position.X - Width * 0.5f, Position.Y - Height * 0.5f );
            PointF topRight = new PointF( Position.X + Width * 0.5f, Position.Y - Height * 0.5f );
            PointF bottomLeft = new PointF( Position.X - Width * 0.5f, Position.Y + Height * 0.5f );
            PointF bottomRight = new PointF( Position.X + Width * 0.5f, Position.Y + Height * 0.5f );

            // offset line fix
            float fix = OutlineWidth * 0.5f * Zoom;

            // Draw outline
            renderService.SetCurrentLayer( LayerType.UI );
            renderService.RenderLine( new PointF( topLeft.X - fix, topLeft.Y ), new PointF( topRight.X + fix, topRight.Y ), OutlineColor, OutlineWidth, false );
            renderService.RenderLine( new PointF( bottomLeft.X, bottomLeft.Y + fix ), new PointF( topLeft.X, topLeft.Y - fix ), OutlineColor, OutlineWidth, false );
            renderService.RenderLine( new PointF( topRight.X, topRight.Y - fix ), new PointF( bottomRight.X, bottomRight.Y + fix ), OutlineColor, OutlineWidth, false );
            renderService.RenderLine( new PointF( bottomRight.X + fix, bottomRight.Y ), new PointF( bottomLeft.X - fix, bottomLeft.Y ), OutlineColor, OutlineWidth, false );
        }

        protected virtual void RenderName( GLRenderingSettings renderingSettings, GLRenderingService2D renderService )
        {
            if ( ( renderingSettings.HideLabels && !AlwaysShowLabels ) || String.IsNullOrEmpty( Name ) )
            {
                return;
            }

            SizeF textSize = renderService.GetTextSize( FontType, Name );
            PointF position = renderService.PositionTextWithPointAsCenter( renderingSettings, Position, textSize );

            renderService.RenderTextWithBackground( FontType, Name, position, TextColor, textSize );
        }

        protected override void DoRender( GLRenderingSettings renderingSettings, GLRenderingService2D renderService, ManagedShader activeShader )
        {
            RenderRectangle( renderingSettings, renderService );
            RenderName( renderingSettings, renderService );
        }

        internal void ModifyRectangle( HitResult hitResult, PointF hitOffset, PointF oldLocation, PointF newLocation, bool symmetricHeight = false, bool symmetricWidth = false,
            float minHeight = 0f, float minWidth = 0f )
        {
            if ( hitResult.HasFlag( HitResult.EdgeTop ) ) // Modify height
            {
                float distY = oldLocation.Y - newLocation.Y;
                if ( !symmetricHeight ) // Symmetric height is not enabled
                {
                    float oldHeight = Height;
                    Height = Math.Max( Math.Max( Height + distY, 5 ), minHeight );
                    distY = Height - oldHeight;
                    Position = new PointF( Position.X, Position.Y - ( Height != 0 ? distY / 2 : distY ) ); // center on height change                            
                }
                else // Symmetric height is enabled
                {
                    Height = Math.Max( Math.Max( Height + distY * 2, 5 ), minHeight );
                }
            }
            else if ( hitResult.HasFlag( HitResult.EdgeBottom ) )
            {
                float distY = oldLocation.Y - newLocation.Y;
                if ( !symmetricHeight ) // Symmetric height is not enabled
                {
                    float oldHeight = Height;
                    Height = Math.Max( Math.Max( Height - distY, 5 ), minHeight );
                    distY = oldHeight - Height;
                    Position = new PointF( Position.X, Position.Y - ( Height != 0 ? distY / 2 : distY ) ); // center on height change
                }
                else // Symmetric height is enabled
                {
                    Height = Math.Max( Math.Max( Height - distY * 2, 5 ), minHeight );
                }
            }

            // Modify width?
            if ( hitResult.HasFlag( HitResult.EdgeLeft ) )
            {
                float distX = oldLocation.X - newLocation.X;
                if ( !symmetricWidth ) // Symmetric width is not enabled
                {
                    float oldWidth = Width;
                    Width = Math.Max( Math.Max( Width + distX, 5 ), minWidth );
                    distX = Width - oldWidth;
                    Position = new PointF( Position.X - ( Width != 0 ? distX / 2 : distX ), Position.Y ); // center on width change                    
                }
                else
                {
                    Width = Math.Max( Math.Max( Width + distX * 2, 5 ), minWidth );
                }
            }
            else if ( hitResult.HasFlag( HitResult.EdgeRight ) )
            {
                float distX = oldLocation.X - newLocation.X;
                if ( !symmetricWidth ) // Symmetric width is not enabled
                {
                    float oldWidth = Width;
                    Width = Math.Max( Math.Max( Width - distX, 5 ), minWidth );
                    distX = oldWidth - Width;
                    Position = new PointF( Position.X - ( Width != 0 ? distX / 2 : distX ), Position.Y ); // center on width change
                }
                else
                {
                    Width = Math.Max( Math.Max( Width - distX * 2, 5 ), minWidth );
                }
            }

            if ( hitResult == HitResult.Inside ) // Modify center
            {
                Position = new PointF( newLocation.X + hitOffset.X, newLocation.Y + hitOffset.Y );
            }
        }

        internal static Cursor MapHitResultToCursor( HitResult result )
        {
            if ( ( result.HasFlag( HitResult.EdgeTop ) && result.HasFlag( HitResult.EdgeLeft ) ) ||
                 ( result.HasFlag( HitResult.EdgeBottom ) && result.HasFlag( HitResult.EdgeRight ) ) )
            {
                return Cursors.SizeNWSE;
            }

            if ( ( result.HasFlag( HitResult.EdgeTop ) && result.HasFlag( HitResult.EdgeRight ) ) ||
                 ( result.HasFlag( HitResult.EdgeBottom ) && result.HasFlag( HitResult.EdgeLeft ) ) )
            {
                return Cursors.SizeNESW;
            }

            if ( result.HasFlag( HitResult.EdgeTop ) || result.HasFlag( HitResult.EdgeBottom ) )
            {
                return Cursors.SizeNS;
            }

            if ( result.HasFlag( HitResult.EdgeLeft ) || result.HasFlag( HitResult.EdgeRight ) )
            {
                return Cursors.SizeWE;
            }

            if ( result.HasFlag( HitResult.Inside ) )
            {
                return Cursors.SizeAll;
            }

            return null;
        }

        internal HitResult HitTest( PointF location )
        {
            HitResult hitResult = HitResult.Outside;

            float outlineFix = OutlineWidth / 2f * Zoom;

            if ( PointInRegionTest( location, new PointF( Position.X - Width / 2f - outlineFix, Position.Y + Height / 2f - outlineFix ), Width + ActualOutlineWidth, ActualOutlineWidth ) )
            {
                hitResult |= HitResult.EdgeBottom;
            }
            if ( PointInRegionTest( location, new PointF( Position.X - Width / 2f - outlineFix, Position.Y - Height / 2f - outlineFix ), Width + ActualOutlineWidth, ActualOutlineWidth ) )
            {
                hitResult |= HitResult.EdgeTop;
            }
            if ( PointInRegionTest( location, new PointF( Position.X + Width / 2f - outlineFix, Position.Y - Height / 2f - outlineFix ), ActualOutlineWidth, Height + ActualOutlineWidth ) )
            {
                hitResult |= HitResult.EdgeRight;
            }
            if ( PointInRegionTest( location, new PointF( Position.X - Width / 2f - outlineFix, Position.Y - Height / 2f - outlineFix ), ActualOutlineWidth, Height + ActualOutlineWidth ) )
            {
                hitResult |= HitResult.EdgeLeft;
            }
            if ( PointInRegionTest( location, new PointF( Position.X - Width / 2f, Position.Y - Height / 2f ), Width, Height ) )
            {
                hitResult |= HitResult.Inside;
            }

            return hitResult;
        }

        public static bool PointInRegionTest( PointF point, PointF topLeft, float width, float height )
        {
            // Floor top left and ceiling bottom right to cover float deviation
            return ( point.X >= Math.Floor( topLeft.X ) && point.X <= Math.Ceiling( topLeft.X + width ) ) &&
                ( point.Y >= Math.Floor( topLeft.Y ) && point.Y <= Math.Ceiling( topLeft.Y + height ) );
        }

        #endregion
    }
}
