using System;
using System.Drawing;
using System.Linq;
using OpenGLCanvasBase;


namespace OpenGLCanvas2DProps.Components
{
    /// <summary>
    /// Implements a polygon much like the original, but one smooth-shades its vertices with an associated float value.
    /// </summary>
    public class ValuedPolygon : PolygonComponent
    {
        #region Constants

        /// <summary>
        /// Represents the default color of the mesh connecting the polygon vertices.
        /// </summary>
        public static readonly Color DefaultMeshColor = Color.DarkGray;

        /// <summary>
        /// Grants a certain offset to user-defined min-max values in case of occuring rounding inaccuracies.
        /// </summary>
        public static readonly float MinMaxOffset = 0.0001f;

        #endregion
        #region Class data members

        /// <summary>
        /// A buffer for the indices defining the mesh underlying the polygon group.
        /// </summary>
        private uint[] _indices = new uint[0];

        #endregion
        #region Construction

        /// <summary>
        /// Creates a new instance of the ValuedPolygon class.
        /// </summary>
        public ValuedPolygon()
        {
            // set default values for the properties
            this.MeshColor = DefaultMeshColor;
            // Nodes get auto-selected unless a caller turns it off; paired with the id below,
            // which starts at -1 so that no node index can match it.
            this.AutoNodeSelectionEnabled = true;
            // Vector dots are on by default for valued polygons.
            this.VectorDotsVisible = true;
            // -1 matches no position in Nodes, so until an id is set only highlighted nodes get
            // rendered individually in DoRender.
            this.AutoSelectedNodeId = -1;
        }

        #endregion
        #region Properties

        /// <summary>
        /// Gets or sets the color of the mesh underlying the polygon group.
        /// </summary>
        public Color MeshColor { get; set; }

        /// <summary>
        /// Gets or sets the display mode of the ValuedPolygon instance.
        /// </summary>
        public ValuedPolygonDisplayMode DisplayMode { get; set; }

        /// <summary>
        /// Gets or sets the identifier of a node to be automatically selected (i. e. the node's value gets shown). The id is not persistent over updates.
        /// </summary>
        public int AutoSelectedNodeId { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether automatic node selection is activated.
        /// </summary>
        public bool AutoNodeSelectionEnabled { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether the value of the node selected via the AutoSelectedNodeId property will always be shown. This property only works if AutoNodeSelectionEnabled is
        /// true.
        /// </summary>
        public bool AlwaysShowAutoSelectedNodeValue { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether the polygon forms a circular color scale.
        /// </summary>
        public bool CircularScaleEnabled { get; set; }

        /// <summary>
        /// Gets or sets the minimum value to map onto the color scale.
        /// </summary>
        public float ScaleMin { get; set; }

        /// <summary>
        /// Gets or sets the maximum value to map onto the color scale.
        /// </summary>
        public float ScaleMax { get; set; }

        #endregion
        #region Methods

        /// <summary>
        /// The array is stored as given, so later changes by the caller show up on the next render.
        /// An empty array makes DoRender draw nothing at all, not even the nodes or texts.
        /// </summary>
        public void SetIndices(uint[] indices)
        {
            _indices = indices;
        }

        /// <summary>
        /// Gets called whenever the component is about to render itself.
        /// </summary>
        protected override void DoRender(GLRenderingSettings renderingSettings, OpenGLCanvas2DLib.GLRenderingService2D renderService, ManagedShader activeShader)
        {
            // Both guards return before any uniform is set or the shader is deactivated, so the
            // shader's active state stays as the caller left it.
            if (_indices.Length == 0 || activeShader == null)
                return; // nothing to render, or shader not loaded

            // set up uniforms
            activeShader.SetUniformFloat("minValue", this.ScaleMin - MinMaxOffset);
            // Widening the range by MinMaxOffset on both sides keeps values equal to ScaleMin or
            // ScaleMax inside the normalised 0..1 range despite rounding. For example, with 0..10
            // the shader gets -0.0001..10.0001. When ScaleMin equals ScaleMax the range is still
            // 0.0002 wide instead of zero.
            activeShader.SetUniformFloat("maxValue", this.ScaleMax + MinMaxOffset);
            // With circular mapping the vertex shader turns each value into an angle, so the
            // interpolation between vertices wraps around from max back to min.
            activeShader.SetUniformBool("circularMapping", this.CircularScaleEnabled);

            // set render layer
            renderService.SetCurrentLayer(OpenGLCanvas2DLib.LayerType.Vectors);

            // extract positions
            float[] positions = ExtractPositionsFromNodes(_nodes, renderService.ZIndex);

            // convert indices into an array for OpenTK
            uint[] indices = _indices.ToArray();

            // render polygon
            if (this.DisplayMode == ValuedPolygonDisplayMode.PolygonWithMesh || this.DisplayMode == ValuedPolygonDisplayMode.PolygonOnly) // value mapping mode
                renderService.RenderValuedTriangles(positions, ExtractValuesFromNodes(_nodes), indices, activeShader.GetAttributeLocation("valueAttrib"));

            // The mesh, the nodes, the vectors and the texts below are drawn with fixed-function
            // colours and must not go through the value mapper. It is re-activated at the very
            // end, so every path past the guard has to reach that call.
            activeShader.DeactivateShader();

            // render mesh
            if (this.DisplayMode == ValuedPolygonDisplayMode.PolygonWithMesh || this.DisplayMode == ValuedPolygonDisplayMode.MeshOnly) // mesh rendering mode
                renderService.RenderColoredTriangles(positions, this.MeshColor, indices, true);

            // render important nodes via base implementation
            foreach (var item in Nodes.Where((item, id) => item.Appearance == NodeAppearanceType.Highlighted || id == this.AutoSelectedNodeId).ToArray())
            {
                // Only valid nodes are drawn. The id tested in the filter is the position in
                // Nodes, counting invalid nodes too.
                if (item.IsValid)
                {
                    item.Render(renderingSettings, renderService);
                    // The label is drawn only when the node's own rendering did not already show
                    // its value, so it is never drawn twice.
                    if (this.AlwaysShowAutoSelectedNodeValue && !item.IsValueShown)
                        item.RenderValueLabel(renderingSettings, renderService);
                }
            }

            // render vectors
            RenderVectors(renderService, renderingSettings);

            // call baseclass implementation one last time since it deals with texts (last to render)
            RenderText(renderService, renderingSettings);

            // re-activate the shader for next pass
            activeShader.ActivateShader();
        }

        /// <summary>
        /// Implements the actual hit test for this component.
        /// </summary>
        internal override bool HitTest(PointF location)
        {
            // retrieve all valid nodes
            NodeMarker[] validNodes = _nodes.Where(item => item.IsValid).ToArray();

            // check if any valid node is available
            if (validNodes.Length == 0)
                return false; // no nodes yet

            // perform test
            if (location.X >= Math.Floor(validNodes.Min(item => item.Position.X)))
            {
                if (location.X <= Math.Ceiling(validNodes.Max(item => item.Position.X)))
                {
                    if (location.Y >= Math.Floor(validNodes.Min(item => item.Position.Y)))
                    {
                        if (location.Y <= Math.Ceiling(validNodes.Max(item => item.Position.Y)))
                            return true; // suggest hit
                    }
                }
            }

            // no hit
            return false;
        }

        #endregion
    }
}
