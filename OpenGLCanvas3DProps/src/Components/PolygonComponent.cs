using System;
using OpenGLCanvas3DLib;
using OpenGLCanvasBase;
using System.Drawing;
using System.Collections.Generic;
using System.Linq;

namespace OpenGLCanvas3DProps.Components
{
    /// <summary>
    /// Abstract polygon component that ensures correct capabilities of polygon-derived components.
    /// </summary>
    public abstract class PolygonComponent : GLComponentBase
    {
        /// <summary>
        /// Default color of text when not otherwise specified.
        /// </summary>
        public static readonly Color DefaultTextColor = Color.Gold;

        /// <summary>
        /// Default color of vectors when not otherwise specified.
        /// </summary>
        public static readonly Color DefaultVectorColor = Color.Black;

        /// <summary>
        /// Font used to render text.
        /// </summary>
        public static readonly Font FontType = new Font("Verdana", 12.0F, FontStyle.Bold);

        /// <summary>
        /// Default vector line width.
        /// </summary>
        public const float DefaultVectorWidth = 1.5f;

        /// <summary>
        /// Default size of the vector arrow.
        /// </summary>
        public const float DefaultVectorArrowSize = 0.5f;

        /// <summary>
        /// Index values in _indices and the slots in the vector arrays refer to positions in this
        /// list, so reordering or removing nodes invalidates them.
        /// </summary>
        protected readonly List<NodeComponent> _nodes = new List<NodeComponent>();
        private PointF3D[] _originPositions;
        private PointF3D _transformationCenter;
        /// <summary>
        /// These three matrices are created only by SetAsOriginForTransformations and exist only
        /// between that call and ResetOrigin.
        /// </summary>
        private ManagedMatrix _currentScaleMat;
        private ManagedMatrix _currentRotationMat;
        private ManagedMatrix _currentTranslationMat;
        /// <summary>
        /// This holds triplets of node indices, one triplet per triangle. It starts empty rather
        /// than null.
        /// </summary>
        protected uint[] _indices = new uint[0];
        protected PointF3D[] _primaryVectors = new PointF3D[0];
        protected PointF3D[] _secondaryVectors = new PointF3D[0];

        protected PolygonComponent()
        {
            TextColor = DefaultTextColor;
            VectorColor = DefaultVectorColor;
            VectorWidth = DefaultVectorWidth;
            VectorArrowSize = DefaultVectorArrowSize;
            VectorsBidirectional = true;
        }

        /// <summary>
        /// List of all the nodes forming the polygon.
        /// </summary>
        public IList<NodeComponent> Nodes { get { return _nodes; } }

        /// <summary>
        /// Center of the object in 3D space.
        /// </summary>
        public override PointF3D Center 
        { 
            get
            {
                // Hidden nodes are excluded, so the center follows only the visible part of the
                // polygon.
                var visibleNodes = Nodes.Where(item => item.Visible).ToArray();

                if (visibleNodes.Length == 0)
                    return new PointF3D();

                PointF3D min = new PointF3D(visibleNodes.Min(item => item.Position.X), visibleNodes.Min(item => item.Position.Y),
                    visibleNodes.Min(item => item.Position.Z));
                PointF3D max = new PointF3D(visibleNodes.Max(item => item.Position.X), visibleNodes.Max(item => item.Position.Y),
                    visibleNodes.Max(item => item.Position.Z));
                    
                // This is the center of the bounding box, not the average of the nodes. For
                // example, X values 0, 1 and 10 give a center X of 5.
                return (min + max) * 0.5f;
            }            
        }

        /// <summary>
        /// Color of text that is displayed.
        /// </summary>
        public Color TextColor { get; set; }

        /// <summary>
        /// Color of vectors that are displayed.
        /// </summary>
        public Color VectorColor { get; set; }

        /// <summary>
        /// Width of line of vectors that are displayed.
        /// </summary>
        public float VectorWidth { get; set; }

        /// <summary>
        /// Size of the vector arrow.
        /// </summary>
        public float VectorArrowSize { get; set; }

        /// <summary>
        /// Specifies whether vector is displayed in both directions or just from the start to the end.
        /// </summary>
        public bool VectorsBidirectional { get; set; }

        /// <summary>
        /// Primary and secondary vectors are multiplied by this value when drawn. If it is never
        /// set, it stays 0.
        /// </summary>
        internal float VectorMultiplier { get; set; }

        /// <summary>
        /// Sets indices of nodes to be used in rendering. Always use triplets of indices to form triangles which cover the whole
        /// area of the polygons.
        /// </summary>
        /// <param name="indices">New indices.</param>
        public void SetIndices(uint[] indices)
        {
            if (indices == null)
                throw new ArgumentNullException("indices");

            // The array is stored as given, without a copy, and no check is made that its length
            // is a multiple of 3 or that its indices are in range.
            _indices = indices;
        }

        /// <summary>
        /// Filters out all the triangles which contain invalid points - those that have their Visible property set to false.
        /// </summary>
        public void FilterOutInvalidTriangles()
        {
            List<uint> newIndices = new List<uint>();
            // This walks the indices in triplets, so the length must be a multiple of 3. Otherwise
            // the reads at i + 1 and i + 2 go past the end of the array.
            for (int i = 0; i < _indices.Length; i += 3)
            {
                if (_nodes[(int)_indices[i]].Visible && _nodes[(int)_indices[i + 1]].Visible && _nodes[(int)_indices[i + 2]].Visible)
                {
                    newIndices.Add(_indices[i]);
                    newIndices.Add(_indices[i + 1]);
                    newIndices.Add(_indices[i + 2]);
                }
            }

            _indices = newIndices.ToArray();
        }

        /// <summary>
        /// Sets vectors that will be rendered for each node.
        /// </summary>
        /// <param name="vectors">New vectors.</param>
        public void SetPrimaryVectors(PointF3D[] vectors)
        {
            // A null array here makes RenderVectors fail, because the vectors are read through
            // Length.
            _primaryVectors = vectors;
        }

        /// <summary>
        /// Sets auxiliary vectors that will be rendered for each node.
        /// </summary>
        /// <param name="vectors">New vectors.</param>
        public void SetSecondaryVectors(PointF3D[] vectors)
        {
            _secondaryVectors = vectors;
        }

        /// <summary>
        /// After this call, it is possible to apply transformations to the polygon.
        /// Currently, only transformations with respect to the starting position are supported.
        /// (E.g. it is easy to resize the start square only, but once we
        /// applied some transformation such as rotation,
        /// we cannot resize the transformed square since it would require matrix inversion.)
        /// </summary>
        public void SetAsOriginForTransformations()
        {
            // Positions are snapshotted in node order. Later transforms always start from this
            // snapshot, so repeated calls replace the previous transform instead of adding to it.
            _originPositions = Nodes.Select(item => item.Position).ToArray();
            // The center is frozen here so that rotation and flip pivot around the same point even
            // after the nodes have moved.
            _transformationCenter = Center;
            _currentScaleMat = new ManagedMatrix(4);
            _currentRotationMat = new ManagedMatrix(4, _currentScaleMat);
            // The chaining arguments link each matrix to the one before it. Transforms in origin
            // mode are applied through the translation matrix.
            _currentTranslationMat = new ManagedMatrix(4, _currentRotationMat);
        }

        /// <summary>
        /// Resets the origin back to no transformation.
        /// </summary>
        public void ResetOrigin()
        {
            _originPositions = null;
            _transformationCenter = new PointF3D();
            _currentScaleMat = null;
            _currentRotationMat = null;
            _currentTranslationMat = null;
        }

        /// <summary>
        /// Sets translation of the whole polygon.
        /// </summary>
        /// <param name="x">X component of translation.</param>
        /// <param name="y">Y component of translation.</param>
        /// <param name="z">Z component of translation.</param>
        public void SetTranslation(float x, float y, float z)
        {
            if (_currentTranslationMat != null)
            {
                // In origin mode the translation is applied through the chained matrix and starts
                // from the snapshot, so it is absolute rather than incremental.
                _currentTranslationMat.LoadTranslation(x, y, z);
                TransformPoints(_currentTranslationMat);
                return;
            }

            // Without an origin, visible nodes are shifted from their current positions, so each
            // call adds to the previous offset. Hidden nodes stay where they are.
            foreach (var node in Nodes)
            {
                if (node.Visible)
                {
                    var pt = node.Position;
                    node.Position = new PointF3D(pt.X + x, pt.Y + y, pt.Z + z);
                }
            }
        }

        /// <summary>
        /// Sets rotation of the whole polygon.
        /// </summary>
        /// <param name="xAngle">Angle of X axis rotation in degrees.</param>
        /// <param name="yAngle">Angle of Y axis rotation in degrees.</param>
        /// <param name="zAngle">Angle of Z axis rotation in degrees.</param>
        public void SetRotation(float xAngle, float yAngle, float zAngle)
        {
            // Without an origin, a temporary matrix is used and the rotation is applied to the
            // current positions, so rotations accumulate.
            ManagedMatrix rotationMat = _currentRotationMat ?? new ManagedMatrix(4);
            rotationMat.LoadRotation(xAngle, yAngle, zAngle);

            // In origin mode the rotation matrix is loaded into the chain and applied through the
            // translation matrix.
            ManagedMatrix transformMatrix = _originPositions != null ? _currentTranslationMat
                : rotationMat;
            TransformPoints(transformMatrix);
        }

        /// <summary>
        /// Sets flip of the whole polygon.
        /// </summary>
        /// <param name="flipX">If true, flip in the X axis is used, otherwise no flip.</param>
        /// <param name="flipY">If true, flip in the Y axis is used, otherwise no flip.</param>
        /// <param name="flipZ">If true, flip in the Z axis is used, otherwise no flip.</param>
        public void SetFlip(bool flipX, bool flipY, bool flipZ)
        {
            ManagedMatrix scaleMat = _currentScaleMat ?? new ManagedMatrix(4);
            // Setting a flag to false scales that axis by 1, so passing all false still re-applies
            // the transform.
            scaleMat.LoadScale(flipX ? -1 : 1, flipY ? -1 : 1, flipZ ? -1 : 1);

            ManagedMatrix transformMatrix = _originPositions != null ? _currentTranslationMat
                : scaleMat;
            TransformPoints(transformMatrix);
        }

        private void TransformPoints(ManagedMatrix transformMatrix)
        {
            // Without an origin, the pivot is recomputed from the visible nodes at the time of
            // each call.
            var centerOfMass = _originPositions != null ? _transformationCenter : Center;

            for (int i = 0; i < Nodes.Count; i++)
            {                    
                var node = Nodes[i];
                if (node.Visible)
                {
                    // Nodes added after the snapshot have no origin position and are transformed
                    // from their current position.
                    PointF3D pt = _originPositions != null && i < _originPositions.Length ? _originPositions[i] : node.Position;

                    // Points are moved into center-relative coordinates before the transform and
                    // moved back after it, so rotation and flip pivot around the center instead of
                    // around the origin.
                    pt = pt - centerOfMass;
                    pt = transformMatrix.Transform(pt);
                    pt = pt + centerOfMass;
                    node.Position = pt;
                }
            }
        }

        protected void RenderVectors(GLRenderingService3D renderService)
        {
            // Vectors are drawn with depth testing turned off so they stay visible through the
            // surface. Depth testing is turned back on afterwards.
            renderService.DisableDepthTest();

            for (int i = 0; i < _primaryVectors.Length; i++)
            {
                var pt = _primaryVectors[i] * VectorMultiplier;
                // Entry i belongs to node i. Extra entries, and entries whose node is hidden, are
                // skipped.
                if (i < _nodes.Count && _nodes[i].Visible)
                    renderService.RenderVector(_nodes[i].Position, pt, VectorColor, VectorWidth, VectorsBidirectional,
                        VectorArrowSize);
            }

            for (int i = 0; i < _secondaryVectors.Length; i++)
            {
                var pt = _secondaryVectors[i] * VectorMultiplier;
                if (i < _nodes.Count && _nodes[i].Visible)
                    renderService.RenderVector(_nodes[i].Position, pt, VectorColor, VectorWidth, VectorsBidirectional,
                        VectorArrowSize);
            }

            renderService.EnableDepthTest();
        }

        protected float[] ExtractPositions()
        {
            // The result is a flat array in XYZ order, with the vertex index equal to the node
            // index, so _indices can address it directly.
            List<float> result = new List<float>(3 * _nodes.Count);
            foreach (var node in _nodes)
            {
                result.Add(node.Position.X);
                result.Add(node.Position.Y);
                result.Add(node.Position.Z);
            }

            return result.ToArray();
        }

        protected float[] ExtractTexCoords()
        {
            // UVs are flattened in the same node order as positions, two floats per node.
            List<float> result = new List<float>(2 * _nodes.Count);
            foreach (var node in _nodes)
            {
                result.Add(node.UVs.X);
                result.Add(node.UVs.Y);
            }

            return result.ToArray();
        }

        protected float[] ExtractValues()
        {
            return _nodes.Select(item => item.Value).ToArray();
        }
    }
}
