using System;
using OpenGLCanvasBase;
using OpenGLCanvas3DLib;
using System.Drawing;

namespace OpenGLCanvas3DProps.Components
{
    /// <summary>
    /// Node in 3D space with 2D texture coordinates and a float value for mapping to color.
    /// </summary>
    public class NodeComponent : GLComponentBase
    {
        /// <summary>
        /// Default color of nodes when not otherwise specified.
        /// </summary>
        public static readonly Color DefaultNodeColor = Color.OrangeRed;

        /// <summary>
        /// Default color of text when not otherwise specified.
        /// </summary>
        public static readonly Color DefaultTextColor = Color.Gold;

        /// <summary>
        /// Default color of vectors when not otherwise specified.
        /// </summary>
        public static readonly Color DefaultVectorColor = Color.Blue;

        /// <summary>
        /// Font used to render text.
        /// </summary>
        public static readonly Font FontType = new Font("Verdana", 12.0F, FontStyle.Bold);

        /// <summary>
        /// The default size of the render nodes.
        /// </summary>
        public const float DefaultSize = 1.25f;

        /// <summary>
        /// The default width of a node cross
        /// </summary>
        public const float DefaultWidth = 5f;

        /// <summary>
        /// Default size of the arrow of a vector.
        /// </summary>
        public const float DefaultVectorArrowSize = 0.5f;

        /// <summary>
        /// Initializes a new instance of the <see cref="NodeComponent"/> class.
        /// </summary>
        public NodeComponent()
            : this(new PointF3D(), new System.Drawing.PointF(), 0, DefaultNodeColor, DefaultSize)
        { }

        /// <summary>
        /// Initializes a new instance of the <see cref="NodeComponent"/> class.
        /// </summary>
        /// <param name="position">Position of the node.</param>
        public NodeComponent(PointF3D position)
            : this(position, new System.Drawing.PointF(), 0, DefaultNodeColor, DefaultSize)
        { }

        /// <summary>
        /// Initializes a new instance of the <see cref="NodeComponent"/> class.
        /// </summary>
        /// <param name="position">Position of the node.</param>
        /// <param name="uvs">Texture coordinates of the node.</param>
        public NodeComponent(PointF3D position, System.Drawing.PointF uvs)
            : this(position, uvs, 0, DefaultNodeColor, DefaultSize)
        { }

        /// <summary>
        /// Initializes a new instance of the <see cref="NodeComponent"/> class.
        /// </summary>
        /// <param name="position">Position of the node.</param>
        /// <param name="value">Value that will be mapped to color during rendering.</param>
        public NodeComponent(PointF3D position, float value)
            : this(position, new System.Drawing.PointF(), value, DefaultNodeColor, DefaultSize)
        { }

        /// <summary>
        /// Initializes a new instance of the <see cref="NodeComponent"/> class.
        /// </summary>
        /// <param name="position">Position of the node.</param>
        /// <param name="uvs">Texture coordinates of the node.</param>
        /// <param name="value">Value that will be mapped to color during rendering.</param>
        public NodeComponent(PointF3D position, System.Drawing.PointF uvs, float value)
            : this(position, uvs, value, DefaultNodeColor, DefaultSize)
        { }

        /// <summary>
        /// Initializes a new instance of the <see cref="NodeComponent"/> class.
        /// </summary>
        /// <param name="position">Position of the node.</param>
        /// <param name="color">Color of the node.</param>
        public NodeComponent(PointF3D position, Color color)
            : this(position, new System.Drawing.PointF(), 0, color, DefaultSize)
        { }

        /// <summary>
        /// Initializes a new instance of the <see cref="NodeComponent"/> class.
        /// </summary>
        /// <param name="position">Position of the node.</param>
        /// <param name="color">Color of the node.</param>
        /// <param name="size">Size of the node.</param>
        public NodeComponent(PointF3D position, Color color, float size)
            : this(position, new System.Drawing.PointF(), 0, color, size)
        { }

        /// <summary>
        /// Initializes a new instance of the <see cref="NodeComponent"/> class.
        /// </summary>
        /// <param name="position">Position of the node.</param>
        /// <param name="uvs">Texture coordinates of the node.</param>
        /// <param name="value">Value that will be mapped to color during rendering.</param>
        /// <param name="color">Color of the node.</param>
        /// <param name="size">Size of the node.</param>
        public NodeComponent(PointF3D position, System.Drawing.PointF uvs, float value, Color color, float size)
        {
            // Every constructor overload chains to this one, so all defaults are applied here.
            // Vector is left unset and VectorMultiplier is left at 0.
            Position = position;
            UVs = uvs;
            Value = value;
            NodeColor = color;
            TextColor = DefaultTextColor;
            Size = size;
            CrossWidth = DefaultWidth;
            VectorColor = DefaultVectorColor;
            VectorWidth = DefaultWidth;
            VectorArrowSize = DefaultVectorArrowSize;
        }

        /// <summary>
        /// Indicates whether the node is selected.
        /// </summary>
        public bool IsSelected { get; set; }

        /// <summary>
        /// Position in 3D space.
        /// </summary>
        public PointF3D Position { get; set; }

        /// <summary>
        /// 2D Texture coordinates.
        /// </summary>
        public System.Drawing.PointF UVs { get; set; }

        /// <summary>
        /// Value that will be represented as color during rendering.
        /// </summary>
        public float Value { get; set; }

        /// <summary>
        /// Color of the single rendered node.
        /// </summary>
        public Color NodeColor { get; set; }

        /// <summary>
        /// Color of text when it is rendered for the node.
        /// </summary>
        public Color TextColor { get; set; }

        /// <summary>
        /// Size of the node that will be rendered.
        /// </summary>
        public float Size { get; set; }

        /// <summary>
        /// Line width of the cross that is used to render the node.
        /// </summary>
        public float CrossWidth { get; set; }

        /// <summary>
        /// Vector property of the node.
        /// </summary>
        public PointF3D Vector { get; set; }

        /// <summary>
        /// Color of vector line when it is rendered for the node.
        /// </summary>
        public Color VectorColor { get; set; }

        /// <summary>
        /// Width of vector line when it is rendered for the node.
        /// </summary>
        public float VectorWidth { get; set; }

        /// <summary>
        /// Size of vector arrow when it is rendered for the node.
        /// </summary>
        public float VectorArrowSize { get; set; }

        /// <summary>
        /// Center of the object in 3D space.
        /// </summary>
        public override PointF3D Center { get { return Position; } }

        /// <summary>
        /// This is not set in the constructor. While it remains 0, the rendered vector has zero
        /// length.
        /// </summary>
        internal float VectorMultiplier { get; set; }

        protected override void DoRender(GLRenderingService3D renderService)
        {
            renderService.RenderInvariantCross(Position, Size, CrossWidth, NodeColor);
            // The vector is scaled one component at a time. With Vector (1,2,0) and a multiplier
            // of 3, the drawn vector is (3,6,0).
            PointF3D scaledVector = new PointF3D(Vector.X * VectorMultiplier, Vector.Y * VectorMultiplier, Vector.Z * VectorMultiplier);
            // The vector is always drawn one way only, unlike polygon vectors, which follow
            // VectorsBidirectional.
            renderService.RenderVector(Position, scaledVector, VectorColor, VectorWidth, false, VectorArrowSize);
            
            if (!renderService.HideLabels && !String.IsNullOrEmpty(Name))
                renderService.RenderText(Position, TextColor, FontType, Name, new SizeF(Size * 8, Size * 8));
        }            
    }
}
