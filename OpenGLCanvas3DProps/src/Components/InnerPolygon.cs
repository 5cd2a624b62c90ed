using OpenGLCanvasBase;
using OpenGLCanvas3DLib;
using System.Drawing;
using System.Linq;

namespace OpenGLCanvas3DProps.Components
{
    /// <summary>
    /// Polygon component without texture coordinates - dominated by values represented through colors.
    /// </summary>
    public class InnerPolygon : PolygonComponent
    {
        /// <summary>
        /// Default color of polygons and meshes in plain mode.
        /// </summary>
        public static readonly Color DefaultPlainColor = Color.DarkGray;

        /// <summary>
        /// The default point size used in point cloud mode.
        /// </summary>
        public const float DefaultPointSize = 5f;

        /// <summary>
        /// Specifies the default transparency of a plain polygon.
        /// </summary>
        public const float DefaultPlainPolygonTransparency = 0.5f;

        /// <summary>
        /// Initializes a new instance of the <see cref="InnerPolygon"/> class.
        /// </summary>
        public InnerPolygon()
        {
            PlainColor = DefaultPlainColor;
            PointSize = DefaultPointSize;
            PlainPolygonTransparency = DefaultPlainPolygonTransparency;
        }

        /// <summary>
        /// Specifies how the polygon should be rendered.
        /// </summary>
        public InnerPolygonAppearanceType Appearance { get; set; }

        /// <summary>
        /// Minimum value used when value-dependent rendering is used.
        /// </summary>
        public float MinValue { get; set; }

        /// <summary>
        /// Maximum value used when value-dependent rendering is used.
        /// </summary>
        public float MaxValue { get; set; }

        /// <summary>
        /// When enabled, triangle indices are resorted so the triangle with the lowest Z value is rendered first, then other
        /// triangles and the triangle with the highest Z value is rendered as last.
        /// </summary>
        public bool TriangleZOrderingEnabled { get; set; }

        /// <summary>
        /// Plain color used in rendering; Actual polygon color for plain polygons and t
        /// he end of value mapping for value mapped polygons.
        /// </summary>
        public Color PlainColor { get; set; }

        /// <summary>
        /// Point size used in point cloud mode.
        /// </summary>
        public float PointSize { get; set; }

        /// <summary>
        /// Specifies transparency of the rendered plain polygon. Applies to the InnerPolygonAppearanceType.PlainPolygon mode.
        /// </summary>
        public float PlainPolygonTransparency { get; set; }

        private void PreProcessIndices(GLRenderingService3D renderService)
        {
            if (!TriangleZOrderingEnabled || _indices == null)
                return;

            // Any trailing one or two indices that do not complete a triplet are dropped by the
            // integer division and are not present after sorting.
            uint[][] faces = new uint[_indices.Length / 3][];
            for (int i = 0; i < faces.Length; i++)
            {
                faces[i] = new uint[3];
                for (int j = 0; j < 3; j++)
                    faces[i][j] = (uint)_indices[i * 3 + j];
            }

            // Faces are ordered by the negated NDC depth of their centroid, so the face with the
            // largest NDC Z comes first. The sort uses the current view, so it is redone on every
            // render.
            uint[][] sorted = faces.OrderBy(item => renderService.TransformPointToNDC((_nodes[(int)item[0]].Position
                + _nodes[(int)item[1]].Position + _nodes[(int)item[2]].Position) / 3).Z * -1).ToArray();
                
            // This replaces _indices with the sorted copy, so the order persists and the next
            // frame sorts starting from it.
            _indices = sorted.SelectMany(item => item).ToArray();
        }

        protected override void DoRender(GLRenderingService3D renderService)
        {
            // The range is widened by 0.0001 on each side so that a flat field with MinValue equal
            // to MaxValue still gives a nonzero scale range. For example, 2..2 becomes
            // 1.9999..2.0001.
            renderService.SetColorScaleMinMax(MinValue - 0.0001f, MaxValue + 0.0001f);
            // Point clouds draw every node and ignore _indices, so depth sorting would be wasted
            // work for them.
            if (Appearance != InnerPolygonAppearanceType.PlainPointCloud && Appearance != InnerPolygonAppearanceType.ValueMappedPointCloud)
                PreProcessIndices(renderService);

            switch (Appearance)
            {
                case InnerPolygonAppearanceType.TextureAndValueMappedPolygon:
                    renderService.RenderTexturedAndValuedTriangles(ExtractPositions(), ExtractTexCoords(), ExtractValues(), _indices);
                    break;
                case InnerPolygonAppearanceType.TexturedPolygon:
                    renderService.RenderTexturedTriangles(ExtractPositions(), ExtractTexCoords(), _indices);
                    break;
                case InnerPolygonAppearanceType.ValueMappedPolygon:
                    renderService.RenderValuedTriangles(ExtractPositions(), ExtractValues(), _indices, false, false);
                    break;
                case InnerPolygonAppearanceType.ValueMappedPolygonWithPlainMesh:
                    // Positions are extracted once and shared by both passes. The plain mesh is
                    // drawn first and the valued triangles are drawn over it.
                    var positions = ExtractPositions();
                    renderService.RenderTriangles(positions, _indices, PlainColor, true);
                    renderService.RenderValuedTriangles(positions, ExtractValues(), _indices, false, false);
                    break;
                case InnerPolygonAppearanceType.PlainPolygon:
                    // PlainPolygonTransparency is used as an alpha fraction, where 0.5 gives alpha
                    // 127. Values outside 0..1 give an alpha outside 0..255, which Color.FromArgb
                    // rejects.
                    renderService.RenderTriangles(ExtractPositions(), _indices, Color.FromArgb((int)(255f * PlainPolygonTransparency), PlainColor), false);
                    break;
                case InnerPolygonAppearanceType.ValueMappedMesh:
                    renderService.RenderValuedTriangles(ExtractPositions(), ExtractValues(), _indices, false, true);
                    break;
                case InnerPolygonAppearanceType.PlainMesh:
                    renderService.RenderTriangles(ExtractPositions(), _indices, PlainColor, true);
                    break;
                case InnerPolygonAppearanceType.ValueMappedPointCloud:
                    renderService.RenderValuedPointCloud(ExtractPositions(), ExtractValues(), PointSize);                    
                    break;
                case InnerPolygonAppearanceType.PlainPointCloud:
                    renderService.RenderPointCloud(ExtractPositions(), PlainColor, PointSize);
                    break;
                default:
                    // Any enum value without a case here throws, so a new appearance type needs
                    // its own case.
                    throw new System.NotSupportedException("Appearance");
            }

            // Only nodes that are both visible and selected are drawn as crosses on top of the
            // surface.
            foreach (var node in Nodes.Where(item => item.Visible && item.IsSelected))
                node.Render(renderService);

            RenderVectors(renderService);

            if (!renderService.HideLabels && !string.IsNullOrEmpty(Name))
                renderService.RenderText(Center, TextColor, FontType, Name, TextAnchorType.Bottom);
        }
    }   
}
