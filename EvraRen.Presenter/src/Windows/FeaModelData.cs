/*
 * Holds what a 3D viewer needs for a mesh: vertex positions, triangle index triples and optional
 * per-vertex scalar values. The data can come from raw lists, a StlParser, a VtkModel or a plain
 * point array. The list constructor drops every triangle that touches an invalid position or a
 * missing value, then compacts the surviving vertices and remaps the indices to match.
 * UpdatePositions later swaps in a new position array of the same length and leaves the indices
 * and values untouched.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using EvraRen.Domain.DataTypes.Geometry;
using EvraRen.Utilities;
using EvraRen.Utilities.Contracts;

namespace EvraRen.Presenter.Windows
{
    /// <summary>
    /// Container for FEA model data that can be loaded by the 3D viewer.
    /// </summary>
    public class FeaModelData
    {
        internal FeaModelData(IList<DoublePoint> positions, IList<int> triangles, IList<double?> values)
        {
            if (positions == null) { throw new ArgumentNullException("positions"); }
            if (triangles == null) { throw new ArgumentNullException("triangles"); }
            if (values == null) { throw new ArgumentNullException("values"); }
            LegacyContract.Requires<ArgumentException>(positions.Count == values.Count);
            LegacyContract.Requires<ArgumentException>(triangles.Count % 3 == 0);

            // Maps each original vertex index to its compacted index; entries for dropped vertices
            // stay 0 but are never read, because only kept triangles are remapped.
            var prunedIndexByOriginalIndex = new int[positions.Count];

            // A vertex counts only when its position is valid and its value is present; a triangle
            // index outside the lists makes this throw.
            Func<int, bool> isValid = i => positions[i].IsValid && values[i].HasValue;

            var newTriangles = new List<int>();
            var validVertices = new HashSet<int>();

            // prune invalid triangles
            for (int origIndex = 0; origIndex < triangles.Count; origIndex += 3)
            {
                var i0 = triangles[origIndex];
                var i1 = triangles[origIndex + 1];
                var i2 = triangles[origIndex + 2];
                // A triangle is kept only if all three corners pass, e.g. with vertex 3 lacking a
                // value, triples [0,1,2, 2,3,4] keep just [0,1,2].
                if (isValid(i0) && isValid(i1) && isValid(i2))
                {
                    newTriangles.Add(i0);
                    newTriangles.Add(i1);
                    newTriangles.Add(i2);
                    validVertices.Add(i0);
                    validVertices.Add(i1);
                    validVertices.Add(i2);
                }
            }

            Positions = new DoublePoint[validVertices.Count];
            Values = new double[validVertices.Count];

            // Walking in original order keeps survivors in their original relative order, so kept
            // vertices {0,2,5} become 0,1,2.
            for (int origIndex = 0, newIndex = 0; origIndex < positions.Count; origIndex++)
            {
                if (validVertices.Contains(origIndex))
                {
                    Positions[newIndex] = positions[origIndex];
                    Values[newIndex] = values[origIndex].Value;
                    prunedIndexByOriginalIndex[origIndex] = newIndex;
                    newIndex += 1;
                }
            }

            // Continuing that example, a kept triple [5,0,2] becomes [2,0,1].
            Indices = newTriangles.Select(a => (uint)prunedIndexByOriginalIndex[a]).ToArray();
        }

        /// <summary>
        /// Values is not set on this path, so it stays null.
        /// </summary>
        internal FeaModelData(StlParser stlParser)
        {
            if (stlParser == null) { throw new ArgumentNullException("stlParser"); }

            Positions = (from item in stlParser.TriangleVertices
                         select new DoublePoint(item.X, item.Y, item.Z))
                         .ToArray();
            Indices = stlParser.TriangleVertexIndices.ToArray();
        }

        internal FeaModelData(VtkModel model)
        {
            if (model == null) { throw new ArgumentNullException("model"); }

            Positions = model.Points
                .Select(a => new DoublePoint(a.X, a.Y, a.Z))
                .ToArray();
            Indices = model.Triangles.Select(a => (uint)a).ToArray();

            // Only the first value set in enumeration order is used, and its key becomes
            // ValueDescription.
            Values = model.Values == null ? null : model.Values.First().Value.ToArray();
            ValueDescription = model.Values == null ? null : model.Values.First().Key;
        }

        /// <summary>
        /// Indices is not set here, and values may be null; when given, it must match the position
        /// count.
        /// </summary>
        internal FeaModelData(DoublePoint[] positions, double[] values)
        {
            if (positions == null) { throw new ArgumentNullException("positions"); }
            LegacyContract.Requires<ArgumentException>(values == null || positions.Length == values.Length);
            LegacyContract.Requires<ArgumentException>(positions.All(p => p.IsValid));

            Positions = positions;
            Values = values;
        }

        /// <summary>
        /// Gets the vertex positions.
        /// </summary>
        public DoublePoint[] Positions { get; private set; }

        /// <summary>
        /// Gets the triangle indices.
        /// </summary>
        public uint[] Indices { get; private set; }

        /// <summary>
        /// Gets values associated with the vertices
        /// </summary>
        public double[] Values { get; private set; }

        /// <summary>
        /// Gets a description of the vertex values.
        /// </summary>
        public string ValueDescription { get; internal set; }

        /// <summary>
        /// Stores the given array itself and checks only its length and validity against the
        /// current positions.
        /// </summary>
        internal void UpdatePositions(DoublePoint[] newPositions)
        {
            if (newPositions == null) { throw new ArgumentNullException("newPositions"); }
            LegacyContract.Requires<ArgumentException>(newPositions.Length == Positions.Length);
            LegacyContract.Requires<ArgumentException>(newPositions.All(p => p.IsValid));

            Positions = newPositions;
        }
    }
}
