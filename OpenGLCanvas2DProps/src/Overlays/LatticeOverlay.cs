using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using OpenGLCanvas2DLib;
using OpenGLCanvasBase;

namespace OpenGLCanvas2DProps.Overlays
{
    /// <summary>
    /// A measuring lattice (030's metrology tool): points[row, column] are its nodes, null where a
    /// node lies off the view. Each row and each column is drawn as a line through its nodes: the
    /// axes through the origin node, the limiting lines and the regular lines each in a colour of
    /// their own. Skipped rows and columns (limiting lines inserted between regular ones) are drawn
    /// only as limiting lines. No values are written beside the axes (030 asks for none).
    /// </summary>
    public sealed class LatticeOverlay : GLSceneOverlayBase
    {
        private readonly ManagedGenericArrayBuffer _vbo = new ManagedGenericArrayBuffer();
        private readonly ManagedElementArrayBuffer[] _ebos = { new ManagedElementArrayBuffer(), new ManagedElementArrayBuffer(), new ManagedElementArrayBuffer() };
        private float[] _vertices = new float[0];
        private uint[][] _indices = { new uint[0], new uint[0], new uint[0] };
        private bool _dataChanged;

        /// <summary>Regular lines, axes, limiting lines.</summary>
        private static readonly Color[] Colors = { Color.FromArgb(160, Color.LightGray), Color.Yellow, Color.Red };

        public LatticeOverlay(IUserInteractive userInteraction, bool autoRefresh)
            : base(userInteraction, autoRefresh)
        {
        }

        /// <param name="points">The nodes, [row, column]; null where a node is not shown.</param>
        /// <param name="originRow">The row of the x axis.</param>
        /// <param name="originColumn">The column of the y axis.</param>
        /// <param name="limitColumns">Columns that are limiting lines.</param>
        /// <param name="limitRows">Rows that are limiting lines.</param>
        /// <param name="skipColumns">Columns that are no regular lines.</param>
        /// <param name="skipRows">Rows that are no regular lines.</param>
        /// <param name="columnValues">The value of each column (not written).</param>
        /// <param name="rowValues">The value of each row (not written).</param>
        /// <param name="showLabels">Whether the values are written beside the axes (030 passes false).</param>
        public void SetData(PointF?[,] points, int originRow, int originColumn, int[] limitColumns, int[] limitRows,
            int[] skipColumns, int[] skipRows, float[] columnValues, float[] rowValues, bool showLabels)
        {
            int rows = points.GetLength(0), columns = points.GetLength(1);
            var vertices = new List<float>();
            var vertexIndex = new int[rows, columns];
            for (int j = 0; j < rows; j++)
            {
                for (int i = 0; i < columns; i++)
                {
                    vertexIndex[j, i] = -1;
                    if (points[j, i] == null)
                        continue;
                    vertexIndex[j, i] = vertices.Count / 2;
                    vertices.Add(points[j, i].Value.X);
                    vertices.Add(points[j, i].Value.Y);
                }
            }

            // 0: regular lines, 1: axes, 2: limiting lines (drawn last, on top)
            var indices = new[] { new List<uint>(), new List<uint>(), new List<uint>() };
            for (int j = 0; j < rows; j++)
            {
                int level = limitRows.Contains(j) ? 2 : j == originRow ? 1 : skipRows.Contains(j) ? -1 : 0;
                for (int i = 0; level >= 0 && i + 1 < columns; i++)
                    AddSegment(indices[level], vertexIndex[j, i], vertexIndex[j, i + 1]);
            }
            for (int i = 0; i < columns; i++)
            {
                int level = limitColumns.Contains(i) ? 2 : i == originColumn ? 1 : skipColumns.Contains(i) ? -1 : 0;
                for (int j = 0; level >= 0 && j + 1 < rows; j++)
                    AddSegment(indices[level], vertexIndex[j, i], vertexIndex[j + 1, i]);
            }

            _vertices = vertices.ToArray();
            _indices = indices.Select(list => list.ToArray()).ToArray();
            _dataChanged = true;
            AutoRefreshWindow();
        }

        private static void AddSegment(List<uint> indices, int first, int second)
        {
            if (first < 0 || second < 0)
                return;
            indices.Add((uint)first);
            indices.Add((uint)second);
        }

        protected override void DoRender()
        {
            if (_dataChanged)
            {
                // The buffers are GL objects, so they are filled here on the render-context thread.
                float z = RenderService.ZIndex;
                var vertices = new float[_vertices.Length / 2 * 3];
                for (int k = 0; k < _vertices.Length / 2; k++)
                {
                    vertices[3 * k] = _vertices[2 * k];
                    vertices[3 * k + 1] = _vertices[2 * k + 1];
                    vertices[3 * k + 2] = z;
                }
                _vbo.Reallocate(vertices.Length);
                _vbo.LoadVertices(vertices, 3, 0);
                for (int level = 0; level < _ebos.Length; level++)
                    _ebos[level].LoadIndices(_indices[level]);
                _dataChanged = false;
            }
            RenderService.RenderLattice(_vbo, _ebos, Colors, new[] { 1f, 2f, 2f });
        }

        protected override void Destroy()
        {
            UserInteractive.RunOnRCThread(() =>
            {
                _vbo.Dispose();
                foreach (ManagedElementArrayBuffer ebo in _ebos)
                    ebo.Dispose();
            });
        }
    }
}
