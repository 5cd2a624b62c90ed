/*
 * Base class for components built from an ordered list of NodeMarker points, each of which can
 * carry a primary and a secondary vector. Callers fill Nodes and hand in vector arrays through
 * SetPrimaryVectors and SetSecondaryVectors, which are paired with nodes by index. RenderVectors
 * and RenderText draw only from nodes marked IsValid. The static helpers flatten node data into
 * float arrays. Derived classes supply HitTest and call these protected methods.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using OpenGLCanvas2DLib;

namespace OpenGLCanvas2DProps.Components
{
    public abstract class PolygonComponent : GLComponentBase
    {
        #region Constants

        public static readonly Color DefaultVectorAnchorColor = Color.LightGray;
        public static readonly Color DefaultVectorColor = Color.White;
        public static readonly Color DefaultTextColor = Color.Gold;

        public const float DefaultVectorWidth = 1.25f;
        public const float DefaultVectorArrowSize = 12.5f;

        #endregion

        #region Constructors

        protected PolygonComponent()
        {
            VectorAnchorColor = DefaultVectorAnchorColor;

            VectorColor = DefaultVectorColor;
            VectorWidth = DefaultVectorWidth;
            VectorArrowSize = DefaultVectorArrowSize;
            VectorsBidirectional = true;

            TextColor = DefaultTextColor;
        }

        #endregion

        #region Properties

        /// <summary>
        /// Returns the live backing list rather than a copy, so adding or removing nodes here
        /// changes what the next render draws.
        /// </summary>
        public IList<NodeMarker> Nodes { get { return _nodes; } }

        public Color VectorAnchorColor { get; set; }

        public Color VectorColor { get; set; }
        public float VectorWidth { get; set; }
        public float VectorArrowSize { get; set; }
        public bool VectorsBidirectional { get; set; }

        public bool VectorDotsVisible { get; set; }

        public Color TextColor { get; set; }

        public String Name { get; set; }

        #endregion

        internal abstract bool HitTest( PointF location );


        #region Methods

        public void SetPrimaryVectors( PointF[] vectors )
        {
            // The array is kept by reference, and element i belongs to _nodes[i]. Later changes to
            // the caller's array show up on the next render.
            _primaryVectors = vectors;
        }

        public void SetSecondaryVectors( PointF[] vectors )
        {
            _secondaryVectors = vectors;
        }

        protected void RenderVectors( GLRenderingService2D renderService, GLRenderingSettings renderingSettings )
        {
            // Get vector multiplier
            float mult = renderingSettings.VectorMultiplier;

            // Stop
            if ( mult <= 0 )
            {
                // A multiplier of zero or below skips both the anchor dots and every vector.
                return;
            }

            // Render vector anchor of vectors
            if ( VectorDotsVisible )
            {
                // Dots are drawn only when at least one vector array has entries, and they sit on
                // every valid node whether or not that node has a vector. With the default width
                // of 1.25 the circle size is 5.
                if ( _primaryVectors.Length > 0 || _secondaryVectors.Length > 0 )
                {
                    // Prepare vector array
                    PointF[] vectorAnchors =
                        _nodes.Where( item => item.IsValid ).Select( item => item.Position ).ToArray();

                    renderService.SetCurrentLayer( LayerType.VectorDots );
                    renderService.RenderCircles( vectorAnchors, VectorAnchorColor, VectorWidth * 4 );
                }
            }

            renderService.SetCurrentLayer( LayerType.Vector );

            // Primary
            for ( int i = 0; i < _primaryVectors.Length; i++ )
            {
                // Vectors without a matching node, or whose node is invalid, are skipped. For
                // example, five vectors over three nodes draw at most three arrows.
                if ( i < _nodes.Count && _nodes[i].IsValid )
                {
                    // Scales by the multiplier, so (2, -1) with a multiplier of 10 becomes (20,
                    // -10). The arrow head scales with zoom, but the line width does not.
                    PointF normVector = new PointF( _primaryVectors[i].X * mult, _primaryVectors[i].Y * mult );

                    renderService.RenderVector( _nodes[i].Position, normVector, VectorColor, VectorWidth,
                        VectorsBidirectional, VectorArrowSize * renderingSettings.ZoomFactor );
                }
            }

            // Secondary
            for ( int i = 0; i < _secondaryVectors.Length; i++ )
            {
                if ( i < _nodes.Count && _nodes[i].IsValid )
                {
                    PointF normVector = new PointF( _secondaryVectors[i].X * mult, _secondaryVectors[i].Y * mult );

                    renderService.RenderVector( _nodes[i].Position, normVector, VectorColor, VectorWidth,
                        VectorsBidirectional, VectorArrowSize * renderingSettings.ZoomFactor );
                }
            }
        }

        protected void RenderText( GLRenderingService2D renderService, GLRenderingSettings renderingSettings )
        {
            // Nothing is drawn when labels are hidden (unless AlwaysShowLabels is set) or when
            // there is no name.
            if ( ( renderingSettings.HideLabels && !AlwaysShowLabels ) || String.IsNullOrEmpty( Name ) )
            {
                return;
            }

            PointF[] vectorAnchors = _nodes.Where( item => item.IsValid ).Select( item => item.Position ).ToArray();

            // Without valid nodes there is no point set to take a center from.
            if ( vectorAnchors.Length == 0 )
            {
                return;
            }

            PointF midPoint = CanvasUtils.ComputePolygonCenter( vectorAnchors );
            // Borrows NamedMarker's font so polygon names match marker labels.
            SizeF textSize = renderService.GetTextSize( NamedMarker.FontType, Name );
            PointF position = renderService.PositionTextWithPointAsCenter( renderingSettings, midPoint, textSize );

            renderService.RenderTextWithBackground( NamedMarker.FontType, Name, position, TextColor, textSize );
        }

        protected static float[] ExtractPositionsFromNodes( IList<NodeMarker> nodes, float depth )
        {
            int count = nodes.Count;
            if ( count == 0 )
            {
                return new float[0];
            }

            // Packs three floats per node, so two nodes at depth 0.5 give [x0, y0, 0.5, x1, y1,
            // 0.5]. Unlike the render methods, invalid nodes are included.
            List<float> vectorAnchors = new List<float>( count * 3 );
            foreach ( NodeMarker item in nodes )
            {
                vectorAnchors.Add( item.Position.X );
                vectorAnchors.Add( item.Position.Y );
                vectorAnchors.Add( depth );
            }

            return vectorAnchors.ToArray();
        }

        /// <summary>
        /// Keeps one value per node in list order, invalid nodes included, so the indices line up
        /// with ExtractPositionsFromNodes.
        /// </summary>
        protected static float[] ExtractValuesFromNodes( IList<NodeMarker> nodes )
        {
            List<float> values = new List<float>( nodes.Count );
            foreach ( NodeMarker item in nodes )
            {
                values.Add( item.Value );
            }

            return values.ToArray();
        }

        #endregion

        protected readonly List<NodeMarker> _nodes = new List<NodeMarker>();
        /// <summary>
        /// Starting as empty arrays lets RenderVectors run before any vectors have been set.
        /// </summary>
        protected PointF[] _primaryVectors = new PointF[0];
        protected PointF[] _secondaryVectors = new PointF[0];
    }
}
